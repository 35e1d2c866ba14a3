/*
 * Fills one player panel on the results screen, either for the local player or for the opponent,
 * each time the panel is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIPlayerResultDetail : MonoBehaviour
{
    public PlayerType playerType;
    public GameObject winLogo;
    public Sprite[] bgImages;
    public Image bgImage;
    public TextMeshProUGUI PlayerName, winRoundText;
    UIController uiController;

    /// <summary>
    /// The UIController is looked up once here, so OnEnable needs one to exist in the scene.
    /// </summary>
    private void Awake() {
        uiController = FindObjectOfType<UIController>();
    }

    /// <summary>
    /// Running on every enable means reopening the results screen reloads the names, win counts and
    /// outcome.
    /// </summary>
    private void OnEnable() {
        if(playerType == PlayerType.Local)
        {
            PlayerName.text = PhotonNetwork.player.NickName;
            winRoundText.text = string.Format("Win:{0}" , uiController.gameManager.GetLocalPlayerGameWinCount().ToString());
            // The win logo shows on the local panel for Win and on the opponent panel for Lose, so
            // at most one of the two panels shows it.
            if(uiController.gameManager.GetGameResult() == GameResult.Win)
            {
                winLogo.SetActive(true);
            }
            else
            {
                winLogo.SetActive(false);
            }
            // A local cross player gets sprite 0 and the opponent gets sprite 1; a circle player
            // gets the reverse, so the panels always differ. bgImages needs at least two entries.
            int index = uiController.gameManager.localPlayerSign == SquareState.cross ? 0 : 1;
            bgImage.sprite = bgImages[index];
        }
        else
        {
            PlayerName.text = NMPhoton.Instance.GetOpponentPlayer().NickName;
            winRoundText.text = string.Format("Win:{0}", uiController.gameManager.GetOpponentGameWinCount().ToString());
            if(uiController.gameManager.GetGameResult() == GameResult.Lose)
            {
                winLogo.SetActive(true);
            }
            else
            {
                winLogo.SetActive(false);
            }
            int index = uiController.gameManager.localPlayerSign == SquareState.cross ? 1 : 0;
            bgImage.sprite = bgImages[index];
        }
    }
}
