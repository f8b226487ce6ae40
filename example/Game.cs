// Scene "Game" built in code, as its objects would stand in Unity, and the typed lines that play it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.Events;

/// <summary>
/// Static holder for the scene's objects: Build creates them when Host loads the scene, Command
/// turns a typed line into input or progress calls followed by frames, and Screen renders the
/// result as text.
/// </summary>
public static class Game
{
	public static GUIManager gui;
	public static GUIShadow shadow;
	public static GameProgress progress;
	public static Player player;
	public static Coin[] coins;
	public static Chest[] chests;
	public static Pot[] pots;
	public static Destructible[] breakables;
	public static PressurePlate[] plates;
	public static LevelScreen[] levels;
	public static Amulet[] amulets;
	public static Guardian[] guardians;
	/// <summary>
	/// One entry per menu, in the order Build makes them; Screen shows the first whose object is
	/// active while GUIManager.guiShown is set.
	/// </summary>
	static readonly List<(string title, GameObject menu, CustomButton[] buttons)> menus = new List<(string, GameObject, CustomButton[])>();

	public static void Start()
	{
		// Must be set before Load, which calls it at once; a scene load requested during a frame
		// calls it again at that frame's end.
		Host.sceneBuilder = Build;
		Host.Load("Game");
		// Host runs Awake and Start only inside a frame, so no level object has registered with
		// GameProgress.Instance until these frames run.
		Frames();
	}

	static void Build(string sceneName)
	{
		menus.Clear();
		GameObject guiObject = new GameObject();
		guiObject.AddComponent<Camera>();
		guiObject.AddComponent<AudioSource>();
		gui = guiObject.AddComponent<GUIManager>();
		gui.guiDisplay = new GameObject();
		gui.guiDisplay.AddComponent<Renderer>();
		shadow = Add<GUIShadow>();
		shadow.gameObject.AddComponent<Renderer>();
		shadow.guiDisplay = gui.guiDisplay;
		shadow.transform.localPosition = new Vector3(0.05f, -0.05f, 0f);
		gui.guiCanvas = Add<Canvas>();
		gui.bulletsCounter = Add<Text>();
		gui.gemsCounter = Add<Text>();
		gui.coinsCounter = Add<Text>();
		gui.audioMixer = new AudioMixer();

		// Button order sets both the up and down links and the indexes below: 0 Continue, 1
		// Options, 2 Restart, 3 Exit.
		CustomButton[] main = Menu(out gui.mainMenu, "Main menu", ("Continue", gui.ResumeGame), ("Options", gui.ShowOptions), 
			("Restart", gui.ShowRestartDialog), ("Exit", gui.ShowExitDialog));
		gui.continueBtn = main[0];
		gui.optionsBtn = main[1];
		gui.restartBtn = main[2];
		gui.exitBtn = main[3];
		CustomButton[] options = Menu(out gui.optionsMenu, "Options", ("Sound", gui.SoundVolumeUp), ("Music", gui.MusicVolumeUp), 
			("Help", gui.ShowHelp));
		gui.soundBtn = options[0];
		gui.musicBtn = options[1];
		gui.helpBtn = options[2];
		// Only the first button of each of these menus is kept, and in both dialogs that is No.
		gui.helpBackBtn = Menu(out gui.helpMenu, "Help: up, down, submit, cancel; left and right set a volume", ("Back", gui.HideHelp))[0];
		gui.restartNoBtn = Menu(out gui.restartDialog, "Restart? Your progress will be lost", ("No", gui.HideRestartDialog), 
			("Yes", gui.RestartGame))[0];
		gui.exitNoBtn = Menu(out gui.exitDialog, "Exit the game?", ("No", gui.HideExitDialog), ("Yes", gui.ExitGame))[0];

		// Components enter Host's list in creation order, so within each pass of a frame
		// GameProgress and Player are called before the level objects.
		progress = Add<GameProgress>();
		progress.player = player = Add<Player>();
		// Ids come from the index: 0 and 1 for the first two coins, -1 for the third.
		coins = Place<Coin>(3, (coin, i) => coin.coinId = i < 2 ? i : -1);
		// Chest 0 holds a gem and chest 1 does not; likewise only pot 0 holds a coin.
		chests = Place<Chest>(2, (chest, i) => { chest.chestId = i; chest.holdsGem = i == 0; });
		pots = Place<Pot>(2, (pot, i) => { pot.potId = i; pot.holdsCoin = i == 0; });
		breakables = Place<Destructible>(2, (breakable, i) => breakable.destructibleId = i);
		plates = Place<PressurePlate>(2, (plate, i) => plate.plateId = i);
		levels = Place<LevelScreen>(2, (level, i) => level.levelId = i);
		amulets = Place<Amulet>(2, (amulet, i) => amulet.amuletId = i);
		// Guardian 0 needs 2 coins and 0 gems; guardian 1 needs 2 + 2 × 1 = 4 coins and 1 gem.
		guardians = Place<Guardian>(2, (guardian, i) => { guardian.guardianId = i; guardian.coinsRequired = 2 + 2 * i; guardian.gemsRequired = i; });
	}

	static T Add<T>() where T : Component, new()
	{
		return new GameObject().AddComponent<T>();
	}

	static T[] Place<T>(int count, Action<T, int> setUp) where T : Component, new()
	{
		T[] placed = new T[count];
		for(int i = 0; i < count; i++)
		{
			placed[i] = Add<T>();
			// Runs right after each Add and before any frame, so ids and contents are set before
			// Start registers the object.
			setUp(placed[i], i);
		}
		return placed;
	}

	// A menu with its buttons top to bottom, each with its label, navigation and action.
	static CustomButton[] Menu(out GameObject menu, string title, params (string label, UnityAction action)[] entries)
	{
		menu = new GameObject();
		CustomButton[] buttons = new CustomButton[entries.Length];
		for(int i = 0; i < entries.Length; i++)
		{
			buttons[i] = Add<CustomButton>();
			buttons[i].text = Add<Text>().gameObject;
			buttons[i].text.GetComponent<Text>().text = entries[i].label;
			buttons[i].action = new UnityEvent();
			buttons[i].action.AddListener(entries[i].action);
			// Links each button with the one above it, so the first has no up neighbour and the
			// last has no down one.
			if(i > 0)
			{
				buttons[i].navigation.selectOnUp = buttons[i - 1];
				buttons[i - 1].navigation.selectOnDown = buttons[i];
			}
		}
		menus.Add((title, menu, buttons));
		return buttons;
	}

	// Holds a button for one frame: it is released on the next.
	public static void Press(string buttonName)
	{
		// Input.NextFrame copies held at the frame's start, so GetButtonDown is true during this
		// frame and GetButtonUp is true on the next.
		Input.held.Add(buttonName);
		Host.Frame();
		Input.held.Remove(buttonName);
	}

	// Tilts an axis for one frame.
	public static void Tilt(string axisName, float value)
	{
		Input.axes[axisName] = value;
		Host.Frame();
		Input.axes.Remove(axisName);
	}

	// Frames enough for the menu to finish sliding and for the next button move.
	public static void Frames()
	{
		// With frameTime 0.02 and time scale 1, this is 40 × 0.02 = 0.8 seconds of game time; at
		// time scale 0, Host's clock does not move.
		for(int i = 0; i < 40; i++)
			Host.Frame();
	}

	// Runs one typed line and the frames after it; false, having done nothing, for a line it doesn't know.
	public static bool Command(string line)
	{
		// An empty line leaves no words, so words[0] throws IndexOutOfRangeException and the line
		// counts as unknown, as does a missing argument or an index past an array.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch(words[0])
			{
				case "pause": Press("Pause"); break;
				case "cancel": Press("Cancel"); break;
				case "submit": Press("Submit"); break;
				case "up": Tilt("Vertical", 1f); break;
				case "down": Tilt("Vertical", -1f); break;
				case "left": Tilt("Horizontal", -1f); break;
				case "right": Tilt("Horizontal", 1f); break;
				// With an index, that coin object is collected; without one, a coin is counted
				// with null.
				case "coin": progress.CollectCoin(words.Length > 1 ? coins[int.Parse(words[1])] : null); break;
				case "gem": progress.CollectGem(null); break;
				// Awards the chest's content the way Chest.Load does: a gem if holdsGem, else a
				// coin.
				case "chest":
					Chest chest = chests[int.Parse(words[1])];
					progress.CollectChest(chest);
					if(chest.holdsGem)
						progress.CollectGem(null);
					else
						progress.CollectCoin(null);
					break;
				case "pot":
					Pot pot = pots[int.Parse(words[1])];
					progress.CollectPot(pot);
					if(pot.holdsCoin)
						progress.CollectCoin(null);
					break;
				case "break": progress.BreakDestructible(breakables[int.Parse(words[1])]); break;
				case "plate": progress.ActivatePressurePlate(plates[int.Parse(words[1])]); break;
				case "screen": progress.VisitLevelScreen(levels[int.Parse(words[1])]); break;
				case "amulet": progress.CollectAmulet(amulets[int.Parse(words[1])]); break;
				case "bullets": progress.Bullets = int.Parse(words[1]); break;
				case "respawn": player.SetRespawnPoint(new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0f)); break;
				case "save": progress.SaveProgress(); break;
				default: return false;
			}
		}
		catch(Exception e) when(e is IndexOutOfRangeException || e is FormatException)
		{
			// Every parse and lookup in the cases comes before the call it feeds, so a line
			// rejected here for those has changed nothing and runs no frames.
			return false;
		}
		Frames();
		return true;
	}

	public static string Screen()
	{
		StringBuilder screen = new StringBuilder();
		// With no match, FirstOrDefault gives a default tuple, whose menu is null.
		var open = menus.FirstOrDefault(menu => GUIManager.guiShown && menu.menu.activeSelf);
		if(open.menu == null)
			screen.AppendLine("The game runs.");
		else
		{
			screen.AppendLine("Paused. " + open.title);
			foreach(CustomButton button in open.buttons)
				screen.AppendLine((button.buttonState == CustomButton.State.Normal ? "    " : "  > ") + button.text.GetComponent<Text>().text);
		}
		screen.AppendLine("Coins " + gui.coinsCounter.text + "  Gems " + gui.gemsCounter.text + "  Bullets " + gui.bulletsCounter.text + 
			"  Time scale " + Time.timeScale.ToString("0.#####"));
		screen.Append("Player at (" + player.transform.position.x + ", " + player.transform.position.y + ")  Guardians given way: " + 
			string.Join(", ", guardians.Select(guardian => guardian.collected ? "yes" : "no")));
		return screen.ToString();
	}
}
