/*
 * Runs the player's side of a fight. Update turns taps or clicks inside a central screen area into
 * TryHit calls on the enemy, and four coroutines started in Start run auto hits, test hits, enemy
 * attacks and regeneration frame by frame, each skipping paused frames. Fight state lives in
 * GameState statics, while firstHitTime gates enemy attacks until the player has landed a hit.
 * Death, revival, purchase and surrender flows are chained PopupDialog screens whose buttons name
 * methods on this gameObject by string, so those method names must not change.
 */
using System.Collections;
using System.Collections.Generic;
using GameExtensions;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour {

	public StatusBar healthBar;
	public StatusBar xpBar;
	public Text coinDisplay;
	public Text gemDisplay;
	public Toaster toaster;	
	public GameObject attackHit;
	public GameObject magicHit;
	public AudioSource hitAudio;
	public AudioSource mainEventAudio;
	public AudioClip[] battleSounds;
	public GameObject scorePanel;
	public GameObject prepPanel;

	public Sprite[] playerClassImages;
	public Sprite deathImage;
	public Sprite revivalImage;

	public enum BattleSound { HURT, FEMALE_HURT, DEATH, FEMALE_DEATH, REVIVAL, TADA }

	public Text testHitsDisp;
	/// <summary>
	/// When true, Start shows the test hit display and runs TestHit next to the normal coroutines.
	/// </summary>
	static bool TEST_CLICKER = false;

	static Color hitColor = new Color (1, 0, 0);
	static Color critColor = new Color (1, 0.6f, 0.2f);
	static Color healColor = new Color (0, 1, 0);

	/// <summary>
	/// Parallel to REVIVAL_PRICES and indexed by the popup button number. The gem cost is ten times
	/// the listed price, so button 1 gives 5 potions for 1450 gems.
	/// </summary>
	static int[] REVIVAL_MULTIPLIER = { 1, 5, 10, 25 };
	static int[] REVIVAL_PRICES = { 30, 145, 275, 650 };
	public StonesPopup stonesPopup;

	Rect clickArea;
	int testHitRate;

	/// <summary>
	/// Set by BuyRevivalQuantity and read later by ConfirmedBuy after the confirmation dialog, so
	/// they hold the last chosen pack.
	/// </summary>
	int clickedQuantity;
	int clickedPrice;

	/// <summary>
	/// -1 means the current enemy has not been hit yet, and TakeHits keeps the enemy idle while it
	/// holds that value.
	/// </summary>
	float firstHitTime = -1;

	// Use this for initialization
	void Start () {
		// The central 70% by 60% of the screen, in pixel coordinates with the origin at bottom
		// left, the same space as Input.mousePosition and Touch.position.
		clickArea = new Rect (Screen.width*0.15f, Screen.height*0.2f, Screen.width*0.7f, Screen.height*0.6f);
		xpBar.DimBar (0.6f);

		UpdateHUD ();
		if (TEST_CLICKER) {
			testHitsDisp.transform.parent.gameObject.SetActive(true);
			StartCoroutine (TestHit ());
		}
		// These coroutines loop forever and each yields every frame, so they live as long as this
		// component.
		StartCoroutine (AutoHit ());
		StartCoroutine (TakeHits ());
		StartCoroutine (Regenerate ());
	}

	// Update is called once per frame
	void Update () {

		// While the player is dead, the death choice is reopened on any frame where no window is
		// open, so closing a shop or confirmation popup always leads back to it.
		if (GameState.health > 0) {	//allows user to hit
			bool clicked = false;
			// clicked is a single flag, so several touches or both mouse buttons in one frame
			// still give only one hit.
			if (Input.touchSupported) {
				for (int i=0; i < Input.touchCount; i++) {
					Touch touch = Input.GetTouch (i);
					if (touch.phase == TouchPhase.Began && clickArea.Contains (touch.position)) {
						clicked = true;
					}
				}
			} else {
				if (Input.GetMouseButtonDown (0) && clickArea.Contains (Input.mousePosition)) {
					clicked = true;
				}
				if (Input.GetMouseButtonDown (1) && clickArea.Contains (Input.mousePosition)) {
					clicked = true;
				}
			}
			if (clicked && !GameController.inst.IsPaused ()) {
				TryHit (false, AbilityInfo.AbilityType.NONE, 0);
				// Random.Range with ints excludes the upper bound, so values 0 to 99 give a 25%
				// chance of a bonus hit for a Rogue with the shield artifact.
				if (GameState.isArtifactEquiped (ItemInfo.Type.SHIELD) && GameState.playerClass == GameState.PlayerClass.ROGUE) {
					if (Random.Range (0, 100) < 25) {
						TryHit (false, AbilityInfo.AbilityType.NONE, 0);
					}
				}
			}
		} else if (GameController.inst.GetWindowCount () == 0) {
			CheckDeathChoice ();
		}
	}

	/// <summary>
	/// Resets the attack gate, then either reopens the death choice or, on the first enemy of wave
	/// 0 of stage 0 for a player with at least one recorded death, opens the prep panel (or checks
	/// the discount in Endless) before starting abilities.
	/// </summary>
	public void StartFight () {
		firstHitTime = -1;
		if (GameState.health <= 0) {
			CheckDeathChoice ();
		} else {
			if (GameState.stageNum == 0 && GameState.waveNum == 0 && GameState.enemyNum <= 1) {//first level
				GameStatistics.Stats stats = GameStatistics.GetStats (GameState.PlayerClass.NONE);
				if (stats.death_count > 0) {//not first launch
					if (GameState.gameMode != GameState.GameMode.ENDLESS) {
						GameController.inst.OpenPanel (prepPanel);
					} else {
						GameController.inst.discount.CheckDiscount ();
					}
				}
			}
			GameController.inst.ability.StartAbilities ();
		}
	}

	public void IncTestHits () {
		// Cycles 0, 3, 6 … 18 and then wraps, since 18 + 3 = 21 and 21 % 21 = 0.
		testHitRate = (testHitRate + 3) % 21;
		testHitsDisp.text = "" + testHitRate;
	}

	/// <summary>
	/// Same timing as AutoHit, but driven by testHitRate and counted as manual hits.
	/// </summary>
	IEnumerator TestHit () {

		float hitTimer = 0;

		while (true) {
			yield return null;
			if (GameController.inst.IsPaused ()) {
				continue;
			}

			float rate = testHitRate;

			if (rate <= 0 || GameState.health <= 0) {
				hitTimer = 0;
				continue;
			}
			hitTimer += Time.deltaTime;
			float delay = 1 / rate;
			if (hitTimer < delay) {
				continue;
			}
			hitTimer -= delay;
			TryHit (false, AbilityInfo.AbilityType.NONE, 0);
			if (GameState.isArtifactEquiped (ItemInfo.Type.SHIELD) && GameState.playerClass == GameState.PlayerClass.ROGUE) {
				if (Random.Range (0, 100) < 25) {
					TryHit (false, AbilityInfo.AbilityType.NONE, 0);
				}
			}
		}
	}

	/// <summary>
	/// Fires auto hits at GameState.auto_rate per second. Subtracting the delay keeps the leftover
	/// time: at rate 4 the delay is 0.25 s, and a 0.3 s frame leaves 0.05 s toward the next hit.
	/// Only one hit fires per frame even if more time has built up.
	/// </summary>
	IEnumerator AutoHit () {
		
		float hitTimer = 0;

		while (true) {
			yield return null;
			if (GameController.inst.IsPaused ()) {
				continue;
			}

			float rate = GameState.auto_rate;

			if (rate <= 0 || GameState.health <= 0) {
				hitTimer = 0;
				continue;
			}
			hitTimer += Time.deltaTime;
			float delay = 1 / rate;
			if (hitTimer < delay) {
				continue;
			}
			hitTimer -= delay;
			TryHit (true, AbilityInfo.AbilityType.NONE, 0);
			if (GameState.isArtifactEquiped (ItemInfo.Type.SHIELD) && GameState.playerClass == GameState.PlayerClass.ROGUE) {
				if (Random.Range (0, 100) < 25) {
					TryHit (true, AbilityInfo.AbilityType.NONE, 0);
				}
			}
		}
	}

	/// <summary>
	/// Sends a hit to the enemy and reacts to the result. On a kill it applies every pending level
	/// up, moves to the next enemy, saves, and refreshes the XP bar, with the coin text refreshed
	/// 0.8 s later by name through Invoke.
	/// </summary>
	public void TryHit (bool autoHit, AbilityInfo.AbilityType abilityType, int abilityDamage) {
		long damage;
		EnemyController.HitResult result = GameController.inst.enemy.Hit (autoHit, abilityType, abilityDamage, out damage);
		switch (result) {
		case EnemyController.HitResult.KILLED:
			firstHitTime = -1;
			// LevelUp is looped because one kill can award enough XP for several levels, and each
			// level gets its own toast.
			while (GameState.LevelUp ()) {
				toaster.MakeToast ("LEVEL UP");
				UpdateHealthBar (0, false);
			}
			bool hasNext = GameController.inst.enemy.NextEnemy ();
			GameState.Flush (false);
			UpdateXpBar ();
			Invoke ("UpdateCoinDisplay", 0.8f);

			if (!hasNext) {//end of range completed
				// In Story mode, the Boss Lair starting level rises to the level reached, and it
				// never goes down.
				if (GameState.gameMode == GameState.GameMode.STORY && (int)GameState.level > (int)GameState.ulti_level) {
					GameState.ulti_level = GameState.level;
				}
				GameState.PlayerClass playerClass = GameState.playerClass;
				GameStatistics.Stats stats = GameStatistics.GetStats (playerClass);
				// Clearing the last main stage in Story before this class has it recorded as
				// completed skips the victory popup entirely.
				if (GameState.gameMode == GameState.GameMode.STORY && GameState.boss_kills == EnemyInfo.MAIN_STAGES && stats.max_stage_completed < EnemyInfo.MAIN_STAGES) {
					break;
				}
				PopupDialog dialog = GameController.inst.OpenMainPopup ("Enemies Defeated!");
				if ((int)playerClass <= playerClassImages.Length) {
					// The sprite index is the class value minus one.
					dialog.SetImageSprite (playerClassImages [(int)playerClass - 1]);
				}
				dialog.SetDescription (GameState.ReplacePCinText ("<color=#009900>Congratulations, all enemies\nhave been defected."
				                                                  + (GameState.gameMode == GameState.GameMode.STORY ? "\n\nYour starting level on Boss Lair is now level " + GameState.ulti_level + "." : string.Empty)
				                                                  + "</color>"));
				dialog.CloseControl (false, 300);
				dialog.SetButtonDelay (0.7f);
				dialog.SetButton (1, "OK", gameObject, "GotoScores");
				PlayBattleSound (BattleSound.TADA, 0);
			}
			break;
		case EnemyController.HitResult.HIT:
			// Only the first hit sets the time; later hits and other results leave it alone.
			if (firstHitTime == -1) {//set first hit time to use auto enemy hits only after first hit
				firstHitTime = Time.time;
			}
			break;
		}
	}

	/// <summary>
	/// Enemy attack loop with separate physical and magic timers. It runs only after the player's
	/// first hit and while the player is alive, and both timers reset otherwise. The physical
	/// branch is checked first, so at most one attack lands per frame. After a landed attack the
	/// flash waits 0.2 s, and the timers gain only one frame's deltaTime for that wait.
	/// </summary>
	IEnumerator TakeHits () {
		float attTimer = 0;
		float magTimer = 0;

		while (true) {
			yield return null;
			if (firstHitTime == -1 || GameState.health <= 0) {
				attTimer = 0;
				magTimer = 0;
				continue;
			}
			if (GameController.inst.IsPaused ()) {
				continue;
			}
			float attDelay = EnemyInfo.curStats.attack_delay;
			float magDelay = EnemyInfo.curStats.mattack_delay;

			attTimer += Time.deltaTime;
			// A zero delay means the enemy has no such attack, so that timer stays at zero.
			if (attDelay == 0) {
				attTimer = 0;
			}
			magTimer += Time.deltaTime;
			if (magDelay == 0) {
				magTimer = 0;
			}

			if (attDelay > 0 && attTimer >= attDelay) {
				attTimer -= attDelay;
				if (TryTakeDamage (EnemyInfo.curStats.attack, false)) {
					attackHit.SetActive (true);
					yield return new WaitForSeconds (0.2f);
					attTimer += Time.deltaTime;
					magTimer += Time.deltaTime;
					attackHit.SetActive (false);
				}
			} else if (magDelay > 0 && magTimer >= magDelay) {
				magTimer -= magDelay;
				if (TryTakeDamage (EnemyInfo.curStats.mattack, true)) {
					magicHit.SetActive (true);
					yield return new WaitForSeconds (0.2f);
					attTimer += Time.deltaTime;
					magTimer += Time.deltaTime;
					magicHit.SetActive (false);
				}
			}
		}
	}

	/// <summary>
	/// The checks run in order, and any one can void the attack: pause or death, a stunned enemy, a
	/// failed spell cast for magic, a 25% shield block for Warrior or Cleric, damage reduced to
	/// zero, a Divine Shield charge, or evasion. The percent modifiers stack one after another, so
	/// 100 damage with Iron Skin 20, Mage Armor 10 and Reinforce 10 becomes 120, then 108, then 98.
	/// </summary>
	private bool TryTakeDamage (long attack, bool magic) {//true if "successful" hit
		if (GameController.inst.IsPaused () || GameState.health <= 0) {
			return false;
		}
		if (GameController.inst.enemy.isStunned ()) {
			return false;
		}
		if (magic && !GameController.inst.enemy.CastSpell ()) {
			return false;
		}
		bool crit;
		long damage = GameState.CalcDamage (attack, EnemyInfo.curStats.crit_chance, EnemyInfo.curStats.crit_damage, out crit);

		if (GameState.isArtifactEquiped (ItemInfo.Type.SHIELD)) {
			if (GameState.playerClass == GameState.PlayerClass.WARRIOR || GameState.playerClass == GameState.PlayerClass.CLERIC) {
				if (Random.Range (0, 100) < 25) {
					return false;
				}
			}
		}
		if (GameState.abilBerserker2 > 0) {// Iron Skin increases opponents damage
			damage += (long)Mathf.Floor ((float)damage * (float)GameState.abilBerserker2 / 100);
		}
		if (GameState.abilMageArmor2 > 0) {// Damage Reduction
			damage -= (long)Mathf.Floor ((float)damage * (float)GameState.abilMageArmor2 / 100);
		}
		if (GameState.abilReinforce > 0) {// Reinforce (same as Gold Shield++)
			damage -= (long)Mathf.Floor ((float)damage * (float)GameState.abilReinforce / 100);
		}
		if (damage <= 0) {
			return false;
		}
		// Each charge absorbs one whole attack. The icon shows the remaining count only when
		// ability counters are enabled, and it is hidden at zero.
		if (GameState.abilDivineShield > 0) {
			GameState.abilDivineShield--;
			ItemImageController divine = GameController.inst.ability.activeDivine;
			if (divine != null) {
				if (GameState.abilDivineShield > 0) {
					divine.SetCounter (GameState.abilityCounters ? GameState.abilDivineShield : 0);
				} else {
					divine.gameObject.SetActive (false);
				}
			}
			return false;
		}
		// abilEvasion is a percent chance compared against 0 to 99.
		if (GameState.abilEvasion > 0 && Random.Range (0, 100) < GameState.abilEvasion) {
			return false;
		}
		// Entry requires health above zero, so death_count rises exactly once per death.
		GameState.health -= damage;
		if (GameState.health <= 0) {
			GameState.death_count++;
		}
		GameState.Flush (false);

		UpdateHealthBar (-damage, crit);
		PlayBattleSound (GameState.femaleVoice ? BattleSound.FEMALE_HURT : BattleSound.HURT, 0);
		if (GameState.health <= 0) {
			// The death sound plays on mainEventAudio after 0.2 s, so it does not cut off the hurt
			// sound on hitAudio.
			PlayBattleSound (GameState.femaleVoice ? BattleSound.FEMALE_DEATH : BattleSound.DEATH, 0.2f);
			CheckDeathChoice ();
		}

		return true;
	}

	/// <summary>
	/// Hurt sounds use hitAudio and all others use mainEventAudio. battleSounds is indexed by the
	/// enum value, so its order must match BattleSound.
	/// </summary>
	public void PlayBattleSound (BattleSound sound, float delay) {
		AudioSource source = sound == BattleSound.HURT || sound == BattleSound.FEMALE_HURT ? hitAudio : mainEventAudio;
		source.clip = battleSounds [(int)sound];
		source.volume = GameState.effectsVolume;
		source.PlayDelayed(delay);
	}

	/// <summary>
	/// Entry point of the death flow: No leads to ConfirmDeath, Yes leads to CheckRevival, and the
	/// advert prep call runs while the player decides.
	/// </summary>
	void CheckDeathChoice () {
		PopupDialog dialog = GameController.inst.OpenMainPopup ("Death!");
		dialog.SetImageSprite (deathImage);
		dialog.SetDescription (GameState.ReplaceModeInText ("Dying ends your current\n" +
			"%MODE%. All levels and items gained will be traded in for points and rank experience.\n\n" +
			"<color=#009900>Increases in Rank will give large stat bonuses and new skills for future battles with the your current character.</color>" +
			"\n\n<color=#B97C2B>Use revival potion to avoid death?</color>"));
		dialog.CloseControl (false, 0);
		dialog.SetButton (0, "No", gameObject, "ConfirmDeath");
		dialog.SetButton (2, "Yes", gameObject, "CheckRevival");

		GameController.inst.adverts.EarlyPrepInters ();
	}

	public void ConfirmDeath () {
		PopupDialog dialog = GameController.inst.OpenMainPopup ("Death!");
		dialog.SetImageSprite (deathImage);
		dialog.SetDescription (GameState.ReplacePCinText ("Are you sure you want\nto die and trade in progress for rank experience?"));
		dialog.CloseControl (false, 300);
		dialog.SetButton (0, "No", gameObject, "CheckDeathChoice");
		dialog.SetButton (2, "Yes", gameObject, "GotoScores");
	}

	/// <summary>
	/// Offers an owned potion if there is one, and otherwise offers the purchase flow. No returns
	/// to the death choice in both branches.
	/// </summary>
	void CheckRevival () {
		if (GameStatistics.revivals > 0) {
			PopupDialog dialog = GameController.inst.OpenMainPopup ("Use Revival");
			dialog.SetImageSprite (revivalImage);
			dialog.SetDescription ("You currently have\n" + GameStatistics.revivals + " revival " + (GameStatistics.revivals > 1 ? "potions" : "potion") + ".\n\n<color=#B97C2B>Use a revival potion?</color>");
			dialog.CloseControl (false, 0);
			dialog.SetButton (0, "No", gameObject, "CheckDeathChoice");
			dialog.SetButton (2, "Yes", gameObject, "UseRevival");
		} else {
			PopupDialog dialog = GameController.inst.OpenMainPopup ("Use Revival");
			dialog.SetImageSprite (revivalImage);
			dialog.SetDescription ("You currently have\nno revival potions.\n\n<color=#B97C2B>Do you want to buy revival potions?</color>");
			dialog.CloseControl (false, 0);
			dialog.SetButton (0, "No", gameObject, "CheckDeathChoice");
			dialog.SetButton (2, "Yes", gameObject, "BuyRevival");
		}
	}

	/// <summary>
	/// The stones popup calls BuyRevivalQuantity with the index of the pressed button, and closing
	/// it returns to CheckRevival.
	/// </summary>
	void BuyRevival () {
		GameController.inst.OpenPopup (stonesPopup.gameObject);
		stonesPopup.SetTitle ("Revival Potions");
		stonesPopup.SetSprite (revivalImage);
		stonesPopup.SetPrices (REVIVAL_PRICES, gameObject, "BuyRevivalQuantity");
		stonesPopup.SetCloseMsg (gameObject, "CheckRevival");
	}

	public void BuyRevivalQuantity (int buttonNum) {
		clickedQuantity = REVIVAL_MULTIPLIER [buttonNum];
		clickedPrice = 10 * REVIVAL_PRICES [buttonNum];

		// Without billing, gems cannot be bought, so a shortfall ends at a message that returns to
		// the death choice. With billing, a shortfall opens the gem shop, which returns to
		// BuyRevival.
		if (!PurchaseController.billingSupported && GameStatistics.gems < clickedPrice) {
			PopupDialog dialog = GameController.inst.OpenMainPopup ("Not Enough Gems");
			dialog.SetDescription ("Cannot buy the revival scrolls as you do not have enough gems.");
			dialog.SetButton (1, "OK", gameObject, "CheckDeathChoice");
			return;
		}

		if (GameStatistics.gems < clickedPrice) {
			GameController.inst.OpenGemsPopup (clickedPrice, "GemsForRevivals", gameObject, "BuyRevival");
		}else{
		
			PopupDialog dialog = GameController.inst.OpenMainPopup ("Buy Confirmation");
			dialog.SetImageSprite (revivalImage);
			dialog.SetDescription ("Are you sure you want\nto buy revival potion <color=#009900>x " + clickedQuantity + "</color> ?");
			dialog.SetPrice ("Buy for " + GameState.FormatNum (clickedPrice, false), true);
			dialog.CloseControl (false, 300);
			dialog.SetButton (0, "No", gameObject, "BuyRevival");
			dialog.SetButton (2, "Yes", gameObject, "ConfirmedBuy");
		}
	}

	/// <summary>
	/// Spends the stored price, adds the stored quantity and persists both, then reopens
	/// CheckRevival so the new potions can be used straight away.
	/// </summary>
	void ConfirmedBuy () {
		GameStatistics.gems = GameStatistics.gems - clickedPrice;
		GameStatistics.revivals = GameStatistics.revivals + clickedQuantity; 
		GameStatistics.Flush ();
		GameController.inst.PlayShopSound ();
		GameController.LogEvent ("Revival Purchase", GameState.PlayerClassName (GameState.playerClass), "Revival_" + clickedQuantity, clickedQuantity);

		UpdateCoinDisplay ();
		CheckRevival ();
	}
	 
	/// <summary>
	/// Health is refilled to the maximum. With health above zero, Update allows hitting again, and
	/// no popup is reopened.
	/// </summary>
	void UseRevival () {
		GameStatistics.revivals--;
		GameStatistics.Flush ();
		GameState.health = GameState.max_health;
		GameState.Flush (false);
		UpdateHUD ();
		PlayBattleSound (BattleSound.REVIVAL, 0);
		GameController.LogScreen (GameState.PlayerClassName (GameState.playerClass) + " Revival");
	}

	/// <summary>
	/// Heals once per second, starting half a second after the loop begins. Fractional regen builds
	/// up in remainder: with regen 2.5, the first tick heals 2 and keeps 0.5, and the next tick
	/// heals 3. The cap at missing health stops overhealing and drops any remainder when health is
	/// full.
	/// </summary>
	IEnumerator Regenerate () {
		float regenTimer = 0.5f;
		float remainder = 0;

		while (true) {
			yield return null;
			if (GameController.inst.IsPaused ()) {
				continue;
			}
			if (GameState.health <= 0) {
				regenTimer = 0.5f;
				remainder = 0;
				continue;
			}
			regenTimer += Time.deltaTime;
			if (regenTimer >= 1) {
				regenTimer--;
				remainder += GameState.regen;
				remainder = Mathf.Min (remainder, GameState.max_health - GameState.health);
				long heal = (long)remainder;
				remainder -= heal;
				if (heal > 0) {
					GameState.health += heal;
					UpdateHealthBar (heal, false);
				}
			}
		}
	}

	public void CheckSurrender () {
		PopupDialog dialog = GameController.inst.OpenMainPopup ("Surrender?");
		dialog.SetDescription (GameState.ReplaceModeInText ("Surrendering will end your current " +
			"%MODE%. All levels and items gained will be traded in for points and rank experience.\n\n" +
			"<color=#009900>Increases in Rank will give large stat bonuses and new skills for future battles with the your current character.</color>" +
			"\n\n<color=#B97C2B>Surrender and end the fight?</color>"));
		dialog.CloseControl (false, 300);
		dialog.SetButton (0, "No", null, null);
		dialog.SetButton (2, "Yes", gameObject, "ConfirmSurrender");

		GameController.inst.adverts.EarlyPrepInters ();
	}

	public void ConfirmSurrender () {
		PopupDialog dialog = GameController.inst.OpenMainPopup ("Surrender?");
		dialog.SetDescription (GameState.ReplacePCinText ("Are you sure you want to surrender and trade in progress for rank experience?"));
		dialog.CloseControl (false, 300);
		dialog.SetButton (0, "No", null, null);
		dialog.SetButton (2, "Yes", gameObject, "GotoScores");
	}

	/// <summary>
	/// Setting health to zero marks the run as ended before the score panel opens.
	/// </summary>
	public void GotoScores () {
		GameController.inst.CloseWindow ();
		GameState.health = 0;
		GameState.Flush (false);
		GameController.inst.OpenPanel (scorePanel);
	}

	public void Respawn () {
		firstHitTime = -1;
		GameState.Respawn ();
		GameState.Flush (false);
		UpdateHUD ();
	}

	public void UpdateHUD () {
		UpdateCoinDisplay ();
		UpdateHealthBar (0, false);
		UpdateXpBar ();
	}

	void UpdateCoinDisplay () {
		coinDisplay.text = GameState.FormatNum (GameState.coins, false);
		gemDisplay.text = GameState.FormatNum (GameStatistics.gems, false);
	}

	/// <summary>
	/// Health text is clamped at zero. A nonzero delta spawns a floating number whose x runs from
	/// -2 at empty to +2 at full health, and which sits lower once any purchase exists. It is
	/// pushed upward with a small random sideways kick and coloured green for heals, orange for
	/// crits and red otherwise.
	/// </summary>
	public void UpdateHealthBar (long delta, bool crit) {
		healthBar.SetBar (GameState.health, GameState.max_health);
		healthBar.SetText ((long)Mathf.Max (GameState.health, 0) + " / " + GameState.max_health);
		if (delta != 0) {
			Vector3 force = 2 * Vector3.up + Random.Range (-0.2f, 0.2f) * Vector3.right;
			float ratio = Mathf.Clamp ((float)GameState.health / GameState.max_health, 0, 1); 
			float yPos = GameStatistics.purchaseCount > 0 ? -3.4f : -2.5f;// move down if purchases exist
			Vector3 pos = new Vector3 (-2 + 4 * ratio, yPos, 0);
			FloatingNumber num = GameController.inst.floatingNumbers.Spawn (pos, transform.rotation);
			num.transform.SetParent (GameController.inst.dynamicItems);
			num.GetComponent<Rigidbody2D> ().AddForce (force, ForceMode2D.Impulse);

			Color color = delta > 0 ? healColor : (crit ? critColor : hitColor);
			num.SetText (GameState.FormatNum (delta, true), color, crit ? FloatingNumber.TextSize.BIG : FloatingNumber.TextSize.NORMAL);
		}
	}

	void UpdateXpBar () {
		xpBar.SetBar (GameState.xp, GameState.NextLevelXp ());
		xpBar.SetText (GameState.xp + " / " + GameState.NextLevelXp ());
	}
}
