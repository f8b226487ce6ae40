/*
 * Registers on Start; Save writes the id and the collected flag, and Load reads just the flag and,
 * if it is set, re-collects the chest plus its gem or, otherwise, a coin.
 */
using UnityEngine;
using System.IO;

public class Chest : MonoBehaviour
{
	public int chestId;
	public bool holdsGem;
	public bool collected;

	void Start()
	{
		GameProgress.Instance.RegisterChest(this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(chestId);
		writer.Write(collected);
	}

	public void Load(BinaryReader reader)
	{
		if(reader.ReadBoolean())
		{
			GameProgress.Instance.CollectChest(this, false);

			if(holdsGem)
				GameProgress.Instance.CollectGem(null, false);
			else
				GameProgress.Instance.CollectCoin(null, false);
		}
	}
}
