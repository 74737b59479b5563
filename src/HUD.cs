/*
 * Each frame, copies the character's score from the current level into LevelText.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUD : MonoBehaviour
{
    public Text     LevelText;
    public Image    Overlay;

    void Start()
    {
    }

    void Update()
    {
        LevelText.text = GameManager.Instance.Level.Character.Score.ToString();
    }
}
