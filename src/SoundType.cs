/// <summary>
/// Sound effects, from button clicks and dragging to opening treasure.
/// </summary>
public enum SoundType
{
	ButtonClick,

	HexDrag,
	HintBuy,
	HintUse,
	LevelCompleted,

	FinishGame,
	NewTreasure,
	CircleJump,
	PastBoss,

	TreasureOpen
}
