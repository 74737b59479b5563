/*
 * Keeps the hint-pack A/B test group in PlayerPrefs as an int, reading None when unset;
 * ApplicationController.Start calls SetABTestValues before opening the menu.
 */
using UnityEngine;

public class ABTestsManager : Singleton<ABTestsManager>
{
    public enum ABTestHintPacks
    {
        None = 0,
        Standart = 1,
        Small = 2,
        Medium = 3,
    }

    public ABTestHintPacks ABTestHintPacksValue
    {
        get { return (ABTestHintPacks)PlayerPrefs.GetInt("ABTestHintPacksValue", (int)ABTestHintPacks.None); }
        private set { PlayerPrefs.SetInt("ABTestHintPacksValue", (int)value); }
    }

    public void SetABTestValues()
    {
    }
}
