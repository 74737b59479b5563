/*
 * Describes one hexagon tile: line colours keyed by unrotated edge, a current rotation, and index
 * arithmetic over the six edges in clockwise order. GetRotatedDirection and GetOriginalDirection
 * convert between unrotated and on-screen edges, GetColor and ColorFor read colours through that
 * mapping, and RotateNext steps the rotation one edge. IsMatch compares two hexes by rotation type
 * and unrotated colours only.
 */
using System.Collections.Generic;

public class HexInfo
{
    public bool @fixed;

    /// <summary>
    /// Must be equal in both hexes for IsMatch to succeed.
    /// </summary>
    public RotationType rotationType;

    public LineDirectionType currentRotation;

    /// <summary>
    /// Keyed by the unrotated edge; GetColor maps a screen direction back before looking up.
    /// </summary>
    public Dictionary<LineDirectionType, LineColorType> lineColors;

    private List<LineDirectionType> realValues;

    public List<LineDirectionType> RealValues { get { return realValues; } }

    /// <summary>
    /// The list runs clockwise from Top, so an index is the number of 60-degree steps from Top, the
    /// same number CurrentRotationNum gives.
    /// </summary>
    public HexInfo()
    {
        List<LineDirectionType> list = new List<LineDirectionType>();
        list.Add(LineDirectionType.Top);
        list.Add(LineDirectionType.TopRight);
        list.Add(LineDirectionType.BottomRight);
        list.Add(LineDirectionType.Bottom);
        list.Add(LineDirectionType.BottomLeft);
        list.Add(LineDirectionType.TopLeft);
        realValues = list;
    }

    private LineDirectionType GetRealValue(int index)
    {
        // Returns the edge after index, wrapping at six; callers add 5 so the sum stays
        // non-negative for C#'s %, e.g. index 5 gives Top.
        return realValues[(index + 1) % realValues.Count];
    }

    /// <summary>
    /// Reads this hex's colour on the edge opposite the given one, e.g. TopRight reads BottomLeft;
    /// unknown values give NoColor.
    /// </summary>
    public LineColorType ColorFor(LineDirectionType direction)
    {
        switch (direction)
        {
            case LineDirectionType.Bottom:
                return GetColor(LineDirectionType.Top);
            case LineDirectionType.Top:
                return GetColor(LineDirectionType.Bottom);
            //-----------------------------------------------------
            case LineDirectionType.TopRight:
                return GetColor(LineDirectionType.BottomLeft);
            case LineDirectionType.TopLeft:
                return GetColor(LineDirectionType.BottomRight);
            //-----------------------------------------------------
            case LineDirectionType.BottomLeft:
                return GetColor(LineDirectionType.TopRight);
            case LineDirectionType.BottomRight:
                return GetColor(LineDirectionType.TopLeft);
        }
        return LineColorType.NoColor;
    }

    public LineColorType GetColor(LineDirectionType direction)
    {
        LineDirectionType originalDirection = GetOriginalDirection(direction);
        if (lineColors.ContainsKey(originalDirection))
        {
            return lineColors[originalDirection];
        }
        return LineColorType.NoColor;
    }

    public LineDirectionType GetRotatedDirection(LineDirectionType line)
    {
        // Works out to (line + rotation) mod 6: TopRight (1) with rotation Bottom (3) gives
        // (1+3+5+1) % 6 = 4, BottomLeft.
        return GetRealValue(realValues.IndexOf(line) + realValues.IndexOf(currentRotation) + 5);
    }

    public LineDirectionType GetOriginalDirection(LineDirectionType line)
    {
        // Top is rotation zero, for which the formula below would also return the edge unchanged.
        if (currentRotation == LineDirectionType.Top) return line;

        // Inverse of GetRotatedDirection: BottomLeft (4) under rotation Bottom (3) gives (4-3+5+1)
        // % 6 = 1, TopRight; the +5 keeps the index non-negative.
        return GetRealValue(realValues.IndexOf(line) - realValues.IndexOf(currentRotation) + 5);
    }

    public float GetRotationAngle()
    {
        return GetRotationAngle(currentRotation);
    }

    public float GetRotationAngle(LineDirectionType line)
    {
        // Each clockwise step adds -60 degrees, so the angle is -60 times CurrentRotationNum; Top
        // and unlisted values give 0.
        switch (line)
        {
            case LineDirectionType.TopRight:
                return -60;

            case LineDirectionType.TopLeft:
                return -300;

            case LineDirectionType.Bottom:
                return -180;

            case LineDirectionType.BottomRight:
                return -120;

            case LineDirectionType.BottomLeft:
                return -240;

            default:
                return 0;
        }
    }

    public void RotateNext()
    {
        // Moves to the next edge clockwise; TopLeft wraps to Top.
        currentRotation = GetRealValue(realValues.IndexOf(currentRotation));
    }

    //Тупо идем по списку направлений линий и сравниваем пути обоих ячеек
    //Можно было бы конечно просто сравнить повороты и направления линий,
    //но что-то пошло, было неохота
    public bool IsMatch(HexInfo hi)
    {
        if (hi == null) return false;
        // When either side has no colour dictionary, they match only if the other has no colours.
        if (hi.lineColors == null) return lineColors == null || lineColors.Count == 0;
        if (lineColors == null) return hi.lineColors.Count == 0;
        if (hi.rotationType != rotationType) return false;

        // Compares unrotated colours, so currentRotation is ignored; each of the six edges must be
        // present in both or neither, with equal colours.
        foreach (LineDirectionType direction in hi.RealValues)
        {
            if (lineColors.ContainsKey(direction))
            {
                if (!hi.lineColors.ContainsKey(direction)) return false;
                if (lineColors[direction] == hi.lineColors[direction]) continue;
                return false;
            }
            else
            {
                if (hi.lineColors.ContainsKey(direction)) return false;
            }
        }

        // Once all six edges agree, counts can differ only when a dictionary holds keys outside
        // these six.
        if (hi.lineColors.Count != lineColors.Count) return false;
        return true;
    }

    public int CurrentRotationNum()
    {
        switch (currentRotation)
        {
            case LineDirectionType.Top:
                return 0;

            case LineDirectionType.TopRight:
                return 1;

            case LineDirectionType.BottomRight:
                return 2;

            case LineDirectionType.Bottom:
                return 3;

            case LineDirectionType.BottomLeft:
                return 4;

            case LineDirectionType.TopLeft:
                return 5;

            default:
                return 0;
        }
    }
}
