using System.Collections.Generic;

public class LevelInfo
{
	public string fileName;

	public int side;

	public int rotation;

	/// <summary>
	/// Start and solution layouts are compared cell by cell through CellInfo.IsMatchInfo.
	/// </summary>
	public List<CellInfo> startCellsInfo;

	public List<CellInfo> solutionCellsInfo;

    // Количество ходов на 2 звезды.
    public int twoStarsMovesCount;

    // Количество ходов на 3 звезды.
    public int threeStarsMovesCount;

}
