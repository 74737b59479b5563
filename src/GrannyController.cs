/*
 * Keeps a granny marker that moves along each pack's level list near the player's progress,
 * storing its level index per pack under granny_progress_lev_ plus the pack id. Awake seeds or
 * nudges the stored index for the basic, advanced and master packs once. UpdateGrannyProgress
 * advances it by a random step after each finished level. ShowGranny places a prefab on the level
 * list at that index and tells it whether it is ahead of the player. TransferedProgressCorrection
 * rewrites all three indices around the player's completed counts.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

public class GrannyController : Singleton<GrannyController>
{
    public GameObject grannyPrefabUp;
    public GameObject grannyPrefabDown;

    /// <summary>
    /// The marker currently on the level list; ShowGranny replaces it each time.
    /// </summary>
    private GameObject granny;
    private int actualGrannyLevel;
    private bool grannyInited = false;
    /// <summary>
    /// Lets the speech popup open automatically only on the first ShowGranny of this component's
    /// lifetime.
    /// </summary>
    private bool grannyPopupShown = false;

    /// <summary>
    /// grannyInited makes the three packs get seeded only once per instance.
    /// </summary>
    private void Awake()
    {
        if (Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(Singleton<LevelSerialization>.inst.BasicPack).Count < 0)
        {
            return;
        }
        if (!grannyInited)
        {
            SetInitialGrannyLev(Singleton<LevelSerialization>.inst.BasicPack);
            SetInitialGrannyLev(Singleton<LevelSerialization>.inst.AdvancedPack);
            SetInitialGrannyLev(Singleton<LevelSerialization>.inst.MasterPack);
            grannyInited = true;
        }
    }

    /// <summary>
    /// A stored index gets a random step chosen by its distance to the completed count. Integer
    /// Random.Range excludes its upper bound. More than 8 behind adds 2 to 4, fewer than 8 ahead
    /// adds 0 to 2, and otherwise it adds 0 or 1. Example: stored 5 with 20 completed gives 13 &lt;
    /// 20, so 7 to 9. With no stored index, the basic pack starts at 3 and other packs at 0. The
    /// result is then clamped to the last level index.
    /// </summary>
    private void SetInitialGrannyLev(PackInfo pack)
    {
        int initialGrannyProgress = 0;
        if (PlayerPrefs.HasKey("granny_progress_lev_" + pack.packId))
        {
            int oldGrannyProgress = PlayerPrefs.GetInt("granny_progress_lev_" + pack.packId);
            int packCompleted = Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(pack).Count;
            if (oldGrannyProgress + 8 < packCompleted)
            {
                initialGrannyProgress = oldGrannyProgress + UnityEngine.Random.Range(2, 5);
            }
            else if (oldGrannyProgress < packCompleted + 8)
            {
                initialGrannyProgress = oldGrannyProgress + UnityEngine.Random.Range(0, 3);
            }
            else
            {
                initialGrannyProgress = oldGrannyProgress + UnityEngine.Random.Range(0, 2);
            }
        }
        else if (pack.packId == Singleton<LevelSerialization>.inst.BasicPack.packId)
        {
            initialGrannyProgress = 3;
        }
        else
        {
            initialGrannyProgress = 0;
        }

        initialGrannyProgress = Mathf.Clamp(initialGrannyProgress, 0, pack.levels.Count - 1);

        if (initialGrannyProgress >= pack.levels.Count)
        {
            initialGrannyProgress = pack.levels.Count - 1;
        }

        PlayerPrefs.SetInt("granny_progress_lev_" + pack.packId, initialGrannyProgress);
    }

    /// <summary>
    /// The lead is measured against LevelsMenuView's currentPack, while the key and the cap use
    /// packId. Example: stored 12 with 3 completed gives a lead of 9 &gt; 8, so it becomes 12 or
    /// 13. A smaller lead adds 0 to 2. The result is capped at the pack's last index.
    /// </summary>
    public void UpdateGrannyProgress(String packId)
    {
        int grannyProgress = PlayerPrefs.GetInt("granny_progress_lev_" + packId);
        if (grannyProgress - Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(Singleton<LevelsMenuView>.inst.currentPack).Count > 8)
        {
            grannyProgress += UnityEngine.Random.Range(0, 2);
        }
        else
        {
            grannyProgress += UnityEngine.Random.Range(0, 3);
        }

        PackInfo searchedPack = Singleton<LevelSerialization>.inst.FindPackById(packId);
        if (grannyProgress >= searchedPack.levels.Count)
        {
            grannyProgress = searchedPack.levels.Count - 1;
        }
        PlayerPrefs.SetInt("granny_progress_lev_" + packId, grannyProgress);
    }

    /// <summary>
    /// Offsets from the level image: 150 below for the downward prefab or 110 above for the upward
    /// one, both shifted 10 to the left.
    /// </summary>
    private Vector2 GetGrannyPosition(Boolean isDown)
    {
        Vector2 gp = Singleton<LevelsMenuView>.inst.GetLevelImagePosition(actualGrannyLevel);
        if (isDown)
        {
            gp += new Vector2(-10, -150);
        }
        else
        {
            gp += new Vector2(-10, 110);
        }
        return gp;
    }

    /// <summary>
    /// Destroys any earlier marker immediately so only one exists, then reads the stored index for
    /// packId. The marker counts as ahead when index + 1 exceeds the completed count of the level
    /// list's current pack.
    /// </summary>
    public void ShowGranny(String packId)
    {
        if (Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(Singleton<LevelSerialization>.inst.BasicPack).Count < 0)
        {
            return;
        }
        if (granny != null)
        {
            DestroyImmediate(granny);
        }
        actualGrannyLevel = PlayerPrefs.GetInt("granny_progress_lev_" + packId);

        // Every sixth slot, such as indices 5, 11 and 17, uses the downward prefab; index 0 never
        // does.
        Boolean isDown = (actualGrannyLevel != 0) && ((actualGrannyLevel + 1) % 6 == 0);

        if (isDown)
        {
            granny = Instantiate(grannyPrefabDown);
        }
        else
        {
            granny = Instantiate(grannyPrefabUp);
        }
        granny.transform.SetParent(Singleton<LevelsMenuView>.inst.contentHolder.gameObject.transform);
        // Position and scale are set after parenting, so they apply in the content holder's local
        // space.
        granny.transform.localPosition = GetGrannyPosition(isDown);
        granny.transform.localScale = Vector2.one;

        if ((actualGrannyLevel + 1) > Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(Singleton<LevelsMenuView>.inst.currentPack).Count)
        {
            granny.GetComponent<GrannyPrefab>().SetGrannyAhead(true);
        }
        else
        {
            granny.GetComponent<GrannyPrefab>().SetGrannyAhead(false);
        }

        if (!grannyPopupShown)
        {
            granny.GetComponent<GrannyPrefab>().ShowPopup();
            grannyPopupShown = true;
        }

    }

    /// <summary>
    /// Each pack's index becomes its completed count plus a random offset that narrows by pack: -3
    /// to 3 for basic, -2 to 2 for advanced and -1 to 1 for master.
    /// </summary>
    public void TransferedProgressCorrection()
    {
        PackInfo pack = Singleton<LevelSerialization>.inst.BasicPack;
        // Progress is a level index, so the upper bound is Count-1, as in SetInitialGrannyLev.
        PlayerPrefs.SetInt("granny_progress_lev_" + pack.packId, Mathf.Clamp(Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(pack).Count + UnityEngine.Random.Range(-3, 4), 0, pack.levels.Count - 1));
        pack = Singleton<LevelSerialization>.inst.AdvancedPack;
        PlayerPrefs.SetInt("granny_progress_lev_" + pack.packId, Mathf.Clamp(Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(pack).Count + UnityEngine.Random.Range(-2, 3), 0, pack.levels.Count - 1));
        pack = Singleton<LevelSerialization>.inst.MasterPack;
        PlayerPrefs.SetInt("granny_progress_lev_" + pack.packId, Mathf.Clamp(Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(pack).Count + UnityEngine.Random.Range(-1, 2), 0, pack.levels.Count - 1));
    }
}
