/*
 * Granny marker on the level list: swaps its sprite for ahead or behind, and toggles a speech
 * popup flipped toward the screen centre from the marker's screen position.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class GrannyPrefab : MonoBehaviour
{

    public Image grannyImage;
    public Sprite ahead;
    public Sprite behind;
    public GrannyPopup popup;

    public void SetGrannyAhead(Boolean isAhead)
    {
        if (isAhead)
        {
            grannyImage.sprite = ahead;
        }
        else
        {
            grannyImage.sprite = behind;
        }
    }

    /// <summary>
    /// In the left half of the screen the popup flips horizontally, and in the top half it flips
    /// vertically.
    /// </summary>
    public void ShowPopup()
    {
        popup.gameObject.SetActive(true);
        Vector3 position = RectTransformUtility.WorldToScreenPoint(null, transform.position);
        Boolean flipX = position.x < UnityEngine.Camera.main.pixelWidth / 2;
        Boolean flipY = position.y > UnityEngine.Camera.main.pixelHeight / 2;
        popup.Show(flipX, flipY);
    }

    /// <summary>
    /// Closes an open popup and otherwise opens it with fresh flips and a new phrase.
    /// </summary>
    public void OnClick()
    {
        if (popup.gameObject.activeSelf)
        {
            popup.Close();
        }
        else
        {
            ShowPopup();
        }

    }
}
