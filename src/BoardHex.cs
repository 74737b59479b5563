/*
 * Draws one hex tile with coloured edge lines and handles the player's input on it. A click or a
 * held touch rotates the tile 60 degrees, a drag moves it to another BoardCell, and in hint mode a
 * click applies an automatic fix. Edge images and sprites are looked up by reflection from enum
 * names, so field names act as part of the data format. After each change the tile recomputes
 * which edges match its neighbours' colours, refreshes those neighbours, and tests the board for a
 * finish. The static draggingHex and the iAmRotating flag are the state that gates drags and
 * rotations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Reflection;

public class BoardHex : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public Image background;

    public CellInfo cellInfo;

    //Backgrounds
    public Sprite backgroundEmpty;
    /// <summary>
    /// Background sprites are chosen in initHex from the fixed flag and the RotationType, and the
    /// hint paths swap in the freeze variants when they lock a tile.
    /// </summary>
    public Sprite backgroundNormal;
    public Sprite backgroundFreeze;
    public Sprite backgroundRotate;
    public Sprite backgroundRotateFreeze;
    public Sprite backgroundRotateHalfFreeze;

    //Sprites Colors: with light versions
    public Sprite Blue;
    /// <summary>
    /// Colour sprites are found by name: a LineColorType name gives the base sprite, and the same
    /// name plus "Light" gives the sprite shown when an edge matches its neighbour.
    /// </summary>
    public Sprite BlueLight;

    public Sprite Red;
    public Sprite RedLight;

    public Sprite Green;
    public Sprite GreenLight;

    public Sprite Yellow;
    public Sprite YellowLight;

    public Sprite Orange;
    public Sprite OrangeLight;

    public Sprite Purpur;
    public Sprite PurpurLight;

    public Sprite Black;
    public Sprite BlackLight;

    //Transparent Colors
    public Sprite Transparent;
    /// <summary>
    /// CheckHighLight looks these up as "Transparent" plus the neighbour's colour name and falls
    /// back to plain Transparent when no field has that name.
    /// </summary>
    public Sprite TransparentBlack;
    public Sprite TransparentRed;
    public Sprite TransparentYellow;
    public Sprite TransparentGreen;
    public Sprite TransparentBlue;
    public Sprite TransparentOrange;
    public Sprite TransparentPurpur;
    
    //Sprites positions
    public Image Top;
    /// <summary>
    /// The six edge images must be named exactly like the LineDirectionType values, because
    /// ClearLines, SetupLines and CheckHighLight fetch them by those names. ClearLines also expects
    /// each one to have a child Image as its first child.
    /// </summary>
    public Image Bottom;
    public Image TopRight;
    public Image TopLeft;
    public Image BottomLeft;
    public Image BottomRight;
    /// <summary>
    /// Shown on a tile while another tile is dragged over it. initHex sizes it 5% larger than the
    /// background.
    /// </summary>
    public Image highlight;


    /// <summary>
    /// Set by RotateToAngle. It is cleared 0.15 s after a tweened turn finishes, or straight away
    /// for an instant turn. OnClick and OnPointerDown ignore input while it is set.
    /// </summary>
    private bool iAmRotating = false;

    /// <summary>
    /// Tween length in seconds. The finish callback is scheduled 0.025 s earlier than this.
    /// </summary>
    private const float HEX_ROTATION_SPEED = 0.25f;
    
    /// <summary>
    /// Static, so one dragged tile exists at a time across all tiles. OnBeginDrag sets it and
    /// BoardCell clears it after placing the tile.
    /// </summary>
    public static BoardHex draggingHex;

    public Vector3 StartDragPosition;
    /// <summary>
    /// OnEndDrag compares the current parent with this value: if the parent is unchanged, no cell
    /// accepted the drop, and the tile snaps back to StartDragPosition.
    /// </summary>
    public Transform StartDragParent;

    //Inits all the sprites of hex and color for it. Use CellInfo and HexInfo.
    public void initHex(CellInfo ci)
    {
        // Lines are hidden first so a reused tile doesn't keep edges from its previous data.
        ClearLines();
        cellInfo = ci;

        highlight.enabled = false;
        highlight.rectTransform.sizeDelta = background.rectTransform.GetSize() * 1.05f;
        if (cellInfo != null)
        {
            if (cellInfo.hexInfo == null)
            {
                background.sprite = backgroundEmpty;
                // Alpha 0 makes an empty tile invisible while the Image component stays enabled.
                background.color = new Color(255, 255, 255, 0);
                return;
            }
            if (cellInfo.hexInfo.@fixed == true)
            {
                if (cellInfo.hexInfo.rotationType != RotationType.NoRotate)
                {
                    background.sprite = backgroundRotateFreeze;
                }
                else
                {
                    background.sprite = backgroundFreeze;
                }
                // A fixed tile stops catching raycasts, so pointer and drag events no longer land
                // on it.
                GetComponent<CanvasGroup>().blocksRaycasts = false;
            }
            else
            {
                //if lock rotation
                switch (cellInfo.hexInfo.rotationType)
                {
                    case RotationType.NoRotate:
                        background.sprite = backgroundNormal;
                        break;

                    case RotationType.RotateAndMove:
                        background.sprite = backgroundRotate;
                        break;

                    case RotationType.RotateNoMove:
                        background.sprite = backgroundRotateHalfFreeze;
                        break;
                }
            }

            // SetupLines draws the base colours and turns the lines to the stored rotation before
            // the neighbour matching runs.
            SetupLines();
            CheckHighLight();
        }
        else {
            background.enabled = false;
        }
    }

    public void CheckHighLight() {

        // Returns early when the parent is not a BoardCell. This happens mid-swap, when
        // SwitchHexes has parented the tile to the view background.
        BoardCell cell = transform.parent.GetComponent<BoardCell>();
        if (cellInfo == null || cell == null)
        {
            return;
        }

        if (cellInfo.hexInfo == null || cellInfo.educationFake == true)
        {
            return;
        }

        foreach (KeyValuePair<LineDirectionType, LineColorType> lc in cellInfo.hexInfo.lineColors)
        {

            // Each key and value in lineColors must name an existing field. Otherwise
            // getFieldByType returns null and the assignment below fails.
            Image line = getFieldByType<Image>(lc.Key.ToString());
            Sprite sprite = getFieldByType<Sprite>(lc.Value.ToString());
            // The edge is reset to its base colour first, so a match that no longer holds loses
            // its light sprite.
            line.sprite = sprite;

            LineDirectionType lineDirectionToCheck = lc.Key;
            // For rotating tiles the stored edge direction is mapped to the board direction it
            // currently faces, and that direction picks the neighbour. Fixed-orientation tiles use
            // the key as it is.
            if (cellInfo.hexInfo.rotationType != RotationType.NoRotate)
            {
                lineDirectionToCheck = cellInfo.hexInfo.GetRotatedDirection(lc.Key);
            }

            if (cell.neighbours.ContainsKey(lineDirectionToCheck))
            {
                if (cell.neighbours[lineDirectionToCheck] != null
                    && cell.neighbours[lineDirectionToCheck].boardHex.cellInfo != null
                    && cell.neighbours[lineDirectionToCheck].boardHex.cellInfo.hexInfo != null)
                {
                    if (lc.Value != LineColorType.Transparent)
                    {
                        // The neighbour's HexInfo.ColorFor is asked for the same direction value.
                        // Equal colours, or a transparent neighbour edge, count as a match. For
                        // example, a Red edge next to a neighbour reporting Red switches to
                        // RedLight.
                        if ((cell.neighbours[lineDirectionToCheck].boardHex.cellInfo.hexInfo.ColorFor(lineDirectionToCheck) == lc.Value ||
                            cell.neighbours[lineDirectionToCheck].boardHex.cellInfo.hexInfo.ColorFor(lineDirectionToCheck) == LineColorType.Transparent))
                        {
                            //Match, choosing light version of line
                            sprite = getFieldByType<Sprite>(lc.Value.ToString() + "Light");
                            line.enabled = true;
                            line.sprite = sprite;
                        }
                    }

                    // A transparent edge facing a coloured neighbour takes on a transparent tint
                    // of that colour, such as TransparentGreen. It falls back to plain Transparent
                    // when no sprite with that name exists.
                    if (lc.Value == LineColorType.Transparent && cell.neighbours[lineDirectionToCheck].boardHex.cellInfo.hexInfo.ColorFor(lineDirectionToCheck) != LineColorType.Transparent)
                    { //transparent edge
                        if (lc.Value == LineColorType.Black)
                        {
                            sprite = Transparent;
                        }
                        else
                        {
                            sprite = getFieldByType<Sprite>("Transparent" + cell.neighbours[lineDirectionToCheck].boardHex.cellInfo.hexInfo.ColorFor(lineDirectionToCheck));
                        }

                        if (sprite == null)
                        {
                            sprite = Transparent;
                        }

                        line.enabled = true;
                        line.sprite = sprite;
                    }

                }
            }
        }
    }

    public bool CheckCellSolved()
    {
        // A tile outside a BoardCell (mid-swap) is never counted as solved.
        BoardCell cell = transform.parent.GetComponent<BoardCell>();
        if (cell == null)
        {
            return false;
        }

        // Tutorial placeholder tiles and empty tiles count as solved, so they never block a
        // finish.
        if (cellInfo == null || cellInfo.educationFake == true)
        {
            return true;
        }
        if(cellInfo.hexInfo == null)
        {
            return true;
        }
        foreach (KeyValuePair<LineDirectionType, LineColorType> lc in cellInfo.hexInfo.lineColors)
        {
            LineDirectionType lineDirectionToCheck = lc.Key;
            if (cellInfo.hexInfo.rotationType != RotationType.NoRotate)
            {
                lineDirectionToCheck = cellInfo.hexInfo.GetRotatedDirection(lc.Key);
            }
            // An edge that faces a null neighbour, or a neighbour with no tile, fails. Every
            // listed edge needs a real tile on the other side.
            if (cell.neighbours[lineDirectionToCheck] == null)
            {
                return false;
            }
            if (cell.neighbours[lineDirectionToCheck].boardHex.cellInfo == null
                || cell.neighbours[lineDirectionToCheck].boardHex.cellInfo.hexInfo == null)
            {
                return false;
            }

            // Two transparent edges facing each other fail.
            if (lc.Value == LineColorType.Transparent && cell.neighbours[lineDirectionToCheck].boardHex.cellInfo.hexInfo.ColorFor(lineDirectionToCheck) == LineColorType.Transparent)
            {
                return false;
            }
            // A mismatch fails unless the neighbour's edge is transparent, or this edge is
            // transparent and the neighbour's is not Black. For example, Red against Blue fails,
            // Transparent against Blue passes, Transparent against Black fails and Red against
            // Transparent passes.
            if((cell.neighbours[lineDirectionToCheck].boardHex.cellInfo.hexInfo.ColorFor(lineDirectionToCheck) != lc.Value
                && cell.neighbours[lineDirectionToCheck].boardHex.cellInfo.hexInfo.ColorFor(lineDirectionToCheck) != LineColorType.Transparent)
                && !(lc.Value == LineColorType.Transparent && cell.neighbours[lineDirectionToCheck].boardHex.cellInfo.hexInfo.ColorFor(lineDirectionToCheck) != LineColorType.Black))
            {
                return false;
            }
        }
        return true;
    }

    public void CheckNeighboursHighLight() {
        BoardCell cell = transform.parent.GetComponent<BoardCell>();

        if (cell == null)
        {
            return;
        }

        // The neighbours' highlight depends on this tile's edges, so they are refreshed after it
        // moves or turns.
        foreach (KeyValuePair<LineDirectionType, BoardCell> n in cell.neighbours)
        {
            if (n.Value != null && n.Value.boardHex != null)
            {
                n.Value.boardHex.CheckHighLight();
            }
        }
    }

    public void SetRotation(float rotVal)
    {
        float workingVal = rotVal;
        // An odd multiple of 30 is raised to the next multiple of 60: 90 becomes 120 and 30
        // becomes 60, while 60 or 45 stay as they are.
        if (rotVal % 30 == 0 && (rotVal % 60 != 0))
        {
            workingVal += 30f;
        }
        // The background turns by the negative angle and the lines by the positive one. The lines'
        // turn is added to their current angles, not set absolutely.
        background.transform.localEulerAngles = new Vector3(0f, 0f, -1 * workingVal);
        Vector3 newAngle = new Vector3(0f, 0f, workingVal);
        Top.transform.localEulerAngles += newAngle;
        Bottom.transform.localEulerAngles += newAngle;
        TopRight.transform.localEulerAngles += newAngle;
        TopLeft.transform.localEulerAngles += newAngle;
        BottomRight.transform.localEulerAngles += newAngle;
        BottomLeft.transform.localEulerAngles += newAngle;
    }

    private void SetupLines() {
        foreach (KeyValuePair<LineDirectionType, LineColorType> lc in cellInfo.hexInfo.lineColors)
        {
            Image line = getFieldByType<Image>(lc.Key.ToString());
            Sprite sprite = getFieldByType<Sprite>(lc.Value.ToString());
            line.enabled = true;
            line.sprite = sprite;
            // Each line is half the background's width and its full height.
            line.rectTransform.sizeDelta = new Vector2(background.rectTransform.GetWidth() / 2, background.rectTransform.GetHeight());
        }
        // The stored orientation is applied instantly, with no tween or sound. Because the turn is
        // instant, iAmRotating ends cleared as well.
        RotateToAngle(cellInfo.hexInfo.GetRotationAngle(), false);
    }

    private T getFieldByType<T>(String fieldName)
    {
        // Only public instance fields are found. A missing name yields default(T), which is null
        // for Image and Sprite. A field of another type makes the cast throw.
        FieldInfo fieldInfo = GetType().GetField(fieldName);
        if (fieldInfo != null)
        {
           return (T) fieldInfo.GetValue(this);
        }
        return default(T);
    }

    private void ClearLines() {
        foreach (string directionName in Enum.GetNames(typeof(LineDirectionType))) {
            Image line = getFieldByType<Image>(directionName);
	        if(line != null){
	            line.enabled = false;
	            // Also hides the line's first child image.
	            Image light = line.transform.GetChild(0).GetComponent<Image>();
	            light.enabled = false;
	        }
        }
    }

    private void SetTransparent(bool transparent)
    {
        if (transparent)
        {
            // The dragged tile fades to 40% opacity in 0.2 s and returns to full in 0.5 s on
            // release.
            background.CrossFadeAlpha(0.4f, 0.2f, false);
        }
        else
        {
            background.CrossFadeAlpha(1f, 0.5f, false);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Empty, non-rotating, fixed or already turning tiles ignore the press.
        if (cellInfo == null || cellInfo.hexInfo == null || cellInfo.hexInfo.rotationType == RotationType.NoRotate || iAmRotating || cellInfo.hexInfo.@fixed)
        {
            return;
        }

        // Started by name so that OnPointerUp and OnPointerExit can stop it with StopCoroutine by
        // the same name.
        StartCoroutine("OnTouchDown");
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        StopCoroutine("OnTouchDown");
    }

    private IEnumerator OnTouchDown()
    {
        // Loops while exactly one touch is held: every 0.5 s the tile turns one step. Mouse input
        // gives a touch count of 0, so the loop doesn't run on desktop.
        while (Input.touchCount == 1)
        {
            yield return new WaitForSeconds(0.5f);

            // The model is advanced first, then the lines turn -60 degrees on z to show the new
            // step.
            cellInfo.hexInfo.RotateNext();
            RotateToAngle(-60f);
        }
    }

    public void OnClick()
    {
        // Any click counts as the player's first turn, even one that changes nothing.
        Singleton<GameView>.inst.userMakedFirstTurn = true;

        // In hint mode a click applies a hint instead of rotating.
        if(Singleton<GameView>.inst.hintMode)
        {
            UseHint();
            return;
        }

        // Clicking a tutorial placeholder only closes the education panel.
        if (cellInfo != null && cellInfo.educationFake == true)
        {
            Singleton<GameView>.inst.educationPanel.Close();
            return;
        }

        if (cellInfo == null || cellInfo.hexInfo == null || cellInfo.hexInfo.rotationType == RotationType.NoRotate || iAmRotating || cellInfo.hexInfo.@fixed)
        {
            return;
        }

        cellInfo.hexInfo.RotateNext();
        RotateToAngle(-60f);
    }

    public void RotateToAngle(float angle, bool tween = true) {
        iAmRotating = true;

        // The array order has no effect on the result, since every line receives the same angle.
        Image[] lines = { Top, TopRight, BottomRight, Bottom, BottomLeft, TopLeft };
        if (tween)
        {
            foreach (Image line in lines)
            {
                // Each line tweens from its current rotation to that rotation plus angle, with a
                // cubic ease over HEX_ROTATION_SPEED.
                Vector3 lineNewAngle = line.transform.rotation.eulerAngles + new Vector3(0f, 0f, angle);
                LeanTween.rotate(line.gameObject, lineNewAngle, HEX_ROTATION_SPEED).setEase(LeanTweenType.easeInOutCubic);
            }
            // Highlights and the finish check run just before the tween ends.
            LeanTween.delayedCall(HEX_ROTATION_SPEED - 0.025f, OnHexRotationFinished);

            Singleton<AudioController>.inst.PlaySound (SoundType.HexDrag);
        }
        else {
            foreach (Image line in lines)
            {
                line.rectTransform.Rotate(0f, 0f, angle);
                // Without a tween the turn is complete at once, so the rotation lock is released
                // here.
                iAmRotating = false;
            }
        }
    }

    void OnHexRotationFinished()
    {
        CheckHighLight();
        CheckNeighboursHighLight();
        
        // The whole-board scan runs only when this cell is solved, because && stops early
        // otherwise.
        if (CheckCellSolved() && Singleton<GameBoard>.inst.CheckForFinish())
        {
            Singleton<GameView>.inst.FinishGame();
        }
        // Input stays locked 0.15 s longer after the turn so fast repeated taps can't stack
        // tweens.
        LeanTween.delayedCall(0.15f, () => { iAmRotating = false; });
    }

    public void UseHint()
    {
        if (TryUseHint())
        {
            // Charged only when TryUseHint actually changed something, since CheckSolution already
            // moves or fixes the tile.
            Singleton<PlayerProgressManager>.inst.UseOneHintAvailible();
            Singleton<PlayerProgressManager>.inst.RegisterHintUse(Singleton<GameView>.inst.currentLevel.title);
            Singleton<PlayerProgressManager>.inst.SaveCurrentUncompletedGame();

            Singleton<GameView>.inst.HintsCountTextUpdate();

            Singleton<AudioController>.inst.PlaySound(SoundType.HintUse);
        }
        // The hint button state is refreshed whether or not a hint was used.
        Singleton<GameView>.inst.HintBtnStateCheck();
    }

    private bool TryUseHint()
    {
        Debug.Log("CATCH FOR EX 1");
        BoardCell curCell = transform.parent.GetComponent<BoardCell>();
        Debug.Log("CATCH FOR EX 2");
        if (CheckForNull())
        {
            return false;
        }
        Debug.Log("CATCH FOR EX 3");
        if (cellInfo.hexInfo == null || cellInfo.hexInfo.@fixed)
        {
            return false;
        }
        Debug.Log("CATCH FOR EX 4");
        // The solution list is indexed by the cell's index, so its order must match the board
        // cells' cellIndex values.
        CellInfo cellSolutionInfo = Singleton<GameView>.inst.currentLevelInfo.solutionCellsInfo[curCell.cellIndex];
        Debug.Log("CATCH FOR EX 5");
        return CheckSolution(cellSolutionInfo);
    }

    private bool CheckSolution(CellInfo cellSolutionInfo)
    {
        // A RotateNoMove tile can only be fixed by turning it. It is turned to Top and locked, and
        // true is returned even when it already faced Top, so the hint is still charged.
        if (cellInfo.hexInfo.rotationType == RotationType.RotateNoMove)
        {
            RotateHex();
            return true;
        }

        return CheckSolutionMove(cellSolutionInfo);
    }

    private bool CheckSolutionMove(CellInfo cellSolutionInfo)
    {
        // A null solution entry means nothing belongs here, so no hint is used.
        if (cellSolutionInfo != null)
        {
            if (cellInfo.IsMatchInfo(cellSolutionInfo)) // Попали в нужное место (совпадение по гексу и расположению)
            {
                return CheckSolutionMoveMatched(cellSolutionInfo);
            }

            return CheckSolutionMoveNotMatched(cellSolutionInfo);
        }

        return false;
    }

    private bool CheckSolutionMoveMatched(CellInfo cellSolutionInfo)
    {
        // A matching tile that can rotate is turned to Top, and RotateAndMove tiles are also
        // moved. A non-rotating match is simply frozen where it stands.
        if (cellInfo.hexInfo.rotationType != RotationType.NoRotate)
        {  // юзер попал на свою плтику которую надо было вращать(но в месте пресечения)
            RotateHexAndPlace(cellSolutionInfo);
            return true;
        }

        // юзер попал на свою плтику которую НЕ выбирали для вращения (но в месте пресечения)
        background.sprite = backgroundFreeze;
        cellInfo.hexInfo.@fixed = true;
        return true;
    }

    private bool CheckSolutionMoveNotMatched(CellInfo cellSolutionInfo)
    {
        // Looks for a cell where this tile belongs and swaps into it. If no such cell exists, the
        // tile is frozen only when it already matches; otherwise false is returned and nothing is
        // charged.
        BoardCell toCell = FindCellToReplace();
        if (toCell == null)
        {
            if (cellInfo.IsMatchInfo(cellSolutionInfo))
            {
                background.sprite = backgroundFreeze;
                cellInfo.hexInfo.@fixed = true;
                return true;
            }

            Debug.Log("cell to swap not found");
            return false;
        }

        SwitchHexes(toCell);
        return true;
    }

    private bool CheckForNull()
    {
        return cellInfo == null || cellInfo.hexInfo == null;
    }

    private void RotateHex()
    {
        // The turn is the difference between the Top angle and the current angle, so the lines end
        // in the Top orientation. The model is set to Top to agree with them.
        RotateToAngle(cellInfo.hexInfo.GetRotationAngle (LineDirectionType.Top) - cellInfo.hexInfo.GetRotationAngle(), true);
        cellInfo.hexInfo.currentRotation = LineDirectionType.Top;
        CheckHighLight();
        CheckNeighboursHighLight();
        background.sprite = backgroundRotateFreeze;
        cellInfo.hexInfo.@fixed = true;
    }

    private void RotateHexAndPlace(CellInfo cellSolutionInfo)
    {
        RotateToAngle(cellInfo.hexInfo.GetRotationAngle(LineDirectionType.Top) - cellInfo.hexInfo.GetRotationAngle(), true);
        cellInfo.hexInfo.currentRotation = LineDirectionType.Top;
        if (cellInfo.hexInfo.rotationType == RotationType.RotateAndMove)
        {
            // IndexOf returns the first solution entry equal to cellSolutionInfo, and that index
            // picks the board cell to swap into.
            SwitchHexes(Singleton<GameBoard>.inst.GetBoardCell(Singleton<GameView>.inst.currentLevelInfo.solutionCellsInfo.IndexOf(cellSolutionInfo)));
        }
        else
        {
            CheckHighLight();
            CheckNeighboursHighLight();
        }
        background.sprite = backgroundRotateFreeze;
        cellInfo.hexInfo.@fixed = true;
    }

    private BoardCell FindCellToReplace()
    {
        // Scans the solution in order and returns the first cell whose solution this tile matches
        // and whose current tile does not match it. Null entries are holes and are skipped.
        foreach (CellInfo solutionInfo in Singleton<GameView>.inst.currentLevelInfo.solutionCellsInfo)
        {
            if (solutionInfo == null)
            {
                continue;
            }

            if (!(cellInfo.IsMatchInfo(solutionInfo))) continue;
            BoardCell toCell = Singleton<GameBoard>.inst.GetBoardCell(Singleton<GameView>.inst.currentLevelInfo.solutionCellsInfo.IndexOf(solutionInfo));
            // Найдем первую попавшуюся плитку такую что при смене строки в стрелочками совподет с этой плиткой но клеточка в которой будет это тожен совпадать... ТО есть производим смену
            if (!(toCell.boardHex.cellInfo.IsMatchInfo(solutionInfo)))
            {
                return toCell;
            }
        }
        return null;
    }

    private void SwitchHexes(BoardCell toCell)
    {
        BoardCell currentCell = transform.parent.GetComponent<BoardCell>();

        // Both tiles are parented to the view background so they can move freely between cells
        // during the tween.
        background.rectTransform.SetParent(Singleton<GameView>.inst.background.transform);
        toCell.boardHex.background.rectTransform.SetParent(Singleton<GameView>.inst.background.transform);

        toCell.background.rectTransform.SetAsLastSibling();
        currentCell.background.rectTransform.SetAsLastSibling();
        
        // The cell references are swapped at once, before the animation, so the board model
        // already shows the new placement.
        currentCell.boardHex = toCell.boardHex;
        toCell.boardHex = this;

        // Each tile moves over 1 s to the position of its new cell.
        LeanTween.move(toCell.boardHex.gameObject, toCell.background.rectTransform.position, 1);
        LeanTween.move(currentCell.boardHex.gameObject, currentCell.background.rectTransform.position, 1);
        // After 1 s the tiles become children of their new cells again. Their parents must be
        // BoardCells before the highlight and solved checks can work.
        LeanTween.delayedCall(1, () =>
        {
            background.rectTransform.SetParent(toCell.transform);
            currentCell.boardHex.background.rectTransform.SetParent(currentCell.transform);
        });
        // This runs 0.1 s after the reparenting so CheckHighLight finds a BoardCell parent. Here
        // toCell.boardHex is this tile; only the moved tile is frozen, and the tile it displaced
        // stays free.
        LeanTween.delayedCall(1.1f, () =>
        {
            CheckHighLight();
            currentCell.boardHex.CheckHighLight();
            currentCell.boardHex.CheckNeighboursHighLight();

            if (toCell.boardHex.cellInfo.hexInfo.rotationType == RotationType.NoRotate)
            {

                toCell.boardHex.background.sprite = backgroundFreeze;
                toCell.boardHex.cellInfo.hexInfo.@fixed = true;

                toCell.boardHex.CheckHighLight();
                toCell.boardHex.CheckNeighboursHighLight();
            }

            // A moved tile that can rotate is also turned to Top before being locked.
            if (toCell.boardHex.cellInfo.hexInfo.rotationType == RotationType.RotateAndMove)
            {
                RotateToAngle(cellInfo.hexInfo.GetRotationAngle(LineDirectionType.Top) - cellInfo.hexInfo.GetRotationAngle(), true);
                cellInfo.hexInfo.currentRotation = LineDirectionType.Top;
                background.sprite = backgroundRotateFreeze;
                toCell.boardHex.cellInfo.hexInfo.@fixed = true;

                toCell.boardHex.CheckHighLight();
                toCell.boardHex.CheckNeighboursHighLight();
            }

            if (Singleton<GameBoard>.inst.CheckForFinish())
            {
                Singleton<GameView>.inst.FinishGame();
            }

        });
    }

    private bool CantDrag()
    {
        // A RotateNoMove tile can turn but never move, and fixed or empty tiles can't be dragged.
        return cellInfo == null || cellInfo.hexInfo == null || cellInfo.hexInfo.rotationType == RotationType.RotateNoMove || cellInfo.hexInfo.@fixed;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (CantDrag())
        {
            return;
        }

        // Dragging a tutorial placeholder closes the education panel instead of starting a drag.
        if (cellInfo != null && cellInfo.educationFake == true)
        {
            Singleton<GameView>.inst.educationPanel.Close();
            return;
        }

        Singleton<GameBoard>.inst.isDragging = true;
        draggingHex = this;
        // Moving the parent cell to the end of its siblings draws the dragged tile above the other
        // tiles.
        transform.parent.SetAsLastSibling();
        StartDragPosition = transform.position;
        StartDragParent = transform.parent;
        // With raycasts off, the pointer reaches the BoardCell under the tile, so that cell's
        // OnDrop fires on release.
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        SetTransparent(true);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Singleton<GameView>.inst.hintMode)
        {
            return;
        }

        if (CantDrag())
        {
            return;
        }
        // The tile follows the mouse position. In hint mode it stays put.
        transform.position = Input.mousePosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Unity delivers OnDrop before OnEndDrag, so an accepted drop has already reparented the
        // tile. An unchanged parent therefore means the drop was refused or missed every cell.
        if (StartDragParent == transform.parent)
        {
            transform.position = StartDragPosition;
        }
        else if (!CantDrag())
        {
            Singleton<AudioController>.inst.PlaySound(SoundType.HexDrag);
        }

        Singleton<GameView>.inst.userMakedFirstTurn = true;
        // Raycasts, opacity and the board's drag flag are restored on every release, even if no
        // drag was started.
        GetComponent<CanvasGroup>().blocksRaycasts = true;
        SetTransparent(false);
        Singleton<GameBoard>.inst.isDragging = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!Singleton<GameBoard>.inst.isDragging)
        {
            return;
        }
        if (BoardHex.draggingHex != null)
        {
            if (cellInfo.hexInfo != null)
            {
                // Fixed and RotateNoMove tiles can't be swapped, so they show no highlight.
                if (cellInfo.hexInfo.@fixed || cellInfo.hexInfo.rotationType == RotationType.RotateNoMove)
                {
                    return;
                }
            }
            highlight.enabled = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the tile ends a held-touch rotation and hides the drop highlight.
        StopCoroutine("OnTouchDown");
        highlight.enabled = false;
    }
}
