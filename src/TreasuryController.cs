/*
 * Loads the treasure list from the treasuries JSON resource at startup and unlocks treasures when
 * game events are reported. Unlock state lives in PlayerPrefs under "treasure_unlocked_" plus the
 * treasure id, so it persists across sessions and each treasure is unlocked and announced at most
 * once. ReportEvent maps each event type to a fixed treasure id; unlocking shows a popup at once,
 * or one second later through Invoke for tr14 and tr15.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Treasure {
    public string treasuryId;
    public string levelTitle;
    public int imageIndex;
    public string titleId;
    public string descriptionId;

    /// <summary>
    /// Only the key's presence counts; Lock removes it to make the treasure locked again.
    /// </summary>
    public bool Unlocked
    {
        get
        {
            return PlayerPrefs.HasKey("treasure_unlocked_" + treasuryId);
        }
    }

    /// <summary>
    /// imageIndex is 1-based: imageIndex 3 reads element 2 of gemsClean or gemsHex.
    /// </summary>
    public Sprite GetTreasureSprite(bool wannaClean = false) {
        if (wannaClean) 
			return Singleton<TreasuryController>.inst.gemsClean[imageIndex - 1];	
		return Singleton<TreasuryController>.inst.gemsHex[imageIndex - 1];
    }

    public void Unlock() {
        PlayerPrefs.SetInt("treasure_unlocked_" + treasuryId, 1);
    }

	public void Lock (){
		PlayerPrefs.DeleteKey ("treasure_unlocked_" + treasuryId);
	}
}

public class TreasuryController : Singleton<TreasuryController>
{
    public enum TreasureEventType { Grandma, RateGame, CircleScores, VideoViewsCompleted, FullProgress }

    public Sprite[] gemsHex;
    public Sprite[] gemsClean;
	public bool treasure14PopupScheduled;

    public List<Treasure> treasuries { get; private set; }

    void Awake()
    {
        TextAsset data = Resources.Load("treasuries", typeof(TextAsset)) as TextAsset;
        string dataText = data.text;
        // treasuries is assigned only here, so the lookup methods need Awake to have run first.
        treasuries = JsonFx.Json.JsonReader.Deserialize<Treasure[]>(dataText).ToList();
    }

    public Treasure FindTreasureById(string id) {
        return treasuries.FirstOrDefault(tr => tr.treasuryId == id);
    }

    public void ReportEvent(TreasureEventType eventType)
    {
        switch (eventType)
        {
            case TreasureEventType.Grandma:
                UnlockTreasure("tr14");
                break;
            case TreasureEventType.RateGame:
                UnlockTreasure("tr15");
                break;
            case TreasureEventType.CircleScores:
                UnlockTreasure("tr17");
                break;
            case TreasureEventType.VideoViewsCompleted:
                UnlockTreasure("tr16");
                break;
            case TreasureEventType.FullProgress:
                UnlockTreasure("tr13");
                break;
        }
    }

    public Treasure FindTreasureForLevel(string levelTitle) {
        return treasuries.FirstOrDefault(tr => tr.levelTitle == levelTitle);
    }

    private void UnlockTreasure(string treasureId) {
        var treasure = FindTreasureById(treasureId);
        // Unknown ids and already unlocked treasures do nothing, so repeated events show no second
        // popup.
        if (treasure == null || treasure.Unlocked)
            return;

        treasure.Unlock();

        if (treasureId == "tr15") {
            // Invoke finds the method by name, so ShowTreasurePopup15 and ShowTreasurePopup14 must
            // keep these names.
            Invoke("ShowTreasurePopup15", 1f);
            return;
        }

        if (treasureId == "tr14") {
            Invoke("ShowTreasurePopup14", 1f);
            // Clearing treasure14PopupScheduled before the delay ends cancels the tr14 popup,
            // since ShowTreasurePopup14 checks it.
            treasure14PopupScheduled = true;
            return;
        }
			
        Singleton<TreasureRecievedPopup>.inst.Popup(treasure);
    }

	public void ShowTreasurePopup14(){
		if (!treasure14PopupScheduled)
			return;

		Singleton<TreasureRecievedPopup>.inst.Popup(FindTreasureById("tr14"));
		treasure14PopupScheduled = false;
	}

    private void ShowTreasurePopup15()
    {
        Singleton<TreasureRecievedPopup>.inst.Popup(FindTreasureById("tr15"));
    }
}
