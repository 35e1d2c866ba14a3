using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A black full-screen image that covers the change of screens.
/// </summary>
public class UIScreenBlend : MonoBehaviour
{
    public static UIScreenBlend Instance;

    public Image blendImage;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Dark at once, then fades out.
    /// </summary>
    public void DarkInInsta()
    {
        blendImage.DOKill();
        blendImage.gameObject.SetActive(true);
        blendImage.DOFade(1, 0);
        FadeOut();
    }

    /// <summary>
    /// Fades to dark, runs the callback while the screen is covered, then fades out.
    /// </summary>
    public void DarkInOut(UIScreen.UIVoid callback)
    {
        blendImage.DOKill();
        blendImage.gameObject.SetActive(true);
        blendImage.DOFade(1, 0.2f).OnComplete(() =>
        {
            if (callback != null)
                callback();

            FadeOut();
        });
    }

    void FadeOut()
    {
        blendImage.DOFade(0, 0.3f).OnComplete(() =>
        {
            blendImage.gameObject.SetActive(false);
        });
    }
}
