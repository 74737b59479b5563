/*
 * Gives all listed texts one common font size. After EqualTexts is called, Update starts a
 * coroutine that lets each text best-fit for a frame, takes the smallest size found and writes it
 * back with best fit turned off.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TextEqualer : MonoBehaviour
{
	public Text[] Texts;

	private bool equaled;

	public void EqualTexts()
	{
		equaled = false;
	}

	private IEnumerator InternalEqualTexts()
	{
		foreach (Text text in Texts)
		{
			text.resizeTextForBestFit = true;
		}
		yield return new WaitForEndOfFrame();
		int fontSize = int.MaxValue;
		int minSize = int.MaxValue;
		foreach (Text text in Texts)
		{
			// Texts reporting 0 are skipped so they cannot pull the shared size down to zero.
			if (text.cachedTextGenerator.fontSizeUsedForBestFit != 0 && text.cachedTextGenerator.fontSizeUsedForBestFit < fontSize)
			{
				fontSize = text.cachedTextGenerator.fontSizeUsedForBestFit;
			}
			if (minSize > text.GetGenerationSettings(text.rectTransform.rect.size).resizeTextMinSize)
			{
				minSize = text.GetGenerationSettings(text.rectTransform.rect.size).resizeTextMinSize;
			}
		}
		// The best-fit size is divided by the canvas scale factor, e.g. 32 at scale 2 gives 16,
		// which is then raised to the lowest minimum size if it falls below it.
		fontSize = (int)(fontSize / GetComponentInParent<Canvas>().scaleFactor);
		if (fontSize < minSize)
		{
			fontSize = minSize;
		}
		foreach (Text text in Texts)
		{
			text.resizeTextForBestFit = false;
			text.fontSize = fontSize;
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
