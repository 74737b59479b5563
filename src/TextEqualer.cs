using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gives every label in Texts the same font size: the smallest that best fit chose for any of them.
/// </summary>
public class TextEqualer : MonoBehaviour
{
	public Text[] Texts;

	private bool equaled;

	/// <summary>
	/// Only clears the flag; Update starts the work on the next frame, and also once on the first
	/// frame.
	/// </summary>
	public void EqualTexts()
	{
		equaled = false;
	}

	private IEnumerator InternalEqualTexts()
	{
		Text[] texts = Texts;
		foreach (Text text in texts)
		{
			text.resizeTextForBestFit = true;
		}
		// Best fit results are only known after the frame has been laid out and drawn.
		yield return new WaitForEndOfFrame();
		int fontSize = int.MaxValue;
		int minSize = int.MaxValue;
		texts = Texts;
		foreach (Text text2 in texts)
		{
			// A size of 0 means that label produced no best-fit result, so it is ignored.
			if (text2.cachedTextGenerator.fontSizeUsedForBestFit != 0 && text2.cachedTextGenerator.fontSizeUsedForBestFit < fontSize)
			{
				fontSize = text2.cachedTextGenerator.fontSizeUsedForBestFit;
			}
			if (minSize > text2.GetGenerationSettings(text2.rectTransform.rect.size).resizeTextMinSize)
			{
				minSize = text2.GetGenerationSettings(text2.rectTransform.rect.size).resizeTextMinSize;
			}
		}
		// The generator reports the size in scaled pixels; with 48 on a canvas of scale 2 the
		// label size becomes 24.
		fontSize = (int)((float)fontSize / GetComponentInParent<Canvas>().scaleFactor);
		if (fontSize < minSize)
		{
			fontSize = minSize;
		}
		texts = Texts;
		foreach (Text text3 in texts)
		{
			// Best fit is turned off so the fixed shared size sticks.
			text3.resizeTextForBestFit = false;
			text3.fontSize = fontSize;
		}
	}

	private void Update()
	{
		if (!equaled)
		{
			StartCoroutine(InternalEqualTexts());
			equaled = true;
		}
	}
}
