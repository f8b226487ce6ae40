/*
 * Registers on Start; Save writes the id and then the broken flag, while Load reads only that flag
 * and breaks the object again when it is set.
 */
using UnityEngine;
using System.IO;

public class Destructible : MonoBehaviour
{
	public int destructibleId;
	public bool isBroken;

	void Start()
	{
		GameProgress.Instance.RegisterDestructible(this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(destructibleId);
		writer.Write(isBroken);
	}

	public void Load(BinaryReader reader)
	{
		if(reader.ReadBoolean())
		{
			GameProgress.Instance.BreakDestructible(this, false);
		}
	}
}
