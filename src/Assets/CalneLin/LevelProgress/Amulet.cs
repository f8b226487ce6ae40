/*
 * Registers with GameProgress.Instance on Start; Save writes the id and then the flag, while Load
 * reads only the flag and re-collects a set amulet.
 */
using UnityEngine;
using System.IO;

public class Amulet : MonoBehaviour
{
	public int amuletId;
	public bool collected;

	void Start()
	{
		GameProgress.Instance.RegisterAmulet(this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(amuletId);
		writer.Write(collected);
	}

	public void Load(BinaryReader reader)
	{
		if(reader.ReadBoolean())
		{
			GameProgress.Instance.CollectAmulet(this, false);
		}
	}
}
