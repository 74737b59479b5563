/*
 * Represents one slot on the hex board; it holds a BoardHex and accepts drops of a dragged tile. A
 * drop swaps tiles: this cell's own tile goes back to the cell the dragged tile came from, and the
 * dragged tile is reparented here. Both tiles and their neighbours then refresh their edge
 * highlights, and the whole board is checked for a finish. The static BoardHex.draggingHex carries
 * the dragged tile from BoardHex.OnBeginDrag to this cell, and SetParentForAnotherHex clears it
 * once the tile is placed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BoardCell : MonoBehaviour, IDropHandler
{
    public Image background;

    /// <summary>
    /// Adjacent cells keyed by direction, which BoardHex reads to compare edge colours.
    /// BoardHex.CheckHighLight copes with a missing key or a null value.
    /// </summary>
    public Dictionary<LineDirectionType, BoardCell> neighbours = new Dictionary<LineDirectionType, BoardCell>();
    public BoardHex boardHex;
    public CellInfo cellInfo;

    public int cellColumn;
    public int cellRow;

    public int cellIndex;    

    public void Init(CellInfo ci)
    {
        cellInfo = ci;
        // A null CellInfo marks a hole in the board: the cell image is hidden and its tile
        // deactivated.
        if (ci != null)
        {
            boardHex.initHex(ci);
        }
        else
        {
            background.enabled = false;
            boardHex.gameObject.SetActive(false);
        }
    }

    public bool isSolved() {
        // Cells with no tile data, or with an empty tile, count as solved so that holes never
        // block a finish.
        if (boardHex.cellInfo == null) {
            return true;
        }

        if (boardHex.cellInfo.hexInfo == null) {
            return true;
        }

        return boardHex.CheckCellSolved();
    }

    public void OnDrop(PointerEventData eventData)
    {
        // With && binding tighter than ||, this reads as (tile present and either empty or fixed)
        // or hint mode, so every drop is refused while hint mode is on.
        if(CheckFixedOrHint())
        {
            return;
        }
        
        if (BoardHex.draggingHex != null) 
        {
            if (CheckForRotateNoMove()) return;
            // Order matters here. This step reads the dragged tile's old parent, so it must run
            // before SetParentForAnotherHex moves the dragged tile here and clears draggingHex.
            CheckAndSetParentForCurHex();
            SetParentForAnotherHex();
        }

        if(Singleton<GameBoard>.inst.CheckForFinish())
        {
            Singleton<GameView>.inst.FinishGame();
        }
    }

    private bool CheckFixedOrHint()
    {
        return boardHex != null
            && (boardHex.cellInfo == null || boardHex.cellInfo.hexInfo != null && boardHex.cellInfo.hexInfo.@fixed == true) 
               || Singleton<GameView>.inst.hintMode;
    }

    private bool CheckForRotateNoMove()
    {
        return boardHex != null 
               && boardHex.cellInfo.hexInfo != null 
               && boardHex.cellInfo.hexInfo.rotationType == RotationType.RotateNoMove;
    }

    private void CheckAndSetParentForCurHex()
    {
        //Get from cur hex and assign as it's own
        if (boardHex != null) 
        {
            Debug.Log("CATCH FOR EX 1");
            Debug.Log("Dragging is null = " + (BoardHex.draggingHex == null));
            Debug.Log("Transform is null = " + (BoardHex.draggingHex.transform == null));
            Debug.Log("Parent is null = " + (BoardHex.draggingHex.transform.parent == null));
            // Dragging changes only the position, so the parent is still the cell the dragged tile
            // started from.
            var parent = BoardHex.draggingHex.transform.parent;
            var bc = parent.GetComponent<BoardCell>();
            Debug.Log("bc is null = " + (bc == null));
            if (bc.boardHex == null)
            {
                return;
            }
            Debug.Log("CATCH FOR EX 2");
            boardHex.background.rectTransform.SetParent(BoardHex.draggingHex.background.rectTransform.parent);
            BoardHex.draggingHex.transform.parent.GetComponent<BoardCell>().boardHex = boardHex;
            boardHex.transform.localPosition = Vector3.zero;

            boardHex.CheckHighLight();
            boardHex.CheckNeighboursHighLight();
            boardHex.highlight.enabled = false;
        }
    }

    private void SetParentForAnotherHex()
    {
        // Reparenting to this cell's background and zeroing the local position snaps the dropped
        // tile to the cell centre.
        BoardHex.draggingHex.background.rectTransform.SetParent(background.rectTransform);
        boardHex = BoardHex.draggingHex;
        boardHex.transform.localPosition = Vector3.zero;
        BoardHex.draggingHex = null;
        boardHex.CheckHighLight();
        boardHex.CheckNeighboursHighLight();
    }
}
