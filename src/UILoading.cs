/*
 * Loading screen that cycles "Loading" with zero to three dots every half second behind a blocking
 * panel until HideLoadingScreen is called. The hide callback is kept in a static field and run
 * from Update once the panel's hide animation has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class UILoading : UIScreen
{
    #region EditorScreen
    public UIScreen blockPanel;

    public TextMeshProUGUI loadingText;
    #endregion

    #region FunctionDefine

    /// <summary>
    /// Cycled by StartLoadingProcess, one entry every 0.5 s.
    /// </summary>
    private string[] messages = { "Loading", "Loading.", "Loading..", "Loading..." };

    public delegate void UILVoid();
    /// <summary>
    /// Assigned rather than added to in HideLoadingScreen, so only the most recent callback runs.
    /// </summary>
    public static UILVoid OnHideLoadingScreen;

    private bool hideLS = false;

    public void ShowLoadingScreen()
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.LoadingMenu);
        StartCoroutine("StartLoadingProcess");
        blockPanel.ShowScreen();
    }

    /// <summary>
    /// Runs the stored callback one frame after the hide animation sets hideLS, and clears the flag
    /// first so the callback runs once per hide.
    /// </summary>
    private void Update()
    {
        if (hideLS)
        {
            hideLS = false;

            if (OnHideLoadingScreen != null)
            {
                OnHideLoadingScreen();
            }
        }
    }

    public void HideLoadingScreen(UILVoid callback)
    {
        EscapeButtonManager.Instance.OpenMenu(MenuType.MainMenu);

        OnHideLoadingScreen = callback;
        // Stops the dot animation by the same name string used in StartCoroutine; the two strings
        // must match.
        this.StopCoroutine("StartLoadingProcess");
        blockPanel.HideOutScreen(() =>
        {
            hideLS = true;
        });
    }

    IEnumerator StartLoadingProcess()
    {
        // The index wraps with modulo, so idx runs 0, 1, 2, 3, 0 and the text never leaves the
        // array.
        int idx = 0;
        while (true)
        {
            idx %= messages.Length;
            loadingText.text = messages[idx];
            idx++;
            yield return new WaitForSeconds(0.5f);
        }
    }
    #endregion
}
