/*
 * Registers with GameProgress.Instance on Start; each UpdateStatus call collects it once
 * CoinsCollected and Gems both reach its thresholds, and Save and Load keep its collected flag
 * after its id.
 */
using UnityEngine;
using System.IO;

public class Guardian : MonoBehaviour
{
	public int guardianId;
	public int coinsRequired;
	public int gemsRequired;
	public bool collected;

	void Start()
	{
		GameProgress.Instance.RegisterGuardian(this);
	}

	public void UpdateStatus()
	{
		if(!collected && GameProgress.Instance.CoinsCollected >= coinsRequired && 
			GameProgress.Instance.Gems >= gemsRequired)
		{
			GameProgress.Instance.CollectGuardian(this, false);
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(guardianId);
		writer.Write(collected);
	}

	public void Load(BinaryReader reader)
	{
		if(reader.ReadBoolean())
		{
			GameProgress.Instance.CollectGuardian(this, false);
		}
	}
}
