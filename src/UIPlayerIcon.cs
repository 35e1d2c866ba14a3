/*
 * Shows one player's name and win count, and marks whether that player is active by fading the
 * name's alpha.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;

public class UIPlayerIcon : MonoBehaviour
{
    public TextMeshProUGUI textPlayerName, textPlayerWinCount;

    Grid _grid;
    public Grid grid {
        get{
            // Searches the scene only while no Grid is cached; once one is found, that reference
            // is reused.
            if(_grid == null)
            {
                _grid = FindObjectOfType<Grid>();
            }
            return _grid;
        }
    }

    public void UpdatePlayerData(string textName, SquareState state, int playerWinCount)
    {
        textPlayerWinCount.text = string.Format("Win:{0}", playerWinCount);
        textPlayerName.text = textName;
        // Every data refresh leaves the name dimmed until HighLightThePlayer is called.
        DeemThePlayer();
    }

    public void HighLightThePlayer()
    {
        textPlayerName.DOFade(1, 0.2f);
    }

    public void DeemThePlayer()
    {
        textPlayerName.DOFade(0.9f, 0.2f);
    }
}
