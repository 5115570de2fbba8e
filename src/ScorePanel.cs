/*
 * The end-of-run score screen. OnEnable works out five amounts (coins, item value, a boss or stage
 * score, their total and a rank bonus), hides their rows, and starts the Display coroutine.
 * Display reveals the rows one by one with counting animations, then fills the rank bar toward
 * newRankXp. Taps counted in Update shorten the show: the first skips the row animations and the
 * second skips the bar. If the bar crosses rank thresholds, ShowRankUp and a chain of
 * ShowNewAbility popups follow, and nothing is saved until NextPanel commits the new rank and
 * experience.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ScorePanel : MonoBehaviour {

	public AudioSource spinSound;

	public Text coinsText;
	public Text itemsText;
	public Text bossesLabel;
	public Text bossesText;
	public Text scoreText;
	public Text bonusLabel;
	public Text bonusText;
	public Text rankText;
	public Text rankXpText;
	public Text nextRankText;

	public StatusBar scoreBar;

	/// <summary>
	/// SPIN_TIME caps one row's count-up, BAR_TIME caps the rank bar fill, and MIN_RATE is the
	/// slowest rate in units per second for both.
	/// </summary>
	private const float SPIN_TIME = 2f;
	private const float BAR_TIME = 4f;
	private const float MIN_RATE = 4f;

	/// <summary>
	/// Experience after this run; it is set in OnEnable and written to GameState only by NextPanel.
	/// </summary>
	private long newRankXp;
	private int skipDisplay;

	/// <summary>
	/// Ability counts unlocked at the old and the new rank; ShowNewAbility advances oldNumAbils
	/// until the two meet.
	/// </summary>
	private int oldNumAbils;
	private int newNumAbils;

	private Text[] spinTexts = new Text[5];
	private long[] spinValues = new long[5];

	private void OnEnable() {
		GameController.inst.ability.StopAbilities();

		spinTexts[0] = coinsText;
		// Every 500 coins count as one point.
		spinValues[0] = GameState.coins / 500;

		spinTexts[1] = itemsText;
		spinValues[1] = 0L;
		for (int i = 0; i < GameState.equip.Length; ++i) {
			ItemInfo item = GameState.equip[i];
			if (item != null && !item.isArtifact())
				spinValues[1] += item.GetSellPrice();
		}
		for (int i = 0; i < GameState.inv.Length; ++i) {
			ItemInfo item = GameState.inv[i];
			if (item != null && !item.isArtifact())
				spinValues[1] += item.GetSellPrice();
		}
		// The sell value of non-artifact items, both equipped and carried, also scores one point
		// per 500.
		spinValues[1] /= 500;

		switch (GameState.gameMode) {
			case GameState.GameMode.STORY:
				bossesLabel.text = "Stages :";
				break;
			case GameState.GameMode.ENDLESS:
				bossesLabel.text = "Enemies :";
				break;
			default:
				bossesLabel.text = "Bosses :";
				break;
		}
		spinTexts[2] = bossesText;
		int bossKills = GameState.boss_kills;
		// Outside endless and ultimate mode, the score triples with each kill: 3 kills give 50 ×
		// 3² = 450.
		long bossScore = bossKills > 0 ? 50 * (int) Mathf.Pow(3, bossKills - 1) : 0;
		if (GameState.gameMode == GameState.GameMode.ENDLESS) {
			int enemyKills = GameState.enemy_kills;
			// Endless mode scores the triangular number of kills: 10 enemies give 10 × 11 / 2 =
			// 55.
			bossScore = enemyKills * (enemyKills + 1) / 2;
		}
		if (GameState.gameMode == GameState.GameMode.ULTIMATE) {
			// In ultimate mode, 2 kills give 2500 × 2 × 3 = 15000.
			bossScore = (2500 * bossKills * (bossKills + 1));
		}
		spinValues[2] = bossScore;

		long score = spinValues[0] + spinValues[1] + spinValues[2];
		spinTexts[3] = scoreText;
		spinValues[3] = score;

		int rankPercent = GameStatistics.rankXpBonus;
		if (GameState.stonesActive[4])
			rankPercent += 50;
		if (GameState.isArtifactEquiped(ItemInfo.Type.BELT))
			rankPercent += 20;
		bonusLabel.text = "<color=#009900>Bonus (" + rankPercent + "%) :</color>";
		spinTexts[4] = bonusText;
		// The bonus is rounded up: a score of 454 at 20% gives 90.8, which becomes 91.
		spinValues[4] = (long) Mathf.Ceil(score * rankPercent / 100f);

		newRankXp = GameState.rank_xp + spinValues[3] + spinValues[4];
		ShowRank(GameState.rank, GameState.rank_xp);

		for (int i = 0; i < spinTexts.Length; ++i) {
			GameObject parentGameObj = spinTexts[i].transform.parent.gameObject;
			// Rows are hidden so that Display can reveal them in order; a text placed directly on
			// the panel is never hidden.
			if (parentGameObj != gameObject)
				parentGameObj.SetActive(false);
		}
		GameController.inst.adverts.PrepInters();
		skipDisplay = 0;
		StartCoroutine("Display");
	}

	private void Update() {
		if (Input.GetMouseButtonDown(0))
			++skipDisplay;
	}

	private void ShowRank(int rank, float rankXp) {
		// The bar shows progress inside the current rank: if the rank began at 100 xp and the next
		// starts at 300, then 200 xp draws it half full.
		long prevRank = rank > 0 ? GameState.NextRank(rank - 1) : 0;
		long nextRank = GameState.NextRank(rank);
		rankText.text = "<color=#009900>" + GameState.RankName(GameState.playerClass, rank) + "</color>";
		rankXpText.text = "<color=#009900>" + ((long) rankXp).ToString() + "</color>";
		nextRankText.text = nextRank > 0 ? nextRank.ToString() : "None";
		scoreBar.SetBar(Mathf.Min(rankXp, nextRank) - prevRank, nextRank - prevRank);
	}

	private IEnumerator Display() {
		GetComponent<AudioSource>().volume = GameState.effectsVolume;
		spinSound.volume = GameState.effectsVolume;

		for (int lineNum = 0; lineNum < spinTexts.Length && lineNum < spinValues.Length; ++lineNum) {
			Text txt = spinTexts[lineNum];
			long val = spinValues[lineNum];
			// A zero bonus row stays hidden.
			if (lineNum == 4 && val == 0)
				continue;

			txt.transform.parent.gameObject.SetActive(true);

			// The total and the bonus, and any value of 0 or 1, appear at once and hold for about
			// one second.
			if (lineNum >= 3 || val <= 1) {
				if (skipDisplay < 1)
					GetComponent<AudioSource>().Play();
				if (lineNum == 4)
					txt.text = "<color=#009900>" + val + "</color>";
				else
					txt.text = val.ToString();
				for (int i = 0; i < 10 && skipDisplay < 1; ++i)
					yield return new WaitForSeconds(0.1f);
				GetComponent<AudioSource>().Stop();
			}
			else {
				if (skipDisplay < 1)
					spinSound.Play();
				float time = 0f;
				// Count-up time is val / 4, capped at 2 s: a value of 6 takes 1.5 s and a value of
				// 100 takes 2 s.
				float max_time = Mathf.Min(val / MIN_RATE, SPIN_TIME);
				while (time < max_time) {
					time += Time.deltaTime;
					if (skipDisplay >= 1)
						time = max_time;
					// Cosine easing from 0 to val gives a slow start, a fast middle and a slow
					// end; after the first tap it jumps straight to val.
					float showVal = val * (time >= max_time ? 1f : (1f - Mathf.Cos(Mathf.PI * time / max_time)) / 2f);
					txt.text = Mathf.Ceil(showVal).ToString();

					yield return null;
				}
				spinSound.Stop();
				for (int i = 0; i < 2 && skipDisplay < 1; ++i)
					yield return new WaitForSeconds(0.1f);
			}
		}

		for (int i = 0; i < 5 && skipDisplay < 1; ++i)
			yield return new WaitForSeconds(0.1f);
		// Raising the count to 1 after the short wait counts the finished lines as the first tap,
		// so the next tap skips the bar.
		if (skipDisplay < 1)
			skipDisplay = 1;
		spinSound.Play();

		int rank = GameState.rank;
		float rankXp = GameState.rank_xp;
		// The bar moves at least 4 xp per second and otherwise covers the whole gain in 4 s: a
		// gain of 200 fills at 50 per second.
		float speed = Mathf.Max((newRankXp - rankXp) / BAR_TIME, MIN_RATE);
		while (rankXp < newRankXp) {
			rankXp += speed * Time.deltaTime;
			// A second tap snaps the bar to the final value.
			if (rankXp > newRankXp || skipDisplay >= 2)
				rankXp = newRankXp;
			// This is drawn before rank advances, so at a threshold the old rank's bar shows full
			// for one frame.
			ShowRank(rank, rankXp);
			// Several ranks can be crossed in one step, and a NextRank of 0 or less ends the
			// climb.
			while (GameState.NextRank(rank) > 0 && rankXp >= GameState.NextRank(rank))
				rank++;
			yield return null;
		}
		ShowRank(rank, rankXp);
		spinSound.Stop();

		if (rank > GameState.rank)
			ShowRankUp(GameState.rank, rank);
	}

	private void ShowRankUp(int oldRank, int rank) {
		oldNumAbils = 0;
		newNumAbils = 0;
		// Counts which of the 9 unlock ranks each rank reaches; the difference is the number of
		// ability popups ShowNewAbility will show.
		for (int i = 0; i < 9; ++i) {
			int rankReq = AbilityInfo.UNLOCK_RANKS[i];
			if (oldRank >= rankReq)
				oldNumAbils++;
			if (rank >= rankReq)
				newNumAbils++;
		}

		PopupDialog popup = GameController.inst.OpenMainPopup("<color=#B97C2B>NEW RANK</color>");
		popup.CloseControl(false, 300f);
		popup.SetDescription("<color=#B97C2B>" + GameState.RankName(GameState.playerClass, oldRank) + "</color>" + " → <color=#009900>" + GameState.RankName(GameState.playerClass, rank) + "</color>");

		popup.SetDelta("Health boost", GameState.RankBoostHealth(oldRank), GameState.RankBoostHealth(rank) - GameState.RankBoostHealth(oldRank), false, "%");
		popup.SetDelta("Attack boost", GameState.RankBoostAttack(oldRank), GameState.RankBoostAttack(rank) - GameState.RankBoostAttack(oldRank), false, "%");
		popup.SetDelta("Regenerate boost", GameState.RankBoostRegen(oldRank), GameState.RankBoostRegen(rank) - GameState.RankBoostRegen(oldRank), false, "%");
		popup.SetDelta("Auto attacks boost", GameState.RankBoostAutoAttack(oldRank), GameState.RankBoostAutoAttack(rank) - GameState.RankBoostAutoAttack(oldRank), false, "%");
		popup.SetDelta("Exp boost", GameState.RankBoostXp(oldRank), GameState.RankBoostXp(rank) - GameState.RankBoostXp(oldRank), false, "%");
		popup.SetDelta("Coin drop boost", GameState.RankBoostCoins(oldRank), GameState.RankBoostCoins(rank) - GameState.RankBoostCoins(oldRank), false, "%");

		popup.SetButton(1, "OK", gameObject, "ShowNewAbility");
	}

	public void ShowNewAbility() {
		if (oldNumAbils >= newNumAbils)
			return;
		int abilNum = oldNumAbils;
		oldNumAbils++;

		AbilityInfo.Stats abil = AbilityInfo.GetStats(GameState.playerClass, abilNum);
		// Ability numbers 3 and above upgrade the ability three places earlier, which supplies the
		// old values; below 3 the ability is new and every "from" value is 0.
		AbilityInfo.Stats prev = abilNum >= 3 ? AbilityInfo.GetStats(GameState.playerClass, abilNum - 3) : null;
		PopupDialog popup = GameController.inst.OpenMainPopup("<color=#B97C2B>" + (abilNum < 3 ? "NEW ABILITY" : "ABILITY UPGRADE") + "</color>");
		popup.CloseControl(false, 300f);
		popup.SetDescription("<color=#B97C2B>" + (abilNum < 3 ? string.Empty : AbilityInfo.GetName(GameState.playerClass, abilNum - 3) + "</color> → <color=#009900>") + AbilityInfo.GetName(GameState.playerClass, abilNum) + "</color>");
		popup.SetImageSprite(AbilityInfo.GetSprite(abil.type));

		switch (abil.type) {
			case AbilityInfo.AbilityType.SHIELD_SLAM:
				popup.SetAbilityDelta("Damage", prev != null ? prev.val1 : 0, abil.val1, false, "%", true);
				break;
			case AbilityInfo.AbilityType.REINFORCE:
				// Damage taken is negated, so a reduction shows as a signed negative percentage.
				popup.SetAbilityDelta("Damage taken", prev != null ? -prev.val1 : 0, -abil.val1, true, "%", true);
				break;
			case AbilityInfo.AbilityType.BERSERKER:
				popup.SetAbilityDelta("Damage", prev != null ? prev.val1 : 0, abil.val1, true, "%", true);
				// This row is coloured as good only for an upgrade, so a new ability shows it in
				// red.
				popup.SetAbilityDelta("Damage taken", prev != null ? prev.val2 : 0, abil.val2, true, "%", prev != null);
				break;
			case AbilityInfo.AbilityType.ICE_NOVA:
				popup.SetAbilityDelta("Damage", prev != null ? prev.val1 : 0, abil.val1, false, "%", true);
				break;
			case AbilityInfo.AbilityType.FIREBALL:
				popup.SetAbilityDelta("Damage", prev != null ? prev.val1 : 0, abil.val1, false, "%", true);
				break;
			case AbilityInfo.AbilityType.MAGE_ARMOR:
				popup.SetAbilityDelta("Damage", prev != null ? prev.val1 : 0, abil.val1, true, "%", true);
				popup.SetAbilityDelta("Damage taken", prev != null ? -prev.val2 : 0, -abil.val2, true, "%", true);
				break;
			case AbilityInfo.AbilityType.POISON:
				popup.SetAbilityDelta("Damage", prev != null ? prev.val1 : 0, abil.val1, false, "%", true);
				break;
			case AbilityInfo.AbilityType.FLURRY:
				popup.SetAbilityDelta("Attacks per second", prev != null ? prev.val1 : 0, abil.val1, false, string.Empty, true);
				break;
			case AbilityInfo.AbilityType.EVASION:
				popup.SetAbilityDelta("Chance of evading", prev != null ? prev.val1 : 0, abil.val1, false, "%", true);
				break;
			case AbilityInfo.AbilityType.HOLY_SHOCK:
				popup.SetAbilityDelta("Damage", prev != null ? prev.val1 : 0, abil.val1, false, "%", true);
				break;
			case AbilityInfo.AbilityType.HEAL:
				popup.SetAbilityDelta("Heal", prev != null ? prev.val1 : 0, abil.val1, false, "%", true);
				popup.SetAbilityDelta("Extra per second", prev != null ? prev.val2 : 0, abil.val2, false, "%", true);
				break;
			case AbilityInfo.AbilityType.DIVINE_SHIELD:
				popup.SetAbilityDelta("Charges", prev != null ? prev.val1 : 0, abil.val1, false, string.Empty, true);
				break;
		}
		if (abil.duration > 0) {
			int artDuration = GameState.isArtifactEquiped(ItemInfo.Type.LEGS) ? 2 : 0;
			// The LEGS artifact adds 2 s to both durations shown.
			popup.SetAbilityDelta("Duration", prev != null ? prev.duration + artDuration : 0, abil.duration + artDuration, false, "s", true);
		}
		if (abil.cooldown > 0) {
			int cooldownBonus = (GameState.isArtifactEquiped(ItemInfo.Type.BOOTS) ? 3 : 0) + GameStatistics.cooldownBonus;
			// The BOOTS artifact takes 3 s off both cooldowns, plus any statistics bonus.
			popup.SetAbilityDelta("Cooldown", prev != null ? prev.cooldown - cooldownBonus : 0, abil.cooldown - cooldownBonus, false, "s", true);
		}
		popup.SetButton(1, "OK", gameObject, "ShowNewAbility");
	}

	public void NextPanel() {
		long gainedRankXp = newRankXp - GameState.rank_xp;
		int rank = GameState.rank;
		// Repeats the rank climb from Display so the saved rank matches the final xp.
		for (; GameState.NextRank(rank) > 0 && newRankXp >= GameState.NextRank(rank); ++rank)
			;
		GameState.rank = rank;
		GameState.rank_xp = newRankXp;
		GameStatistics.UpdateStats(gainedRankXp);
		// Clears the game mode before the state is saved.
		GameState.gameMode = GameState.GameMode.NONE;
		GameState.Flush(true);
		GameStatistics.Flush();
		GameController.inst.CloseWindow();
		GameController.inst.OpenPanel(GameController.inst.mainMenu);
		GameController.inst.adverts.ShowInters();
	}
}
