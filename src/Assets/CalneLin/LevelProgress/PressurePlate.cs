/*
 * Registers on Start; Save writes the id and then the activated flag, while Load reads only that
 * flag and re-activates the plate when it is set.
 */
using UnityEngine;
using System.IO;

public class PressurePlate : MonoBehaviour
{
	public int plateId;
	public bool activated;

	void Start()
	{
		GameProgress.Instance.RegisterPressurePlate(this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(plateId);
		writer.Write(activated);
	}

	public void Load(BinaryReader reader)
	{
		if(reader.ReadBoolean())
		{
			GameProgress.Instance.ActivatePressurePlate(this, false);
		}
	}
}
