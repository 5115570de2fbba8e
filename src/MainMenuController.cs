/*
 * Greys out and disables the Endless and Ultimate menu entries until enough Campaign stages are
 * completed. Each time the menu is enabled, it also hides leaderboards for some social providers.
 * The two statics keep each entry's original description so that it can be put back after a lock
 * message has replaced it. The start buttons close the current window and pass the chosen mode to
 * the class chooser.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour {

	public CanvasGroup endless;
	public Text endlessDesc;
	public CanvasGroup ultimate;
	public Text ultimateDesc;
	public GameObject leaderboards;

	/// <summary>
	/// Captured only the first time the lock text is written, so that a later OnEnable restores the
	/// designer's text and not the lock message.
	/// </summary>
	static string origEndlessDesc = null;
	static string origUltimateDesc = null;

	void OnEnable() {
		// Progress is read from the stats stored under PlayerClass.NONE, not from the current
		// class.
		int maxStageCompl = GameStatistics.GetStats (GameState.PlayerClass.NONE).max_stage_completed;

		if (maxStageCompl >= 4) {
			endless.alpha = 1.0f;
			endless.interactable = true;
			if (origEndlessDesc != null) {
				endlessDesc.text = origEndlessDesc;
			}
		} else {
			endless.alpha = 0.5f;
			endless.interactable = false;
			if (origEndlessDesc == null) {
				origEndlessDesc = endlessDesc.text;
			}
			endlessDesc.text = "Complete Campaign\nstage " + 4 + " to unlock";
		}
		if (maxStageCompl >= EnemyInfo.MAIN_STAGES) {
			ultimate.alpha = 1.0f;
			ultimate.interactable = true;
			if (origUltimateDesc != null) {
				ultimateDesc.text = origUltimateDesc;
			}
		} else {
			ultimate.alpha = 0.5f;
			ultimate.interactable = false;
			if (origUltimateDesc == null) {
				origUltimateDesc = ultimateDesc.text;
			}
			ultimateDesc.text = "Complete Campaign\nfinal stage to unlock";
		}

		//not showing leaderboards for unsupported platforms or amazon
		if (SocialAPI.provider == SocialAPI.Provider.UNKNOWN || SocialAPI.provider == SocialAPI.Provider.AMAZON) {
			leaderboards.SetActive (false);
		}
	}

	public void StartStory() {
		GameController.inst.CloseWindow ();
		GameController.inst.ChooseClass (GameState.GameMode.STORY);
	}

	public void StartEndless() {
		GameController.inst.CloseWindow ();
		GameController.inst.ChooseClass (GameState.GameMode.ENDLESS);
	}

	public void StartUltimate() {
		GameController.inst.CloseWindow ();
		GameController.inst.ChooseClass (GameState.GameMode.ULTIMATE);
	}
}
