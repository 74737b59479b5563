/*
 * One level pack: id, neighbour names and links, unlock threshold, ordered levels.
 */
using System.Collections.Generic;

public class PackInfo
{
	public string packId;

	public string prevPack;

	public string nextPack;

	public PackInfo nextPackInfo;

	public PackInfo prevPackInfo;

	public int unlockRuleLevels;

	public List<LevelListItemInfo> levels;
}
