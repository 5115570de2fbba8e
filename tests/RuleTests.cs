using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The second halves of restarts are public for Fresh.Launch
#pragma warning disable xUnit1013

// The rules the jobs rest on. Fresh reruns a test without arguments, so each test's cases run in turn
// inside it, each case named in its assertion.
public class RuleTests {
	static byte[] Key = { 1, 2, 3, 4, 5, 6, 7, 8 };

	// A campaign fight of the class at the rank (saved first, as a past run leaves it), with no auto
	// hits and an enemy that never strikes; a later fight ends the current run first.
	static Play Fight(Play play, string cls, int rank = 0) {
		if (play == null) play = new Play();
		else EndRun(play);
		GameState.playerClass = (GameState.PlayerClass)Enum.Parse(typeof(GameState.PlayerClass), cls.ToUpper());
		GameState.rank = rank;
		GameState.Flush();
		// the second Fight is the pause cover's when a prep window came first
		play.Do("click Campaign", "click " + cls, "click Fight", "click Fight");
		GameState.auto_rate = 0;
		GameState.crit_chance = 0;
		EnemyInfo.curStats.attack_delay = EnemyInfo.curStats.mattack_delay = 0;
		return play;
	}

	// Surrender, skip the tally, answer its popups, Next
	static string EndRun(Play play) {
		string s = play.Do("click Surrender", "click Yes", "click Yes", "tap", "tap", "wait 1", "screen");
		for (int i = 0; i < 9 && play.Screen().Contains("[PopupDialog]"); i++) play.Do("click OK");
		play.Do("click Next");
		return s;
	}

	static long EnemyHealth() {
		return long.Parse(GameController.inst.enemy.healthBar.label.text.Split(' ')[0]);
	}

	// The first ability's button
	static ItemImageController Trigger() {
		return GameController.inst.ability.triggerListObj.transform.GetChild(0).GetComponent<ItemImageController>();
	}

	// Until its cooldown is over
	static void Ready(Play play) {
		Assert.True(play.Until(() => !Trigger().counter.gameObject.activeSelf, 91));
	}

	static Dictionary<string, string> Unpacked(string s) {
		try {
			return new Packer().Unpack(s);
		} catch (Exception) {
			return null;
		}
	}

	[Fact]
	public void PackerRoundTripAndRefusal() {
		if (Fresh.Run(this)) return;
		GameState.padding = Key;
		var d = new Dictionary<string, string> { { "level", "12" }, { "inv", "1:3:50:50:0:0:-1,,8:4:1:0:100:100:100" }, { "name", "Bär ✓" } };
		string packed = new Packer().Pack(d);
		Assert.Equal(d, new Packer().Unpack(packed));
		Assert.Empty(new Packer().Unpack(new Packer().Pack(new Dictionary<string, string>())));
		// each one-character edit (its high bit flipped, so the bytes change) is refused
		const string B64 = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
		for (int i = 0; i < packed.Length; i++) {
			int k = B64.IndexOf(packed[i]);
			if (k < 0) continue;
			char[] c = packed.ToCharArray();
			c[i] = B64[k ^ 32];
			Assert.True(Unpacked(new string(c)) == null, "edit at " + i);
		}
		Assert.Null(Unpacked(packed.Substring(0, packed.Length - 4)));
		// another device's key
		GameState.padding = new byte[] { 8, 7, 6, 5, 4, 3, 2, 1 };
		Assert.Null(Unpacked(packed));
	}

	[Fact]
	public void CalcDamageCrits() {
		if (Fresh.Run(this)) return;
		UnityEngine.Random.InitState(1);
		bool crit;
		int crits = 0;
		for (int i = 0; i < 1000; i++) {
			Assert.Equal(33, GameState.CalcDamage(33, 0, 50, out crit));
			Assert.False(crit);
			// +50% of 33 rounds up
			Assert.Equal(50, GameState.CalcDamage(33, 100, 50, out crit));
			Assert.True(crit);
			GameState.CalcDamage(33, 30, 50, out crit);
			if (crit) crits++;
		}
		Assert.InRange(crits, 250, 350);
	}

	[Fact]
	public void NextEnemyRollover() {
		if (Fresh.Run(this)) return;
		new Play();
		// mode stage wave enemy -> more stage wave enemy
		string[] cases = {
			"1 0 0 9 1 0 0 10", "1 0 0 10 1 0 1 1", "1 0 4 10 1 0 5 1", "1 0 5 1 1 1 0 1", "1 1 0 10 1 1 0 11",
			"1 1 4 15 1 1 5 1", "1 9 4 150 1 9 5 1", "1 9 5 1 0 9 5 1",
			"2 0 0 2 1 0 0 3", "2 0 0 3 1 0 1 1", "2 0 4 3 1 1 0 1", "2 12 4 3 1 13 0 1",
			"3 0 0 1 1 0 1 1", "3 0 2 1 1 1 0 1", "3 7 2 1 1 8 0 1", "3 8 0 1 0 8 0 1",
		};
		foreach (string c in cases) {
			int[] v = c.Split(' ').Select(int.Parse).ToArray();
			GameState.gameMode = (GameState.GameMode)v[0];
			GameState.stageNum = v[1];
			GameState.waveNum = v[2];
			GameState.enemyNum = v[3];
			bool more = GameController.inst.enemy.NextEnemy();
			Assert.Equal(c, string.Join(" ", v.Take(4)) + " " + (more ? 1 : 0) + " " + GameState.stageNum + " " + GameState.waveNum + " " + GameState.enemyNum);
		}
	}

	[Fact]
	public void HitDamageBonus() {
		if (Fresh.Run(this)) return;
		var play = Fight(null, "Warrior");
		// achievement damage bonus %, damage stone, gloves artifact -> a tap's damage at attack 10
		int[][] cases = { new[] { 0, 0, 0, 10 }, new[] { 20, 0, 0, 12 }, new[] { 25, 0, 0, 13 }, new[] { 20, 1, 1, 36 } };
		foreach (int[] c in cases) {
			GameState.attack = 10;
			GameStatistics.damageBonus = c[0];
			GameState.stonesActive[3] = c[1] == 1;
			GameState.equip[4] = c[2] == 1 ? new ItemInfo(1, ItemInfo.Type.GLOVES, 4, 0) : null;
			long before = EnemyHealth();
			play.Do("tap");
			Assert.Equal(string.Join(" ", c), string.Join(" ", c.Take(3)) + " " + (before - EnemyHealth()));
		}
	}

	[Fact]
	public void ScoreAndRankClimb() {
		if (Fresh.Run(this)) return;
		Play play = null;
		// mode bosses kills rank rank_xp -> bosses label, line, score, bonus, rank
		string[] cases = {
			"1 3 0 0 0 Stages 450 574 517 2",
			"2 0 10 0 0 Enemies 55 179 162 1",
			"3 3 0 49 6200000 Bosses 30000 30124 27112 50",
		};
		foreach (string c in cases) {
			string[] v = c.Split(' ');
			play = Fight(play, "Warrior");
			GameState.gameMode = (GameState.GameMode)int.Parse(v[0]);
			GameState.boss_kills = int.Parse(v[1]);
			GameState.enemy_kills = int.Parse(v[2]);
			GameState.rank = int.Parse(v[3]);
			GameState.rank_xp = long.Parse(v[4]);
			// 12400 coins: 24; two purple weapons of item level 50 (25200 each): 100; artifacts count nothing
			GameState.coins = 12400;
			GameState.level = 100;
			GameState.equip[0] = ItemInfo.FromSaveString("1:3:50:50:0:0:-1");
			GameState.inv[0] = ItemInfo.FromSaveString("1:3:50:50:0:-1:-1");
			GameState.inv[1] = new ItemInfo(1, ItemInfo.Type.SHIELD, 4, 0);
			// bonus: 20% achievements + 50% rank stone + 20% belt artifact, rounded up
			GameState.equip[5] = new ItemInfo(1, ItemInfo.Type.BELT, 4, 0);
			GameState.stonesActive[4] = true;
			GameStatistics.rankXpBonus = 20;
			string s = EndRun(play);
			foreach (string line in new[] { "Coins/Value: 24", "Items/Value: 100", "Bosses/Label: " + v[5] + " :", "Bosses/Value: " + v[6],
				"Score/Value: " + v[7], "Bonus/Label: Bonus (90%) :", "Bonus/Value: " + v[8] })
				Assert.Contains("Score/" + line + "\n", s);
			long xp = long.Parse(v[4]) + long.Parse(v[7]) + long.Parse(v[8]);
			Assert.Equal(c + " " + xp, c.Substring(0, c.LastIndexOf(' ')) + " " + GameState.rank + " " + GameState.rank_xp);
			var st = GameStatistics.GetStats(GameState.PlayerClass.WARRIOR);
			Assert.Equal(v[9] + " " + xp, st.rank + " " + st.rank_xp);
			Assert.Contains("MainMenu/Campaign", play.Screen());
		}
	}

	[Fact]
	public void AchievementBonuses() {
		if (Fresh.Run(this)) return;
		GameState.padding = Key;
		// stat, class (0: each of the four), value -> bonus
		string[] cases = {
			"enemy_kills 0 25 xpBonus 2", "enemy_kills 0 24 xpBonus 0", "enemy_kills 1 2500 xpBonus 10",
			"boss_kills 2 5 damageBonus 2", "boss_kills 2 4 damageBonus 0",
			"total_coins 3 2500000 coinsBonus 20", "total_coins 3 2499999 coinsBonus 10",
			"max_stage_completed 1 10 healthBonus 2", "max_stage_completed 2 10 damageBonus 5", "max_stage_completed 3 10 critChanceBonus 2",
			"max_stage_completed 4 10 regenBonus 3", "max_stage_completed 4 9 regenBonus 0",
			"best_ulti_bosses 1 25 healthBonus 15", "best_ulti_bosses 2 25 rankXpBonus 10", "best_ulti_bosses 3 25 critDamageBonus 50", "best_ulti_bosses 3 24 critDamageBonus 0",
			"best_kills 4 49 coinsBonus 2", "best_kills 4 48 coinsBonus 0", "best_campaign_points 1 5000 rankXpBonus 5",
			"rank 0 10 cooldownBonus 1", "rank 1 50 cooldownBonus 0", "rank 0 50 cooldownBonus 6",
		};
		foreach (string c in cases) {
			string[] v = c.Split(' ');
			for (int pc = 1; pc <= 4; pc++) {
				var s = GameStatistics.GetStats((GameState.PlayerClass)pc);
				foreach (FieldInfo f in typeof(GameStatistics.Stats).GetFields())
					f.SetValue(s, Convert.ChangeType(f.Name == v[0] && (v[1] == "0" || v[1] == pc.ToString()) ? long.Parse(v[2]) : 0, f.FieldType));
			}
			// saved, then read back as at launch
			GameStatistics.Flush();
			GameStatistics.Sync();
			Assert.Equal(c, c.Substring(0, c.LastIndexOf(' ')) + " " + typeof(GameStatistics).GetField(v[3]).GetValue(null));
		}
	}

	[Fact]
	public void FormatNumbers() {
		if (Fresh.Run(this)) return;
		// value, sign -> text
		string[] cases = {
			"9999 0 9999", "10000 0 10k", "25000 0 25k", "2500000 0 2500k", "25000000 0 25m", "2500000000 0 2500m", "25000000000 0 25b",
			"2.5 0 2.5", "0.4 0 0.4", "5 1 +5", "5 0 5", "-5 1 -5", "-5 0 -5", "0 1 0", "-25000 1 -25k", "2.5 1 +2.5",
		};
		foreach (string c in cases) {
			string[] v = c.Split(' ');
			Assert.Equal(c, v[0] + " " + v[1] + " " + GameState.FormatNum(double.Parse(v[0], CultureInfo.InvariantCulture), v[1] == "1"));
		}
	}

	[Fact]
	public void CloudMerge() {
		if (Fresh.Run(this)) return;
		GameState.padding = Key;
		GameState.playerClass = GameState.PlayerClass.WARRIOR;
		GameState.rank = 3;
		GameState.rank_xp = 2000;
		var sword = new ItemInfo(1, ItemInfo.Type.WEAPON, 2, 0);
		var shield = new ItemInfo(1, ItemInfo.Type.SHIELD, 4, 0);
		GameState.inv[0] = sword;
		GameState.equip[1] = shield;
		// the cloud holds a shield artifact (the device has one), boots and legs artifacts and a plain sword
		var cloud = new Dictionary<string, string> { { "rank", "5" }, { "rank_xp", "9000" },
			{ "equip", ",2:4:1:0:100:100:100,,,,,,8:4:1:0:100:100:100" }, { "inv", "7:4:1:0:100:100:100,1:2:1:1:0:-1:-1" } };
		string data = new Packer().Pack(cloud);
		foreach (string bad in new[] { "", "garbage!", data.Substring(1) }) {
			GameState.MergeFromCloud(bad);
			Assert.Equal("3 2000 1 False", GameState.rank + " " + GameState.rank_xp + " " + GameState.inv.Count(i => i != null) + " " + PlayerPrefs.HasKey("class1"));
		}
		GameState.MergeFromCloud(data);
		GameState.MergeFromCloud(data);
		Assert.Same(sword, GameState.inv[0]);
		Assert.Same(shield, GameState.equip[1]);
		Assert.Equal("BOOTS 4 LEGS 4", GameState.inv[1].type + " " + GameState.inv[1].quality + " " + GameState.inv[2].type + " " + GameState.inv[2].quality);
		Assert.Equal(3, GameState.inv.Count(i => i != null));
		Assert.True(GameState.soldOut[6] && GameState.soldOut[7]);
		// a lower rank in the cloud leaves the device's
		cloud["rank"] = "1";
		cloud["rank_xp"] = "10";
		GameState.MergeFromCloud(new Packer().Pack(cloud));
		Assert.Equal("5 9000", GameState.rank + " " + GameState.rank_xp);
		var saved = new Packer().Unpack(PlayerPrefs.GetString("class1"));
		Assert.Equal("5", saved["rank"]);
		Assert.StartsWith(ItemInfo.FromSaveString(sword.ToSaveString()).ToSaveString() + ",8:4:", saved["inv"]);
	}

	[Fact]
	public void PurchaseCreditAndTamper() {
		if (Fresh.Run(this)) return;
		new Play();
		// the starter pack: 6000 gems and five of each stone; an unknown product: nothing
		OnePF.OpenIAB.TestCompletePurchase(PurchaseController.SKU_STARTER_PACK);
		OnePF.OpenIAB.TestCompletePurchase("com.example.unknown");
		Assert.Contains("Event: Gem Purchase, , " + PurchaseController.SKU_STARTER_PACK + ", 10000", Fresh.Log);
		// what the account's save holds
		GameStatistics.gems = 0;
		GameStatistics.purchaseCount = 0;
		GameStatistics.Sync();
		Assert.Equal("6000 1 0 5 5 5 5", GameStatistics.gems + " " + GameStatistics.purchaseCount + " " + string.Join(" ", GameStatistics.stones));
		// the key the billing was set up with no longer matches
		typeof(PurchaseController).GetField("googleKey", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(PurchaseController.inst, "edited");
		OnePF.OpenIAB.TestCompletePurchase(PurchaseController.SKU_GEMS_100);
		Assert.Equal("6000 1", GameStatistics.gems + " " + GameStatistics.purchaseCount);
		Assert.Contains("Event: Game Tamper, Public Key Tamper, " + PurchaseController.SKU_GEMS_100 + ", 100", Fresh.Log);
	}

	[Fact]
	public void PrivacyByRegion() {
		if (Fresh.Run(this)) return;
		Environment.SetEnvironmentVariable("LANG", "en_GB.UTF-8");
		var play = new Play();
		Assert.Contains("PopupDialog/Dialog/Title: Non-Personalized Adverts", play.Screen());
		Assert.False(PrivacyController.allowAds);
		// region in the list: consent first; outside it: all adverts
		foreach (string c in new[] { "de_DE.UTF-8 False", "nb_NO.UTF-8 False", "pt_PT False", "en_US.UTF-8 True", "de_CH.UTF-8 True", "C True" }) {
			Environment.SetEnvironmentVariable("LANG", c.Split(' ')[0]);
			PrivacyController.allowAds = PrivacyController.allowPersonalAds = false;
			PrivacyController.CheckSettings();
			Assert.Equal(c + " " + c.Split(' ')[1], c.Split(' ')[0] + " " + PrivacyController.allowAds + " " + PrivacyController.allowPersonalAds);
		}
	}

	[Fact]
	public void AbilityCooldowns() {
		if (Fresh.Run(this)) return;
		var play = Fight(null, "Warrior");
		GameState.attack = 1;
		long full = EnemyHealth();
		// on its starting cooldown the slam does nothing
		play.Do("click HUD/Abilities/0");
		Assert.Equal(full, EnemyHealth());
		// boots artifact, cooldown bonus -> cooldown (30 s): boots take 3 s only above 3
		foreach (string c in new[] { "0 0 30", "1 0 27", "1 26 1", "1 27 3" }) {
			int[] v = c.Split(' ').Select(int.Parse).ToArray();
			Ready(play);
			GameState.equip[7] = v[0] == 1 ? new ItemInfo(1, ItemInfo.Type.BOOTS, 4, 0) : null;
			GameStatistics.cooldownBonus = v[1];
			long before = EnemyHealth();
			// the second press falls in the new cooldown
			play.Do("click HUD/Abilities/0", "click HUD/Abilities/0");
			Assert.Equal(c + " 12", v[0] + " " + v[1] + " " + Trigger().counter.text + " " + (before - EnemyHealth()));
		}
	}

	[Fact]
	public void AbilityRepeats() {
		if (Fresh.Run(this)) return;
		// poison: 150% twice a second for 10 s, 12 s with the legs artifact; flurry: 6 hits a second for 10 s
		var play = Fight(null, "Rogue");
		Assert.Equal(20 * 3, Strikes(play, false));
		Assert.Equal(24 * 3, Strikes(play, true));
		play = Fight(play, "Rogue", 4);
		Assert.Equal(60 * 2, Strikes(play, false));
		// heal: half the health at once, then 10% a second for 5 s, never above the maximum
		play = Fight(play, "Cleric", 4);
		Ready(play);
		GameState.max_health = 10000;
		GameState.health = 1;
		GameState.regen = 0;
		play.Do("click HUD/Abilities/0");
		Assert.Equal(5001, (long)GameState.health);
		play.Do("wait 2.5");
		Assert.Equal(7001, (long)GameState.health);
		Assert.True(GameState.abilHeal);
		play.Do("wait 3");
		Assert.Equal(10000, (long)GameState.health);
		Assert.False(GameState.abilHeal);
	}

	// Damage the first ability deals to the enemy at attack 2
	static long Strikes(Play play, bool legs) {
		Ready(play);
		GameState.equip[6] = legs ? new ItemInfo(1, ItemInfo.Type.LEGS, 4, 0) : null;
		GameState.attack = 2;
		long before = EnemyHealth();
		play.Do("click HUD/Abilities/0", "wait 13");
		Assert.False(GameState.abilPoison || GameState.abilFlurry);
		return before - EnemyHealth();
	}

	[Fact]
	public void DamageTakenEffects() {
		if (Fresh.Run(this)) return;
		Fight(null, "Warrior");
		MethodInfo take = typeof(PlayerController).GetMethod("TryTakeDamage", BindingFlags.NonPublic | BindingFlags.Instance);
		// berserker, mage armor, reinforce, divine charges, evasion, stunned -> landed, health lost, charges left
		foreach (string c in new[] { "0 0 0 0 0 0 True 100 0", "30 10 30 0 0 0 True 82 0", "0 0 0 2 0 0 False 0 1",
			"0 0 100 1 0 0 False 0 1", "0 0 0 0 100 0 False 0 0", "0 0 0 0 0 1 False 0 0" }) {
			int[] v = c.Split(' ').Take(6).Select(int.Parse).ToArray();
			GameState.abilBerserker2 = v[0];
			GameState.abilMageArmor2 = v[1];
			GameState.abilReinforce = v[2];
			GameState.abilDivineShield = v[3];
			GameState.abilEvasion = v[4];
			GameController.inst.enemy.SetStunState(v[5] == 1 ? EnemyController.StunState.STUNNED : EnemyController.StunState.FREE);
			GameState.max_health = GameState.health = 1000;
			EnemyInfo.curStats.attack = 100;
			EnemyInfo.curStats.crit_chance = 0;
			object landed = take.Invoke(GameController.inst.player, new object[] { EnemyInfo.curStats.attack, false });
			Assert.Equal(c, string.Join(" ", v) + " " + landed + " " + (1000 - GameState.health) + " " + GameState.abilDivineShield);
		}
		// evasion 50: about half the strikes land
		GameState.abilEvasion = 50;
		GameController.inst.enemy.SetStunState(EnemyController.StunState.FREE);
		int n = Enumerable.Range(0, 400).Count(i => (bool)take.Invoke(GameController.inst.player, new object[] { 1L, false }));
		Assert.InRange(n, 160, 240);
	}

	[Fact]
	public void ItemQualityAndPrice() {
		if (Fresh.Run(this)) return;
		UnityEngine.Random.InitState(1);
		GameState.level = 7;
		for (int n = 0; n < 480; n++) {
			int q = n % 4 + 1, level = n % 60 + 1, min = n % 3 == 0 ? 80 : 0;
			var item = new ItemInfo(level, (ItemInfo.Type)(n % 8 + 1), q, min);
			string name = item.ToSaveString() + " min " + min;
			// bonus stats: as many as the quality, all three for an artifact
			Assert.True(Math.Min(q, 3) == Enumerable.Range(1, 3).Count(item.HasStat), name);
			if (q == 4) {
				// at the top of the range of the player's level 7, each bonus stat at its top roll; one gem price
				Assert.Equal(11, item.GetItemLevel());
				for (int s = 1; s <= 3; s++)
					Assert.Equal(ItemInfo.StatValue(item.GetStatType(s), 11, false, 100), item.GetStat(item.GetStatType(s)));
				Assert.Equal(new ItemInfo(60, item.type, 4, 0).GetBuyPrice(), item.GetBuyPrice());
			} else {
				int low = Math.Max(level, min);
				Assert.InRange(item.GetItemLevel(), low, low + ItemInfo.LEVEL_RANGE);
				// a shop offer (no minimum) sells for less than it costs
				Assert.True(min > 0 || item.GetSellPrice() < item.GetBuyPrice(), name);
			}
		}
		// a new run keeps the artifacts only, at the new level
		var art = new ItemInfo(7, ItemInfo.Type.BOOTS, 4, 0);
		var weapon = new ItemInfo(7, ItemInfo.Type.WEAPON, 4, 0);
		GameState.inv[0] = art;
		GameState.inv[1] = new ItemInfo(7, ItemInfo.Type.HELMET, 3, 0);
		GameState.equip[0] = weapon;
		GameState.equip[1] = new ItemInfo(7, ItemInfo.Type.SHIELD, 3, 0);
		GameState.Respawn();
		Assert.Equal(new[] { art, null, weapon, null }, new[] { GameState.inv[0], GameState.inv[1], GameState.equip[0], GameState.equip[1] });
		Assert.Equal(5, art.GetItemLevel());
		Assert.True(GameState.soldOut[0] && GameState.soldOut[7] && !GameState.soldOut[1]);
	}

	[Fact]
	public void ShopAndItemsRefusals() {
		if (Fresh.Run(this)) return;
		var play = Fight(null, "Warrior");
		var sword = new ItemInfo(1, ItemInfo.Type.WEAPON, 1, 0);
		// coins gems inventory-full billing | what opens | clicks; shop rows: 1 a green weapon, 4 the weapon artifact
		string[] cases = {
			"0 0 0 0|Title: Not Enough Coins|click Shop|click Shop/Content/Items/List/1",
			"1000000 0 0 0|Title: Not Enough Gems|click Shop|click Shop/Content/Items/List/4",
			"1000000 1000 1 0|Title: Inventory Full|click Shop|click Shop/Content/Items/List/4",
			"1000000 1000 1 0|Title: Inventory Full|click Shop|click Shop/Content/Items/List/1",
			"0 0 1 0|Title: Inventory Full|click Items|click Items/Equipped/0|click Unequip",
			// with billing a gem shortage offers gem packs
			"0 0 0 1|[GemsPopup]|click Shop|click Shop/Content/Items/List/4|click Yes",
		};
		foreach (string c in cases) {
			string[] p = c.Split('|'), v = p[0].Split(' ');
			GameState.coins = long.Parse(v[0]);
			GameStatistics.gems = long.Parse(v[1]);
			for (int i = 0; i < 24; i++) GameState.inv[i] = v[2] == "1" ? sword : null;
			PurchaseController.billingSupported = v[3] == "1";
			GameState.equip[0] = sword;
			Assert.Contains(p[1], play.Do(p.Skip(2).ToArray()) + play.Screen());
			// nothing bought or moved
			Assert.Equal(p[0], GameState.coins + " " + GameStatistics.gems + " " + GameState.inv.Count(i => i != null) / 24 + " " + v[3]);
			Assert.Same(sword, GameState.equip[0]);
			play.Do("back", "back");
		}
	}

	[Fact]
	public void EditedSaveRefused() {
		if (Fresh.Run(this)) return;
		Fight(null, "Warrior");
		GameState.level = 5;
		GameState.stageNum = 2;
		GameStatistics.gems = 77;
		GameState.Flush();
		GameStatistics.Flush();
		string file = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
		string[] lines = File.ReadAllLines(file);
		for (int i = 0; i < lines.Length; i++) {
			if (!lines[i].StartsWith("s\tclass1\t") && !lines[i].StartsWith("s\tstats\t")) continue;
			// the class save in its middle, the account's in its last block
			int k = lines[i].Contains("class1") ? lines[i].Length / 2 : lines[i].Length - 5;
			while (!char.IsLetter(lines[i][k])) k--;
			char c = lines[i][k];
			lines[i] = lines[i].Substring(0, k) + (char.IsUpper(c) ? char.ToLower(c) : char.ToUpper(c)) + lines[i].Substring(k + 1);
		}
		File.WriteAllLines(file, lines);
		Fresh.Launch(this, nameof(EditedSaveStarts));
	}

	// The restart after the edit: a fresh level-1 warrior at the first enemy, no gems, the refusals shown in Settings
	public void EditedSaveStarts() {
		var play = new Play();
		string s = play.Screen();
		Assert.Contains("HUD/Stage: Stage 1 - 1", s);
		Assert.Contains("Health: 150 / 150 | XP: 0 / 20 | Coins: 0 | Gems: 0", s);
		s = play.Do("click Settings", "screen");
		Assert.Contains("Settings/Debug: Warrior save", s);
		Assert.Contains("Statistics", s.Substring(s.IndexOf("Settings/Debug")));
	}
}
