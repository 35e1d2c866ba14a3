/*
 * Settings popup that toggles music and sound effects and swaps between itself and a change-name
 * popup. Each swap first sets EscapeButtonManager's current menu, then hides one popup and shows
 * the other in the hide callback. ChangeName sends the typed name to GPManager; on success it
 * shows a notice, refreshes the displayed name and returns to settings.
 */
using Ixtarel.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISettingMenu : UIPopUp
{
    public UIPopUp changeNameMenu;

    public TMP_InputField inputName;

    UIController uiController;
    private void Awake()
    {
        uiController = FindObjectOfType<UIController>();
    }
    private void OnEnable()
    {

    }
    public void ShowChangeNameMenu()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.ChangeNameMenu);
        // The field is cleared each time, so an earlier entry is not shown again.
        inputName.text = string.Empty;
        HidePopUp(()=> {

            changeNameMenu.ShowPopUp();
        });
    }
    public void HideChangeNameMenu()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.SettingMenu);
        changeNameMenu.HidePopUp(() => {

            ShowPopUp();
        });
    }
    public void ToggleMusic()
    {

        // With no saved value, music counts as on, so the first toggle turns it off.
        bool isOn = PlayerPrefsX.GetBool("SOUNDON", true);
        isOn = !isOn;
        PlayerPrefsX.SetBool("SOUNDON", isOn);

        if (isOn)
        {
            SoundManager.Instance.UnPauseBackgroundMusic();
        }
        else
        {
            SoundManager.Instance.PauseBackgroundMusic();
        }
    }
    public void ToggleFxSound()
    {
        bool isOn = PlayerPrefsX.GetBool("FXON", true);
        isOn = !isOn;
        PlayerPrefsX.SetBool("FXON", isOn);

        // Only turning effects off acts at once; turning them on just stores the flag.
        if(!isOn)
        {
            SoundManager.Instance.MuteAllFXSound();
        }
    }

    public void ChangeName()
    {
        // Empty input is ignored, and on a false response nothing changes and the change-name
        // popup stays open.
        if(inputName.text != string.Empty)
        {

            GPManager.Instance.UpdatePlayerDetails(inputName.text, (respond)=> {


                if(respond)
                {
                    UIProcessing.Instance.ShowProcessingWarning("Name has been changed", 2);
                    uiController.OnUpdatePlayerDisplayName();
                    HideChangeNameMenu();
                }
            });
        }
    }

    public void ClosePopUp()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.MainMenu);
        HidePopUpMenu();
    }
}
