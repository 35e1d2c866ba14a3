/*
 * Popup shown when the balance is too low; it offers a rewarded video ad and falls back to native
 * alerts when no ad is available or the video is not watched to the end.
 */
using UnityEngine;
using TheNextFlow.UnityPlugins;

public class UINoEnoughPoints : UIPopUp {

    UIController uiController;

    #region FunctionDefine

    void Awake()
    {
        uiController = FindObjectOfType<UIController>();
    }

    /// <summary>
    /// Background music pauses before the ad and resumes in the ad callback whatever the outcome.
    /// Only a rewarded result sends GPManager's reward event.
    /// </summary>
    public void WatchVideoAd()
    {
        if (AdManager.Instance.HasRewardedVideoAd())
        {
            SoundManager.Instance.PauseBackgroundMusic();
            AdManager.Instance.ShowRewardedVideoAd((bool reward) =>
            {
                SoundManager.Instance.UnPauseBackgroundMusic();
                if (reward)
                {
                    GPManager.Instance.WatchVideoAdRewardEvent();
                }
                else
                {
                    ShowPopUpFailedAd();
                }
            });
        }
        else
        {
            ShowPopUpNoAds();
        }
    }

    void ShowPopUpNoAds()
    {
        MobileNativePopups.OpenAlertDialog("Sorry!", "No ads availabe.\nPlaese try again later.", "Okay", () =>
         {

         });
    }

    void ShowPopUpFailedAd()
    {
        MobileNativePopups.OpenAlertDialog("Opps!", "Watch complete video ad to get rewarded.", "Okay", () =>
        {

        });
    }

    /// <summary>
    /// Returns the back-button state to the menu that was open before this popup, since this popup
    /// can open from more than one screen.
    /// </summary>
    public void ClosePopUp()
    {
        EscapeButtonManager.Instance.OpenMenu(EscapeButtonManager.Instance.previouslyOpenedMenuType);
        HidePopUpMenu();
    }
    #endregion
}
