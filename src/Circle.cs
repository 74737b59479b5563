using UnityEngine;

/// <summary>
/// One circle of the circle game.
/// </summary>
public class Circle
{
	public float Radius;

	public Vector2 Position;

	public Color Color;

	public Circle Previous;

	/// <summary>
	/// The point at that angle (degrees), distance outside the circle's edge.
	/// </summary>
	public Vector2 AngleToPoint(float angleDegrees, float distance)
	{
		float angle = angleDegrees * Mathf.Deg2Rad;
		return Position + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * (Radius + distance);
	}
}
