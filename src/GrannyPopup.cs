/*
 * Speech bubble for the granny marker. It mirrors itself by the requested flips and shows a random
 * localized phrase from a base list plus win or lose phrases. The choice depends on whether the
 * granny is ahead in the level list's current pack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class GrannyPopup : MonoBehaviour {

    public Text messageText;
    public Image cross;

    /// <summary>
    /// The unflipped cross position, captured once so each Show mirrors from it instead of from an
    /// already flipped position.
    /// </summary>
    private Vector2 crossInitPos;

    private bool? grannyWin;

    private List<String> grannyPhrases = new List<String>();

	// Use this for initialization
	void Awake () {
        crossInitPos = cross.rectTransform.anchoredPosition;
        messageText.font = Singleton<ApplicationController>.inst.ActualFont;
    }
	
	/// <summary>
	/// A negative scale mirrors the bubble, and the cross offset is mirrored by multiplying its
	/// stored position by the same signs.
	/// </summary>
	public void Show(Boolean flipX, Boolean flipY)
    {
        gameObject.SetActive(true);
        float scaleX = flipX ? -1f : 1f;
        float scaleY = flipY ? -1f : 1f;
        gameObject.transform.localScale = new Vector2(scaleX, scaleY);
        messageText.transform.localScale = new Vector2(scaleX, scaleY);
        messageText.text = GetGrannyPhrase();
        cross.rectTransform.anchoredPosition = new Vector2(crossInitPos.x * scaleX, crossInitPos.y * scaleY);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears the list first so phrases from the other outcome do not pile up.
    /// </summary>
    private void PrepareGrannyPhrases(Boolean win)
    {
        grannyPhrases.Clear();

        grannyPhrases.AddRange(Localization.GetStringsList("game_baseGrannyPhrases"));

        if (win)
        {
            grannyPhrases.AddRange(Localization.GetStringsList("game_winGrannyPhrases"));
        }
        else
        {
            grannyPhrases.AddRange(Localization.GetStringsList("game_loseGrannyPhrases"));
        }
    }

    /// <summary>
    /// Uses the same ahead test as ShowGranny: stored index + 1 above the completed count. The list
    /// is rebuilt when grannyWin has no value or differs from the current result. An empty list
    /// would make the indexing throw.
    /// </summary>
    private String GetGrannyPhrase()
    {
        Boolean win = PlayerPrefs.GetInt("granny_progress_lev_" + Singleton<LevelsMenuView>.inst.currentPack.packId) + 1 > Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(Singleton<LevelsMenuView>.inst.currentPack).Count;
        if (!grannyWin.HasValue || grannyWin.Value != win)
        {
            PrepareGrannyPhrases(win);
        }
        return grannyPhrases[UnityEngine.Random.Range(0, grannyPhrases.Count)];
    }
}
