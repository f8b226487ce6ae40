/*
 * Registers on Start; Save writes the id and the collected flag, and Load reads just the flag and,
 * if it is set, re-collects the pot and, when holdsCoin, one coin.
 */
using UnityEngine;
using System.IO;

public class Pot : MonoBehaviour
{
	public int potId;
	public bool holdsCoin;
	public bool collected;

	void Start()
	{
		GameProgress.Instance.RegisterPot(this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(potId);
		writer.Write(collected);
	}

	public void Load(BinaryReader reader)
	{
		if(reader.ReadBoolean())
		{
			GameProgress.Instance.CollectPot(this, false);

			if(holdsCoin)
				GameProgress.Instance.CollectCoin(null, false);
		}
	}
}
