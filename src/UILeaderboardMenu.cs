/*
 * Leaderboard popup that asks GPManager for the player's leaderboard entry each time it is
 * enabled, and sets the back-button state to the main menu when closed.
 */
using UnityEngine;

public class UILeaderboardMenu : UIPopUp
{
    public ReuseScroller.MyCell playerCell;

    private void OnEnable()
    {
        // The player cell stays hidden until the response arrives, so no old entry shows while the
        // fetch is pending.
        playerCell.gameObject.SetActive(false);

        GPManager.Instance.FetchPlayerLeaderboardDataFromGS((MyPlayerDetails responce)=>
        {
            playerCell.gameObject.SetActive(true);
            playerCell.UpdateContent(responce);
        });
    }

    #region FunctionDefine

    public void HideLeaderboardMenu()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.MainMenu);
        HidePopUpMenu();
    }
    #endregion
}
