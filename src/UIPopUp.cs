using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A popup: a dark background panel with a panel on it. ShowPopUpMenu/HidePopUpMenu open and close
/// the whole popup; ShowPopUp/HidePopUp switch the panel only, to swap panels inside one popup.
/// </summary>
public class UIPopUp : UIScreen
{
    public Image backroundPanel;
    public RectTransform popuop;

    #region FunctionDefine

    public virtual void ShowPopUpMenu(float backgroundFade = 1, UIVoid callback = null)
    {
        gameObject.SetActive(true);

        backroundPanel.DOKill();
        backroundPanel.DOFade(0, 0);
        backroundPanel.DOFade(backgroundFade, 0.1f);

        ShowPopUp(callback);
    }

    public void HidePopUpMenu(UIVoid callback = null)
    {
        backroundPanel.DOKill();
        backroundPanel.DOFade(0, 0.2f);

        HidePopUp(() =>
        {
            gameObject.SetActive(false);

            if (callback != null)
                callback();
        });
    }

    public void ShowPopUp(UIVoid callback = null)
    {
        gameObject.SetActive(true);
        popuop.DOKill();
        popuop.gameObject.SetActive(true);
        popuop.DOScale(Vector3.zero, 0);
        popuop.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            if (callback != null)
                callback();
        });
    }

    public void HidePopUp(UIVoid callback = null)
    {
        popuop.DOKill();
        popuop.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack).OnComplete(() =>
        {
            popuop.gameObject.SetActive(false);

            if (callback != null)
                callback();
        });
    }
    #endregion
}
