/*
 * Builds a hexagon-shaped board of cell sockets for a level, links each cell to its neighbours,
 * and reports whether all cells are solved or serializes their state to JSON. InitBoard runs the
 * sequence: destroy the old cells, adjust the board size for the level's rotation, create cells
 * column by column, fill them from level data, wire neighbours, refresh highlights, then rotate
 * the container. Every flat view of boardCells (cellIndex, FillByLevel, GetBoardCell,
 * GetSerializedGameState) walks columns left to right and rows in increasing order, so one index
 * names the same cell everywhere.
 */
using JsonFx.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameBoard : Singleton<GameBoard> {
    /// <summary>
    /// Indexed [column][row]; columns differ in length.
    /// </summary>
    private List<List<BoardCell>> boardCells = new List<List<BoardCell>> ();

    public GameObject CellSocketPrefab;
    public Image background;
    public GameObject cellsContainer;
    public RectTransform cellsContainerBackground;

    /// <summary>
    /// Stays 1 unless Awake shrinks the board, and the scale computed there is always below 1, so
    /// ResizeIfRotated only acts on boards Awake left unscaled.
    /// </summary>
    public float sizeMultipler = 1;

    /// <summary>
    /// ResizeIfRotated compares against this, rounded to whole units, to tell whether the 0.9
    /// rotation shrink is currently applied.
    /// </summary>
    private float initSizeDeltaMagn;

    private const float ROT_MULT = 0.9f;

    private bool awaked;

    public bool isDragging;

    public void Awake () {

        // A board taller than 70% of the game view is scaled to 65% of that height: view 1000 and
        // board 800 give 650 / 800 = 0.8125. The awaked flag stops a repeated call from scaling
        // again.
        if (Singleton<GameView>.inst.background.GetHeight () * 0.7f < background.rectTransform.GetHeight ()) {

            if (!awaked) {

                sizeMultipler = Singleton<GameView>.inst.background.GetHeight () * 0.65f / background.rectTransform.GetHeight ();
                background.rectTransform.sizeDelta *= sizeMultipler;
                cellsContainerBackground.sizeDelta *= sizeMultipler;
            }
        
        }

        initSizeDeltaMagn = background.rectTransform.sizeDelta.magnitude;

        awaked = true;
    }
    public void InitBoard (LevelInfo levelInfo) {

        ClearBoard ();
		// Must precede cell creation, because CreateCellSocket sizes cells from the background
		// width that this step may change.
		ResizeIfRotated ();

        int side = GetBoardWidth (levelInfo.side);
        int cellIndex = 0;
        for (int col = 0; col < side; col++) {
            List<BoardCell> column = new List<BoardCell> ();

            // Side 3 gives 5 columns of heights 3, 4, 5, 4, 3, so 19 cells numbered column by
            // column.
            for (int row = 0; row < GetColumnHeigth (col, levelInfo.side); row++) {
                BoardCell cellObj = CreateCellSocket (col, row, levelInfo.side, levelInfo.rotation);
                cellObj.cellIndex = cellIndex++;
                column.Add (cellObj);
            }

            boardCells.Add (column);
        }

        // Reads levelInfo.startCellsInfo in cellIndex order, so it needs at least one entry per
        // cell.
        FillByLevel (levelInfo);
        FillNeighbours (levelInfo);

        CheckAllForHighlight ();

        cellsContainer.transform.localEulerAngles = new Vector3 (0, 0, levelInfo.rotation);
        // Odd multiples of 30 add 30 to the background's counter-rotation: rotation 90 gives -60,
        // while 120 gives -120.
        if (levelInfo.rotation % 30 == 0 && levelInfo.rotation % 60 != 0) {

            cellsContainerBackground.transform.localEulerAngles = new Vector3 (0, 0, -1 * levelInfo.rotation + 30);

        } else {

            cellsContainerBackground.transform.localEulerAngles = new Vector3 (0, 0, -1 * levelInfo.rotation);
        }

    }

    /// <summary>
    /// Takes the rotation from GameView's current level, so that level must be the one being built.
    /// Odd multiples of 30 shrink both backgrounds by 0.9 if they are at the reference size; other
    /// angles divide by 0.9 if they are not, e.g. a 1000 magnitude goes to 900 and later back to
    /// 1000.
    /// </summary>
    void ResizeIfRotated () {

        if (sizeMultipler >= 1) {

            if (Singleton<GameView>.inst.currentLevelInfo.rotation % 30 == 0 && Singleton<GameView>.inst.currentLevelInfo.rotation % 60 != 0) {

                if (Mathf.RoundToInt (initSizeDeltaMagn) == Mathf.RoundToInt (background.rectTransform.sizeDelta.magnitude)) {

                    background.rectTransform.sizeDelta *= ROT_MULT;
                    cellsContainerBackground.sizeDelta *= ROT_MULT;

                }

            } else {

                if (Mathf.RoundToInt (initSizeDeltaMagn) != Mathf.RoundToInt (background.rectTransform.sizeDelta.magnitude)) { // do resize (comparison int to int)

                    background.rectTransform.sizeDelta /= ROT_MULT;
                    cellsContainerBackground.sizeDelta /= ROT_MULT;
                }
            }
        }

    }

    void CheckAllForHighlight () {

        foreach (var column in boardCells) {
            foreach (var h in column) {
                if (h.boardHex != null) {
                    h.boardHex.CheckHighLight ();
                }
            }
        }
    }

    void ClearBoard () {
        foreach (var column in boardCells) {
            foreach (var h in column) {
                DestroyImmediate (h.gameObject);
            }
        }

        boardCells.Clear ();

        cellsContainer.transform.rotation = new Quaternion (0, 0, 0, 0);
        cellsContainerBackground.transform.rotation = new Quaternion (0, 0, 0, 0);
    }

    public void FillByLevel (LevelInfo levelInfo) {

        int cellInfoIndex = 0;
        foreach (var column in boardCells) {
            foreach (var h in column) {
                h.Init (levelInfo.startCellsInfo[cellInfoIndex]);
                cellInfoIndex++;
            }
        }
    }

    void FillNeighbours (LevelInfo levelInfo) {

        foreach (var column in boardCells) {
            foreach (var h in column) {
                h.neighbours[LineDirectionType.Top] = GetCell (h.cellColumn, h.cellRow + 1);
                h.neighbours[LineDirectionType.Bottom] = GetCell (h.cellColumn, h.cellRow - 1);

                // Up to the middle column (index side-1) the left column is one cell shorter and
                // sits half a cell higher, so its rows r and r-1 are the top-left and bottom-left
                // neighbours; past the middle it is taller and the indices shift up by one. The
                // right side switches one column earlier in the same way.
                if (h.cellColumn <= levelInfo.side - 1) {
                    h.neighbours[LineDirectionType.TopLeft] = GetCell (h.cellColumn - 1, h.cellRow);
                    h.neighbours[LineDirectionType.BottomLeft] = GetCell (h.cellColumn - 1, h.cellRow - 1);
                } else {
                    h.neighbours[LineDirectionType.TopLeft] = GetCell (h.cellColumn - 1, h.cellRow + 1);
                    h.neighbours[LineDirectionType.BottomLeft] = GetCell (h.cellColumn - 1, h.cellRow);
                }

                if (h.cellColumn < levelInfo.side - 1) {
                    h.neighbours[LineDirectionType.BottomRight] = GetCell (h.cellColumn + 1, h.cellRow);
                    h.neighbours[LineDirectionType.TopRight] = GetCell (h.cellColumn + 1, h.cellRow + 1);
                } else {
                    h.neighbours[LineDirectionType.BottomRight] = GetCell (h.cellColumn + 1, h.cellRow - 1);
                    h.neighbours[LineDirectionType.TopRight] = GetCell (h.cellColumn + 1, h.cellRow);
                }
            }
        }
    }

    /// <summary>
    /// Any out-of-range index, including -1, becomes null, which leaves edge cells with empty
    /// neighbour slots.
    /// </summary>
    BoardCell GetCell (int cellColumn, int cellrow) {
        try {
            return boardCells[cellColumn][cellrow];
        } catch (System.Exception) {
            return null;
        }
    }

    BoardCell CreateCellSocket (int col, int row, int side, float rotation) {

        BoardCell cell = Instantiate (CellSocketPrefab).GetComponent<BoardCell> ();

        cell.cellRow = row;
        cell.cellColumn = col;
        cell.background.rectTransform.SetParent (cellsContainer.transform);
        cell.background.rectTransform.localScale = Vector3.one;

        int boardWidth = GetBoardWidth (side);
        float deltaSpaceBetweenCells = background.rectTransform.rect.width * 0.1f;

        // Neighbouring hex columns overlap by a quarter width, so n columns span about 0.75n
        // widths: a 1000-wide board with side 3 gives (1000 - 100) / (5 * 0.75 + 0.3) ≈ 222.
        float cellWidth = (background.rectTransform.rect.width - deltaSpaceBetweenCells) / (boardWidth * 0.75f + 0.3f);
        float cellHeight = cellWidth * (cell.background.sprite.textureRect.height / cell.background.sprite.textureRect.width);
        cell.background.rectTransform.sizeDelta = new Vector2 (cellWidth, cellHeight);

        Vector2 startAnchoredPos = new Vector2 (background.rectTransform.rect.xMin + cellWidth * 0.5f + deltaSpaceBetweenCells / 1.7f, background.rectTransform.rect.yMin - (side - 2) * cellHeight * 0.5f - deltaSpaceBetweenCells * 2 - 1.2f * boardWidth);

        cell.background.rectTransform.localScale = Vector3.one;
        // Each column steps 0.75 widths right; shorter columns rise half a cell per missing cell
        // so they center on the middle one: with side 3, column 0 starts 3.5 heights up, column 2
        // at 2.5.
        cell.background.rectTransform.anchoredPosition = startAnchoredPos + new Vector2 (cellWidth * col * 0.75f, cellHeight * row + cellHeight * (boardWidth - GetColumnHeigth (col, side) / 2f));

        cell.boardHex.SetRotation (rotation);

        return cell;
    }

    int GetBoardWidth (int side) {
        return side * 2 - 1;
    }

    /// <summary>
    /// Starts at side-1, adds 1 per column until it reaches the board width at the middle, then
    /// subtracts 1.
    /// </summary>
    int GetColumnHeigth (int col, int side) {

        int boardWidth = GetBoardWidth (side);
        int height = (side - 1);
        int delta = 1;
        for (int i = 0; i <= col; i++) {
            height += delta;
            if (height == boardWidth)
                delta = -1;
        }
        return height;
    }

    /// <summary>
    /// An empty board counts as finished.
    /// </summary>
    public bool CheckForFinish () {

        foreach (List<BoardCell> column in boardCells) {
            foreach (BoardCell h in column) {
                if (h.isSolved () == false)
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Same column-major order as cellIndex, so index equals cellIndex; an out-of-range index
    /// throws.
    /// </summary>
    public BoardCell GetBoardCell (int index) {

        List<BoardCell> list = new List<BoardCell> ();

        foreach (List<BoardCell> column in boardCells) {
            foreach (BoardCell h in column) {
                list.Add (h);
            }

        }

        return list[index];
    }

    public string GetSerializedGameState () {

        List<BoardCell> list = new List<BoardCell> ();

        foreach (var column in boardCells) {
            foreach (BoardCell h in column) {
                list.Add (h);
            }
        }

        List<CellInfo> cellinfos = new List<CellInfo> ();

        // One entry per cell in cellIndex order: null without cellInfo, a CellInfo with null
        // hexInfo without boardHex, otherwise the hex's own cellInfo.
        foreach (BoardCell cell in list) {

            if (cell.cellInfo == null)
                cellinfos.Add (null);
            else {

                if (cell.boardHex == null) {
                    cellinfos.Add (new CellInfo {
                        hexInfo = null
                    });
                } else
                    cellinfos.Add (cell.boardHex.cellInfo);
            }
        }

        return JsonWriter.Serialize (cellinfos);
    }
}
