/// <summary>
/// Shape of the level list JSON, with one field per pack.
/// </summary>
public class PackInfoList
{
	public PackInfo basicPack;

	public PackInfo advancedPack;

	public PackInfo masterPack;

    public PackInfo masterDemoPack;
}
