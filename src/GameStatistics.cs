/*
 * Keeps the account-wide progress in static fields, saves it to PlayerPrefs under the key "stats"
 * and turns it into achievement flags and percentage bonuses. Sync loads the packed dictionary,
 * replaces each class's Stats from the keys "s1" to "s4", and recomputes achievements before
 * calling GameState.CalcStats. UpdateStats folds an ended run into the current class and
 * recomputes achievements as well, but only Flush writes anything to storage. Every flag and bonus
 * is rebuilt from zero on each check, so repeating a check gives the same result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The account all classes share: gems, stones, revivals, purchases, each class's statistics and
/// the achievements with their bonuses.
/// </summary>
public static class GameStatistics {

	/// <summary>
	/// One class's counters; the same type also holds the combined view that GetStats builds for
	/// NONE.
	/// </summary>
	public class Stats {
		public long enemy_kills, boss_kills, ulti_kills, total_coins;
		public int rank;
		public long rank_xp;
		// campaign waves reached: stage * EnemyInfo.WAVES_PER_STAGE + wave + 1
		public int best_waves;
		public long best_kills, best_ulti_bosses;
		public int max_stage_completed, ulti_level;
		public long death_count, best_campaign_points;

		/// <summary>
		/// Thirteen comma-separated numbers in a fixed order that Load reads back by position, so a
		/// new field has to go at the same place in both methods.
		/// </summary>
		internal string Save() {
			return string.Join(",", enemy_kills, boss_kills, ulti_kills, total_coins, rank, rank_xp, best_waves,
				best_kills, best_ulti_bosses, max_stage_completed, ulti_level, death_count, best_campaign_points);
		}

		internal void Load(string s) {
			// Every value parses as long and is narrowed for the int fields; a string with fewer
			// than thirteen values, or with a non-numeric part, throws.
			long[] v = Array.ConvertAll(s.Split(','), long.Parse);
			enemy_kills = v[0]; boss_kills = v[1]; ulti_kills = v[2]; total_coins = v[3];
			rank = (int)v[4]; rank_xp = v[5]; best_waves = (int)v[6]; best_kills = v[7]; best_ulti_bosses = v[8];
			max_stage_completed = (int)v[9]; ulti_level = (int)v[10]; death_count = v[11]; best_campaign_points = v[12];
		}
	}

	public static ObscuredLong gems;
	public static ObscuredInt revivals;
	// owned stones by quality 1-4
	public static int[] stones = new int[5];
	public static int purchaseCount, admobPurchaseCount;

	/// <summary>
	/// Indices 0 to 40 are all set by CheckAchievements and are not saved by Flush.
	/// </summary>
	public static bool[] haveAchList = new bool[41];
	// percent, except cooldownBonus in seconds
	public static int xpBonus, damageBonus, coinsBonus, rankXpBonus, cooldownBonus, healthBonus, regenBonus, critChanceBonus, critDamageBonus;

	// index by PlayerClass, 0 unused
	static Stats[] stats = { new Stats(), new Stats(), new Stats(), new Stats(), new Stats() };

	// Achievement thresholds and rewards in AchievementItem's order
	static long[] KILLS = { 100, 500, 2500, 10000, 50000, 250000 };
	static long[] BOSSES = { 5, 25, 100, 500, 2500, 10000 };
	static int[] KILL_BONUS = { 2, 3, 5, 7, 9, 12 };
	static int[] COIN_BONUS = { 4, 6, 10, 15, 20, 25 };
	/// <summary>
	/// There are five campaign-point tiers against six for kills, bosses and coins, so those tiers
	/// share the second five-step loop with the endless and rank tiers.
	/// </summary>
	static long[] POINTS = { 1000, 5000, 30000, 200000, 1500000 };
	static int[] POINTS_BONUS = { 2, 3, 5, 7, 10 };
	static int[] ENDLESS_BONUS = { 2, 3, 4, 6, 8 };

	public static void Sync() {
		Dictionary<string,string> d = GameState.Unpack(PlayerPrefs.GetString("stats"), "Statistics");
		if (d != null) {
			gems = GameState.Num(d, "gems");
			revivals = (int)GameState.Num(d, "revivals");
			purchaseCount = (int)GameState.Num(d, "purchaseCount");
			admobPurchaseCount = (int)GameState.Num(d, "admobPurchaseCount");
			string s;
			// The parsed array replaces stones outright, so its length follows the saved string,
			// which Flush writes including the unused index 0.
			if (d.TryGetValue("stones", out s)) stones = Array.ConvertAll(s.Split(','), int.Parse);
			for (int i = 1; i < stats.Length; i++)
				if (d.TryGetValue("s" + i, out s)) stats[i].Load(s);
		}
		// Runs even when no save exists, so flags and bonuses always match what is in memory.
		CheckAchievements();
		GameState.CalcStats();
	}

	public static void Flush() {
		Dictionary<string,string> d = new Dictionary<string,string>();
		d["gems"] = gems.ToString();
		d["revivals"] = revivals.ToString();
		d["purchaseCount"] = purchaseCount.ToString();
		d["admobPurchaseCount"] = admobPurchaseCount.ToString();
		d["stones"] = string.Join(",", stones);
		for (int i = 1; i < stats.Length; i++)
			d["s" + i] = stats[i].Save();
		// The dictionary is packed into one string under the key Sync reads, and PlayerPrefs.Save
		// commits it.
		PlayerPrefs.SetString("stats", new Packer().Pack(d));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// NONE gives all classes together: kills, coins and runs summed, the rest the highest.
	/// </summary>
	public static Stats GetStats(GameState.PlayerClass pc) {
		// A class gets its live instance, so changing it changes what Flush saves; NONE gets a
		// fresh object.
		if (pc != GameState.PlayerClass.NONE) return stats[(int)pc];
		Stats a = new Stats();
		for (int i = 1; i < stats.Length; i++) {
			Stats s = stats[i];
			a.enemy_kills += s.enemy_kills;
			a.boss_kills += s.boss_kills;
			a.ulti_kills += s.ulti_kills;
			a.total_coins += s.total_coins;
			a.death_count += s.death_count;
			a.rank = Math.Max(a.rank, s.rank);
			// Each maximum is taken separately, so the combined rank_xp can come from a different
			// class than the combined rank.
			a.rank_xp = Math.Max(a.rank_xp, s.rank_xp);
			a.best_waves = Math.Max(a.best_waves, s.best_waves);
			a.best_kills = Math.Max(a.best_kills, s.best_kills);
			a.best_ulti_bosses = Math.Max(a.best_ulti_bosses, s.best_ulti_bosses);
			a.max_stage_completed = Math.Max(a.max_stage_completed, s.max_stage_completed);
			a.ulti_level = Math.Max(a.ulti_level, s.ulti_level);
			a.best_campaign_points = Math.Max(a.best_campaign_points, s.best_campaign_points);
		}
		return a;
	}

	/// <summary>
	/// Records the ended run in the current class's statistics by its mode.
	/// </summary>
	public static void UpdateStats(long gainedRankXp) {
		Stats s = stats[(int)GameState.playerClass];
		int bosses = GameState.boss_kills, kills = GameState.enemy_kills;
		// Rank, rank XP and ultimate level are overwritten with the live values rather than
		// maximised, while coins and deaths grow in every mode.
		s.rank = GameState.rank;
		s.rank_xp = GameState.rank_xp;
		s.ulti_level = GameState.ulti_level;
		s.total_coins += GameState.coins_aquired;
		s.death_count++;
		switch (GameState.gameMode) {
			case GameState.GameMode.STORY:
				s.enemy_kills += kills;
				s.boss_kills += bosses;
				// Bosses killed in a story run count as stages completed: a run ending with 3 boss
				// kills raises max_stage_completed to at least 3.
				s.max_stage_completed = Math.Max(s.max_stage_completed, bosses);
				s.best_waves = Math.Max(s.best_waves, GameState.stageNum * EnemyInfo.WAVES_PER_STAGE + GameState.waveNum + 1);
				// Only story runs keep gainedRankXp, as the best single run's campaign points.
				s.best_campaign_points = Math.Max(s.best_campaign_points, gainedRankXp);
				break;
			case GameState.GameMode.ENDLESS:
				s.enemy_kills += kills;
				s.best_kills = Math.Max(s.best_kills, kills);
				break;
			case GameState.GameMode.ULTIMATE:
				s.ulti_kills += bosses;
				s.best_ulti_bosses = Math.Max(s.best_ulti_bosses, bosses);
				break;
		}
		CheckAchievements();
	}

	static void CheckAchievements() {
		Stats all = GetStats(GameState.PlayerClass.NONE);
		// Everything restarts at zero and every flag is reassigned, so a second call never adds
		// twice.
		xpBonus = damageBonus = coinsBonus = rankXpBonus = cooldownBonus = healthBonus = regenBonus = critChanceBonus = critDamageBonus = 0;
		// Starting at 50 caps minRank there; it then becomes the lowest rank among the four
		// classes.
		int minRank = 50;
		for (int i = 1; i < stats.Length; i++) minRank = Math.Min(minRank, stats[i].rank);
		bool[] h = haveAchList;
		// Coin tiers need 25000 × 10^i coins, so i = 5 needs 2.5 billion, which the long multiply
		// holds.
		for (int i = 0; i < 6; i++) {
			// The condition both stores the flag and decides the bonus: 3000 total kills meets the
			// 100, 500 and 2500 tiers, giving xpBonus 2 + 3 + 5 = 10 from this line.
			if (h[i] = all.enemy_kills >= KILLS[i]) xpBonus += KILL_BONUS[i];
			if (h[6 + i] = all.boss_kills >= BOSSES[i]) damageBonus += KILL_BONUS[i];
			// 25k, 250k ... 2500m coins
			if (h[12 + i] = all.total_coins >= 25000L * (long)Math.Pow(10, i)) coinsBonus += COIN_BONUS[i];
		}
		// campaign (18-21) and boss lair (22-25) beaten per class
		for (int i = 0; i < 4; i++) {
			// Index i covers class i + 1; the campaign flag grants nothing here, as its
			// class-specific bonuses are added after the loop.
			h[18 + i] = stats[i + 1].max_stage_completed >= EnemyInfo.MAIN_STAGES;
			if (h[22 + i] = stats[i + 1].best_ulti_bosses >= 25) rankXpBonus += 10;
		}
		if (h[18]) { damageBonus += 2; healthBonus += 2; }
		if (h[19]) damageBonus += 5;
		if (h[20]) { critChanceBonus += 2; critDamageBonus += 5; }
		if (h[21]) { healthBonus += 3; regenBonus += 3; }
		if (h[22]) healthBonus += 15;
		if (h[23]) damageBonus += 15;
		if (h[24]) critDamageBonus += 50;
		if (h[25]) regenBonus += 15;
		for (int i = 0; i < 5; i++) {
			// reaching enemy n in endless: n - 1 killed
			if (h[26 + i] = all.best_kills + 1 >= 50 * (i + 1)) {
				// A single endless tier adds to three bonuses at once; best_kills of 49 already
				// reaches the first, giving +2 to each.
				xpBonus += ENDLESS_BONUS[i];
				coinsBonus += ENDLESS_BONUS[i];
				rankXpBonus += ENDLESS_BONUS[i];
			}
			// Compares the best single story run across all classes, not a sum of runs.
			if (h[31 + i] = all.best_campaign_points >= POINTS[i]) rankXpBonus += POINTS_BONUS[i];
			// rank 10 ... 50 on all characters
			if (h[36 + i] = minRank >= 10 * (i + 1)) cooldownBonus += i < 4 ? 1 : 2;
		}
	}
}
