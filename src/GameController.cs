/*
 * Central scene controller: a single static instance loads saved options and state on Awake, and
 * Start then either resumes a fight that already has a game mode and class or opens the main menu.
 * Panels and popups are shown through a stack of windows; opening one pauses play and hides the
 * HUD, and closing the last one brings back the HUD and refreshes the player and enemy displays.
 * The Escape key pops that stack using per-window rules. Sounds, quit confirmation, merging cloud
 * data and debug logging of screens and events also go through here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.Detectors;

public class GameController : MonoBehaviour {
	/// <summary>
	/// Set in Awake so other scripts can reach this controller; it reads null before Awake has run.
	/// </summary>
	public static GameController inst = null;

	public EventSystem			eventSystem;

	public GameObject			hud;
	public GameObject			mainMenu;
	public GameObject			classMenu;

	public PlayerController		player;
	public AbilityController	ability;
	public EnemyController		enemy;

	public FloatingNumber		floatingNumbers;
	public Transform			dynamicItems;
	public GameObject			pauseCover;

	public PopupDialog			mainPopup;
	public StonesPopup			stonesPopup;
	public GemsPopup			gemsPopup;

	public AudioSource			shopSound;
	public AudioSource			equipSound;

	public DiscountHandler		discount;
	public HelpPanel			help;

	public AdvertController		adverts;

	public Text					fps;
	public bool					showFps;

	/// <summary>
	/// Smoothed seconds per frame for the FPS readout; starting at 0.1 makes the display begin near
	/// 10 FPS and then converge.
	/// </summary>
	private float				frameTime = 0.1f;

	void Awake() {
		inst		= this;

		floatingNumbers.CreatePool();

		// Load failures are logged and swallowed, so the game carries on with whatever state was
		// loaded before the exception.
		try {
			GameState.LoadOptions();
			GameState.Sync(true);
			GameStatistics.Sync();
		} catch (System.Exception e) {
			Debug.Log("Corrupt data: " + e);
		}
	}

	//Initializations
	void Start() {
		// Scales the drag threshold with screen density relative to 160 dpi, never below 5 pixels;
		// for example, 320 dpi gives 10, and a reported dpi of 0 gives 5.
		eventSystem.pixelDragThreshold = (int) Mathf.Max(5 * (Screen.dpi/160), 5);

		// Memory Tamper Detection
		ObscuredCheatingDetector.StartDetection(() => {
			LogEvent("Game Tamper", "Memory Variable Tamper", string.Empty, 0);
		});

		// Respawn with no recorded level
		if (GameState.level == 0) {
			GameState.Respawn();
		}

		// The cover is raised before either branch, so play stays paused until EndPause lowers it
		// while no window is open.
		pauseCover.SetActive(true);
		if (GameState.gameMode != GameState.GameMode.NONE && GameState.playerClass != GameState.PlayerClass.NONE) {
			// Character and enemy data is ready
			// Restore the game (in Player)
			if (GameState.enemyNum <= 1) {
				// The wave banner is shown only when enemyNum is 1 or less.
				enemy.ToastWave();
			}
			enemy.SpawnEnemy();
			player.StartFight();
		}
		else {
			// Character data required by shop ability list is not ready
			// So don't restore the game, show the character panel instead.
			OpenWindow(mainMenu, true);
		}

		PrivacyController.CheckSettings();

		if (showFps) {
			fps.transform.parent.gameObject.SetActive(true);
		}

		if (GameState.playerClass != GameState.PlayerClass.NONE) {
			SocialAPI.inst.LoadData((int) GameState.playerClass, gameObject, "LoadedFromCloud", false);
		}
	}

	// Handle back key called from Android
	void Update() {
		// Only the topmost window in windowList reacts to Back.
		if (Input.GetKeyDown(KeyCode.Escape) && windowList.Count > 0) {
			GameObject window = windowList[windowList.Count - 1];

			// Leaving the prep panel restores stones, flushes state and statistics, clears the
			// class and saves options before going back to class selection, so a later Start does
			// not resume this class.
			if (window == player.prepPanel) {
				GameState.RestoreActiveStones();
				GameState.Flush(false);
				GameStatistics.Flush();
				GameState.playerClass = GameState.PlayerClass.NONE;
				GameState.SaveOptions();
				CloseWindow();
				OpenWindow(classMenu, true);
			}
			else if (window == classMenu) {
				CloseWindow();
				OpenWindow(mainMenu, true);
			}
			else if (window == mainPopup.gameObject) {
				if (mainPopup.AllowBackClose()) {
					CloseWindow();
				}
			}
			else if (window != mainMenu && window != player.scorePanel) {
				CloseWindow();
			}
		}


		// Measuring frame rates if showFps is set
		if (showFps) {
			// Exponential moving average with weight 0.1; for example, 0.1 s and a 0.02 s frame
			// give 0.092 s, shown as FPS:11.
			frameTime = 0.9f * frameTime + 0.1f * Time.deltaTime;
			fps.text = "FPS:" + Mathf.RoundToInt(1/frameTime);
		}

	}

	public void ChooseClass(GameState.GameMode mode) {
		GameState.gameMode = mode;
		GameState.playerClass = GameState.PlayerClass.NONE;

		// Opening choose character panel
		OpenWindow(classMenu, true);
	}

	/// <summary>
	/// The class is set and saved before Sync(false), so state is synced for that class. The player
	/// then respawns and both toasts are reset before the wave is shown, the enemy spawned and the
	/// fight started.
	/// </summary>
	public void StartNewFight(GameState.PlayerClass pc) {
		GameState.playerClass = pc;

		GameState.SaveOptions();

		// Now class is confirmed
		// Make sure game state is correct
		try {
			GameState.Sync(false);
		} catch (System.Exception e) {
			Debug.Log("Corrupt data: " + e);
		}

		player.Respawn();

		enemy.waveToaster.ResetToast();
		player.toaster.ResetToast();
		enemy.ToastWave();
		enemy.SpawnEnemy();

		player.StartFight();

		// LoadedFromCloud on this gameObject is named as the callback that receives the data.
		SocialAPI.inst.LoadData((int) GameState.playerClass, gameObject, "LoadedFromCloud", false);
	}

	public void LoadedFromCloud(string data) {
		// Merge from native data if any
		GameState.MergeFromCloud(data);
	}

	public void CheckQuitGame(float delay) {

		PopupDialog p = GameController.inst.OpenMainPopup("Save progress and exit?");
		p.CloseControl(false, 300f);
		if (delay > 0) {
			p.SetButtonDelay(delay);
		}
		p.SetButton(PopupDialog.ButtonId.NO, "No", null, null);
		// The Yes button names ConfirmedQuitGame on this object as its handler.
		p.SetButton(PopupDialog.ButtonId.YES, "Yes", gameObject, "ConfirmedQuitGame");
	}

	public void ConfirmedQuitGame() {
		Application.Quit();
	}

	public void PlayEquipSound() {
		equipSound.volume = GameState.effectsVolume;
		equipSound.Play();
	}

	public void PlayShopSound() {
		shopSound.volume = GameState.effectsVolume;
		shopSound.Play();
	}

	/// <summary>
	/// Waits one frame before playing the shop sound.
	/// </summary>
	IEnumerator PlayShopSoundOnMain() {
		yield return null;
		PlayShopSound();
	}

	/// <summary>
	/// Play counts as paused whenever no mode or class is chosen or the cover is up.
	/// </summary>
	public bool IsPaused() {
		return GameState.gameMode == GameState.GameMode.NONE ||
			   GameState.playerClass == GameState.PlayerClass.NONE ||
			   pauseCover.activeSelf;
	}

	/* End Pause at first time Spawning */
	public void EndPause() {
		//	End first pause at spawning
		if (windowList.Count > 0) {
			// Any open window keeps the cover up.
			return;
		}

		pauseCover.SetActive(false);

		// The fight screen is logged only while the player has health.
		if (GameState.health > 0) {
			LogScreen(GameState.PlayerClassName(GameState.playerClass) + " Fight");
		}
	}

	/// <summary>
	/// Pushes a window. A full panel hides the window beneath it, while a popup leaves it visible.
	/// Every open raises the pause cover and hides the HUD.
	/// </summary>
	void OpenWindow(GameObject gameObj, bool fullPanel) {
		gameObj.SetActive(true);
		windowList.Add(gameObj);

		pauseCover.SetActive(true);
		hud.SetActive(false);

		int index = windowList.Count;

		if (index > 1 && fullPanel) {
			windowList[index-2].SetActive(false);
		}

		string screenName = gameObj.name;

		// Objects named PopupDialog are not logged as screens.
		if (screenName != null && !screenName.Equals("PopupDialog")) {
			LogScreen(screenName);
		}

	}

	public void OpenPanel(GameObject gameObj) {
		OpenWindow(gameObj, true);
	}

	public void OpenPopup(GameObject gameObj) {
		OpenWindow(gameObj, false);
	}

	// Open Main Popup Dialog with a title
	// Use this Dialog for all Popups that can be closed with Back
	// Responder needs to add or remove buttons after opening
	public PopupDialog OpenMainPopup(string title) {
		OpenWindow(mainPopup.gameObject, false);
		mainPopup.SetTitle(title);
		return mainPopup;
	}

	public GemsPopup OpenGemsPopup(long gems, string purpose, GameObject obj, string method) {
		OpenWindow(gemsPopup.gameObject, false);
		gemsPopup.SetRequire(gems, purpose, obj, method);
		return gemsPopup;
	}

	public void GotoHelpSection(string helpTitle) {
		OpenWindow(help.gameObject, true);
		help.GotoItem(helpTitle);
	}

	/// <summary>
	/// Pops the top window and reshows the one beneath it; an empty stack does nothing. When the
	/// stack empties, the HUD returns, and with a game in progress the HUD and wave are refreshed
	/// and the wave toast is replayed if enemyNum is 1 or less.
	/// </summary>
	public void CloseWindow() {
		int index = windowList.Count;
		if (index <= 0) {
			return;
		}
		GameObject gameObj = windowList[index-1];
		windowList.RemoveAt(index-1);
		index--;
		gameObj.SetActive(false);

		if (index > 0) {
			windowList[index-1].SetActive(true);
		}
		else {
			hud.SetActive(true);

			if (GameState.gameMode != GameState.GameMode.NONE && GameState.playerClass != GameState.PlayerClass.NONE) {
				player.UpdateHUD();
				enemy.UpdateEnemiesInWave(true);
				if (GameState.enemyNum <= 1) {
					enemy.waveToaster.ResetToast();
					enemy.ToastWave();
				}
			}
		}
	}

	public int GetWindowCount() {
		return windowList.Count;
	}

	/// <summary>
	/// Stack of open windows with the last element on top; it is the target for Back and decides
	/// when the HUD comes back.
	/// </summary>
	List<GameObject> windowList = new List<GameObject>();

	public static void LogScreen(string screenName) {
		Debug.Log("Screen: " + screenName);
	}

	public static void LogEvent(string category, string action, string label, long value) {
		Debug.Log("Event: " + category + ", " + action + ", " + label + ", " + value);
	}
}
