/*
 * Copies the element's UI material and passes it two colours and a circle centred on the parent's
 * origin, measured in multiples of this element's width.
 */
using UnityEngine;
using UnityEngine.UI;

public class CircleButton : MonoBehaviour
{
    public Color Color;
    public Color BackgroundColor;

    private void Start()
    {
        var rt      = GetComponent<RectTransform>();
        var width   = rt.sizeDelta.x;
        // For example, position (30, 40) and width 100 give radius 0.5 and centre (-0.3, -0.4).
        var radius  = rt.localPosition.magnitude / width;
        var coords  = (-rt.localPosition) / width;
        var graphic = GetComponent<Graphic>();
        // Working on a copy keeps these values off other graphics that share the original
        // material.
        var mat     = new Material(graphic.material);
        mat.SetFloat("_Radius", radius);
        mat.SetFloat("_X", coords.x);
        mat.SetFloat("_Y", coords.y);
        mat.SetColor("_CircleColor", Color);
        mat.SetColor("_Color", BackgroundColor);
        graphic.material = mat;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
