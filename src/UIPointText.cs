/*
 * Shows the stored point total, pulsing it on every update, and on animated updates briefly pops
 * up a signed amount.
 */
using TMPro;
using UnityEngine;
using DG.Tweening;

public class UIPointText : MonoBehaviour
{
    public TextMeshProUGUI pointsText, pointsAddText;
    int points;

    private void OnEnable()
    {
        // Hides the pop-up amount at once, then shows the current total without animation.
        pointsAddText.rectTransform.DOScale(0, 0);
        UIPointManager.OnPointsUpdate += OnPointsUpdate;
        OnPointsUpdate(false, 0);
    }

    private void OnDisable()
    {
        UIPointManager.OnPointsUpdate -= OnPointsUpdate;
    }

    void OnPointsUpdate(bool showAnimation, int newCoins)
    {
        points = PlayerPrefs.GetInt(GPManager.KEY_PLAYER_POINT);
        // Two yoyo loops scale the text up to 1.1 and back to 1, over 0.08 s each way.
        pointsText.rectTransform.DOScale(Vector3.one * 1.1f, 0.08f).SetLoops(2, LoopType.Yoyo);
        pointsText.text = string.Format("{0}", points);

        if (showAnimation)
        {
            ShowAddPointAnimation(newCoins, true);
        }  
    }

    public void ShowAddPointAnimation(int newCoins, bool isAdd)
    {
        if(isAdd)
        {
            // The sign comes from isAdd and not from newCoins; for example, newCoins -30 with
            // isAdd true shows "+   30".
            pointsAddText.text = string.Format("+   {0}", Mathf.Abs(newCoins));
        }
        else
        {
            pointsAddText.text = string.Format("-   {0}", Mathf.Abs(newCoins));
        }


        pointsAddText.rectTransform.DOScale(0, 0);
        // Grows from 0 to full size in 0.2 s, stays for 2 s, then shrinks in 0.2 s. The reset just
        // before makes each call start again from hidden.
        pointsAddText.rectTransform.DOScale(1, 0.2f).OnComplete(()=>{
            pointsAddText.rectTransform.DOScale(0, 0.2f).SetDelay(2);
        });
    }
}
