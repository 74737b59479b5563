/*
 * A serializable ring description, so Unity can store and edit its radius, width and colour.
 */
using System;

using UnityEngine;

using Random = UnityEngine.Random;

[Serializable]
public class RingLayout
{
    public int  Radius;
    public int  Width;
    public Color Color;
}
