/*
 * Plays a coin-reward burst. It shows a dimmed overlay and reuses pooled coin instances, adding
 * more only when a call asks for more coins than the pool holds. Each coin flips out to a random
 * offset, then spins and flies to the main coin icon. The completion callback is tied to the
 * overlay's fade-out rather than to the coins.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UICoinCollector : MonoBehaviour
{
    public static UICVoid OnCollectCoinAnimtionComplete;

    public RectTransform prefCoin;
    public RectTransform MainCointIconPosition;

    List<RectTransform> listCoins = new List<RectTransform>();

    Vector2 position;

    public Image backroundPanel;

    /// <summary>
    /// The int overload of Random.Range leaves out the maximum, so each axis offset is 50 to 149
    /// with a random sign; a coin never lands within 50 units of the centre on both axes.
    /// </summary>
    int rangeOuter = 150, rangeInner = 50;
    int Spwncount;
    int rang;
 
    public float finalScale = 1f;

    public delegate void UICVoid();

    public void SpwamCoins(int count = 10, UICVoid callback = null)
    {
        SoundManager.Instance.PlaySoundMusicOf(SoundName.MultiCoins);
        
        Spwncount = count;
        // A static field, overwritten by each call.
        OnCollectCoinAnimtionComplete = callback;

        backroundPanel.gameObject.SetActive(true);
        backroundPanel.DOFade(0.5f, 0.1f);

        // The pool only grows. For example, 4 pooled coins and count 10 means 6 new ones are made.
        if (Spwncount > listCoins.Count)
        {
            int loopCount = Spwncount - listCoins.Count;
            for (int i = 0; i < loopCount; i++)
            {
                RectTransform coin = Instantiate(prefCoin, Vector3.zero, Quaternion.identity); 
                coin.SetParent(transform);

                listCoins.Add(coin);
            }
        }

        BlastTheCoins();
    }

    void BlastTheCoins()
    {

        // The callback fires at 1.6 s, which matches the longest coin path: 0.4 s out, up to 0.2 s
        // of delay, and 1 s of flight.
        backroundPanel.DOFade(0f, 0.2f).SetDelay(1.4f).OnComplete(()=>
        {
            backroundPanel.gameObject.SetActive(false);

             if(OnCollectCoinAnimtionComplete != null){
                OnCollectCoinAnimtionComplete();
            }
        });
        
        for (int i = 0; i < Spwncount; i++)
        {
            RectTransform spawnedCoin = listCoins[i];

            spawnedCoin.gameObject.SetActive(true);
            spawnedCoin.anchoredPosition = Vector2.zero;
            // This zero-length tween puts the coin back to no rotation before the flip.
            spawnedCoin.DOLocalRotate(Vector3.zero, 0.0f);
            spawnedCoin.transform.localScale = Vector3.one;
            
            float xx = Random.Range(rangeInner, rangeOuter);
            xx = Random.value < 0.5f ? xx : -xx;
            float yy = Random.Range(rangeInner, rangeOuter);
            yy = Random.value < 0.5f ? yy : -yy;

            position = new Vector3(xx, yy);
            
            spawnedCoin.DOLocalRotate(new Vector3(0f, 180f, 0f),0.4f,RotateMode.LocalAxisAdd);
            
            // spawnedCoin is declared inside the loop, so each callback captures its own coin.
            spawnedCoin.DOAnchorPos(position, 0.4f).OnComplete(() => 
            {
                float delay = Random.Range(0.01f, 0.2f);

                spawnedCoin.DOLocalRotate(new Vector3(0f, 360f, 0f), 1f, RotateMode.LocalAxisAdd).SetDelay(delay).SetEase(Ease.Linear);
                spawnedCoin.DOScale(new Vector3(finalScale, finalScale, finalScale), 1f).SetDelay(delay).SetEase(Ease.Linear);
                // DOMove works in world space, so the icon's world position is used as the target.
                spawnedCoin.DOMove(MainCointIconPosition.position, 1f).SetEase(Ease.InExpo).SetDelay(delay).OnComplete(() =>
                {
                    spawnedCoin.gameObject.SetActive(false);
                });
            });
        }
    }
}
