/*
 * Shows the end-of-match popup with the result text, a sound and a staged entry animation, and
 * handles the rematch and leave choices. OnEnable subscribes to the NMPhoton room-abandoned and
 * player-property events and reads the result from uiController.gameManager, and OnDisable
 * unsubscribes. ShowPopUpMenu hides and zero-scales every panel, activates the object (which runs
 * OnEnable), then fades the background and scales the panels in. When the last panel finishes, it
 * plays fireworks unless the game was a draw and shows a point animation unless it was a win. Both
 * buttons first show an interstitial ad when one is ready, pausing the music, and continue only in
 * the ad's callback.
 */
using System.Collections;
using DG.Tweening;
using Ixtarel.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;

public class UIResultScreen : UIPopUp
{
    /// <summary>
    /// The three panels scale in horizontally from zero in ShowPopUpMenu, with the vs and
    /// local-player panels delayed 0.05 s and 0.1 s after the opponent panel.
    /// </summary>
    public RectTransform opponentDetailPanel;
    public RectTransform localPlayerDetailPanel;
    public RectTransform vsTextPanel;

    UIController uiController;

    public UIButtonExtension rematchButton;

    public TextMeshProUGUI textOpponentRematchStatus;
    public TextMeshProUGUI textResultStatus;
    public GameObject OpponentRematchStatusBg;

    public ParticleSystem startParticalSystem;

    UIPointText pointText;

    /// <summary>
    /// Read in OnEnable for the text and sound, and read again when the entry animation ends to
    /// pick the effects.
    /// </summary>
    GameResult result;
    private void Awake()
    {
        uiController = FindObjectOfType<UIController>();
        pointText = FindObjectOfType<UIPointText>();
    }
    void OnEnable()
    {

        // Handlers are attached only while the popup is enabled, so status updates arrive only
        // while it is visible.
        NMPhoton.OnPhotonRoomAbanded += OnPhotonRoomAbanded;
        NMPhoton.OnPlayerCustomPropertyChanged += OnPlayerCustomPropertyChanged;
        // Resets the rematch status before each showing, or shows the "has left" message at once
        // if the room was already abandoned.
        UpdateRematchStatus();

        if(NMPhoton.IsBotGame)
        {
            // In a bot game no remote player sets the "PR" property, so readiness is shown after
            // 0.3 s instead.
            Invoke(nameof(OpponentPlayerReady), .3f);
        }

        result = uiController.gameManager.GetGameResult();

        if(result == GameResult.Draw)
        {
            SoundManager.Instance.PlaySoundMusicOf(SoundName.DrawFX);
            // For a draw, the text is the enum name, "Draw".
            textResultStatus.text = uiController.gameManager.GetGameResult().ToString();
        }
        else if (result == GameResult.Lose)
        {
            SoundManager.Instance.PlaySoundMusicOf(SoundName.LoseFX);
            textResultStatus.text = "You Lose";
        }
        else if (result == GameResult.Win)
        {
            SoundManager.Instance.PlaySoundMusicOf(SoundName.WinFX);
            textResultStatus.text = "You Win";
        }
    }

    private void OnDisable()
    {
        NMPhoton.OnPhotonRoomAbanded -= OnPhotonRoomAbanded;
        NMPhoton.OnPlayerCustomPropertyChanged -= OnPlayerCustomPropertyChanged;

        // Background alpha snaps back to zero so the next ShowPopUpMenu fades in from transparent.
        backroundPanel.DOFade(0, 0);
    }
    private void UpdateRematchStatus()
    {
        if(NMPhoton.Instance.IsRoomAbanded)
        {
            OnPhotonRoomAbanded();
        }
        else
        {
            textOpponentRematchStatus.text = string.Empty;
            OpponentRematchStatusBg.SetActive(false);
            rematchButton.SetInteractable(true);
        }
    }

    public void ReMatchTheGameButton()
    {
        // The ad callback resumes the music before rematching, so the rematch runs only after the
        // ad closes.
        if (AdManager.Instance.HasInterstitialAd())
        {
            SoundManager.Instance.PauseBackgroundMusic();
            AdManager.Instance.ShowInterstitialAd(() => {
                SoundManager.Instance.UnPauseBackgroundMusic();
                ReMatchTheGame();
            });
        }
        else
        {
            ReMatchTheGame();
        }
    }

    public void LeaveTheGameButton()
    {
        if (AdManager.Instance.HasInterstitialAd())
        {
            SoundManager.Instance.PauseBackgroundMusic();
            AdManager.Instance.ShowInterstitialAd(() => {
                SoundManager.Instance.UnPauseBackgroundMusic();
                LeaveTheGame();
            });
        }
        else
        {
            LeaveTheGame();
        }
    }

    void ReMatchTheGame()
    {
        // With enough points, the button is disabled so the request is sent once and a waiting
        // message names the opponent; otherwise the not-enough-points screen opens.
        uiController.CheckHasEnoughPoints((hasMinBalance) =>
        {
            if (hasMinBalance)
            {
                textOpponentRematchStatus.text = string.Format("Waiting for {0}", NMPhoton.Instance.GetOpponentPlayer().NickName);
                OpponentRematchStatusBg.SetActive(true);
                rematchButton.SetInteractable(false);
                uiController.ReMatchTheGame();
            }
            else
            {
                uiController.ShowNoEnoughPointsScreen();
            }
        });
    }

    void LeaveTheGame()
    {
        // Leaving is deferred until the hide animation completes.
        HideScreen(()=> {
            uiController.LeaveTheGame(true);
        });
    }

    public void OpponentPlayerReady()
    {
        string opponentPlayerName = NMPhoton.Instance.GetOpponentPlayer().NickName;
        textOpponentRematchStatus.text = string.Format("{0} is ready to rematch", opponentPlayerName);
        OpponentRematchStatusBg.SetActive(true);
    }

    void OnPhotonRoomAbanded()
    {
        if(textOpponentRematchStatus != null)
        {
            textOpponentRematchStatus.text = string.Format("{0} has left the game", NMPhoton.Instance.GetOpponentPlayer().NickName);
            OpponentRematchStatusBg.SetActive(true);
            // The opponent is gone, so a rematch can no longer be asked for.
            rematchButton.SetInteractable(false);
        }
    }
    void OnPlayerCustomPropertyChanged(PhotonPlayer player, ExitGames.Client.Photon.Hashtable data)
    {
        // Only a remote player's change that includes "PR" counts, and only when its stored value
        // is true.
        if (!player.IsLocal && data.ContainsKey("PR"))
        {
            if ((bool)player.CustomProperties["PR"])
            {
                OpponentPlayerReady();
            }
        }
    }
    public override void ShowPopUpMenu(float backgroundFade = 1, UIVoid callback = null)
    {
        // A call while the popup is already shown is ignored, so the animation does not restart
        // and the interstitial counter is not raised twice.
        if(gameObject.activeSelf)
        {
            return;
        }

        // Counted once per result shown, before any animation.
        AdManager.Instance.IncreaseInterstitialShowCounter();

        CleanStarPartical();

        backroundPanel.DOFade(0, 0);

        // The popup and every panel are set inactive at zero scale so they can animate in from
        // nothing.
        popuop.gameObject.SetActive(false);
        popuop.DOScale(Vector3.zero, 0);

        textResultStatus.gameObject.SetActive(false);
        textResultStatus.rectTransform.DOScale(Vector3.zero, 0);

        opponentDetailPanel.gameObject.SetActive(false);
        opponentDetailPanel.DOScaleX(0, 0);

        vsTextPanel.gameObject.SetActive(false);
        vsTextPanel.DOScaleX(0, 0);

        localPlayerDetailPanel.gameObject.SetActive(false);
        localPlayerDetailPanel.DOScaleX(0, 0);


        // Activation runs OnEnable, so the result text and sound are set before the panels appear.
        gameObject.SetActive(true);

        // Timeline after the 0.1 s fade: text 0.5 s, opponent panel 0.5 s, vs panel 0.05 s delay
        // plus 0.45 s, local panel 0.1 s delay plus 0.4 s, popup 0.15 s delay plus 0.35 s, so all
        // end 0.5 s after the fade.
        backroundPanel.DOFade(backgroundFade, 0.1f).OnComplete(() =>
        {
            textResultStatus.gameObject.SetActive(true);
            textResultStatus.rectTransform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);

            opponentDetailPanel.gameObject.SetActive(true);
            opponentDetailPanel.DOScaleX(1, 0.5f).SetEase(Ease.OutBack);

            vsTextPanel.gameObject.SetActive(true);
            vsTextPanel.DOScaleX(1, 0.45f).SetDelay(0.05f).SetEase(Ease.OutBack);


            localPlayerDetailPanel.gameObject.SetActive(true);
            localPlayerDetailPanel.DOScaleX(1, 0.4f).SetDelay(0.1f).SetEase(Ease.OutBack).OnComplete(
                ()=> {
                    result = uiController.gameManager.GetGameResult();
                    // Win gives fireworks only, Lose gives fireworks and the point animation, and
                    // Draw gives the point animation only.
                    if(result != GameResult.Draw)
                    {
                        PlayFireCrackerPartical();
                    }

                    if(result != GameResult.Win)
                    {
                        // The amount is the stored "LASTGAMECOST", or SINGLE_GAME_COST if it was
                        // never saved.
                        pointText.ShowAddPointAnimation(PlayerPrefs.GetInt("LASTGAMECOST", UIPointManager.SINGLE_GAME_COST),false);
                    }
                    // The caller's callback waits for the last panel's animation.
                    if (callback != null) {callback.Invoke();}
                });

            popuop.gameObject.SetActive(true);
            popuop.DOScale(Vector3.one, 0.35f).SetDelay(0.15f).SetEase(Ease.OutBack);

            
            
        });
    }

    void PlayFireCrackerPartical()
    {
        startParticalSystem.gameObject.SetActive(true);
        startParticalSystem.Play();
        SoundManager.Instance.PlaySoundMusicOf(SoundName.FireCrackerFX);
    }
    void CleanStarPartical()
    {
        // Removes particles left from an earlier showing before the object is deactivated.
        startParticalSystem.Clear();
        startParticalSystem.gameObject.SetActive(false);
    }

}
