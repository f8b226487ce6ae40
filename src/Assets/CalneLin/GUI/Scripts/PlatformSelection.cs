/*
 * Writes the stored player preferences to disk through PlayerPrefs.Save.
 */
using UnityEngine;

public class PlatformSelection
{
	public static void SaveSettings()
	{
		PlayerPrefs.Save();
	}
}
