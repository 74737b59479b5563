using UnityEngine;

/// <summary>
/// Something that sits on a circle of the circle game.
/// </summary>
public class Entity : MonoBehaviour
{
	public Circle Circle;

	public EntityData Data;

	public bool IsInBounds
	{
		get
		{
			Vector3 p = transform.position;
			return p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
		}
	}

	protected virtual void Update()
	{
		UpdatePosition();
	}

	public void UpdatePosition()
	{
		transform.position = Circle.AngleToPoint(Data.Angle, 0);
	}
}
