/*
 * Holds a scene-persistent overlay for status text that other classes reach through the static
 * Instance. A processing message can block input and stays until it is hidden. A warning leaves
 * input free and hides itself after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIProcessing : MonoBehaviour
{
    public static UIProcessing Instance;
    public TextMeshProUGUI messageText;
    public Image blockPanel;
    public GameObject processingUI;

    public const string M_CONNECTING_ROOM = "Connecting to a room...";
    public const string M_CONNECTION_LOST = "Server connection lost";
    public const string M_CONNECTING = "Connecting to server...";
    public const string M_REGISTER_PLAYER = "Creating account...";
    public const string M_NOT_AVAILABLE = "No internet found";

    private void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    public void ShowProcessingMessage(string message, bool showBlockPanel = true)
    {
        // Cancels any pending auto-hide left by an earlier warning, so that timer cannot close
        // this message.
        CancelInvoke("HideProcessingMessage");
        messageText.text = message;
        blockPanel.enabled = showBlockPanel;
        processingUI.SetActive(true);
    }

    public void ShowProcessingWarning(string message, float autoHideIntervel)
    {
        messageText.text = message;
        processingUI.SetActive(true);
        // Warnings never block input, whatever the last processing message set.
        blockPanel.enabled = false;
        // Cancelling first restarts the timer, so each new warning gets its full interval. The
        // hide method is found by its name string, which must match HideProcessingMessage.
        CancelInvoke("HideProcessingMessage");
        Invoke("HideProcessingMessage", autoHideIntervel);
    }

    public void HideProcessingMessage()
    {
        processingUI.SetActive(false);
    }
}
