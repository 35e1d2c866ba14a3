/*
 * Help popup whose close action sets the back-button state to the main menu and hides the popup.
 */
using UnityEngine;

public class UIHelpMenu : UIPopUp {

    #region FunctionDefine

    public void HideHelpMenu()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.MainMenu);
        HidePopUpMenu();
    }
    #endregion
}
