/*
 * Registers on Start; Save writes the id and then the flag, while Load reads only the flag and
 * re-collects the coin when it is set.
 */
using UnityEngine;
using System.IO;

public class Coin : MonoBehaviour
{
	public int coinId;
	public bool collected;

	void Start()
	{
		GameProgress.Instance.RegisterCoin(this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(coinId);
		writer.Write(collected);
	}

	public void Load(BinaryReader reader)
	{
		if(reader.ReadBoolean())
		{
			GameProgress.Instance.CollectCoin(this, false);
		}
	}
}
