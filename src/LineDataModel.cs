/// <summary>
/// Line colour and direction choices; BaseSum follows the six directions.
/// </summary>
public enum LineColorType 
{
    NoColor,
    Red,
    Green,
    Yellow,
    Blue,
    Orange,
    Purpur,
    Black,
    Transparent
}

public enum LineDirectionType
{
    NoDirection,
	TopLeft,
	Top,
	TopRight,
	BottomLeft,
	Bottom,
	BottomRight,
    BaseSum
}
