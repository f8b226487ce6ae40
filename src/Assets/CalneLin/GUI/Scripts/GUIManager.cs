/*
 * Runs the pause menu. Update reads the Cancel, Pause and Submit buttons and the Vertical and
 * Horizontal axes, moves one highlighted CustomButton along its navigation links, and invokes that
 * button's action a frame after Submit is released. PauseGame nearly freezes time, shows the
 * camera and canvas, returns the submenus to the main menu and starts TransitionGUI, which grows
 * the display in transitionSlices steps. ResumeGame runs the shrinking transition, and guiShown is
 * cleared and the saved time scale restored only when it ends. Sound and music volumes are integer
 * steps from 0 to maxVolume, mapped to mixer decibels and stored in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using System.Collections;

public class GUIManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so it is null before this component wakes, and a second GUIManager would
	/// replace it.
	/// </summary>
	private static GUIManager instance = null;
	public static GUIManager Instance
	{
		get { return GUIManager.instance; }
	}

	/// <summary>
	/// Static, so other scripts can read it without the instance. It is true from PauseGame until
	/// the hiding transition finishes.
	/// </summary>
	public static bool guiShown;

	public GameObject guiDisplay;
	public Canvas guiCanvas;
	public Text bulletsCounter;
	public Text gemsCounter;
	public Text coinsCounter;
	public Image playerIcon;

	public AudioClip buttonSelectSound;
	public AudioClip buttonPressSound;

	public GameObject mainMenu;
	public CustomButton continueBtn;

	public GameObject optionsMenu;
	public CustomButton soundBtn;
	public CustomButton musicBtn;
	public CustomButton optionsBtn;

	public GameObject helpMenu;
	public CustomButton helpBackBtn;
	public CustomButton helpBtn;

	public GameObject restartDialog;
	public CustomButton restartNoBtn;
	public CustomButton restartBtn;

	public GameObject exitDialog;
	public CustomButton exitNoBtn;
	public CustomButton exitBtn;

	public GameObject completedIconsContainer;
	public GameObject chestsIconsContainer;
	public GameObject shortcutsContainer;

	[HideInInspector]
	public bool blockGui;
	public AudioMixer audioMixer;

	public float transitionTimeStep = 0.1f;
	public int transitionSlices = 5;
	public float buttonChangeDelay = 0.3f;
	/// <summary>
	/// Kept between 0 and maxVolume by ChangeSoundVolume; Start replaces it with the saved value.
	/// </summary>
	[HideInInspector] public int soundVolume = 5;
	public int musicVolume = 4;
	protected int maxVolume = 5;

	protected Camera guiCamera;
	protected float oldTimeScale;
	protected CustomButton selectedButton;
	protected bool isTransitioning;
	/// <summary>
	/// Real seconds since the selection or a volume last changed; navigation waits until this
	/// reaches buttonChangeDelay.
	/// </summary>
	protected float lastButtonChangeTime;


	#region MonoBehaviourMethods

	void Awake()
	{
		instance = this;

		guiCamera = GetComponent<Camera>();
		// The GUI camera stays off until PauseGame turns it on.
		guiCamera.enabled = false;

		guiDisplay.SetActive(false);
		guiShown = false;
	}

	void Start()
	{
		guiCanvas.gameObject.SetActive(false);

		// Loads the saved volumes (defaults 5 and 4) without a sound. This also writes them back
		// to PlayerPrefs and sets both button labels.
		ChangeSoundVolume(PlayerPrefs.GetInt("SoundVol", 5), false);
		ChangeMusicVolume(PlayerPrefs.GetInt("MusicVol", 4), false);
	}

	void Update()
	{
		if(blockGui)
			return;

		if(guiShown)
		{
			// While paused, deltaTime is scaled by 0.00001, so dividing by timeScale gives back
			// real seconds: a 0.016 s frame yields 1.6e-7, and 1.6e-7 / 0.00001 = 0.016. The clamp
			// stops the value from growing without bound.
			lastButtonChangeTime = Mathf.Clamp(lastButtonChangeTime + Time.deltaTime / Time.timeScale, 
				0f, buttonChangeDelay + 0.1f);
		}

		if(guiShown && Input.GetButtonUp("Cancel"))
		{
			// Cancel is ignored while a button is held pressed. Otherwise it closes whichever
			// panel is open, and on the main menu it resumes the game.
			if(selectedButton == null || selectedButton.buttonState != CustomButton.State.Pressed)
			{
				if(mainMenu.activeSelf)
					ResumeGame();
				else if(helpMenu.activeSelf)
					HideHelp();
				else if(optionsMenu.activeSelf)
					HideOptions();
				else if(restartDialog.activeSelf)
					HideRestartDialog();
				else if(exitDialog.activeSelf)
					HideExitDialog();
			}

			// Returning here keeps Submit and navigation from also being handled on the frame
			// Cancel is released.
			return;
		}
		else if(Input.GetButtonUp("Pause"))
		{
			if(guiShown)
			{
				if(selectedButton == null || selectedButton.buttonState != CustomButton.State.Pressed)
				{
					ResumeGame();
				}
			}
			else
			{
				PauseGame();
			}

			return;
		}

		if(guiShown && selectedButton != null)
		{
			if(Input.GetButtonDown("Submit"))
			{
				// Pressing Submit only shows the pressed look and plays a sound; the action runs
				// on release.
				selectedButton.SetPressedState();
				GetComponent<AudioSource>().PlayOneShot(buttonPressSound);
			}

			if(Input.GetButtonUp("Submit"))
			{
				selectedButton.SetHighlightedState();
				StartCoroutine(CallSelectedButton());
			}

			// Navigation waits for buttonChangeDelay and is blocked while a button is pressed, so
			// a held stick moves one button per delay. The axis threshold scales with timeScale:
			// 0.01 at normal speed, 1e-7 while paused.
			if(lastButtonChangeTime >= buttonChangeDelay && 
				selectedButton.buttonState != CustomButton.State.Pressed)
			{
				if(Input.GetAxis("Vertical") > 0.01f * Time.timeScale)
				{
					if(selectedButton.navigation.selectOnUp != null)
					{
						// Clears the axis so the same push is not read again on the next frame.
						Input.ResetInputAxes();
						ChangeSelectedButton(selectedButton.navigation.selectOnUp.gameObject.GetComponent<CustomButton>());
					}
				}
				else if(Input.GetAxis("Vertical") < -0.01f * Time.timeScale)
				{
					if(selectedButton.navigation.selectOnDown != null)
					{
						Input.ResetInputAxes();
						ChangeSelectedButton(selectedButton.navigation.selectOnDown.gameObject.GetComponent<CustomButton>());
					}
				}
				else
				{
					// Horizontal input changes volume only when the sound or music button is
					// selected. It wraps: right from 5 gives (5+1)%6 = 0, and left from 0 gives
					// (0+5)%6 = 5.
					if((selectedButton == soundBtn || selectedButton == musicBtn) && 
						Input.GetAxis("Horizontal") > 0.01f * Time.timeScale)
					{
						if(selectedButton == soundBtn)
							ChangeSoundVolume((soundVolume + 1) % (maxVolume + 1));
						else if(selectedButton == musicBtn)
							ChangeMusicVolume((musicVolume + 1) % (maxVolume + 1));
					}
					else if((selectedButton == soundBtn || selectedButton == musicBtn) && 
						Input.GetAxis("Horizontal") < -0.01f * Time.timeScale)
					{
						if(selectedButton == soundBtn)
							ChangeSoundVolume((soundVolume + maxVolume) % (maxVolume + 1));
						else if(selectedButton == musicBtn)
							ChangeMusicVolume((musicVolume + maxVolume) % (maxVolume + 1));
					}
				}
			}
		}
	}

	#endregion

	#region ButtonMethods

	/// <summary>
	/// newButton must not be null, because it is highlighted straight away. Resetting
	/// lastButtonChangeTime restarts the navigation delay.
	/// </summary>
	protected void ChangeSelectedButton(CustomButton newButton, bool playSound = true)
	{
		if(selectedButton != null)
			selectedButton.SetNormalState();

		selectedButton = newButton;
		selectedButton.SetHighlightedState();

		lastButtonChangeTime = 0f;

		if(playSound)
			GetComponent<AudioSource>().PlayOneShot(buttonSelectSound);
	}

	/// <summary>
	/// The action is deferred by one frame, so any panel switch it makes happens after the Update
	/// that saw the release. The button is read when the action runs.
	/// </summary>
	protected IEnumerator CallSelectedButton()
	{
		yield return null;

		if(selectedButton.action != null)
			selectedButton.action.Invoke();
	}

	public void ChangeSoundVolume(int newVolume, bool playSound = true)
	{
		soundVolume = Mathf.Clamp(newVolume, 0, maxVolume);

		// Step 0 maps to -80 dB. Any other step is 5 dB below full per missing step: 5 gives 0, 4
		// gives -5, and 1 gives -20.
		audioMixer.SetFloat("SoundVol", soundVolume == 0 ? -80f : -5f * (maxVolume - soundVolume));
		PlayerPrefs.SetInt("SoundVol", soundVolume);
		PlatformSelection.SaveSettings();

		soundBtn.text.GetComponent<Text>().text = 
			"Sound: " + soundVolume + "/" + maxVolume;

		// Restarts the delay, so holding the stick sideways changes the volume one step per
		// buttonChangeDelay.
		lastButtonChangeTime = 0f;
		Input.ResetInputAxes();

		if(playSound)
			GetComponent<AudioSource>().PlayOneShot(buttonSelectSound);
	}

	public void ChangeMusicVolume(int newVolume, bool playSound = true)
	{
		musicVolume = Mathf.Clamp(newVolume, 0, maxVolume);

		audioMixer.SetFloat("MusicVol", musicVolume == 0 ? -80f : -5f * (maxVolume - musicVolume));
		PlayerPrefs.SetInt("MusicVol", musicVolume);
		PlatformSelection.SaveSettings();

		musicBtn.text.GetComponent<Text>().text = 
			"Music: " + musicVolume + "/" + maxVolume;

		lastButtonChangeTime = 0f;
		Input.ResetInputAxes();

		if(playSound)
			GetComponent<AudioSource>().PlayOneShot(buttonSelectSound);
	}

	/// <summary>
	/// Steps the volume up one level, wrapping from maxVolume to 0, with no select sound.
	/// </summary>
	public void SoundVolumeUp()
	{
		ChangeSoundVolume((soundVolume + 1) % (maxVolume + 1), false);
	}

	public void MusicVolumeUp()
	{
		ChangeMusicVolume((musicVolume + 1) % (maxVolume + 1), false);
	}

	#endregion

	#region PauseMenuMethods

	public void PauseGame()
	{
		guiShown = true;
		guiCamera.enabled = guiShown;
		guiCanvas.gameObject.SetActive(true);
		guiDisplay.SetActive(true);

		// The previous scale is saved so it can be restored after the hiding transition. A value
		// near zero rather than zero keeps the division by timeScale in Update defined.
		oldTimeScale = Time.timeScale;
		Time.timeScale = 0.00001f;

		// In this order the main menu ends up shown. HideHelp turns options on, HideOptions turns
		// main on and options off, and the dialogs close last, before continueBtn is selected.
		HideHelp();
		HideOptions();
		HideRestartDialog();
		HideExitDialog();
		ChangeSelectedButton(continueBtn, false);
		lastButtonChangeTime = buttonChangeDelay; //allow immediate change

		StartCoroutine(TransitionGUI(true));
	}

	public void ResumeGame()
	{
		// Ignored during a transition. guiShown stays true until the hiding transition ends, so
		// Update still treats the menu as open in that time.
		if(isTransitioning)
			return;

		guiCamera.enabled = false;
		guiCanvas.gameObject.SetActive(false);

		StartCoroutine(TransitionGUI(false));
	}

	public void RestartGame()
	{
		GameProgress.Instance.ResetProgress();
		SceneManager.LoadScene("Game");
		// The restored scale is 1, not oldTimeScale. guiShown is static and keeps its value across
		// the scene load, so it is cleared here by hand.
		Time.timeScale = 1f;
		guiShown = false;
	}

	public void ExitGame()
	{
		Application.Quit();
	}

	public void ShowOptions()
	{
		mainMenu.SetActive(false);
		optionsMenu.SetActive(true);
		ChangeSelectedButton(soundBtn, false);
	}

	public void HideOptions()
	{
		mainMenu.SetActive(true);
		optionsMenu.SetActive(false);
		ChangeSelectedButton(optionsBtn, false);
	}

	public void ShowHelp()
	{
		optionsMenu.SetActive(false);
		helpMenu.SetActive(true);
		ChangeSelectedButton(helpBackBtn, false);
	}

	public void HideHelp()
	{
		helpMenu.SetActive(false);
		optionsMenu.SetActive(true);
		ChangeSelectedButton(helpBtn, false);
	}

	public void ShowRestartDialog()
	{
		mainMenu.SetActive(false);
		restartDialog.SetActive(true);
		ChangeSelectedButton(restartNoBtn, false);
	}

	public void HideRestartDialog()
	{
		restartDialog.SetActive(false);
		mainMenu.SetActive(true);
		ChangeSelectedButton(restartBtn, false);
	}

	public void ShowExitDialog()
	{
		mainMenu.SetActive(false);
		exitDialog.SetActive(true);
		ChangeSelectedButton(exitNoBtn, false);
	}

	public void HideExitDialog()
	{
		exitDialog.SetActive(false);
		mainMenu.SetActive(true);
		ChangeSelectedButton(exitBtn, false);
	}

	/// <summary>
	/// Each step sets the height to index/transitionSlices of the original. With 5 slices, showing
	/// gives 0.2, 0.4 … 1.0 and hiding gives 0.8 … 0. The shift by half the missing height keeps
	/// the top edge fixed while showing and the bottom edge fixed while hiding. Texture scale and
	/// offset crop the image to match.
	/// </summary>
	protected IEnumerator TransitionGUI(bool show)
	{
		Vector3 originalScale = guiDisplay.transform.localScale;
		Vector3 originalPos = guiDisplay.transform.localPosition;

		// Renderer.material returns this renderer's own material instance, so changing scale and
		// offset affects only this display.
		Material guiMaterial = guiDisplay.GetComponent<Renderer>().material;

		isTransitioning = true;

		for(int i = 1; i <= transitionSlices; i++)
		{
			int index = show ? i : (transitionSlices - i);

			guiDisplay.transform.localScale = new Vector3(originalScale.x, 
				originalScale.y / transitionSlices * index, originalScale.z);

			guiDisplay.transform.localPosition = new Vector3(originalPos.x, 
				originalPos.y + (show ? 1f : -1f) * (originalScale.y - guiDisplay.transform.localScale.y) / 2f, originalPos.z);

			guiMaterial.mainTextureScale = new Vector2(guiMaterial.mainTextureScale.x, 
				1f / transitionSlices * index);

			guiMaterial.mainTextureOffset = new Vector2(guiMaterial.mainTextureOffset.x, show ? (1f - guiMaterial.mainTextureScale.y) : 0f);
			
			// Waits transitionTimeStep times the current scale in scaled time, which is about
			// transitionTimeStep real seconds at any timeScale.
			yield return new WaitForSeconds(transitionTimeStep * Time.timeScale);
		}

		isTransitioning = false;

		// Only the hide path restores the transform. Texture scale and offset keep their last
		// step's values until the next show rewrites them on its first step.
		if(!show)
		{
			guiShown = false;
			guiDisplay.SetActive(false);
			Time.timeScale = oldTimeScale;

			guiDisplay.transform.localScale = originalScale;
			guiDisplay.transform.localPosition = originalPos;

			if(selectedButton != null)
				selectedButton.SetNormalState();
		}
	}

	#endregion
}
