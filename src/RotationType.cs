/// <summary>
/// Rotation modes: none, rotate in place, or rotate and move.
/// </summary>
public enum RotationType
{
	NoRotate,
	RotateNoMove,
	RotateAndMove
}
