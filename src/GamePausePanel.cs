/*
 * Runs the in-game pause popup. Each action plays a click or treasure sound, and most hide the
 * popup through ViewManager before resetting the level or switching view. FinishPanel.Back also
 * leaves through GoToLevelListView.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePausePanel : MonoBehaviour,IOverlay,IPopup
{
	public Image background;

	public void Start()
	{
		RectTransform backRT = background.rectTransform;
		// Scales the background once at Start by the board multiplier; unlike FinishPanel this is
		// a scale, not a sizeDelta change.
		backRT.localScale *= Singleton<GameBoard>.inst.sizeMultipler;
	}

	public void ResetLevel()
	{
		Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
		Singleton<ViewManager>.inst.HidePopup(this);
		Singleton<GameView>.inst.ResetLevel();
	}

	public void GoToLevelListView()
	{
		Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
		Singleton<ViewManager>.inst.HidePopup(this);
		// Levels from MasterDemoPack return to the pack list. Any other pack opens its level list,
		// initialised with that pack before it is shown.
		if (Singleton<GameView>.inst.currentLevel.pack == Singleton<LevelSerialization>.inst.MasterDemoPack)
		{
			Singleton<ViewManager>.inst.ShowView(Singleton<PacksMenuView>.inst);
		}
		else
		{
			Singleton<LevelsMenuView>.inst.InitByPack(Singleton<GameView>.inst.currentLevel.pack);
			Singleton<ViewManager>.inst.ShowView(Singleton<LevelsMenuView>.inst);
		}
	}

	public void ContinuePlay()
	{
		Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
		Close();
	}

	public void ShowPause()
	{
		Singleton<ViewManager>.inst.ShowPopup(this);
	}

	public void ShowTreasury()
	{
		Singleton<AudioController>.inst.PlaySound(SoundType.TreasureOpen);
		Singleton<ViewManager>.inst.ShowView(Singleton<TreasuryView>.inst);
	}

	public void Close()
	{
		Singleton<ViewManager>.inst.HidePopup(this);
	}

	#region IOverlay
	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public bool isActive()
	{
		return gameObject.activeSelf;
	}

	public void Back()
	{
		Close();
	}
	#endregion
}
