/*
 * Checks Grid's bookkeeping without running a frame: a mark updates both the byte grid data (0
 * empty, 1 circle, 2 cross) and the list of empty squares. It also checks that CreateGrid resets
 * them and that incoming data redraws them. Board rebuilds a fresh scene for each test.
 */
using UnityEngine;
using Xunit;

public class GridTests
{
    /// <summary>
    /// The board as scene Game holds it, beside its GameManagerTTT, with no frame run yet.
    /// </summary>
    static Grid Board()
    {
        Engine.Reset();
        new GameObject("GameManagerTTT").AddComponent<GameManagerTTT>();
        Grid grid = Scenes.Grid();
        grid.CreateGrid();
        return grid;
    }

    [Fact]
    public void AMarkShowsInTheGridDataAndLeavesTheEmptySquares()
    {
        Grid grid = Board();
        Assert.Equal(9, grid.arrEmpatySquare.Count);

        grid.arraySqaures[4].UpdateSpriteTo(SquareState.circle, null);

        Assert.Equal(new byte[] { 0, 0, 0, 0, 1, 0, 0, 0, 0 }, grid.GetGridData());
        Assert.DoesNotContain(grid.arraySqaures[4], grid.arrEmpatySquare);
        Assert.Equal(8, grid.arrEmpatySquare.Count);

        // Creating the grid again clears every mark and refills the empty list.
        grid.CreateGrid();
        Assert.Equal(9, grid.arrEmpatySquare.Count);
        Assert.Equal(new byte[9], grid.GetGridData());
    }

    [Fact]
    public void AnotherClientsMarksShowFromItsData()
    {
        Grid grid = Board();

        grid.UpdatGridData(new byte[] { 2, 0, 0, 0, 1, 0, 0, 0, 0 });

        Assert.Equal(SquareState.cross, grid.arraySqaures[0].squareState);
        Assert.Equal("cross", grid.arraySqaures[0].GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(SquareState.circle, grid.arraySqaures[4].squareState);
        // Two marked squares of nine leave seven empty.
        Assert.Equal(7, grid.arrEmpatySquare.Count);
    }
}
