/*
 * Runs the play-with-friends popup flow: a main screen that leads to a create-room screen or a
 * join-room screen, with the escape-button menu state switched at each step. Creating a room picks
 * a random numeric code, shows it, stores it under the ROOMNAME PlayerPrefs key and asks NMPhoton
 * to create the room. Joining stores the typed code under the same key before asking NMPhoton to
 * join. While enabled, the popup listens for NMPhoton's create and join failures: it retries
 * creation with a fresh code and shows a timed warning when a join fails.
 */
using UnityEngine;
using TMPro;

public class UIPlayWithFriends : UIPopUp
{
    public UIPopUp createPWFScreen, joinPWFScreen;
    public TextMeshProUGUI textRoomCode;
    public TMP_InputField inputFieldRoomCode;
    /// <summary>
    /// Holds the code shown and shared for the current room; until CreateRoom runs it keeps this
    /// initial value.
    /// </summary>
    int roomCode = 123456;

    private void OnEnable()
    {
        NMPhoton.OnPhotonCustomRoomCreateFailed += OnPhotonCustomRoomCreateFailed;
        NMPhoton.OnPhotonCustomRoomJoinFailed += OnPhotonCustomRoomJoinFailed;
    }

    private void OnDisable()
    {
        // Unsubscribing stops a disabled popup from retrying room creation or showing join
        // warnings.
        NMPhoton.OnPhotonCustomRoomCreateFailed -= OnPhotonCustomRoomCreateFailed;
        NMPhoton.OnPhotonCustomRoomJoinFailed -= OnPhotonCustomRoomJoinFailed;
    }

    public void ShowMainPWFSCreen()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.PlayWithFriendsMenu);
        ShowPopUp(null);
    }

    public void HidePlayWithFriendsUI()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.MainMenu);
        HidePopUpMenu(null);
    }

    public void ShareRoomCode()
    {
        string shareInfo = string.Format("{0}\nUse this code to play with {1}", roomCode, PhotonNetwork.player.NickName);
        // Sharing is skipped in the editor, so the button does nothing there.
        if (!Application.isEditor)
        {
            NativeShare.Share(shareInfo, null, null, string.Empty, "text/html", false, "Select sharing app");
        }
    }

    public void ShowCreatePWFScreen()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.CreatMenu);
        // The create screen appears only after the main popup finishes hiding, but CreateRoom
        // starts right away without waiting for it.
        HidePopUp(()=>{createPWFScreen.ShowPopUp(null);});
        CreateRoom();
    }

    public void HideCreatePWFScreen()
    {
        createPWFScreen.HidePopUp(()=>{ShowMainPWFSCreen();});
        // Leaves or cancels the room as well as closing the screen, so a room is not left open
        // once the player backs out.
        CancleCreateRoom();
    }

    public void ShowJoinPWFScreen()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.JoinMenu);
        HidePopUp(()=>{joinPWFScreen.ShowPopUp(null);});
    }

    public void OnJoinPWFScreen()
    {
        JoinRoom();
    }

    public void CancelJoinPWFScreen()
    {
        joinPWFScreen.HidePopUp(()=>{ShowMainPWFSCreen();});
    }

    void JoinRoom()
    {
        // An empty or missing input field does nothing; no request is sent and no warning is
        // shown.
        if (inputFieldRoomCode != null && inputFieldRoomCode.text != string.Empty)
        {
            PlayerPrefs.SetString("ROOMNAME", inputFieldRoomCode.text);
            NMPhoton.Instance.PNJoinCustomRoom();
        }
    }

    //Player With Frineds code
    void CreateRoom()
    {
        // The integer overload excludes the upper bound, so codes fall between 0 and 999998.
        roomCode = Random.Range(000000,999999);
        PlayerPrefs.SetString("ROOMNAME", roomCode.ToString());
        textRoomCode.text = roomCode.ToString();
        NMPhoton.Instance.PNCreateCustomRoom();
    }

    void CancleCreateRoom()
    {
        PlayerPrefs.DeleteKey("ROOMNAME");

        // Inside a room the game is left too; otherwise only the pending load is cancelled, with
        // true passed instead of false.
        if(PhotonNetwork.inRoom)
        {
            NMPhoton.Instance.CancelLoadingCustomeRoom(false, null);
            NMPhoton.Instance.LeaveTheGame(false, null);
        }
        else
        {
            NMPhoton.Instance.CancelLoadingCustomeRoom(true, null);
        }
    }

    private void OnPhotonCustomRoomCreateFailed()
    {
        // Each failed creation tries again with a new random code, and this repeats for as long as
        // creation keeps failing.
        CreateRoom();
    }

    private void OnPhotonCustomRoomJoinFailed()
    {
        UIProcessing.Instance.ShowProcessingWarning("Can't find room. Double check a code", 3);
    }
}
