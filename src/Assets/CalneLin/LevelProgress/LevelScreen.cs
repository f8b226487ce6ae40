/*
 * Registers on Start; Save writes the id and then the visited flag, while Load reads only that
 * flag and marks the screen visited again when it is set.
 */
using UnityEngine;
using System.IO;

public class LevelScreen : MonoBehaviour
{
	public int levelId;
	public bool visited;

	void Start()
	{
		GameProgress.Instance.RegisterLevelScreen(this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(levelId);
		writer.Write(visited);
	}

	public void Load(BinaryReader reader)
	{
		if(reader.ReadBoolean())
		{
			GameProgress.Instance.VisitLevelScreen(this, false);
		}
	}
}
