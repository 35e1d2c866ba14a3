using UnityEngine;
using DG.Tweening;

/// <summary>
/// A full screen of the UI: shown by activating it, hidden by scaling it out and deactivating it.
/// </summary>
public class UIScreen : MonoBehaviour
{
    public delegate void UIVoid();

    #region FunctionDefine

    public void ShowScreen(bool instant = false)
    {
        transform.DOKill();
        gameObject.SetActive(true);

        if (instant)
        {
            transform.DOScale(1f, 0);
        }
        else
        {
            transform.DOScale(0.9f, 0);
            transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
        }
    }

    public void HideScreen(UIVoid callback = null)
    {
        transform.DOKill();
        transform.DOScale(0.9f, 0.2f).OnComplete(() =>
        {
            gameObject.SetActive(false);
            transform.DOScale(1f, 0);

            if (callback != null)
                callback();
        });
    }

    public void HideOutScreen(UIVoid callback = null)
    {
        // An inactive screen is already out; only the callback is left to run.
        if (!gameObject.activeSelf)
        {
            if (callback != null)
                callback();
            return;
        }

        transform.DOKill();
        transform.DOScale(0f, 0.2f).SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);
            transform.DOScale(1f, 0);

            if (callback != null)
                callback();
        });
    }
    #endregion
}
