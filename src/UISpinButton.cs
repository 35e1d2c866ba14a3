/*
 * Shows, swaps or hides a button that opens the coin wheel, either as a free spin or as a spin
 * paid for by a rewarded ad. Once authenticated, a coroutine polls every 5 seconds: it asks
 * GPManager whether a free spin exists, with the answer arriving through OnGSFreeSpinChecked, and
 * at most every two minutes it marks the ad option available if a rewarded ad is ready.
 * UpdateSPinButton prefers free over ads over none and animates only when the type changes. A
 * click uses the current option, hides the button and opens the wheel with the matching spin type.
 */
using GameSparks.Api.Responses;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class UISpinButton : MonoBehaviour
{
    public UIButtonExtension spinButton;
    public SpinButtonType spinButtonType;

    UIController uiController;
    public UISpinWheelOfCoins uiSpinWheelOfCoins;

    bool isAdAvailable;
    bool isFreeSpinAvailable;

    RectTransform buttonRectTransform;

    /// <summary>
    /// Static, so it is shared by all instances and kept across enables; holds the Time.time of the
    /// last ad offer, and zero means none has been made.
    /// </summary>
    static float timer = 0f;
    const int spinIntervalMin = 2;
    private void Awake()
    {
        uiController = FindObjectOfType<UIController>();
        buttonRectTransform = spinButton.GetComponent<RectTransform>();
    }
    void Start()
    {
        if (GPManager.Instance.isAuthenticated)
        {
            // If not yet authenticated, OnGSAuthenticateComplteted starts polling instead.
            StartCoroutine(nameof(CheckForFreeSpin));
        }
    }
    void OnEnable()
    {
        GPManager.OnGSFreeSpinChecked += OnGSFreeSpinChecked;
        GPManager.OnGSAuthenticateCompltete += OnGSAuthenticateComplteted;
    }
    void OnDisable()
    {
        GPManager.OnGSFreeSpinChecked -= OnGSFreeSpinChecked;
        GPManager.OnGSAuthenticateCompltete -= OnGSAuthenticateComplteted;
    }

    IEnumerator CheckForFreeSpin()
    {
        while(true)
        {
            CheckSpinsAvailability();
            yield return new WaitForSeconds(5);
        }
    }

    void CheckSpinsAvailability()
    {
        // Nothing is checked while the wheel is open.
        if(!uiSpinWheelOfCoins.gameObject.activeSelf)
        {
            if (GPManager.Instance.isAuthenticated && PhotonNetwork.connectedAndReady)
            {
                //CheckForFreeSpin
                GPManager.Instance.CheckFreeSpinIsAvailabe();
            }

            // With spinIntervalMin 2, the gap is 120 s; if no rewarded ad is ready, the timer is
            // not reset, so the check runs again on the next 5-second poll.
            if(Time.time - timer >= 60 * spinIntervalMin)
            {
                if(!AdManager.Instance.HasRewardedVideoAd())
                {
                    return;
                }
                timer = Time.time;
                isAdAvailable = true;

                UpdateSPinButton();
            }
        }
    }

    void UpdateSPinButton()
    {
        if (isFreeSpinAvailable)
        {
            // Comparing with the current type keeps repeated polls from replaying the pop-in
            // animation.
            if(spinButtonType != SpinButtonType.Free)
            {
                spinButtonType = SpinButtonType.Free;

                spinButton.gameObject.SetActive(true);
                // Snaps to zero scale and then pops to full size.
                buttonRectTransform.DOScale(0, 0);
                buttonRectTransform.DOScale(1, 0.5f).SetEase(Ease.OutBack);

                PlayerPrefsX.SetBool("SPINTYPEFREE", true);
                spinButton.UpdateImage();
            }
        }
        else if (isAdAvailable)
        {
            if (spinButtonType != SpinButtonType.Ads)
            {
                spinButtonType = SpinButtonType.Ads;

                spinButton.gameObject.SetActive(true);
                buttonRectTransform.DOScale(0, 0);
                buttonRectTransform.DOScale(1, 0.5f).SetEase(Ease.OutBack);


                PlayerPrefsX.SetBool("SPINTYPEFREE", false);
                spinButton.UpdateImage();
            }
        }
        else
        {
            if(spinButtonType != SpinButtonType.None)
            {
                spinButtonType = SpinButtonType.None;
                // Shrinks first and deactivates only when the shrink completes.
                buttonRectTransform.DOScale(0, 0.5f).SetEase(Ease.InBack).OnComplete(
                    ()=> {
                        spinButton.gameObject.SetActive(false);
                    });
           }
        }
    }

    void HideSpinButton()
    {
        // Clearing both flags makes UpdateSPinButton take the None branch.
        isFreeSpinAvailable = false;
        isAdAvailable = false;
        UpdateSPinButton();
    }

    public void SpinTheWheelButtonClick()
    {
        if (isFreeSpinAvailable)
        {
            HideSpinButton();
            ShowSPinTheWheelScreen(SpinButtonType.Free);
        }
        else if (isAdAvailable)
        {
            if (AdManager.Instance.HasRewardedVideoAd())
            {

                SoundManager.Instance.PauseBackgroundMusic();
                AdManager.Instance.ShowRewardedVideoAd((reward) => {
                    SoundManager.Instance.UnPauseBackgroundMusic();
                    // The button is hidden whatever the ad result, but the wheel opens only when a
                    // reward was granted.
                    HideSpinButton();
                    if(reward)
                    {
                        ShowSPinTheWheelScreen(SpinButtonType.Ads);
                    }
                });
            }
            else
            {
                HideSpinButton();
            }
        }
    }

    void ShowSPinTheWheelScreen(SpinButtonType _spinType)
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.SpinWheelMenu);
        uiSpinWheelOfCoins.spinType = _spinType;
        uiSpinWheelOfCoins.ShowPopUpMenu();
    }

    void OnGSFreeSpinChecked(bool iFreeSpinsAvailable)
    {
        isFreeSpinAvailable = iFreeSpinsAvailable;
        // A false answer only clears the flag and does not refresh the button.
        if (isFreeSpinAvailable)
        {
            UpdateSPinButton();
        }
    }
    void OnGSAuthenticateComplteted(bool sucess)
    {
        // Stopping first leaves a single polling coroutine running after each authentication
        // callback, whatever its success flag.
        StopCoroutine(nameof(CheckForFreeSpin));
        StartCoroutine(nameof(CheckForFreeSpin));

        // If no ad offer has been made yet, one check runs a second after authentication.
        if(timer == 0)
        {
            Invoke(nameof(CheckSpinsAvailability), 1f);
        }
    }
}
