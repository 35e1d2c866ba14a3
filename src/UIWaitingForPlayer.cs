/*
 * Matchmaking screen that cycles a "Searching for opponent" message until the room has enough
 * players, then shows the opponent's name. OnEnable resets the label, the cancel button and the
 * "KEY_CANCELING" preference and starts the message coroutine. Update polls every frame while in a
 * room; on the first success it stops the coroutine, fades out the cancel button and swaps the
 * label for the opponent's nickname with a pop and a sound.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class UIWaitingForPlayer : UIScreen
{
    public TextMeshProUGUI localPlayerName;
    public TextMeshProUGUI opponetPlayerName;
    public UIButtonExtension cancelButton;

    UIController uiController;

    /// <summary>
    /// Makes the reveal run only once per enable.
    /// </summary>
    bool opponetFound;

    /// <summary>
    /// Four frames with zero to three dots.
    /// </summary>
    string[] messages = new string[] {"Searching\nfor\nopponent"
        , "Searching\nfor\nopponent."
        , "Searching\nfor\nopponent.." 
        ,"Searching\nfor\nopponent..." };
    private void Awake()
    {
        uiController = FindObjectOfType<UIController>();
    }

    private void OnEnable()
    {
        opponetPlayerName.rectTransform.DOScale(1f, 0);

        localPlayerName.text = NMPhoton.Instance.GetStoredPlayerName();

        opponetFound = false;

        StartCoroutine(nameof(StartLoadingProcess));

        cancelButton.GetComponent<UnityEngine.UI.Image>().DOFade(1, 0f);

        PlayerPrefsX.SetBool("KEY_CANCELING", false);

        cancelButton.gameObject.SetActive(true);
    }

    void Update()
    {
        if (PhotonNetwork.inRoom)
        {
            if (!opponetFound && NMPhoton.Instance.ValidateRoomWithPlayerCount())
            {
                opponetFound = true;

                // Stopping by name matches the way the coroutine was started by name.
                StopCoroutine(nameof(StartLoadingProcess));

                cancelButton.GetComponent<UnityEngine.UI.Image>().DOFade(0, 0.2f).OnComplete(() => {

                    cancelButton.gameObject.SetActive(false);
                
                });

                // The label shrinks first, so the text change happens while it is hidden.
                opponetPlayerName.rectTransform.DOScale(0f, 0.1f).OnComplete(
                    () => {

                        opponetPlayerName.text = NMPhoton.Instance.GetOpponentPlayer().NickName;
                        opponetPlayerName.rectTransform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);

                        SoundManager.Instance.PlaySoundMusicOf(SoundName.MatchFound);
                    });
            }
        }
    }

    IEnumerator StartLoadingProcess()
    {
        int idx = 0;
        while (true)
        {
            // The index wraps 0,1,2,3,0 at 0.5 s steps, so one full cycle takes 2 s.
            idx %= messages.Length;
            opponetPlayerName.text = messages[idx];
            idx++;
            yield return new WaitForSeconds(0.5f);
        }
    }
}
