/*
 * Runs the first-play tutorials that sit over the game board, each one an animation loop keyed by
 * level title. CheckAndShow shows the popup only for a listed title with no unfinished game for
 * it, resets the shared finger image and leftover ghost cell, then starts that title's routine.
 * Each routine copies board cells or arrows onto the fade layer and schedules LeanTween delayed
 * calls, and most restart themselves on a timer. Each routine also adds a cleanup handler to
 * onHide. Close, which runs on any tap or click or on Back, fires those handlers to cancel tweens
 * and destroy the copies.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Serves as both overlay and popup, so ViewManager can show, hide and query it, and the back
/// action closes it.
/// </summary>
public class EducationPanel : MonoBehaviour, IOverlay, IPopup
{
    public Image fadeImage;
    public Image fingerImage;
    public Sprite fingerNormalSprite;
    public Sprite fingerPressedSprite;
    public Sprite arrowSprite;
    public Text educationText;

    /// <summary>
    /// Looked up again on every access instead of cached, so the tutorials always use the board
    /// GameView holds at that moment.
    /// </summary>
    private GameBoard board { get { return Singleton<GameView>.inst.board; } }
    /// <summary>
    /// Maps a level title to the routine for it; CheckAndShow only shows the panel for titles found
    /// here.
    /// </summary>
    private Dictionary<string, System.Action> educationLevels = new Dictionary<string, System.Action>();

    /// <summary>
    /// Holds a ghost cell that lives across calls, so ResetEducationState and later tutorials can
    /// destroy or reuse it; Tutorial1 and Tutorial3 keep their ghost in a local instead.
    /// </summary>
    private BoardCell tmpCell;

    public EducationPanel()
    {
        // The keys must match the titles passed to CheckAndShow exactly. A title missing here,
        // such as "1-2", closes the panel instead.
        educationLevels.Add("1-1", Tutorial1);
        educationLevels.Add("1-3", Tutorial3);
        educationLevels.Add("1-4", Tutorial4);
        educationLevels.Add("1-5", Tutorial5);
        educationLevels.Add("2-1", Tutorial2_1);
        educationLevels.Add("2-2", Tutorial2_2);
        educationLevels.Add("2-10", Tutorial2_10);
        educationLevels.Add("2-31", Tutorial2_31);
        educationLevels.Add("2-32", Tutorial2_32);
    }

    public void CheckAndShow(string title)
    {
        // A title that still has an unfinished game gets no tutorial and goes to Close, which also
        // fires any pending cleanup.
        if (educationLevels.ContainsKey(title) && !Singleton<PlayerProgressManager>.inst.HasUncompletedGameForTitle(title))
        {
            Singleton<ViewManager>.inst.ShowPopup(this);
            // Must run after the popup is shown, because every tutorial returns at once when the
            // GameObject is inactive.
            ResetEducationState();

            educationLevels[title]();
        }
        else
            Close();
    }

    /// <summary>
    /// Cleanup slot for the running tutorial. Each handler sets it back to null, so it runs once
    /// per show. Handlers added by earlier loop passes still run, because the invocation list is
    /// taken before the first handler clears the field.
    /// </summary>
    public event System.Action onHide;
    public void Close()
    {
        Singleton<ViewManager>.inst.HidePopup(this);

        if (onHide != null)
            onHide();
    }

    /// <summary>
    /// Only runs while the panel is active. Any touch or left click dismisses the tutorial, so it
    /// cannot be stepped through.
    /// </summary>
    public void Update()
    {
        if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
            Close();
    }

    private void ResetEducationState()
    {
        // Kept hidden until a tutorial turns it on; Tutorial4 and Tutorial2_2 only use arrows and
        // leave it off.
        fingerImage.enabled = false;
        // Full colour alpha, which the fading tutorials set to 0, so CrossFadeAlpha can show it.
        fingerImage.color = Color.white;
        fingerImage.sprite = fingerNormalSprite;
        fingerImage.SetNativeSize();
        // Undoes the 180° Y flip Tutorial5 uses to mirror the finger at the hint button.
        fingerImage.rectTransform.rotation = Quaternion.Euler(0, 0, 0);

        if (tmpCell != null)
            Destroy(tmpCell.gameObject);

        educationText.font = Singleton<ApplicationController>.inst.ActualFont;
    }

    private void Tutorial1()
    {
        if (!gameObject.activeSelf)
            return;

        Vector2 offset = GetFingerCellOffset();

        // Positions are read once at start. The finger and the ghost move in the board cells'
        // anchored space, not in screen space.
        Vector2 firstFingerPos = board.GetBoardCell(0).background.rectTransform.anchoredPosition;
        Vector2 secondFingerPos = board.GetBoardCell(1).background.rectTransform.anchoredPosition;

        educationText.text = Localization.GetText("tutorial_1");

        fingerImage.enabled = true;
        // Makes the finger invisible at once, so the fade-in at 0.5 s starts from zero.
        fingerImage.CrossFadeAlpha(0, 0, false);
        fingerImage.rectTransform.anchoredPosition = firstFingerPos - offset;

        // Assigned only by the 2 s call. The 3 s call and the onHide handler read it, so closing
        // before 2 s leaves it null, which the handler checks.
        BoardCell educHex = null;
        LeanTween.delayedCall(0.5f, () =>
        {
            fingerImage.CrossFadeAlpha(1, 1, false);
        });

        LeanTween.delayedCall(2, () =>
        {
            fingerImage.sprite = fingerPressedSprite;

            // Copies the cell by hand rather than through GenerateCell, so this ghost keeps the
            // original's cell info.
            educHex = Instantiate(board.GetBoardCell(0).gameObject).GetComponent<BoardCell>();
            educHex.background.enabled = false;
            educHex.boardHex.background.CrossFadeAlpha(0.6f, 0, false);
            educHex.background.rectTransform.SetParent(fadeImage.transform);
            educHex.background.rectTransform.anchoredPosition = firstFingerPos;
            educHex.background.rectTransform.localScale = Vector3.one;
            // First sibling under the fade layer draws it beneath the finger.
            educHex.background.rectTransform.SetAsFirstSibling();
        });

        LeanTween.delayedCall(3, () =>
        {
            // Ghost and finger move together over 1 s, so the ghost keeps the same place under the
            // finger.
            LeanTween.move(educHex.background.rectTransform, secondFingerPos, 1);
            LeanTween.move(fingerImage.rectTransform, secondFingerPos - offset, 1).setOnComplete(() =>
            {
                LeanTween.delayedCall(1, () =>
                {
                    fingerImage.sprite = fingerNormalSprite;
                    educHex.gameObject.SetActive(false);
                });

                // The loop restarts 3.5 s after the move ends, about 7.5 s after start.
                // cancelAll(false) stops any pending call before the fresh pass. The old ghost is
                // only deactivated here; its own onHide handler destroys it later.
                LeanTween.delayedCall(3.5f, () =>
                {
                    LeanTween.cancelAll(false);
                    Tutorial1();
                });
            });
        });

        // Timed from the start, so the fade-out begins at 5 s, one second after the move ends.
        LeanTween.delayedCall(5, () =>
        {
            fingerImage.CrossFadeAlpha(0, 1, false);
        });

        onHide += () =>
        {
            if (educHex != null)
                Destroy(educHex.gameObject);

            LeanTween.cancelAll();
            onHide = null;
        };
    }

    private void Tutorial3()
    {
        if (!gameObject.activeSelf)
            return;

        Vector2 offset = GetFingerCellOffset();

        Vector2 firstFingerPos = board.GetBoardCell(0).background.rectTransform.anchoredPosition;
        Vector2 secondFingerPos = board.GetBoardCell(3).background.rectTransform.anchoredPosition;

        educationText.text = Localization.GetText("tutorial_3");

        fingerImage.enabled = true;
        fingerImage.rectTransform.anchoredPosition = firstFingerPos - offset;

        BoardCell educHex = null;

        // A zero-length fade to 0 followed by a 1 s fade to 1 fades the finger in from invisible.
        fingerImage.CrossFadeAlpha(0, 0, false);
        fingerImage.CrossFadeAlpha(1, 1, false);

        LeanTween.delayedCall(2, () =>
        {
            fingerImage.sprite = fingerPressedSprite;
            educHex = GenerateCell(board.GetBoardCell(0));
        });

        LeanTween.delayedCall(3, () =>
        {
            LeanTween.move(educHex.background.rectTransform, secondFingerPos, 1);
            LeanTween.move(fingerImage.rectTransform, secondFingerPos - offset, 1).setOnComplete(() =>
            {
                LeanTween.delayedCall(1, () =>
                {
                    fingerImage.sprite = fingerNormalSprite;
                    educHex.gameObject.SetActive(false);
                });

                LeanTween.delayedCall(2, () =>
                {
                    fingerImage.CrossFadeAlpha(0, 1, false);
                });

                // Restarts 3 s after the drag ends, without cancelling tweens. A new ghost is made
                // each pass.
                LeanTween.delayedCall(3, Tutorial3);
            });
        });

        onHide += () =>
        {
            if (educHex != null)
                Destroy(educHex.gameObject);

            LeanTween.cancelAll();
            onHide = null;
        };
    }

    private void Tutorial4()
    {
        if (!gameObject.activeSelf)
            return;

        educationText.text = Localization.GetText("tutorial_4");

        Image firstArrow = GenerateArrow();
        // Rotating by 180° and setting the pivot near the base orients the arrow for its bob from
        // cell 7 toward cell 8; the other two arrows use 60° and -60° for their own cell pairs.
        firstArrow.rectTransform.localRotation = Quaternion.Euler(0, 0, 180);
        firstArrow.rectTransform.pivot = new Vector2(0.5f, 0.2f);
        firstArrow.rectTransform.anchoredPosition = board.GetBoardCell(7).background.rectTransform.anchoredPosition;

        // A repeat of -1 with ping-pong bobs the arrow between the two cell positions forever,
        // until onHide cancels it.
        LeanTween.moveLocal(firstArrow.gameObject, board.GetBoardCell(8).background.rectTransform.anchoredPosition, 1.5f).setRepeat(-1).setLoopPingPong();

        Image secondArrow = GenerateArrow();
        secondArrow.rectTransform.localRotation = Quaternion.Euler(0, 0, 60);
        secondArrow.rectTransform.pivot = new Vector2(0.5f, 0.2f);
        secondArrow.rectTransform.anchoredPosition = board.GetBoardCell(2).background.rectTransform.anchoredPosition;

        LeanTween.moveLocal(secondArrow.gameObject, board.GetBoardCell(5).background.rectTransform.anchoredPosition, 1.5f).setRepeat(-1).setLoopPingPong();

        Image thirdArrow = GenerateArrow();
        thirdArrow.rectTransform.localRotation = Quaternion.Euler(0, 0, -60);
        thirdArrow.rectTransform.pivot = new Vector2(0.5f, 0.2f);
        thirdArrow.rectTransform.anchoredPosition = board.GetBoardCell(18).background.rectTransform.anchoredPosition;

        LeanTween.moveLocal(thirdArrow.gameObject, board.GetBoardCell(14).background.rectTransform.anchoredPosition, 1.5f).setRepeat(-1).setLoopPingPong();

        // The dimmed ghost of cell 9 is stored in tmpCell, so ResetEducationState can also remove
        // it on a later show.
        tmpCell = GenerateCell(board.GetBoardCell(9));

        onHide += () =>
        {
            LeanTween.cancelAll();
            // Destroyed at once rather than at frame end. A tutorial started right after the close
            // then finds no live ghost in tmpCell.
            DestroyImmediate(tmpCell.gameObject);

            Destroy(firstArrow.gameObject);
            Destroy(secondArrow.gameObject);
            Destroy(thirdArrow.gameObject);
            onHide = null;
        };
    }

    private void Tutorial5()
    {
        // Both conditions close the panel, so this tutorial never shows without a hint available.
        if (!gameObject.activeSelf || Singleton<PlayerProgressManager>.inst.GetHintsAvalible() == 0)
        {
            Close();
            return;
        }

        educationText.text = Localization.GetText("tutorial_5");

        // Alpha 0 is set on the colour, so LeanTween.alpha can fade it in; it is restored in
        // onHide and ResetEducationState.
        fingerImage.color = new Color(255, 255, 255, 0);
        fingerImage.sprite = fingerNormalSprite;
        fingerImage.enabled = true;

        // The copy of the hint button is placed under the fade layer at the real button's world
        // position, so it shows above the dimmed backdrop.
        Button hintBtn = Instantiate(Singleton<GameView>.inst.hintBtn.gameObject).GetComponent<Button>();
        hintBtn.image.rectTransform.SetParent(fadeImage.transform);
        hintBtn.image.transform.localScale = Vector3.one;
        hintBtn.image.rectTransform.position = Singleton<GameView>.inst.hintBtn.image.rectTransform.position;

        fingerImage.rectTransform.rotation = Quaternion.Euler(0, 180, 0);
        // Pushes the finger up and right by 5% of its own size from the button centre. For a
        // 100×120 rect that is (5, 6).
        Vector3 offset = new Vector3(fingerImage.rectTransform.rect.width * 0.05f, fingerImage.rectTransform.rect.height * 0.05f, 0);
        fingerImage.rectTransform.position = hintBtn.image.rectTransform.position + offset;
        fingerImage.rectTransform.SetAsLastSibling();
        // Timeline: fade in (0–1 s), press at 2 s, fade out 2.5–3.5 s. At 4 s the finger moves to
        // cell 4 and fades in, presses at 5.5 s, fades out 6.5–7.5 s, and the routine restarts at
        // 8 s.
        LeanTween.alpha(fingerImage.rectTransform, 1, 1).setOnComplete(() =>
        {
            LeanTween.delayedCall(1, () =>
            {
                fingerImage.sprite = fingerPressedSprite;
                LeanTween.delayedCall(0.5f, () =>
                {
                    LeanTween.alpha(fingerImage.rectTransform, 0, 1);
                });
            });
        });

        LeanTween.delayedCall(4, () =>
        {
            fingerImage.sprite = fingerNormalSprite;

            fingerImage.rectTransform.rotation = Quaternion.Euler(0, 0, 0);
            RectTransform target = board.GetBoardCell(4).background.rectTransform;
            Vector2 gOffset = GetFingerCellOffset();

            fingerImage.rectTransform.anchoredPosition = target.anchoredPosition - gOffset;

            LeanTween.alpha(fingerImage.rectTransform, 1, 1);

            // Each pass makes a new button copy, so the old one is removed once the finger moves
            // on to the board.
            if (hintBtn != null)
                Destroy(hintBtn.gameObject);
        });

        LeanTween.delayedCall(5.5f, () =>
        {
            fingerImage.sprite = fingerPressedSprite;
            LeanTween.delayedCall(1, () =>
            {
                LeanTween.alpha(fingerImage.rectTransform, 0, 1);
            });
        });

        LeanTween.delayedCall(8, () =>
        {
            // Cancels pending calls first, so the new pass's timeline does not overlap the old
            // one.
            LeanTween.cancelAll(false);
            Tutorial5();
        });

        onHide += () =>
        {
            LeanTween.cancelAll();

            fingerImage.sprite = fingerNormalSprite;
            fingerImage.rectTransform.rotation = Quaternion.Euler(0, 0, 0);
            fingerImage.color = new Color(255, 255, 255, 255);

            if (hintBtn != null)
                Destroy(hintBtn.gameObject);

            onHide = null;
        };
    }

    private void Tutorial2_1()
    {
        if (!gameObject.activeSelf)
            return;

        educationText.text = Localization.GetText("tutorial_21");

        // Reuses the ghost across loop passes, so the rotation at 1.5 s is applied to the same
        // ghost every 4 s.
        if (tmpCell == null)
            tmpCell = GenerateCell(board.GetBoardCell(3));

        fingerImage.sprite = fingerNormalSprite;
        fingerImage.rectTransform.anchoredPosition = board.GetBoardCell(3).background.rectTransform.anchoredPosition - GetFingerCellOffset();
        fingerImage.enabled = true;
        fingerImage.color = new Color(255, 255, 255, 0);
        LeanTween.alpha(fingerImage.rectTransform, 1, 1);

        LeanTween.delayedCall(1.5f, () =>
        {
            fingerImage.sprite = fingerPressedSprite;
            // The ghost's cell info has only the copied rotation and the educationFake flag, so
            // the ghost turns without any real hex behind it.
            tmpCell.boardHex.RotateToAngle(-60, true);

        });

        LeanTween.delayedCall(2.5f, () =>
        {
            fingerImage.sprite = fingerNormalSprite;
        });

        LeanTween.delayedCall(3, () =>
        {
            LeanTween.alpha(fingerImage.rectTransform, 0, 1);
        });

        // Loops every 4 s. The fade-out that ends at 4 s is finished before the next fade-in
        // starts.
        LeanTween.delayedCall(4, Tutorial2_1);

        onHide += () =>
        {
            LeanTween.cancelAll(false);
            Destroy(tmpCell.gameObject);
            onHide = null;
        };
    }

    private void Tutorial2_2()
    {
        if (!gameObject.activeSelf)
            return;

        educationText.text = Localization.GetText("tutorial_22");

        tmpCell = GenerateCell(board.GetBoardCell(3));
        Image arrow = GenerateArrow();
        arrow.rectTransform.rotation = Quaternion.Euler(0, 0, 180);
        // Starts half its own height below cell 2's centre. The Y tween then bobs it up to the
        // centre and back.
        arrow.rectTransform.anchoredPosition = board.GetBoardCell(2).background.rectTransform.anchoredPosition - new Vector2(0, arrow.rectTransform.GetHeight() / 2);

        LeanTween.moveLocalY(arrow.gameObject, board.GetBoardCell(2).background.rectTransform.anchoredPosition.y, 1).setLoopPingPong().setRepeat(-1);

        onHide += () =>
        {
            LeanTween.cancelAll(false);
            Destroy(tmpCell.gameObject);
            Destroy(arrow.gameObject);
            onHide = null;
        };
    }

    private void Tutorial2_10()
    {
        if (!gameObject.activeSelf)
            return;

        educationText.text = Localization.GetText("tutorial_210");

        // Removes any earlier ghost, including the one from the previous loop pass, before the 1 s
        // fade creates a new one.
        if (tmpCell != null)
            Destroy(tmpCell.gameObject);

        fingerImage.enabled = true;
        fingerImage.color = new Color(255, 255, 255, 0);
        fingerImage.sprite = fingerNormalSprite;
        fingerImage.rectTransform.anchoredPosition = board.GetBoardCell(1).background.rectTransform.anchoredPosition - GetFingerCellOffset();
        // The ghost is created when this 1 s fade completes. The 1.5 s call that moves tmpCell
        // depends on that coming first.
        LeanTween.alpha(fingerImage.rectTransform, 1, 1).setOnComplete(() =>
        {
            fingerImage.sprite = fingerPressedSprite;
            tmpCell = GenerateCell(board.GetBoardCell(1));
        });


        LeanTween.delayedCall(1.5f, () =>
        {
            // Finger and ghost slide from cell 1 to cell 4 over 1 s; the ghost is pressed and
            // rotated at 4 s.
            LeanTween.move(fingerImage.rectTransform, board.GetBoardCell(4).background.rectTransform.anchoredPosition - GetFingerCellOffset(), 1);
            LeanTween.move(tmpCell.background.rectTransform, board.GetBoardCell(4).background.rectTransform.anchoredPosition, 1);
        });

        LeanTween.delayedCall(3f, () =>
        {
            fingerImage.sprite = fingerNormalSprite;
        });

        LeanTween.delayedCall(4f, () =>
        {
            fingerImage.sprite = fingerPressedSprite;
            tmpCell.boardHex.RotateToAngle(-60, true);
        });

        LeanTween.delayedCall(4.5f, () =>
        {
            fingerImage.sprite = fingerNormalSprite;
        });

        LeanTween.delayedCall(5, Tutorial2_10);

        onHide += () =>
        {
            LeanTween.cancelAll(false);

            if (tmpCell != null)
                Destroy(tmpCell.gameObject);

            onHide = null;
        };
    }

    private void Tutorial2_31()
    {
        if (!gameObject.activeSelf)
            return;

        educationText.text = Localization.GetText("tutorial_231");

        // Uses Unity's object truth test, which also treats a destroyed ghost as absent.
        if (tmpCell)
            Destroy(tmpCell.gameObject);

        fingerImage.enabled = true;
        fingerImage.color = new Color(255, 255, 255, 0);
        fingerImage.rectTransform.anchoredPosition = board.GetBoardCell(4).background.rectTransform.anchoredPosition - GetFingerCellOffset();
        fingerImage.sprite = fingerNormalSprite;
        // Same drag pattern as Tutorial2_10, but the ghost goes from cell 4 to cell 3.
        LeanTween.alpha(fingerImage.rectTransform, 1, 1).setOnComplete(() =>
        {
            fingerImage.sprite = fingerPressedSprite;
            tmpCell = GenerateCell(board.GetBoardCell(4));
        });


        LeanTween.delayedCall(1.5f, () =>
        {
            LeanTween.move(fingerImage.rectTransform, board.GetBoardCell(3).background.rectTransform.anchoredPosition - GetFingerCellOffset(), 1);
            LeanTween.move(tmpCell.background.rectTransform, board.GetBoardCell(3).background.rectTransform.anchoredPosition, 1);
        });

        LeanTween.delayedCall(3f, () =>
        {
            fingerImage.sprite = fingerNormalSprite;
            // At release the ghost's top-left piece is swapped to the transparent orange sprite.
            tmpCell.boardHex.TopLeft.sprite = tmpCell.boardHex.TransparentOrange;
        });

        LeanTween.delayedCall(4f, () =>
        {
            LeanTween.alpha(fingerImage.rectTransform, 0, 1);
        });

        LeanTween.delayedCall(5, Tutorial2_31);

        onHide += () =>
        {
            LeanTween.cancelAll(false);

            if (tmpCell != null)
                Destroy(tmpCell.gameObject);

            onHide = null;
        };
    }

    private void Tutorial2_32()
    {
        if (!gameObject.activeSelf)
            return;

        educationText.text = Localization.GetText("tutorial_232");

        tmpCell = GenerateCell(board.GetBoardCell(0));
        // The second ghost is kept in a local, not in tmpCell, so only this tutorial's onHide
        // handler can destroy it.
        BoardCell tmpCell2 = GenerateCell(board.GetBoardCell(1));
        Image arrow = GenerateArrow();
        arrow.rectTransform.anchoredPosition = board.GetBoardCell(3).background.rectTransform.anchoredPosition;
        arrow.rectTransform.rotation = Quaternion.Euler(0, 0, -90);
        // Moves the arrow 50 units right of cell 3 and back, repeating without end.
        LeanTween.move(arrow.rectTransform, board.GetBoardCell(3).background.rectTransform.anchoredPosition + new Vector2(50f, 0), 1f).setLoopPingPong(-1);

        onHide += () =>
        {
            LeanTween.cancelAll(false);

            if (arrow != null)
                Destroy(arrow.gameObject);

            if (tmpCell != null)
                Destroy(tmpCell.gameObject);

            if (tmpCell2 != null)
                Destroy(tmpCell2.gameObject);

            onHide = null;
        };
    }

    /// <summary>
    /// Copying the finger image reuses its Image setup. The sprite, native size, centred pivot and
    /// centred anchors are then reset, so a caller's anchoredPosition is measured from the fade
    /// layer's centre.
    /// </summary>
    private Image GenerateArrow()
    {
        Image arrow = Instantiate(fingerImage.gameObject).GetComponent<Image>();
        arrow.rectTransform.SetParent(fadeImage.transform);
        arrow.sprite = arrowSprite;
        // SetParent keeps the world transform by default, so the local scale must be reset to 1
        // after reparenting.
        arrow.rectTransform.localScale = Vector3.one;
        arrow.SetNativeSize();
        arrow.rectTransform.pivot = new Vector2(0.5f, 0.5f);
        arrow.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        arrow.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        arrow.enabled = true;

        return arrow;
    }

    /// <summary>
    /// Makes a display-only copy of a board cell on the fade layer, at the cell's anchored position
    /// and behind later siblings. Its own background is hidden.
    /// </summary>
    private BoardCell GenerateCell(BoardCell boardCell)
    {
        BoardCell ghostCell = Instantiate(boardCell.gameObject).GetComponent<BoardCell>();
        ghostCell.background.rectTransform.SetParent(fadeImage.transform);
        ghostCell.background.rectTransform.localScale = Vector3.one;
        ghostCell.background.rectTransform.anchoredPosition = boardCell.background.rectTransform.anchoredPosition;
        ghostCell.background.rectTransform.SetAsFirstSibling();
        ghostCell.background.enabled = false;

        // Only a cell whose hex has RotationType.NoRotate is dimmed to 0.6 alpha.
        if (boardCell.boardHex.cellInfo.hexInfo.rotationType == RotationType.NoRotate)
            ghostCell.boardHex.background.CrossFadeAlpha(0.6f, 0.05f, true);

        // The copy gets fresh cell info that holds only the source's current rotation and is
        // flagged educationFake, so it carries no other hex data from the original.
        var oldCellInfo = boardCell.boardHex.cellInfo;
        HexInfo hex = new HexInfo();
        hex.currentRotation = oldCellInfo.hexInfo.currentRotation;

        ghostCell.boardHex.cellInfo = new CellInfo() { hexInfo = hex, educationFake = true };
        return ghostCell;
    }

    /// <summary>
    /// Subtracting this from a cell position puts the finger right of and below the centre. A
    /// 100×120 finger gives (-45, 48), placing the image at cell + (45, -48).
    /// </summary>
    private Vector2 GetFingerCellOffset()
    {
        return new Vector2(-fingerImage.rectTransform.rect.width * .45f, fingerImage.rectTransform.rect.height * .4f);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Reports the GameObject's own active flag, the same flag each tutorial checks before
    /// starting.
    /// </summary>
    public bool isActive()
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// The back action closes the panel the same way a tap does, so onHide cleanup still runs.
    /// </summary>
    public void Back()
    {
        Close();
    }
}
