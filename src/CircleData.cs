/*
 * Plain data for circles and the entities that move on them. Each EntityData links back to its
 * CircleData, and each CircleData lists its entities and a hole angle.
 */
using System.Collections.Generic;

using UnityEngine;

public class CircleData
{
    public float HoleAngle;
    public List<EntityData> Entities = new List<EntityData>();
}

public class EntityData
{
    public enum CircleDirection
    {
        Clockwise,
        Counterclockwise,
    }

    public enum CircleSide
    {
        Inner,
        Outer,
    }

    public float StartAngle;

    public float StartTime;

    public float Speed;

    public CircleDirection Direction;

    public CircleSide Side;

    public float Radius;

    private float _angle;

    public CircleData Circle;

    public float Angle
    {
        get { return _angle; }
        // Mathf.Repeat wraps the angle into [0, 360): 370 becomes 10, and -30 becomes 330.
        set { _angle = Mathf.Repeat(value, 360f); }
    }
}
