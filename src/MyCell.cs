using UnityEngine;
using TMPro;

namespace ReuseScroller
{
    /// <summary>
    /// One row of the leaderboard: rank, name and wins.
    /// </summary>
    public class MyCell : MonoBehaviour
    {
        public TextMeshProUGUI textRank, textName, textWins;

        public void UpdateContent(MyPlayerDetails details)
        {
            textRank.text = details.rank;
            textName.text = details.name;
            textWins.text = details.wins;
        }
    }
}
