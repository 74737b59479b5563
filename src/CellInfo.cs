/// <summary>
/// A cell matches another only when it has hex data and HexInfo.IsMatch agrees.
/// </summary>
public class CellInfo
{
    public HexInfo hexInfo;

    public bool educationFake;

    public bool IsMatchInfo(CellInfo other)
    {
        if (hexInfo == null) return false;
        return hexInfo.IsMatch(other.hexInfo);
    }
}
