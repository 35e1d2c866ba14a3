/*
 * Animates the match HUD with DOTween: an indicator slides toward whichever player has the turn
 * and pulses, the player panels take their board-sign colours, and a "Ready!" banner pops in and
 * fades out. Colours come from the grid's square properties, indexed by the player signs on the
 * GameManagerTTT that the UIController holds. Awake must find the UIController before any of these
 * methods run.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class UIInGameMenu : MonoBehaviour
{
    #region EditorScreen
    public RectTransform playerStatics;
    public RectTransform turnStatics;
    public RectTransform turnHighLightsImage;

    public Image turnHighLightsBGImage;
    public Image localPlayerBgImage;
    public Image opponentPlayerBgImage;

    public TextMeshProUGUI textReady;
    #endregion

    #region FunctionDefine

    /// <summary>
    /// Tweens with zero duration act as instant sets: the banner scale goes to 0 and both HUD
    /// panels collapse vertically, so ShowPopUp can grow them from nothing.
    /// </summary>
    void OnEnable()
    {
        textReady.rectTransform.DOScale(0, 0);
        playerStatics.DOScaleY(startPosPlayerStatics, 0);
        turnStatics.DOScaleY(startPosTurnStatics, 0);
    }

    float endPosPlayerStatics = 1;
    float endPosTurnStatics = 1;
    float startPosPlayerStatics = 0;
    float startPosTurnStatics = 0;

    UIController uiController;

    void Awake()
    {
        uiController = FindObjectOfType<UIController>();
    }

    /// <summary>
    /// Tweens targeting the indicator are killed first, including the endless pulse from the
    /// previous turn; SetTarget on each new tween lets this Kill find them. The scale is reset to
    /// 1, and the indicator slides in 0.4 s to x = -230.49 for the local player or 229.6 for the
    /// opponent. Only after the slide does the background take that player's sign colour and the
    /// 1.08 yoyo pulse begin.
    /// </summary>
    public void ChangePlayersUI(bool isMyTurn)
    {
        turnHighLightsBGImage.enabled = false;
        DOTween.Kill(turnHighLightsImage);
        turnHighLightsImage.DOScale(1, 0);

        if (isMyTurn)
        {
            turnHighLightsImage.DOAnchorPosX(-230.49f, 0.4f).SetTarget(turnHighLightsImage).OnComplete(() =>
            {
                turnHighLightsBGImage.color = uiController.gameManager.grid.sqaureProperty[(int)uiController.gameManager.localPlayerSign].squareColour;
                turnHighLightsImage.DOScale(1.08f, 0.6f).SetLoops(-1, LoopType.Yoyo).SetTarget(turnHighLightsImage);
                turnHighLightsBGImage.enabled = true;
            });
        }
        else
        {
            turnHighLightsImage.DOAnchorPosX(229.6f, 0.4f).SetTarget(turnHighLightsImage).OnComplete(() =>
            {
                turnHighLightsBGImage.color = uiController.gameManager.grid.sqaureProperty[(int)uiController.gameManager.oppositePlayerSign].squareColour;
                turnHighLightsImage.DOScale(1.08f, 0.6f).SetLoops(-1, LoopType.Yoyo).SetTarget(turnHighLightsImage);
                turnHighLightsBGImage.enabled = true;
            });
        }

        UpdatePlayerStaticBgColour();
    }

    /// <summary>
    /// Schedules the banner after delay seconds using Invoke with the method name.
    /// </summary>
    public void ShowReadyText(float delay)
    {
        Invoke("ShowReadyText", delay);
    }

    /// <summary>
    /// The banner starts invisible and at scale 0, then fades and grows in 0.2 s, stays for 2 s,
    /// fades out in 0.2 s and deactivates. Off the local turn it names the opponent from NMPhoton.
    /// </summary>
    public void ShowReadyText()
    {
        SoundManager.Instance.PlaySoundMusicOf(SoundName.GameStartFX);

        textReady.rectTransform.DOScale(0, 0);
        textReady.DOFade(0, 0);

        if (uiController.gameManager.isMyTurn)
        {
            textReady.text = "Ready!\n<size=50>Your Turn</size>";
        }
        else
        {
            textReady.text = string.Format("Ready!\n<size=50>{0}'s Turn</size>", NMPhoton.Instance.GetOpponentPlayer().NickName);
        }

        textReady.gameObject.SetActive(true);
        textReady.DOFade(1, 0.2f);
        textReady.rectTransform.DOScale(1, 0.2f).OnComplete(() =>
        {
            textReady.DOFade(0, 0.2f).SetDelay(2f).OnComplete(() =>
            {
                textReady.gameObject.SetActive(false);
            });
        });
    }

    public void UpdatePlayerStaticBgColour()
    {
        localPlayerBgImage.color = uiController.gameManager.grid.sqaureProperty[(int)uiController.gameManager.localPlayerSign].squareColour;
        opponentPlayerBgImage.color = uiController.gameManager.grid.sqaureProperty[(int)uiController.gameManager.oppositePlayerSign].squareColour;
    }

    /// <summary>
    /// The banner is scheduled 0.1 s after the panels' start delay. Each panel is collapsed and
    /// activated before it grows to full height over time seconds, with a bounce for the player
    /// panel and an overshoot for the turn panel.
    /// </summary>
    public void ShowPopUp(float time, float delay)
    {
        ShowReadyText(delay + 0.1f);

        playerStatics.DOScaleY(startPosPlayerStatics, 0);
        playerStatics.gameObject.SetActive(true);
        playerStatics.DOScaleY(endPosPlayerStatics, time).SetDelay(delay).SetEase(Ease.OutBounce);

        turnStatics.DOScaleY(startPosTurnStatics, 0);
        turnStatics.gameObject.SetActive(true);
        turnStatics.DOScaleY(endPosTurnStatics, time).SetDelay(delay).SetEase(Ease.OutBack);


    }


    /// <summary>
    /// Collapses both panels to zero height over 0.2 s but leaves them active.
    /// </summary>
    public void HidePopUp()
    {
        playerStatics.DOScaleY(startPosPlayerStatics, 0.2f).SetEase(Ease.OutExpo).OnComplete(() =>
        {
        });

        turnStatics.DOScaleY(startPosTurnStatics, 0.2f).SetEase(Ease.OutExpo).OnComplete(() =>
        {
        });
    }
    #endregion
}
