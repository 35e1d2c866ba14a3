using UnityEngine;
using DG.Tweening;

/// <summary>
/// Warning shown when a player touches the grid while it is the opponent's turn.
/// </summary>
public class UIWaitYoutTurn : MonoBehaviour
{
    public float showTime = 1.5f;

    public void ShowWarning()
    {
        CancelInvoke("HideWarning");
        gameObject.SetActive(true);
        transform.DOScale(0.8f, 0);
        transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
        Invoke("HideWarning", showTime);
    }

    public void HideWarning()
    {
        CancelInvoke("HideWarning");
        gameObject.SetActive(false);
    }
}
