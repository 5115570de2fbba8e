/*
 * Holds the game's state as statics: options, each class's lasting progress, the current run,
 * derived stats and fight-time ability effects. Options are saved as one comma string under
 * "options". Each class's save is a packed string dictionary under "class" plus the class number:
 * Flush writes it, Sync reads it (the whole run at launch, otherwise only lasting fields and
 * artifacts, before a Respawn), and MergeFromCloud folds a cloud copy into it. CalcStats derives
 * the stats from level, equipment, rank and GameStatistics bonuses, and it must run again after
 * any of these change, as Respawn, LevelUp and Sync do.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The chosen character and its run, the options, and the per-class save.
/// </summary>
public static class GameState {

	/// <summary>
	/// NONE (0) means no class: Flush and Sync do nothing for it. Values 1 to 4 index CLASS_NAMES
	/// directly, TITLES after subtracting one, and the save key.
	/// </summary>
	public enum PlayerClass { NONE, WARRIOR, MAGE, ROGUE, CLERIC };
	public enum GameMode { NONE, STORY, ENDLESS, ULTIMATE };

	public const bool DEMO_MODE = false;

	// Packer's key, filled by StartupController from the device id
	public static byte[] padding = new byte[8];
	/// <summary>
	/// Unpack appends a line here for each save it cannot read.
	/// </summary>
	public static StringBuilder xdebug = new StringBuilder();

	// Options
	public static GameMode gameMode;
	public static PlayerClass playerClass;
	public static float effectsVolume = 1f;
	public static bool confirmBuy = true;
	public static bool confirmSell = true;
	public static bool abilityCounters = true;
	public static bool femaleVoice;

	// Lasting progress of the class
	public static ObscuredInt rank;
	public static ObscuredLong rank_xp;
	public static ObscuredInt ulti_level;
	public static ObscuredInt death_count;
	/// <summary>
	/// A plain int, but it is saved and loaded with the other lasting fields.
	/// </summary>
	public static int offer_death_count;

	// The run
	public static ObscuredInt level;
	public static ObscuredLong xp;
	public static ObscuredLong health;
	public static ObscuredLong coins;
	public static ObscuredLong coins_aquired;
	public static ObscuredInt boss_kills;
	public static ObscuredInt enemy_kills;
	/// <summary>
	/// enemyNum starts at 1, as Respawn also sets it.
	/// </summary>
	public static int stageNum, waveNum, enemyNum = 1;
	/// <summary>
	/// The equip array has one slot per item type, at index type - 1, as isArtifactEquiped reads
	/// it.
	/// </summary>
	public static ItemInfo[] inv = new ItemInfo[24];
	public static ItemInfo[] equip = new ItemInfo[8];
	public static bool[] stonesActive = new bool[5];
	/// <summary>
	/// One flag per item type, true while an artifact of that type is equipped or carried.
	/// CalcStats rebuilds it from scratch, and MergeFromCloud reads it.
	/// </summary>
	public static bool[] soldOut = new bool[8];

	// Stats, set by CalcStats
	public static long base_attack, base_health, attack;
	public static ObscuredLong max_health;
	public static float base_regen, base_crit_chance, base_crit_damage, base_auto_rate;
	public static float regen, crit_chance, crit_damage, auto_rate;

	// Fight-time ability effects
	public static int abilReinforce, abilBerserker1, abilBerserker2, abilMageArmor1, abilMageArmor2, abilEvasion, abilDivineShield;
	public static bool abilPoison, abilFlurry, abilHeal;

	static string[] CLASS_NAMES = { "None", "Warrior", "Mage", "Rogue", "Cleric" };
	static string[] MODE_NAMES = { "", "campaign", "endless", "boss lair" };
	// One title per unlock step of AbilityInfo.UNLOCK_RANKS (0, 4, 12, 20, 28, 36, 44)
	static string[] TITLES = {
		"Recruit,Squire,Soldier,Knight,Champion,Warlord,Hero",
		"Novice,Apprentice,Adept,Magus,Sorcerer,Archmage,Mystic",
		"Pickpocket,Thief,Scout,Cutthroat,Assassin,Shadow,Phantom",
		"Acolyte,Initiate,Priest,Curate,Bishop,High Priest,Saint"
	};

	/// <summary>
	/// Expects the seven fields in the order SaveOptions writes them. Without the key, the defaults
	/// above stay.
	/// </summary>
	public static void LoadOptions() {
		if (!PlayerPrefs.HasKey("options")) return;
		string[] o = PlayerPrefs.GetString("options").Split(',');
		gameMode = (GameMode)int.Parse(o[0]);
		playerClass = (PlayerClass)int.Parse(o[1]);
		effectsVolume = float.Parse(o[2], CultureInfo.InvariantCulture);
		confirmBuy = o[3] == "1";
		confirmSell = o[4] == "1";
		abilityCounters = o[5] == "1";
		femaleVoice = o[6] == "1";
	}

	public static void SaveOptions() {
		// The invariant culture is used both ways, so the volume's decimal point survives any
		// device locale.
		PlayerPrefs.SetString("options", (int)gameMode + "," + (int)playerClass + "," + effectsVolume.ToString(CultureInfo.InvariantCulture)
			+ "," + (confirmBuy ? 1 : 0) + "," + (confirmSell ? 1 : 0) + "," + (abilityCounters ? 1 : 0) + "," + (femaleVoice ? 1 : 0));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Reads a Packer save; a missing save gives null, an unreadable one is noted in xdebug.
	/// </summary>
	internal static Dictionary<string,string> Unpack(string data, string what) {
		// An empty or missing save returns null with no note. A throwing Packer is noted with its
		// message, and a null result is noted as refused.
		if (string.IsNullOrEmpty(data)) return null;
		Dictionary<string,string> d = null;
		try {
			d = new Packer().Unpack(data);
		} catch (Exception e) {
			xdebug.Append(what).Append(": ").AppendLine(e.Message);
			return null;
		}
		if (d == null) xdebug.Append(what).AppendLine(": refused");
		return d;
	}

	internal static long Num(Dictionary<string,string> d, string key) {
		string s;
		// A missing key reads as 0; a present value goes through long.Parse.
		return d.TryGetValue(key, out s) ? long.Parse(s) : 0L;
	}

	/// <summary>
	/// Empty slots become empty fields so positions survive: items A, null, B save as "A,,B".
	/// </summary>
	static string SaveItems(ItemInfo[] items) {
		string[] s = new string[items.Length];
		for (int i = 0; i < items.Length; i++)
			s[i] = items[i] != null ? items[i].ToSaveString() : "";
		return string.Join(",", s);
	}

	/// <summary>
	/// Always returns n slots. Extra saved fields are ignored, and slots past the saved fields stay
	/// null.
	/// </summary>
	static ItemInfo[] LoadItems(Dictionary<string,string> d, string key, int n) {
		ItemInfo[] items = new ItemInfo[n];
		string s;
		if (d.TryGetValue(key, out s)) {
			string[] p = s.Split(',');
			for (int i = 0; i < n && i < p.Length; i++)
				items[i] = ItemInfo.FromSaveString(p[i]);
		}
		return items;
	}

	/// <summary>
	/// Saves the current class (and the options, so an ended run stays ended).
	/// </summary>
	public static void Flush(bool cloud = false) {
		// Without a class, nothing is saved, not even the options.
		if (playerClass == PlayerClass.NONE) return;
		SaveOptions();
		Dictionary<string,string> d = new Dictionary<string,string>();
		d["rank"] = rank.ToString();
		d["rank_xp"] = rank_xp.ToString();
		d["ulti_level"] = ulti_level.ToString();
		d["death_count"] = death_count.ToString();
		d["offer_death_count"] = offer_death_count.ToString();
		d["level"] = level.ToString();
		d["xp"] = xp.ToString();
		d["health"] = health.ToString();
		d["coins"] = coins.ToString();
		d["coins_aquired"] = coins_aquired.ToString();
		d["stageNum"] = stageNum.ToString();
		d["waveNum"] = waveNum.ToString();
		d["enemyNum"] = enemyNum.ToString();
		d["boss_kills"] = boss_kills.ToString();
		d["enemy_kills"] = enemy_kills.ToString();
		string stones = "";
		// One character per stone slot, e.g. "01000" when only slot 1 is active.
		foreach (bool b in stonesActive) stones += b ? "1" : "0";
		d["stones"] = stones;
		d["inv"] = SaveItems(inv);
		d["equip"] = SaveItems(equip);
		string packed = new Packer().Pack(d);
		// Warrior's save goes under "class1".
		PlayerPrefs.SetString("class" + (int)playerClass, packed);
		PlayerPrefs.Save();
		// The cloud copy is sent only when asked for and a SocialAPI instance exists.
		if (cloud && SocialAPI.inst != null)
			SocialAPI.inst.SaveData((int)playerClass, packed);
	}

	/// <summary>
	/// Loads the current class: at launch the whole run, otherwise only the lasting progress (a
	/// Respawn follows). A class without a readable save starts fresh.
	/// </summary>
	public static void Sync(bool launch) {
		if (playerClass == PlayerClass.NONE) return;
		// Lasting fields and both inventories are reset before reading, so a missing or unreadable
		// save leaves a fresh class. Run fields are not reset here.
		rank = 0;
		rank_xp = 0;
		ulti_level = 0;
		death_count = 0;
		offer_death_count = 0;
		inv = new ItemInfo[24];
		equip = new ItemInfo[8];
		Dictionary<string,string> d = Unpack(PlayerPrefs.GetString("class" + (int)playerClass), PlayerClassName(playerClass) + " save");
		if (d == null) return;
		rank = (int)Num(d, "rank");
		rank_xp = Num(d, "rank_xp");
		ulti_level = (int)Num(d, "ulti_level");
		death_count = (int)Num(d, "death_count");
		offer_death_count = (int)Num(d, "offer_death_count");
		ItemInfo[] i1 = LoadItems(d, "inv", 24), i2 = LoadItems(d, "equip", 8);
		// Outside launch only artifacts are copied, so the reset arrays keep just the saved
		// artifacts for the Respawn that follows.
		for (int i = 0; i < 24; i++)
			if (launch || (i1[i] != null && i1[i].isArtifact())) inv[i] = i1[i];
		for (int i = 0; i < 8; i++)
			if (launch || (i2[i] != null && i2[i].isArtifact())) equip[i] = i2[i];
		if (!launch) return;
		level = (int)Num(d, "level");
		xp = Num(d, "xp");
		coins = Num(d, "coins");
		coins_aquired = Num(d, "coins_aquired");
		stageNum = (int)Num(d, "stageNum");
		waveNum = (int)Num(d, "waveNum");
		enemyNum = (int)Num(d, "enemyNum");
		boss_kills = (int)Num(d, "boss_kills");
		enemy_kills = (int)Num(d, "enemy_kills");
		string stones;
		if (d.TryGetValue("stones", out stones))
			for (int i = 0; i < stonesActive.Length && i < stones.Length; i++) stonesActive[i] = stones[i] == '1';
		// Stats are computed before health is read, so CalcStats' clamp to max_health is not
		// applied to the saved health.
		CalcStats();
		health = Num(d, "health");
	}

	/// <summary>
	/// The cloud copy of this class's save gives back its artifacts missing here and a higher rank.
	/// </summary>
	public static void MergeFromCloud(string data) {
		Dictionary<string,string> d = Unpack(data, "Cloud save");
		if (d == null) return;
		// Stats are computed first so full compares health with the current maximum. If the merged
		// rank raises max_health, a full character stays full.
		CalcStats();
		bool full = health >= max_health;
		List<ItemInfo> cloud = new List<ItemInfo>(LoadItems(d, "equip", 8));
		cloud.AddRange(LoadItems(d, "inv", 24));
		foreach (ItemInfo item in cloud) {
			// Skips non-artifacts and types already held, then marks the type so a second artifact
			// of that type in the cloud copy is skipped too.
			if (item == null || !item.isArtifact() || soldOut[(int)item.type - 1]) continue;
			// Each artifact goes to the first empty inventory slot; once the inventory is full,
			// the rest are dropped.
			int i = Array.IndexOf(inv, null);
			if (i < 0) break;
			inv[i] = item;
			soldOut[(int)item.type - 1] = true;
		}
		// rank and rank_xp each take the higher value on their own.
		rank = Math.Max(rank, (int)Num(d, "rank"));
		rank_xp = Math.Max(rank_xp, Num(d, "rank_xp"));
		CalcStats();
		if (full) health = max_health;
		// The merged result is saved locally only.
		Flush();
	}

	/// <summary>
	/// A new run; artifacts are kept. Boss lair starts at the level the campaign was last finished at.
	/// </summary>
	public static void Respawn() {
		// Boss lair starts at ulti_level, but never below level 1.
		level = gameMode == GameMode.ULTIMATE ? Mathf.Max((int)ulti_level, 1) : 1;
		xp = 0;
		coins = 0;
		coins_aquired = 0;
		stageNum = 0;
		waveNum = 0;
		enemyNum = 1;
		boss_kills = 0;
		enemy_kills = 0;
		for (int i = 0; i < inv.Length; i++)
			if (inv[i] != null && !inv[i].isArtifact()) inv[i] = null;
		for (int i = 0; i < equip.Length; i++)
			if (equip[i] != null && !equip[i].isArtifact()) equip[i] = null;
		// Active stones are cleared without being returned; RestoreActiveStones is the call that
		// gives them back to GameStatistics.
		stonesActive = new bool[5];
		abilReinforce = abilBerserker1 = abilBerserker2 = abilMageArmor1 = abilMageArmor2 = abilEvasion = abilDivineShield = 0;
		abilPoison = abilFlurry = abilHeal = false;
		CalcStats();
		health = max_health;
	}

	/// <summary>
	/// Slot 0 is never restored. Each active stone from slot 1 on adds one to its
	/// GameStatistics.stones count and is switched off.
	/// </summary>
	public static void RestoreActiveStones() {
		for (int i = 1; i < stonesActive.Length; i++) {
			if (stonesActive[i]) GameStatistics.stones[i]++;
			stonesActive[i] = false;
		}
	}

	/// <summary>
	/// Base: attack 20 + 10 per level, health 150 + 30 per level, regen 2 + 0.5 per level per second,
	/// 5% crit chance, +50% crit damage, 1 auto hit per second, plus the equipped items. Rank boosts
	/// multiply attack, health, regen and auto rate; achievement bonuses come on top.
	/// </summary>
	public static void CalcStats() {
		// Example: level 3, rank 4, nothing equipped and no bonuses. l = 2 gives base attack 40,
		// base health 210 and regen 3. Rank 4 gives 20%, so attack 48, max health 252, regen 3.6
		// and auto rate 1.08.
		int l = level - 1;
		base_attack = 20 + 10 * l;
		base_health = 150 + 30 * l;
		base_regen = 2f + 0.5f * l;
		base_crit_chance = 5f;
		base_crit_damage = 50f;
		base_auto_rate = 1f;
		foreach (ItemInfo item in equip) {
			if (item == null) continue;
			base_attack += item.attack;
			base_health += item.health;
			base_regen += item.regen;
			base_crit_chance += item.crit_chance;
			base_crit_damage += item.crit_damage;
			base_auto_rate += item.auto_rate;
		}
		// Rebuilt on every call from what is equipped or carried, so soldOut always matches the
		// current arrays.
		soldOut = new bool[8];
		foreach (ItemInfo item in equip)
			if (item != null && item.isArtifact()) soldOut[(int)item.type - 1] = true;
		foreach (ItemInfo item in inv)
			if (item != null && item.isArtifact()) soldOut[(int)item.type - 1] = true;

		// The cast truncates, so fractional stats are rounded down.
		attack = (long)(base_attack * (1f + RankBoostAttack(rank) / 100f));
		max_health = (long)(base_health * (1f + RankBoostHealth(rank) / 100f) * (1f + GameStatistics.healthBonus / 100f));
		regen = base_regen * (1f + RankBoostRegen(rank) / 100f) * (1f + GameStatistics.regenBonus / 100f);
		auto_rate = base_auto_rate * (1f + RankBoostAutoAttack(rank) / 100f);
		crit_chance = base_crit_chance + GameStatistics.critChanceBonus;
		crit_damage = base_crit_damage + GameStatistics.critDamageBonus;
		// Clamps health when the maximum drops, e.g. after unequipping an item.
		if (health > max_health) health = max_health;
	}

	public static long CalcDamage(long attack, float critChance, float critDamage, out bool crit) {
		// Range(0, 100) gives 0 to 99, so a 5 crit chance hits on 5 values out of 100, and 100 or
		// more always crits. Attack 44 with 50 crit damage gives ceil(66) = 66.
		crit = UnityEngine.Random.Range(0, 100) < critChance;
		return crit ? (long)Mathf.Ceil(attack * (1f + critDamage / 100f)) : attack;
	}

	// 20 * level^1.5: 20, 57, 104, 160, ...
	public static long NextLevelXp() {
		// Level 2 needs round(20 × 2.828) = 57.
		return (long)Mathf.Round(20f * Mathf.Pow(level, 1.5f));
	}

	public static bool LevelUp() {
		// Raises at most one level per call and carries the surplus xp, so a true result means
		// another call may raise one more.
		long need = NextLevelXp();
		if (xp < need) return false;
		xp -= need;
		level++;
		CalcStats();
		return true;
	}

	// Total rank xp where rank r + 1 starts: 50 * (r + 1)^3, none past rank 50
	public static long NextRank(int r) {
		// Rank 0 ends at 50 and rank 1 at 400 total rank xp; from rank 50 on the result is 0.
		return r < 50 ? 50L * (r + 1) * (r + 1) * (r + 1) : 0L;
	}

	public static string RankName(PlayerClass pc, int r) {
		// Counts the unlock ranks reached, counting repeated values once. With the ranks listed
		// above, rank 13 passes 4 and 12, so t is 2 and the third title is used. NONE uses the
		// warrior row.
		int t = 0;
		int[] u = AbilityInfo.UNLOCK_RANKS;
		for (int i = 1; i < u.Length; i++)
			if (r >= u[i] && u[i] != u[i - 1]) t++;
		return TITLES[pc == PlayerClass.NONE ? 0 : (int)pc - 1].Split(',')[t] + " (" + r + ")";
	}

	// Percent bonuses per rank
	public static int RankBoostHealth(int r) { return 5 * r; }
	public static int RankBoostAttack(int r) { return 5 * r; }
	public static int RankBoostRegen(int r) { return 5 * r; }
	public static int RankBoostAutoAttack(int r) { return 2 * r; }
	public static int RankBoostXp(int r) { return 2 * r; }
	public static int RankBoostCoins(int r) { return 2 * r; }

	public static string PlayerClassName(PlayerClass pc) {
		return CLASS_NAMES[(int)pc];
	}

	public static string ReplacePCinText(string text) {
		return text.Replace("%PC%", PlayerClassName(playerClass));
	}

	public static string ReplaceModeInText(string text) {
		return text.Replace("%MODE%", MODE_NAMES[(int)gameMode]);
	}

	/// <summary>
	/// Whole numbers in full below 10,000, then k, m or b keeping up to four digits ("2500k",
	/// "25m"); fractions with one decimal.
	/// </summary>
	public static string FormatNum(double value, bool withSign) {
		double a = Math.Abs(value);
		string s;
		// Examples: 12.5 gives "12.5", 2,500,000 gives "2500k", 19,999 gives "19k" because of
		// truncation, and -25,000,000 gives "-25m".
		if (a < 1e4) s = a.ToString(a == Math.Floor(a) ? "0" : "0.0", CultureInfo.InvariantCulture);
		else if (a < 1e7) s = (long)(a / 1e3) + "k";
		else if (a < 1e10) s = (long)(a / 1e6) + "m";
		else s = (long)(a / 1e9) + "b";
		// Zero never gets a sign, even when withSign is true.
		return (value < 0 ? "-" : withSign && value > 0 ? "+" : "") + s;
	}

	public static bool isArtifactEquiped(ItemInfo.Type type) {
		ItemInfo item = equip[(int)type - 1];
		return item != null && item.isArtifact();
	}
}
