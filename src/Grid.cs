using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The 3x3 board. Squares are made from the prefab on first use and indexed row by row, 0 to 8.
/// </summary>
public class Grid : MonoBehaviour
{
    [System.Serializable]
    public class SquareProperty
    {
        public Sprite squarSprite;
        public Color squareColour;
    }

    // Ordered as SquareState: empty, circle, cross.
    public SquareProperty[] sqaureProperty;
    public Square squarePrefab;
    public float squareSpacing = 1.7f;

    [HideInInspector]
    public List<Square> arraySqaures = new List<Square>();
    [HideInInspector]
    public List<Square> arrEmpatySquare = new List<Square>();

    /// <summary>
    /// Makes the squares when there are none yet; every call resets them all to empty.
    /// </summary>
    public void CreateGrid()
    {
        if (arraySqaures.Count == 0)
        {
            for (int i = 0; i < 9; i++)
            {
                Square square = Instantiate(squarePrefab, transform);
                square.Index = i;
                square.transform.localPosition = new Vector3((i % 3 - 1) * squareSpacing, (1 - i / 3) * squareSpacing, 0);
                square.gameObject.SetActive(true);
                square.SetLocalScale(squarePrefab.transform.localScale);
                arraySqaures.Add(square);
            }
        }

        arrEmpatySquare.Clear();
        foreach (Square square in arraySqaures)
        {
            square.UpdateSpriteTo(SquareState.empaty, null);
            arrEmpatySquare.Add(square);
        }
    }

    public byte[] GetGridData()
    {
        byte[] data = new byte[arraySqaures.Count];
        for (int i = 0; i < arraySqaures.Count; i++)
        {
            data[i] = (byte)arraySqaures[i].squareState;
        }
        return data;
    }

    /// <summary>
    /// Shows each square whose state differs from the data, e.g. the opponent's last move.
    /// </summary>
    public void UpdatGridData(byte[] data)
    {
        for (int i = 0; i < arraySqaures.Count && i < data.Length; i++)
        {
            if ((byte)arraySqaures[i].squareState != data[i])
            {
                arraySqaures[i].UpdateSpriteTo((SquareState)data[i], null, true);
            }
        }
    }
}
