/*
 * Tracks the collectables and world state of one game and stores them in progress.dat under
 * persistentDataPath. Scene objects register through the Register methods, which add each object
 * once to its own list and grow totalCoins or totalGems. The Collect, Break, Activate and Visit
 * methods mark an object and mostly call SaveProgress. Start waits two frames before LoadProgress,
 * and SaveProgress writes nothing until LoadProgress has run. The file is a fixed sequence of
 * sections, and loading stops cleanly if the file ends after any section. Property setters refresh
 * the counters on GUIManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class GameProgress : MonoBehaviour
{
	private static GameProgress instance = null;
	public static GameProgress Instance
	{
		get { return GameProgress.instance; }
	}

	/// <summary>
	/// Static, between 0 and 3. It is read from PlayerPrefs in Awake, written back in Start, and
	/// replaced by ResetProgress.
	/// </summary>
	public static int randomizeSeed;
	public int totalCoins;
	public int totalGems;
	/// <summary>
	/// Must be assigned: SaveProgress reads its respawn point, and LoadProgress sets that point and
	/// calls Respawn.
	/// </summary>
	public Player player;
	/// <summary>
	/// Used only as the second number of the bullet counter text.
	/// </summary>
	public int bulletClip = 2;

	/// <summary>
	/// Setting through these properties refreshes the GUI text; writing the backing fields directly
	/// does not.
	/// </summary>
	public int CoinsCollected
	{
		get { return coinsCollected; }
		set 
		{
			coinsCollected = value;
			UpdateCoinsCounter();
		}
	}

	public int Bullets
	{
		get { return bullets; }
		set 
		{
			bullets = value;
			UpdateBulletsCounter();
		}
	}

	public int Gems
	{
		get { return gemsCollected; }
		set 
		{
			gemsCollected = value;
			UpdateGemsCounter();
		}
	}

	protected int coinsCollected;
	protected int gemsCollected;
	/// <summary>
	/// The starting count until a loaded file sets Bullets.
	/// </summary>
	protected int bullets = 5;

	protected List<Coin> coins;
	protected List<Chest> chests;
	protected List<Pot> pots;
	protected List<Destructible> breakables;
	protected List<PressurePlate> plates;
	protected List<LevelScreen> levels;
	protected List<Amulet> amulets;
	protected List<Guardian> guardians;

	protected bool gameLoaded;

	void Awake()
	{
		instance = this;

		coins = new List<Coin>();
		chests = new List<Chest>();
		pots = new List<Pot>();
		breakables = new List<Destructible>();
		plates = new List<PressurePlate>();
		levels = new List<LevelScreen>();
		amulets = new List<Amulet>();
		guardians = new List<Guardian>();

		// The integer Random.Range excludes its upper bound, so the default is 0 to 3. It is
		// computed even when the key already exists.
		randomizeSeed = PlayerPrefs.GetInt("RandomizeSeed", Random.Range(0, 4));

		totalCoins = 0;
		totalGems = 0;
	}

	IEnumerator Start()
	{
		// Objects that register within these two frames are in the lists when the file's ids are
		// matched.
		yield return null;
		yield return null;
		PlayerPrefs.SetInt("RandomizeSeed", randomizeSeed);
		LoadProgress();
	}

	protected void UpdateCoinsCounter()
	{
		// Shows collected over total, e.g. "3/12". The text is rebuilt each time a count or a
		// total changes.
		GUIManager.Instance.coinsCounter.text = string.Empty + coinsCollected + "/" + totalCoins;
	}

	protected void UpdateGemsCounter()
	{
		GUIManager.Instance.gemsCounter.text = string.Empty + gemsCollected + "/" + totalGems;
	}

	protected void UpdateBulletsCounter()
	{
		GUIManager.Instance.bulletsCounter.text = string.Empty + bullets + "/" + bulletClip;
	}

	/// <summary>
	/// A null coin still adds to the count; only the marking is skipped. Guardians re-check their
	/// status after every coin.
	/// </summary>
	public void CollectCoin(Coin coin, bool save = true)
	{
		CoinsCollected++;

		if(coin != null)
			coin.collected = true;

		foreach(Guardian guardian in guardians)
		{
			guardian.UpdateStatus();
		}

		if(save)
		{
			SaveProgress();
		}
	}

	public void CollectGem(Gem gem, bool save = true)
	{
		Gems++;

		foreach(Guardian guardian in guardians)
		{
			guardian.UpdateStatus();
		}

		if(save)
		{
			SaveProgress();
		}
	}

	/// <summary>
	/// Only marks the chest. The save flag is not read here, so the chest reaches the file at the
	/// next SaveProgress called from elsewhere.
	/// </summary>
	public void CollectChest(Chest chest, bool save = true)
	{
		chest.collected = true;
	}

	public void CollectPot(Pot pot, bool save = true)
	{
		pot.collected = true;

		// A pot holding a coin is not saved here; its state is written by a later save, such as
		// the one in CollectCoin.
		if(save && pot.holdsCoin == false)
		{
			SaveProgress();
		}
	}

	public void BreakDestructible(Destructible breakable, bool save = true)
	{
		breakable.isBroken = true;

		if(save)
		{
			SaveProgress();
		}
	}

	public void ActivatePressurePlate(PressurePlate plate, bool save = true)
	{
		plate.activated = true;

		if(save)
		{
			SaveProgress();
		}
	}

	public void VisitLevelScreen(LevelScreen level, bool save = true)
	{
		level.visited = true;

		if(save)
		{
			SaveProgress();
		}
	}

	public void CollectAmulet(Amulet amulet, bool save = true)
	{
		amulet.collected = true;

		if(save)
		{
			SaveProgress();
		}
	}

	public void CollectGuardian(Guardian guardian, bool save = true)
	{
		guardian.collected = true;

		if(save)
		{
			SaveProgress();
		}
	}

	public void RegisterCoin(Coin coin)
	{
		// A coinId of -1 keeps the coin out of the list and the total, so it is never saved or
		// loaded. Contains stops double counting.
		if(coin.coinId != -1 && !coins.Contains(coin))
		{
			coins.Add(coin);
			totalCoins ++;
			UpdateCoinsCounter();
		}
	}

	public void RegisterChest(Chest chest)
	{
		if(!chests.Contains(chest))
		{
			chests.Add(chest);

			// Each chest adds to exactly one total: gems if it holds a gem, coins otherwise.
			if(chest.holdsGem)
			{
				totalGems ++;
				UpdateGemsCounter();
			}
			else
			{
				totalCoins ++;
				UpdateCoinsCounter();
			}
		}
	}

	public void RegisterPot(Pot pot)
	{
		if(!pots.Contains(pot))
		{
			pots.Add(pot);

			if(pot.holdsCoin)
			{
				totalCoins ++;
				UpdateCoinsCounter();
			}
		}
	}

	public void RegisterDestructible(Destructible breakable)
	{
		if(!breakables.Contains(breakable))
		{
			breakables.Add(breakable);
		}
	}

	public void RegisterPressurePlate(PressurePlate plate)
	{
		if(!plates.Contains(plate))
		{
			plates.Add(plate);
		}
	}

	public void RegisterLevelScreen(LevelScreen level)
	{
		if(!levels.Contains(level))
		{
			levels.Add(level);
		}
	}

	public void RegisterAmulet(Amulet amulet)
	{
		if(!amulets.Contains(amulet))
		{
			amulets.Add(amulet);
		}
	}

	public void RegisterGuardian(Guardian guardian)
	{
		if(!guardians.Contains(guardian))
		{
			guardians.Add(guardian);
		}
	}

	/// <summary>
	/// Does nothing before LoadProgress, so the file is not written over before it has been read.
	/// The section order below must match LoadProgress exactly.
	/// </summary>
	public void SaveProgress()
	{
		if(!gameLoaded)
			return;

		Debug.Log("SAVING PROGRESS!");

		FileStream file = File.OpenWrite(Application.persistentDataPath + "/progress.dat");
		BinaryWriter writer = new BinaryWriter(file);

		writer.Write(coins.Count);
		foreach(Coin coin in coins)
		{
			coin.Save(writer);
		}

		writer.Write(chests.Count);
		foreach(Chest chest in chests)
		{
			chest.Save(writer);
		}

		writer.Write(pots.Count);
		foreach(Pot pot in pots)
		{
			pot.Save(writer);
		}

		writer.Write(breakables.Count);
		foreach(Destructible breakable in breakables)
		{
			breakable.Save(writer);
		}

		writer.Write(plates.Count);
		foreach(PressurePlate plate in plates)
		{
			plate.Save(writer);
		}

		writer.Write(levels.Count);
		foreach(LevelScreen level in levels)
		{
			level.Save(writer);
		}

		writer.Write(bullets);
		// Only x and y of the respawn point are stored.
		writer.Write(player.respawnPoint.x);
		writer.Write(player.respawnPoint.y);

		writer.Write(amulets.Count);
		foreach(Amulet amulet in amulets)
		{
			amulet.Save(writer);
		}

		writer.Write(guardians.Count);
		foreach(Guardian guardian in guardians)
		{
			guardian.Save(writer);
		}

		writer.Close();
		file.Close();
	}

	/// <summary>
	/// gameLoaded is set first, so saving is enabled even when no file exists yet.
	/// </summary>
	public void LoadProgress()
	{
		gameLoaded = true;

		if(File.Exists(Application.persistentDataPath + "/progress.dat"))
		{
			FileStream file = File.OpenRead(Application.persistentDataPath + "/progress.dat");
			BinaryReader reader = new BinaryReader(file);

			int count = reader.ReadInt32();
			int id;

			for(int i = 0; i < count; i++)
			{
				// Each record starts with an id matched against the registered objects. When none
				// matches, one boolean is read and discarded to step over the record.
				id = reader.ReadInt32();
				bool found = false;
				foreach(Coin coin in coins)
				{
					if(coin.coinId == id)
					{
						found = true;
						coin.Load(reader);
						break;
					}
				}

				if(!found)
				{
					Debug.LogWarning("PROGRESS LOAD: Read inexistent coin id: " + id);
					reader.ReadBoolean();
				}
			}

			//file may have been saved in an older version without some of the next data
			if(file.Position == file.Length)
			{
				CloseSaveFile(file, reader);
				return;
			}

			count = reader.ReadInt32();

			for(int i = 0; i < count; i++)
			{
				id = reader.ReadInt32();
				bool found = false;
				foreach(Chest chest in chests)
				{
					if(chest.chestId == id)
					{
						found = true;
						chest.Load(reader);
						break;
					}
				}

				if(!found)
				{
					Debug.LogWarning("PROGRESS LOAD: Read inexistent chest id: " + id);
					reader.ReadBoolean();
				}
			}

			//file may have been saved in an older version without some of the next data
			if(file.Position == file.Length)
			{
				CloseSaveFile(file, reader);
				return;
			}

			count = reader.ReadInt32();

			for(int i = 0; i < count; i++)
			{
				id = reader.ReadInt32();
				bool found = false;
				foreach(Pot pot in pots)
				{
					if(pot.potId == id)
					{
						found = true;
						pot.Load(reader);
						break;
					}
				}

				if(!found)
				{
					Debug.LogWarning("PROGRESS LOAD: Read inexistent pot id: " + id);
					reader.ReadBoolean();
				}
			}

			//file may have been saved in an older version without some of the next data
			if(file.Position == file.Length)
			{
				CloseSaveFile(file, reader);
				return;
			}

			count = reader.ReadInt32();

			for(int i = 0; i < count; i++)
			{
				id = reader.ReadInt32();
				bool found = false;
				foreach(Destructible breakable in breakables)
				{
					if(breakable.destructibleId == id)
					{
						found = true;
						breakable.Load(reader);
						break;
					}
				}

				if(!found)
				{
					Debug.LogWarning("PROGRESS LOAD: Read inexistent destructible id: " + id);
					reader.ReadBoolean();
				}
			}

			//file may have been saved in an older version without some of the next data
			if(file.Position == file.Length)
			{
				CloseSaveFile(file, reader);
				return;
			}

			count = reader.ReadInt32();

			for(int i = 0; i < count; i++)
			{
				id = reader.ReadInt32();
				bool found = false;
				foreach(PressurePlate plate in plates)
				{
					if(plate.plateId == id)
					{
						found = true;
						plate.Load(reader);
						break;
					}
				}

				if(!found)
				{
					Debug.LogWarning("PROGRESS LOAD: Read inexistent pressure plate id: " + id);
					reader.ReadBoolean();
				}
			}

			//file may have been saved in an older version without some of the next data
			if(file.Position == file.Length)
			{
				CloseSaveFile(file, reader);
				return;
			}

			count = reader.ReadInt32();

			for(int i = 0; i < count; i++)
			{
				id = reader.ReadInt32();
				bool found = false;
				foreach(LevelScreen level in levels)
				{
					if(level.levelId == id)
					{
						found = true;
						level.Load(reader);
						break;
					}
				}

				if(!found)
				{
					Debug.LogWarning("PROGRESS LOAD: Read inexistent level screen id: " + id);
					reader.ReadBoolean();
				}
			}

			//file may have been saved in an older version without some of the next data
			if(file.Position == file.Length)
			{
				CloseSaveFile(file, reader);
				return;
			}

			// Set through the property so the bullet counter updates. The respawn z is left at 0
			// because only x and y were saved.
			Bullets = reader.ReadInt32();
			Vector3 respawnPoint = Vector3.zero;
			respawnPoint.x = reader.ReadSingle();
			respawnPoint.y = reader.ReadSingle();
			player.SetRespawnPoint(respawnPoint);
			player.Respawn();

			//file may have been saved in an older version without some of the next data
			if(file.Position == file.Length)
			{
				CloseSaveFile(file, reader);
				return;
			}

			count = reader.ReadInt32();

			for(int i = 0; i < count; i++)
			{
				id = reader.ReadInt32();
				bool found = false;
				foreach(Amulet amulet in amulets)
				{
					if(amulet.amuletId == id)
					{
						found = true;
						amulet.Load(reader);
						break;
					}
				}

				if(!found)
				{
					Debug.LogWarning("PROGRESS LOAD: Read inexistent amulet id: " + id);
					reader.ReadBoolean();
				}
			}

			//file may have been saved in an older version without some of the next data
			if(file.Position == file.Length)
			{
				CloseSaveFile(file, reader);
				return;
			}

			count = reader.ReadInt32();

			for(int i = 0; i < count; i++)
			{
				id = reader.ReadInt32();
				bool found = false;
				foreach(Guardian guardian in guardians)
				{
					if(guardian.guardianId == id)
					{
						found = true;
						guardian.Load(reader);
						break;
					}
				}

				if(!found)
				{
					Debug.LogWarning("PROGRESS LOAD: Read inexistent guardian id: " + id);
					reader.ReadBoolean();
				}
			}

			CloseSaveFile(file, reader);
		}
	}

	protected void CloseSaveFile(FileStream file, BinaryReader reader)
	{
		reader.Close();
		file.Close();
	}

	/// <summary>
	/// Deletes only the file; the lists and counts in memory are left as they are. A new seed from
	/// 0 to 3 is chosen and stored.
	/// </summary>
	public void ResetProgress()
	{
		if(File.Exists(Application.persistentDataPath + "/progress.dat"))
		{
			File.Delete(Application.persistentDataPath + "/progress.dat");
		}

		randomizeSeed = Random.Range(0, 4);
		PlayerPrefs.SetInt("RandomizeSeed", randomizeSeed);
		PlatformSelection.SaveSettings();
	}
}
