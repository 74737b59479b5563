/*
 * Moves a hole entity every frame and shows its sprite only while it is in bounds. UpdateLayout
 * sends the circle's colour, the previous circle's colour, and a radius and offset divided by the
 * hole's x scale to the sprite's shader.
 */
using UnityEngine;

[RequireComponent(typeof (SpriteRenderer))]
public class Hole : Entity
{
    #region Unity methods

    protected override void Update()
    {
        UpdatePosition();

        // Disabling only the renderer keeps Update running, so the sprite reappears when the hole
        // comes back into bounds.
        GetComponent<SpriteRenderer>().enabled = IsInBounds;
    }

    #endregion Unity methods

    #region Public methods

    public void UpdateLayout()
    {
        var localScale  = transform.localScale.x;
        var normRadius  = Circle.Radius / localScale;
        var normPosition = (Circle.Position - Circle.AngleToPoint(Data.Angle, 0)) / localScale;

        // In Unity, reading .material gives this renderer its own material instance.
        var material = GetComponent<SpriteRenderer>().material;
        material.SetColor("_Color",                 Circle.Color);
        material.SetColor("_CircleColor",           Circle.Previous.Color);
        material.SetFloat("_Radius", normRadius);
        material.SetFloat("_X", normPosition.x);
        material.SetFloat("_Y", normPosition.y);
    }

    #endregion Public methods
}
