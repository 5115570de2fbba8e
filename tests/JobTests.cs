/*
 * These tests drive the game end to end through a text player: each one clicks, taps and waits,
 * then checks the screen dump Play returns, the printed output and the statics of GameState,
 * GameStatistics and the controllers. Every [Fact] first calls Fresh.Run. In the default context,
 * Run reruns the same method in a new load context and returns true, so the test body only runs
 * where the statics are new and the save folders are empty. Restart tests hand a public method to
 * Fresh.Launch, which runs it in another new context against the same save folders. Values that
 * must cross that boundary travel as AppDomain data.
 */
using System;
using System.IO;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

// The second halves of restarts are public for Fresh.Launch
#pragma warning disable xUnit1013

public class JobTests {
	/// <summary>
	/// Fight creates the player only when it is still null, so a test that set up its own player
	/// keeps it.
	/// </summary>
	Play p;

	// Runs the lines as a user types them; every click must land on a live button.
	string Go(params string[] lines) {
		// Do returns the player's replies to all the lines. The two checks make a wrong or
		// disabled target fail the test at once, instead of leaving only a message in the returned
		// text.
		string s = p.Do(lines);
		Assert.DoesNotContain("nothing to click", s);
		Assert.DoesNotContain("is locked", s);
		return s;
	}

	void Fight() {
		p = p ?? new Play();
		Go("click Campaign", "click Warrior", "click Fight");
	}

	// Taps until the enemy on screen dies
	void Kill() {
		int n = GameState.enemyNum;
		// The loop allows at most 60 taps and stops as soon as enemyNum moves on; if 60 are not
		// enough, the assert below fails the test.
		for (int i = 0; i < 60 && GameState.enemyNum == n; i++) p.Do("tap");
		Assert.NotEqual(n, GameState.enemyNum);
	}

	// Surrender, skip the tally
	void Surrender() {
		// Two Yes clicks are needed: the first confirms the Surrender? dialog, and the second
		// answers the dialog that follows before the Score screen.
		Go("click Surrender", "click Yes", "click Yes", "tap", "tap", "wait 1");
	}

	[Fact]
	public void StartupOpensMainMenuWithModesLocked() {
		// Only the copy inside the new context gets past this line; the outer call returns once
		// the rerun has passed.
		if (Fresh.Run(this)) return;
		string screen = new Play().Screen();
		// Fresh.Out collects everything printed since the run began, including the loading
		// progress printed while Play starts.
		Assert.Contains("Loading 30%", Fresh.Out);
		Assert.Contains("MainMenu/Campaign [button]", screen);
		Assert.Contains("MainMenu/Endless [button, locked]", screen);
		Assert.Contains("MainMenu/Boss Lair [button, locked]", screen);
	}

	[Fact]
	public void ClassMenuPerModeAndBack() {
		if (Fresh.Run(this)) return;
		p = new Play();
		string s = Go("click Campaign", "screen");
		Assert.Contains("ClassMenu/Warrior/Line1: Recruit (0)", s);
		Assert.Contains("ClassMenu/Mage/Line2: Best: None", s);
		// the warrior beat stage 4: endless opens, for the warrior only
		GameStatistics.GetStats(GameState.PlayerClass.WARRIOR).max_stage_completed = 4;
		// The stat is changed while the class menu is open; Back then Endless rebuilds the menu,
		// which now shows the warrior open and the mage locked.
		s = Go("click Back", "click Endless", "screen");
		Assert.Contains("ClassMenu/Warrior [button]", s);
		Assert.Contains("ClassMenu/Mage [button, locked]", s);
		Assert.Contains("ClassMenu/Mage/Line1: Beat Campaign", s);
		s = Go("click Warrior", "screen");
		Assert.Contains("HUD/Stage: Endless", s);
		Assert.Contains("HUD/Enemy: Killed: 0", s);
		Assert.Equal(GameState.GameMode.ENDLESS, GameState.gameMode);
	}

	[Fact]
	public void FightKillPaysXpCoinsAndLevels() {
		if (Fresh.Run(this)) return;
		Fight();
		Kill();
		// three groups of coins drop
		Assert.Equal(3, GameController.inst.dynamicItems.GetComponentsInChildren<CoinController>().Length);
		string s = Go("wait 1", "screen");
		// One kill advances the counter to enemy 2 of 10 and yields enough XP to raise the level
		// past 1.
		Assert.Contains("HUD/Enemy: Enemy 2 / 10", s);
		Assert.Contains("HUD/Toast/Text: LEVEL UP", s);
		Assert.True(GameState.level > 1);
		// Before any kill the HUD reads "Coins: 0 |", so the absence of that text shows the coin
		// total has left zero.
		Assert.DoesNotContain("Coins: 0 |", s);
	}

	[Fact]
	public void AbilityShieldSlamStunsAfterCooldown() {
		if (Fresh.Run(this)) return;
		Fight();
		// A press right at fight start gives no stun and, even 10 seconds later, no counter. A
		// second press stuns within 0.2 seconds and shows the counter.
		string s = Go("click HUD/Abilities/0", "wait 10", "screen");
		Assert.DoesNotContain("Enemy Stunned", s);
		Assert.DoesNotContain("HUD/Abilities/0/Counter", s);
		// The health label is read before the second press so that the damage dealt can be proven
		// afterwards.
		string hp = GameController.inst.enemy.healthBar.label.text;
		s = Go("click HUD/Abilities/0", "wait 0.2", "screen");
		Assert.Contains("HUD/Enemy Toast/Text: Enemy Stunned", s);
		Assert.Contains("HUD/Abilities/0/Counter: ", s);
		Assert.NotEqual(hp, GameController.inst.enemy.healthBar.label.text);
	}

	[Fact]
	public void DeathBuyRevivalAndUseIt() {
		if (Fresh.Run(this)) return;
		Fight();
		GameStatistics.gems = 5000;
		GameState.health = 1;
		// With 1 health the next enemy hit is fatal; Until polls, with a limit of 30, until the
		// death window opens.
		Assert.True(p.Until(() => GameController.inst.GetWindowCount() > 0, 30));
		string s = Go("screen");
		Assert.Contains("Title: Death!", s);
		s = Go("click Yes", "screen");
		Assert.Contains("no revival potions", s);
		s = Go("click Yes", "screen");
		Assert.Contains("Title: Revival Potions", s);
		// With no potions, Yes on the death dialog leads to the potion shop, where x1 and Yes buy
		// one potion; the next Yes then uses it.
		s = Go("click x1", "click Yes", "screen");
		Assert.Contains("1 revival potion.", s);
		s = Go("click Yes", "screen");
		Assert.Contains("Health: 150 / 150", s);
		// 5000 − 4700 = 300 gems for one potion, and the count falls back to 0 once the potion is
		// used.
		Assert.Equal(4700L, (long)GameStatistics.gems);
		Assert.Equal(0, (int)GameStatistics.revivals);
		// dying again, and this time accepting it
		GameState.health = 1;
		Go("click Fight");
		Assert.True(p.Until(() => GameController.inst.GetWindowCount() > 0, 30));
		// Refusing revival asks for confirmation first; Yes then ends the run on the Score screen.
		s = Go("click No", "screen");
		Assert.Contains("Are you sure you want | to die", s);
		Assert.Contains("[Score]", Go("click Yes", "screen"));
	}

	[Fact]
	public void SurrenderEndsInScore() {
		if (Fresh.Run(this)) return;
		Fight();
		string s = Go("click Surrender", "screen");
		Assert.Contains("Title: Surrender?", s);
		s = Go("click Yes", "click Yes", "screen");
		Assert.Contains("[Score]", s);
		Assert.Equal(0L, (long)GameState.health);
	}

	[Fact]
	public void ScoreRaisesRankAndStats() {
		if (Fresh.Run(this)) return;
		Fight();
		Kill();
		// With 100000 coins set before surrendering, the run scores 200, exactly the rank XP that
		// moves the warrior from rank 0 to 1 below.
		GameState.coins = 100000;
		Surrender();
		string s = Go("screen");
		Assert.Contains("Score/Score/Value: 200", s);
		Assert.Contains("NEW RANK", s);
		Assert.Contains("Recruit (0) → Recruit (1)", s);
		s = Go("click OK", "click Next", "screen");
		Assert.Contains("[MainMenu]", s);
		// Starting the next fight must not show a LEVEL UP toast.
		Assert.DoesNotContain("LEVEL UP", Go("click Campaign", "click Warrior", "click Fight", "screen"));
		var st = GameStatistics.GetStats(GameState.PlayerClass.WARRIOR);
		Assert.Equal(1, st.rank);
		Assert.Equal(1, st.death_count);
		Assert.Equal(1, st.enemy_kills);
		Assert.Equal(200, st.rank_xp);
	}

	[Fact]
	public void PrepUsesStoneBacksOutAndFights() {
		if (Fresh.Run(this)) return;
		p = new Play();
		// A warrior death on record makes choosing the warrior open Prep, where stones are
		// offered, instead of going straight to the fight.
		GameStatistics.GetStats(GameState.PlayerClass.WARRIOR).death_count = 1;
		// Prep lists stones one position lower than their index: stones[3] appears as
		// Prep/Stones/2, just as Prep/Stones/0 fills stones[1] in the gem pack test.
		GameStatistics.stones[3] = 2;
		string s = Go("click Campaign", "click Warrior", "screen");
		Assert.Contains("Prep/Stones/2/Desc: +50% damage for one life | Owned: 2", s);
		// an active stone is not used again
		s = Go("click Prep/Stones/2", "click Prep/Stones/2", "screen");
		// The second click neither spends nor deactivates the stone: one is shown as owned and it
		// stays Active.
		Assert.Contains("Owned: 1  Active", s);
		Assert.True(GameState.stonesActive[3]);
		s = Go("click Back", "screen");
		Assert.Contains("[ClassMenu]", s);
		// Backing out gives the stone back, and stones[3] is still 2; only clicking Fight spends
		// it, leaving 1.
		Assert.Equal(2, GameStatistics.stones[3]);
		s = Go("click Warrior", "click Prep/Stones/2", "click Fight", "screen");
		Assert.Contains("<damage stone>", s);
		Assert.Contains("[Pause]", s);
		Assert.True(GameState.stonesActive[3]);
		Assert.Equal(1, GameStatistics.stones[3]);
	}

	[Fact]
	public void ShopBuysWithCoinsAndGemsThenEquips() {
		if (Fresh.Run(this)) return;
		Fight();
		GameState.coins = 1000;
		GameStatistics.gems = 1000;
		string s = Go("click Shop", "click Shop/Content/Items/List/1", "screen");
		Assert.Contains("Checkbox [button] [ ]: Don't ask again", s);
		Assert.Contains("Buy for 145", s);
		s = Go("click Checkbox", "click Yes", "screen");
		// 1000 coins − 145 = 855. Ticking the checkbox first clears confirmBuy, so later coin
		// purchases skip the question.
		Assert.Contains("Shop/Coins: 855", s);
		Go("click Equip");
		// Equip puts the bought weapon into equip slot 0, while Keep (below) puts the shield into
		// inventory slot 0.
		Assert.Equal(ItemInfo.Type.WEAPON, GameState.equip[0].type);
		Assert.False(GameState.confirmBuy);
		// no more questions: straight to Keep or Equip
		s = Go("click Shop/Content/Items/List/6", "screen");
		Assert.DoesNotContain("Buy for", s);
		Go("click Keep");
		Assert.Equal(ItemInfo.Type.SHIELD, GameState.inv[0].type);
		// an artifact is paid in gems, always asked
		s = Go("click Shop/Content/Items/List/4", "screen");
		Assert.Contains("Buy for 250", s);
		s = Go("click Yes", "click Equip", "screen");
		Assert.True(GameState.isArtifactEquiped(ItemInfo.Type.WEAPON));
		// 1000 − 250 = 750 gems. The artifact still asks even with confirmBuy off, and then shows
		// Sold Out.
		Assert.Equal(750L, (long)GameStatistics.gems);
		Assert.Contains("Shop/Content/Items/List/4/Desc: Sold Out", s);
	}

	[Fact]
	public void ItemsEquipUnequipSellAndSellAll() {
		if (Fresh.Run(this)) return;
		Fight();
		// Only the third argument differs between the weapon and the other two items; the weapon's
		// 2 shows as the Rare title and as the tag "weapon 2".
		GameState.inv[0] = new ItemInfo(1, ItemInfo.Type.WEAPON, 2, 0);
		GameState.inv[1] = new ItemInfo(1, ItemInfo.Type.HELMET, 1, 0);
		GameState.inv[2] = new ItemInfo(1, ItemInfo.Type.BOOTS, 1, 0);
		string s = Go("click Items", "click Items/Inventory/0", "screen");
		Assert.Contains("Title: Rare Weapon", s);
		s = Go("click Equip", "screen");
		Assert.Contains("Items/Equipped/0 <weapon 2>", s);
		Assert.Null(GameState.inv[0]);
		// Equipping the weapon raises attack above the base of 20 shown on the character screen.
		Assert.True(GameState.attack > 20);
		s = Go("click Items/Equipped/0", "click Unequip", "screen");
		Assert.Contains("Items/Inventory/0 <weapon 2>", s);
		Assert.Null(GameState.equip[0]);
		// The price is read before selling, because the slot is null afterwards; coins were 0, so
		// the total then equals that price.
		long sold = GameState.inv[1].GetSellPrice();
		s = Go("click Items/Inventory/1", "click Sell", "screen");
		Assert.Contains("Sell for " + sold, s);
		Go("click Yes");
		Assert.Null(GameState.inv[1]);
		Assert.Equal(sold, (long)GameState.coins);
		s = Go("click Sell All", "screen");
		Assert.Contains("Sell All Inventory Items", s);
		s = Go("click Yes", "screen");
		Assert.DoesNotContain("Items/Inventory/0 <", s);
		Assert.Null(GameState.inv[2]);
		// Sell All also empties slot 2 and adds its value on top of the first sale.
		Assert.True(GameState.coins > sold);
		// a type with no equip slot opens its popup, and Equip leaves it in place
		GameState.inv[3] = new ItemInfo(1, ItemInfo.Type.STONE, 1, 0);
		Assert.Contains("Title: Stone of Experience", Go("click Items/Inventory/3", "screen"));
		Go("click Equip");
		Assert.NotNull(GameState.inv[3]);
	}

	[Fact]
	public void CharacterShowsStatsAbilitiesAndHelp() {
		if (Fresh.Run(this)) return;
		Fight();
		GameState.rank = 4;
		// CalcStats is called after the rank changes so that the derived values include the rank
		// bonus: at rank 4 that is +4 attack over 20 and +30 health over 150.
		GameState.CalcStats();
		string s = Go("click Character", "screen");
		Assert.Contains("Character/Header: WARRIOR", s);
		Assert.Contains("Character/Attributes/Rank: Squire (4)", s);
		Assert.Contains("Character/Attributes/Attack: 20 (+4)", s);
		Assert.Contains("Character/Attributes/Health: 150 (+30)", s);
		s = Go("click Abilities", "screen");
		Assert.Contains("Ability 1/Desc: Deal 1200% damage and stun | Duration: 3 seconds | Cooldown: 30 seconds", s);
		Assert.Contains("Ability 2/Name: Lesser Reinforce", s);
		Assert.Contains("Requires rank Soldier (12)", s);
		// The requirement line appears only for abilities above the current rank: rank 12 is
		// listed, rank 4 is not.
		Assert.DoesNotContain("Requires rank Squire (4)", s);
		s = Go("click Help", "screen");
		Assert.Contains("Help/Contents/4/Desc: Abilities are", s);
	}

	[Fact]
	public void HelpEntriesOpenAndClose() {
		if (Fresh.Run(this)) return;
		Fight();
		string s = Go("click Help", "screen");
		Assert.Contains("Help/Contents/1/Header/Title: Modes", s);
		// Help entries start collapsed, and each header click toggles its description.
		Assert.DoesNotContain("/Desc", s);
		s = Go("click Help/Contents/1/Header", "screen");
		Assert.Contains("Help/Contents/1/Desc: There are three different modes", s);
		s = Go("click Help/Contents/1/Header", "screen");
		Assert.DoesNotContain("/Desc", s);
		s = Go("click Close", "screen");
		Assert.Contains("[HUD]", s);
	}

	[Fact]
	public void AchievementsShowProgressAndScroll() {
		if (Fresh.Run(this)) return;
		Fight();
		// The 150 kills reach the account statistics only when the run ends, hence the surrender
		// before the achievements are checked.
		GameState.enemy_kills = 150;
		Surrender();
		Go("click Next", "click Campaign", "click Warrior", "click Fight");
		string s = Go("click Achievements", "screen");
		Assert.Contains("List/0/Title: 100 Monster Kills", s);
		// The 100-kill achievement is complete, so it shows no progress line; the next one shows
		// the running count.
		Assert.DoesNotContain("List/0/Progress", s);
		Assert.Contains("List/1/Progress: Current kills: 150", s);
		Assert.Equal(2, GameStatistics.xpBonus);
		// Scrolling the list to 0 brings the rank-50 achievement into view and moves the first
		// entry out.
		s = Go("scroll Achievements 0", "screen");
		Assert.Contains("Title: Reach rank 50 on all characters", s);
		Assert.DoesNotContain("100 Monster Kills", s);
	}

	[Fact]
	public void StatisticsShowTotalsAndBests() {
		if (Fresh.Run(this)) return;
		Fight();
		var w = GameStatistics.GetStats(GameState.PlayerClass.WARRIOR);
		var m = GameStatistics.GetStats(GameState.PlayerClass.MAGE);
		w.enemy_kills = 40; w.boss_kills = 2; w.total_coins = 12345; w.rank = 3; w.rank_xp = 2000; w.best_waves = 8;
		m.enemy_kills = 2; m.ulti_kills = 3; m.rank = 5; m.rank_xp = 5000; m.best_kills = 77; m.best_ulti_bosses = 4;
		string s = Go("click Statistics", "screen");
		// Totals across classes: 40 + 2 enemies = 42; 2 warrior boss kills + 3 mage ulti kills =
		// 5; 12345 coins shown as 12k.
		Assert.Contains("Statistics/Enemies: 42", s);
		Assert.Contains("Statistics/Bosses: 5", s);
		Assert.Contains("Statistics/Coins: 12k", s);
		// Best Rank takes the higher of rank 3 and rank 5.
		Assert.Contains("Statistics/Best Rank: Apprentice (5)", s);
		Assert.Contains("Statistics/Warrior/Rank: Recruit (3)", s);
		Assert.Contains("Statistics/Warrior/Campaign: Stage 2 - Wave 2", s);
		Assert.Contains("Statistics/Mage/Endless: 77", s);
		Assert.Contains("Statistics/Mage/Boss Lair: 4", s);
		Assert.Contains("Statistics/Rogue/Campaign: None", s);
	}

	[Fact]
	public void SettingsSavedAtOnce() {
		if (Fresh.Run(this)) return;
		Fight();
		Assert.Contains("Settings/Volume/Value: 0.50", Go("click Settings", "set Volume 0.5", "set Confirm Buy false", "set Ability Counters false", "screen"));
		string prefs = File.ReadAllText(Path.Combine(Application.persistentDataPath, "playerprefs.txt"));
		// The file is read before Settings closes, so the values must be saved as they change. The
		// commas of the list are escaped with Uri.EscapeDataString in the file.
		Assert.Contains(Uri.EscapeDataString("1,1,0.5,0,1,0,0"), prefs);
		string s = Go("click Close", "click Fight", "screen");
		// Ability Counters set off hides the counter in the next fight.
		Assert.DoesNotContain("Abilities/0/Counter", s);
		s = Go("click Settings", "screen");
		Assert.Contains("Settings/Volume = 0.50", s);
		Assert.Contains("Settings/Confirm Buy [ ]", s);
		Assert.Contains("Settings/Confirm Sell [x]", s);
	}

	[Fact]
	public void DiscountOfferBoughtWithGems() {
		if (Fresh.Run(this)) return;
		p = new Play();
		// The death count is set both in the warrior's statistics and, after the warrior is
		// chosen, in GameState, so the check made on Fight sees 3.
		GameStatistics.GetStats(GameState.PlayerClass.WARRIOR).death_count = 3;
		GameStatistics.gems = 5000;
		Go("click Campaign", "click Warrior");
		GameState.death_count = 3;
		// the next roll is 24: the 25% chance comes up
		UnityEngine.Random.InitState(1);
		string s = Go("click Fight", "screen");
		Assert.Contains("Title: Special 50% Discount", s);
		Go("click Yes");
		// s holds the dialog text from before Yes, while gems are read after it, so the price
		// offered must equal what was taken.
		Assert.Contains("Buy for discount price of " + (5000 - GameStatistics.gems), s);
		Assert.Equal(3, GameState.offer_death_count);
		ItemInfo a = Array.Find(GameState.equip, i => i != null && i.isArtifact());
		// That charge is half of the equipped artifact's full buy price.
		Assert.Equal(a.GetBuyPrice() / 2, 5000 - GameStatistics.gems);
	}

	[Fact]
	public void GemPacksCreditedAndPurchaseResumes() {
		if (Fresh.Run(this)) return;
		// The installer setting is made before Play is constructed; Fresh.Run restores it after
		// the test.
		Environment.SetEnvironmentVariable("ANDROID_INSTALLER", "com.amazon.venezia");
		p = new Play();
		GameStatistics.GetStats(GameState.PlayerClass.WARRIOR).death_count = 1;
		string s = Go("click Campaign", "click Warrior", "click Prep/Stones/0", "click x5", "screen");
		// Five stones at Prep/Stones/0 cost 1450 gems with none owned; after the 900 pack, 1450 −
		// 900 = 550 are still needed.
		Assert.Contains("GemsPopup/Dialog/Desc: Need 1450 more gems", s);
		Go("click 900 Gems");
		Assert.Equal(0L, (long)GameStatistics.gems);
		// Clicking a pack only starts the purchase, so gems stay 0 until TestCompletePurchase
		// completes it.
		OnePF.OpenIAB.TestCompletePurchase(PurchaseController.SKU_GEMS_900);
		s = Go("screen");
		Assert.Contains("Need 550 more gems", s);
		Go("click 2500 Gems");
		OnePF.OpenIAB.TestCompletePurchase(PurchaseController.SKU_GEMS_2500);
		// enough: the popup closes and the stone purchase goes on
		s = Go("screen");
		Assert.DoesNotContain("[GemsPopup]", s);
		Assert.Contains("[StonesPopup]", s);
		Go("click x5", "click Yes");
		Assert.Equal(5, GameStatistics.stones[1]);
		// 900 + 2500 = 3400 gems, minus the 1450 for the stones, leaves 1950.
		Assert.Equal(1950L, (long)GameStatistics.gems);
		Assert.Equal(2, GameStatistics.purchaseCount);
		// closed without buying: the stones popup stays shut
		Assert.DoesNotContain("[StonesPopup]", Go("click Prep/Stones/1", "click x25", "click X", "screen"));
		// the shop's gem packs
		Go("click Fight", "click Shop", "click Gem Packs", "click Shop/Content/Gem Packs/List/0");
		OnePF.OpenIAB.TestCompletePurchase(PurchaseController.SKU_GEMS_100);
		// 1950 + 100 = 2050.
		Assert.Contains("Shop/Gems: 2050", Go("screen"));
	}

	[Fact]
	public void AdvertsBannerIntersAndNoneAfterPurchase() {
		if (Fresh.Run(this)) return;
		Fight();
		Assert.Contains("banner shown", Fresh.Out);
		Surrender();
		Go("click Next");
		Assert.Contains("interstitial shown", Fresh.Out);
		OnePF.OpenIAB.TestCompletePurchase(PurchaseController.SKU_GEMS_100);
		// Only output printed after the purchase is checked below, so the adverts already shown
		// earlier do not count.
		int seen = Fresh.Out.Length;
		Go("click Campaign", "click Warrior", "click Fight", "click Fight");
		Surrender();
		Go("click Next");
		// The relaunch also checks that no advert is shown at startup after a purchase.
		Fresh.Launch(this, nameof(Relaunch));
		Assert.DoesNotContain("shown", Fresh.Out.Substring(seen));
	}

	public void Relaunch() {
		p = new Play();
		p.Do("wait 1");
	}

	[Fact]
	public void PrivacyConsentPolicyAndLink() {
		if (Fresh.Run(this)) return;
		// With this locale the consent dialog appears at start, and the banner waits for an
		// answer.
		Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
		p = new Play();
		string s = Go("screen");
		Assert.Contains("Title: Non-Personalized Adverts", s);
		Assert.DoesNotContain("banner shown", Fresh.Out);
		s = Go("click PopupDialog/Dialog/Desc", "screen");
		Assert.Contains("PrivacyPanel/Text: This game uses", s);
		Assert.Contains("<b>Non-Personalized Adverts</b>", PrivacyController.inst.privacyText.text);
		Go("click Web", "click Close", "click Accept");
		Assert.Contains("http://www.studio.example/policy/", Fresh.Out);
		// The answer is stored under the key "concentAds", spelled as the game spells it.
		Assert.Equal(1, PlayerPrefs.GetInt("concentAds"));
		// LANG is still set during the relaunch, so the next check shows the stored answer stops
		// the dialog from being asked again.
		Fresh.Launch(this, nameof(NoConsentAsked));
	}

	public void NoConsentAsked() {
		p = new Play();
		Assert.DoesNotContain("[PopupDialog]", Go("screen"));
		// After Accept, adverts are allowed but not personalised ones.
		Assert.True(PrivacyController.allowAds);
		Assert.False(PrivacyController.allowPersonalAds);
	}

	[Fact]
	public void SocialScreensAndNotSignedIn() {
		if (Fresh.Run(this)) return;
		Environment.SetEnvironmentVariable("ANDROID_INSTALLER", "com.android.vending");
		p = new Play();
		// With this installer, sign-in succeeds at startup, and Leaderboards and Play Games open
		// the platform's own screens.
		Assert.True(Social.localUser.authenticated);
		Go("click Leaderboards", "click Play Games");
		Assert.Contains("Play Games: leaderboard screen", Fresh.Out);
		Assert.Contains("Play Games: achievements screen", Fresh.Out);
		// The sign-in setting changes only the relaunch below.
		Environment.SetEnvironmentVariable("PLAY_GAMES_SIGN_IN", "declined");
		Fresh.Launch(this, nameof(NotSignedIn));
	}

	// The player turns sign-in down
	public void NotSignedIn() {
		p = new Play();
		Assert.False(Social.localUser.authenticated);
		string s = Go("click Leaderboards", "screen");
		Assert.Contains("Title: Not Signed In", s);
		Assert.Contains("Cannot show Leaderboards as signin was rejected", s);
	}

	[Fact]
	public void CloudRestoresArtifactOnNewDevice() {
		if (Fresh.Run(this)) return;
		Environment.SetEnvironmentVariable("ANDROID_INSTALLER", "com.android.vending");
		Fight();
		GameStatistics.gems = 1000;
		Go("click Shop", "click Shop/Content/Items/List/4", "click Yes", "click Keep", "click Close");
		GameState.coins = 100000;
		Surrender();
		Go("click OK", "click Next");
		// Only the data folder is replaced with an empty one; GAME_CLOUD_DIR stays the same, so
		// the new device starts with nothing but cloud data.
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory("game-test").FullName);
		Fresh.Launch(this, nameof(NewDevice));
	}

	public void NewDevice() {
		p = new Play();
		// The 750 gems left on the old device are not there at startup.
		Assert.Equal(0L, (long)GameStatistics.gems);
		// merged at fight start
		Go("click Campaign", "click Warrior");
		Assert.Contains(GameState.inv, i => i != null && i.isArtifact() && i.type == ItemInfo.Type.WEAPON);
		// and the rank of the run that ended there
		Assert.Equal(200L, (long)GameState.rank_xp);
		Assert.Equal(1, (int)GameState.rank);
		// After the merge, health equals the new max_health.
		Assert.Equal((long)GameState.max_health, (long)GameState.health);
		string s = Go("click Shop", "click Restore", "screen");
		Assert.Contains("Your previous premium purchases | for the Warrior have been restored.", s);
		Go("click OK", "click Close");
		Surrender();
		// Restore finds the artifact only for the class that bought it, and reports none for the
		// mage.
		s = Go("click Next", "click Campaign", "click Mage", "click Fight", "click Shop", "click Restore", "screen");
		Assert.Contains("No previous premium purchases | found for the Mage", s);
	}

	[Fact]
	public void SavedRunOptionsAndAccountSurviveRestart() {
		if (Fresh.Run(this)) return;
		Fight();
		Surrender();
		Go("click Next", "click Campaign", "click Warrior", "click Fight", "click Fight");
		Kill();
		Go("click Settings", "set Confirm Sell false", "set Ability Counters false", "click Close");
		// Statics do not survive Fresh.Launch, so the coin total is passed on through AppDomain
		// data, which both contexts share.
		AppDomain.CurrentDomain.SetData("coins", (long)GameState.coins);
		Fresh.Launch(this, nameof(Resume));
	}

	public void Resume() {
		p = new Play();
		string s = Go("screen");
		// The relaunch resumes paused at the saved spot: stage 1, enemy 2 of 10, with the same
		// coins and options.
		Assert.Contains("[Pause]", s);
		Assert.Contains("HUD/Stage: Stage 1 - 1", s);
		Assert.Contains("HUD/Enemy: Enemy 2 / 10", s);
		Assert.Contains("Coins: " + AppDomain.CurrentDomain.GetData("coins") + " |", s);
		Assert.DoesNotContain("Abilities/0/Counter", s);
		Assert.False(GameState.confirmSell);
		Assert.Equal(1, GameStatistics.GetStats(GameState.PlayerClass.WARRIOR).death_count);
		Go("click Fight");
		Kill();
		// Clicking Fight continues the saved run, so one more kill brings enemyNum to 3.
		Assert.Equal(3, GameState.enemyNum);
	}

	[Fact]
	public void BackKeyClosesWindowsAndExitQuits() {
		if (Fresh.Run(this)) return;
		p = new Play();
		// Back on the main menu with no window open leaves the main menu in place.
		Assert.Contains("[MainMenu]", Go("back", "screen"));
		string s = Go("click Campaign", "click Warrior", "click Shop", "back", "screen");
		Assert.Contains("[HUD]", s);
		Assert.DoesNotContain("[Shop]", s);
		Go("click Surrender", "click Yes", "click Yes");
		Assert.Contains("[Score]", Go("back", "screen"));
		Assert.Contains("[Prep]", Go("click Next", "click Campaign", "click Warrior", "screen"));
		Assert.Contains("[ClassMenu]", Go("back", "screen"));
		// Going back from Prep to the class menu resets the chosen class to NONE.
		Assert.Equal(GameState.PlayerClass.NONE, GameState.playerClass);
		Assert.Contains("[MainMenu]", Go("back", "screen"));
		// Back while the exit dialog is open does not quit; only Yes sets quitRequested.
		s = Go("click Exit", "back", "screen");
		Assert.Contains("Title: Save progress and exit?", s);
		Assert.False(Application.quitRequested);
		Go("click Yes");
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void TamperedCoinsReported() {
		if (Fresh.Run(this)) return;
		Fight();
		FieldInfo f = typeof(GameState).GetField("coins");
		object coins = f.GetValue(null);
		FieldInfo h = typeof(ObscuredLong).GetField("hiddenValue", BindingFlags.NonPublic | BindingFlags.Instance);
		// The field holds a struct, so GetValue gives a boxed copy: the hidden value is changed in
		// that box, and the box is written back to the static field.
		h.SetValue(coins, (long)h.GetValue(coins) ^ 1000);
		f.SetValue(null, coins);
		// Nothing is reported at the moment of tampering; opening the Shop reads the coins, and
		// then the tamper event appears in the log.
		Assert.DoesNotContain("Tamper", Fresh.Log);
		Go("click Shop");
		Assert.Contains("Event: Game Tamper, Memory Variable Tamper", Fresh.Log);
	}
}
