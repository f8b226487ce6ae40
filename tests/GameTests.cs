/*
 * Tests that drive the scene "Game" the way a player would: they send typed lines through
 * Game.Command, presses and tilts through Game.Press and Game.Tilt, and advance frames with
 * Host.Frame. After each step they check menu state, HUD text, mixer values and the save file.
 * Each test instance gets its own temporary folder as Application.persistentDataPath. NextRun
 * starts the scene again over that folder, so a test can check what a later run reads back.
 * Parallel runs are turned off because the tests share static state such as Time.timeScale,
 * Host.quit, GUIManager.guiShown and Game.gui.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scene "Game" in a data folder of its own, as a player would.
public class GameTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so every test gets a fresh, empty folder and
	/// starts with no save file.
	/// </summary>
	readonly string folder = Directory.CreateTempSubdirectory().FullName;

	public GameTests()
	{
		// Static values survive from one test to the next: a test that pauses or quits would
		// otherwise leave time slowed or the quit flag set for the following test.
		Time.timeScale = 1f;
		Host.quit = false;
		NextRun();
	}

	// As the game's next run: PlayerPrefs read back from disk, the scene built anew.
	void NextRun()
	{
		// The path must be set before Game.Start so that the scene's loading reads this test's
		// folder.
		Application.persistentDataPath = folder;
		Game.Start();
	}

	/// <summary>
	/// A line the game does not recognise fails the test, and the line itself is the failure
	/// message.
	/// </summary>
	static void Play(params string[] lines)
	{
		foreach(string line in lines)
			Assert.True(Game.Command(line), line);
	}

	/// <summary>
	/// Built from the current data path, so it always points into this test's folder.
	/// </summary>
	static string SavePath => Path.Combine(Application.persistentDataPath, "progress.dat");

	/// <summary>
	/// A button's caption is the Text component on the object held in its text field.
	/// </summary>
	static string Label(CustomButton button) => button.text.GetComponent<Text>().text;

	static float Mixer(string name)
	{
		// GetFloat returns false for a name that was never set, so this also checks that the game
		// has written the mixer value.
		Assert.True(Game.gui.audioMixer.GetFloat(name, out float value));
		return value;
	}

	/// <summary>
	/// A selected button is one in the Highlighted state.
	/// </summary>
	static void Selected(CustomButton button) => Assert.Equal(CustomButton.State.Highlighted, button.buttonState);

	[Fact]
	public void PauseSlidesTheMenuInWithContinueSelected()
	{
		Game.Press("Pause");
		Host.Frame();
		// After one frame the display's scale has only reached 0.2; after the remaining frames it
		// reaches 1.
		Assert.Equal(0.2f, Game.gui.guiDisplay.transform.localScale.y, 4);
		Game.Frames();
		Assert.Equal(1f, Game.gui.guiDisplay.transform.localScale.y, 4);
		Assert.Equal(1f, Game.gui.guiDisplay.GetComponent<Renderer>().material.mainTextureScale.y, 4);
		Assert.True(Game.gui.mainMenu.activeSelf);
		Selected(Game.gui.continueBtn);
		// A paused game runs time at 0.00001, not at zero.
		Assert.Equal(0.00001f, Time.timeScale);
	}

	[Theory]
	[InlineData("pause")]
	[InlineData("cancel")]
	[InlineData("submit")]
	public void ResumeSlidesTheMenuOutAndRestoresTimeScale(string line)
	{
		Play("pause", line);
		Assert.False(GUIManager.guiShown);
		Assert.False(Game.gui.guiDisplay.activeSelf);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void MovesFollowNavigationAndSubmitActsAFrameAfterRelease()
	{
		Play("pause");
		// Two -1 tilts in a row move the selection only one step, from Continue to Options.
		Game.Tilt("Vertical", -1f);
		Game.Tilt("Vertical", -1f);
		Selected(Game.gui.optionsBtn);
		Assert.Equal(CustomButton.State.Normal, Game.gui.continueBtn.buttonState);
		Game.Frames();
		Play("up");
		Selected(Game.gui.continueBtn);
		Play("down");
		// Submit marks the button Pressed at once, but the options menu opens only on the second
		// frame after that.
		Game.Press("Submit");
		Assert.Equal(CustomButton.State.Pressed, Game.gui.optionsBtn.buttonState);
		Host.Frame();
		Assert.False(Game.gui.optionsMenu.activeSelf);
		Host.Frame();
		Assert.True(Game.gui.optionsMenu.activeSelf);
	}

	[Fact]
	public void OptionsOpensAndCancelReturnsToItsButton()
	{
		Play("pause", "down", "submit");
		Assert.True(Game.gui.optionsMenu.activeSelf);
		Assert.False(Game.gui.mainMenu.activeSelf);
		Selected(Game.gui.soundBtn);
		// Cancel returns the selection to the button that opened the menu.
		Play("cancel");
		Assert.True(Game.gui.mainMenu.activeSelf);
		Assert.False(Game.gui.optionsMenu.activeSelf);
		Selected(Game.gui.optionsBtn);
	}

	[Fact]
	public void VolumesSetTheMixerAndAreKeptForTheNextRun()
	{
		// Left lowers sound from 5 to 4, which the test expects to show on the mixer as -5.
		Play("pause", "down", "submit", "left", "down", "submit");
		Assert.Equal("Sound: 4/5", Label(Game.gui.soundBtn));
		Assert.Equal(-5f, Mixer("SoundVol"));
		Assert.Equal("Music: 5/5", Label(Game.gui.musicBtn));
		Assert.Equal(0f, Mixer("MusicVol"));
		NextRun();
		Assert.Equal("Sound: 4/5", Label(Game.gui.soundBtn));
		Assert.Equal("Music: 5/5", Label(Game.gui.musicBtn));
		Assert.Equal(-5f, Mixer("SoundVol"));
	}

	[Fact]
	public void VolumeWrapsBothWaysAndZeroIsSilence()
	{
		// Right from 5 wraps round to 0, which is expected to set the mixer to -80, and left from
		// 0 wraps back to 5.
		Play("pause", "down", "submit", "right");
		Assert.Equal("Sound: 0/5", Label(Game.gui.soundBtn));
		Assert.Equal(-80f, Mixer("SoundVol"));
		Play("left");
		Assert.Equal("Sound: 5/5", Label(Game.gui.soundBtn));
		Play("down", "submit", "submit");
		Assert.Equal("Music: 0/5", Label(Game.gui.musicBtn));
		Assert.Equal(-80f, Mixer("MusicVol"));
	}

	[Fact]
	public void HelpOpensFromOptionsAndBackOrCancelReturns()
	{
		// From the sound button, two downs reach the help button.
		Play("pause", "down", "submit", "down", "down", "submit");
		Assert.True(Game.gui.helpMenu.activeSelf);
		Assert.False(Game.gui.optionsMenu.activeSelf);
		Selected(Game.gui.helpBackBtn);
		Play("submit");
		Assert.True(Game.gui.optionsMenu.activeSelf);
		Assert.False(Game.gui.helpMenu.activeSelf);
		Selected(Game.gui.helpBtn);
		Play("submit", "cancel");
		Assert.True(Game.gui.optionsMenu.activeSelf);
		Assert.False(Game.gui.helpMenu.activeSelf);
		Selected(Game.gui.helpBtn);
	}

	// Opens the dialog from the selected main menu button, then goes back by its No and by Cancel.
	static void DialogGoesBackOnNoOrCancel(GameObject dialog, CustomButton noBtn, CustomButton openBtn)
	{
		Play("submit");
		Assert.True(dialog.activeSelf);
		Selected(noBtn);
		Play("submit");
		Assert.False(dialog.activeSelf);
		Selected(openBtn);
		Play("submit", "cancel");
		Assert.False(dialog.activeSelf);
		Assert.True(Game.gui.mainMenu.activeSelf);
		Selected(openBtn);
	}

	[Fact]
	public void RestartDialogGoesBackOnNoOrCancelAndYesReloadsTheScene()
	{
		Play("coin 0", "pause", "down", "down");
		DialogGoesBackOnNoOrCancel(Game.gui.restartDialog, Game.gui.restartNoBtn, Game.gui.restartBtn);
		GUIManager before = Game.gui;
		// A new GUIManager instance shows that the scene was built again; the coin collected
		// before the restart is no longer counted.
		Play("submit", "down", "submit");
		Assert.NotSame(before, Game.gui);
		Assert.False(GUIManager.guiShown);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("0/4", Game.gui.coinsCounter.text);
	}

	[Fact]
	public void ResetDeletesTheSaveAndStoresANewSeed()
	{
		Play("coin 0");
		Assert.True(File.Exists(SavePath));
		// A seed outside 0 to 3 means the range check below can only pass if a new seed was
		// stored.
		GameProgress.randomizeSeed = 9;
		// These are the same keys as the restart dialog's Yes, which also deletes the save file.
		Play("pause", "down", "down", "submit", "down", "submit");
		Assert.False(File.Exists(SavePath));
		int seed = GameProgress.randomizeSeed;
		Assert.InRange(seed, 0, 3);
		NextRun();
		Assert.Equal(seed, GameProgress.randomizeSeed);
	}

	[Fact]
	public void ExitDialogGoesBackOnNoOrCancelAndYesQuits()
	{
		// Three downs from Continue reach the exit button.
		Play("pause", "down", "down", "down");
		DialogGoesBackOnNoOrCancel(Game.gui.exitDialog, Game.gui.exitNoBtn, Game.gui.exitBtn);
		Assert.False(Host.quit);
		Play("submit", "down", "submit");
		Assert.True(Host.quit);
	}

	[Fact]
	public void ShadowFollowsTheSlidingDisplayAndHidesWithIt()
	{
		Game.Press("Pause");
		Host.Frame();
		Transform display = Game.gui.guiDisplay.transform;
		Material displayMaterial = Game.gui.guiDisplay.GetComponent<Renderer>().material;
		Renderer shadow = Game.shadow.GetComponent<Renderer>();
		Assert.True(shadow.enabled);
		Assert.Equal(display.localScale.y, Game.shadow.transform.localScale.y);
		// The shadow sits 0.05 lower than the display and shares its height and texture scrolling.
		Assert.Equal(display.localPosition.y - 0.05f, Game.shadow.transform.localPosition.y, 5);
		Assert.Equal(displayMaterial.mainTextureScale.y, shadow.material.mainTextureScale.y);
		Assert.Equal(displayMaterial.mainTextureOffset.y, shadow.material.mainTextureOffset.y);
		Game.Frames();
		Play("cancel");
		Assert.False(shadow.enabled);
	}

	[Fact]
	public void LevelObjectsRegisterIntoTheHudTotals()
	{
		// Coins 0 and 1, chest 1's coin and pot 0's coin; chest 0's gem.
		Assert.Equal("0/4", Game.gui.coinsCounter.text);
		// The gem inside chest 0 is the only gem, hence the total of one.
		Assert.Equal("0/1", Game.gui.gemsCounter.text);
	}

	[Fact]
	public void CoinWithIdMinusOneIsNeitherCountedNorSaved()
	{
		// The counter goes up for this run, but nothing is saved, so the next run shows zero
		// again.
		Play("coin 2");
		Assert.Equal("1/4", Game.gui.coinsCounter.text);
		NextRun();
		Assert.Equal("0/4", Game.gui.coinsCounter.text);
	}

	[Fact]
	public void EachCollectSetsItsFlagAndSaves()
	{
		foreach(string line in new[] { "coin 0", "gem", "chest 1", "pot 0", "pot 1", "break 0", "plate 0", "screen 0", "amulet 0" })
		{
			// Deleting the file first means that any save found afterwards was written by this one
			// line.
			File.Delete(SavePath);
			Play(line);
			Assert.True(File.Exists(SavePath), line);
		}
		Assert.True(Game.coins[0].collected);
		Assert.True(Game.chests[1].collected);
		Assert.True(Game.pots[0].collected && Game.pots[1].collected);
		Assert.True(Game.breakables[0].isBroken);
		Assert.True(Game.plates[0].activated);
		Assert.True(Game.levels[0].visited);
		Assert.True(Game.amulets[0].collected);
		// Three coins come from coin 0, chest 1 and pot 0; pot 1 adds none.
		Assert.Equal("3/4", Game.gui.coinsCounter.text);
		Assert.Equal("1/1", Game.gui.gemsCounter.text);
	}

	[Fact]
	public void GuardianGivesWayOnceItsCoinsAndGemsAreHeld()
	{
		Play("coin 0");
		// Guardian 0 gives way only once coins 0 and 1 are both held; guardian 1 also needs the
		// gem.
		Assert.False(Game.guardians[0].collected);
		Play("coin 1");
		Assert.True(Game.guardians[0].collected);
		Play("pot 0", "chest 1");
		Assert.False(Game.guardians[1].collected);
		Play("gem");
		Assert.True(Game.guardians[1].collected);
	}

	[Fact]
	public void BulletsAndRespawnPointAreSavedAndLoaded()
	{
		Play("bullets 1", "respawn 3 4", "save");
		// The bullet counter is expected to read 1/2 after "bullets 1".
		Assert.Equal("1/2", Game.gui.bulletsCounter.text);
		NextRun();
		Assert.Equal("1/2", Game.gui.bulletsCounter.text);
		Assert.Equal(3f, Game.player.transform.position.x);
		Assert.Equal(4f, Game.player.transform.position.y);
	}

	[Fact]
	public void LoadRestoresEveryObjectAndCounterTwoFramesAfterStart()
	{
		Play("coin 1", "chest 0", "chest 1", "pot 0", "break 1", "plate 1", "screen 1", "amulet 1");
		Host.Load("Game");
		Host.Frame();
		Host.Frame();
		// Two frames after the load the coin is not yet restored; the third frame restores it.
		Assert.False(Game.coins[1].collected);
		Host.Frame();
		Assert.True(Game.coins[1].collected);
		Assert.True(Game.chests[0].collected && Game.chests[1].collected);
		Assert.True(Game.pots[0].collected);
		Assert.True(Game.breakables[1].isBroken);
		Assert.True(Game.plates[1].activated);
		Assert.True(Game.levels[1].visited);
		Assert.True(Game.amulets[1].collected);
		Assert.True(Game.guardians[0].collected);
		// Coin 1, chest 1 and pot 0 give three coins; chest 0 gives the gem.
		Assert.Equal("3/4", Game.gui.coinsCounter.text);
		Assert.Equal("1/1", Game.gui.gemsCounter.text);
	}

	[Fact]
	public void OlderFileWithFewerSectionsAndAnUnknownIdLoads()
	{
		using(BinaryWriter writer = new BinaryWriter(File.Create(SavePath)))
		{
			// Only the coins' section, as an older version saved it, with a coin this level lacks.
			writer.Write(2);
			// The test expects an id that no coin in the level has to be skipped without failing
			// the load.
			writer.Write(7);
			writer.Write(true);
			writer.Write(1);
			writer.Write(true);
		}
		NextRun();
		// The missing sections leave chests and other objects in their starting state.
		Assert.True(Game.coins[1].collected);
		Assert.Equal("1/4", Game.gui.coinsCounter.text);
		Assert.False(Game.chests[0].collected);
	}
}
