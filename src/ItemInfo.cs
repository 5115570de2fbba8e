using UnityEngine;

/// <summary>
/// One item: its type, quality and item level, and the rolls of its bonus stats. Artifacts
/// (quality 4) follow GameState.level instead of keeping the level they were made at.
/// </summary>
public class ItemInfo {

	// slot = type - 1
	public enum Type { NONE, WEAPON, SHIELD, HELMET, ARMOR, GLOVES, BELT, LEGS, BOOTS, STONE };
	// by quality
	public enum Stone { NONE, EXPERIENCE, COINS, DAMAGE, RANK };
	public enum Stat { ATTACK, HEALTH, REGEN, CRIT_CHANCE, CRIT_DAMAGE, AUTO_RATE };

	/// <summary>
	/// Per type (index type - 1): the primary stat, then the three bonus stats.
	/// </summary>
	private static Stat[,] TYPE_STATS = {
		{ Stat.ATTACK, Stat.CRIT_CHANCE, Stat.CRIT_DAMAGE, Stat.AUTO_RATE },	// weapon
		{ Stat.HEALTH, Stat.REGEN, Stat.ATTACK, Stat.CRIT_CHANCE },			// shield
		{ Stat.HEALTH, Stat.REGEN, Stat.CRIT_CHANCE, Stat.CRIT_DAMAGE },		// helmet
		{ Stat.HEALTH, Stat.REGEN, Stat.ATTACK, Stat.CRIT_DAMAGE },			// armor
		{ Stat.ATTACK, Stat.CRIT_CHANCE, Stat.AUTO_RATE, Stat.HEALTH },		// gloves
		{ Stat.REGEN, Stat.HEALTH, Stat.ATTACK, Stat.CRIT_DAMAGE },			// belt
		{ Stat.HEALTH, Stat.ATTACK, Stat.REGEN, Stat.AUTO_RATE },				// legs
		{ Stat.REGEN, Stat.HEALTH, Stat.CRIT_CHANCE, Stat.AUTO_RATE }			// boots
	};

	/// <summary>
	/// Primary value at item level L: attack, health and regen SCALE * L * (1 + L / 40), the
	/// percentages and the auto rate BASE + SCALE * L. Bonus stats roll from a quarter to half of it.
	/// </summary>
	private static float[] STAT_BASE = { 0f, 0f, 0f, 2f, 10f, 0.4f };
	private static float[] STAT_SCALE = { 3f, 10f, 0.2f, 0.1f, 0.5f, 0.01f };
	private static int[] QUALITY_PRICE = { 0, 5, 15, 40, 100 };
	public const int LEVEL_RANGE = 4;
	private const int ARTIFACT_GEMS = 250;

	public Type type;
	public int quality;
	public int base_level;
	private int item_level;
	/// <summary>
	/// Roll of each bonus stat, 0 (bottom of its range) to 100 (top); -1 when the item lacks it.
	/// </summary>
	private int[] rolls = { -1, -1, -1 };

	private ItemInfo() {
	}

	public ItemInfo(int level, Type type, int quality, int minItemLevel) {
		this.type = type;
		this.quality = quality;
		base_level = level;
		if (type == Type.STONE) return;

		int low = MinLevel(level, minItemLevel);
		item_level = Random.Range(low, low + LEVEL_RANGE + 1);
		// a run of `quality` bonus stats from a random start covers every subset of one or two
		int first = Random.Range(0, 3);
		for (int i = 0; i < quality && i < 3; i++)
			rolls[(first + i) % 3] = isArtifact() ? 100 : Random.Range(0, 101);
	}

	public static int MinLevel(int level, int minItemLevel) {
		return Mathf.Max(Mathf.Max(level, 1), minItemLevel);
	}

	public bool isArtifact() {
		return quality == 4;
	}

	/// <summary>
	/// Artifacts sit at the top of the range the current player level offers.
	/// </summary>
	public int GetItemLevel() {
		return isArtifact() ? MinLevel(GameState.level, 0) + LEVEL_RANGE : item_level;
	}

	public static float StatValue(Stat stat, int itemLevel, bool primary, int roll) {
		float v = STAT_BASE[(int)stat] + STAT_SCALE[(int)stat] * itemLevel * (stat <= Stat.REGEN ? 1f + itemLevel / 40f : 1f);
		return primary ? v : v * (25 + roll / 4f) / 100f;
	}

	public Stat GetStatType(int n) {
		return TYPE_STATS[(int)type - 1, n];
	}

	/// <summary>
	/// Stat n: 0 the primary, 1 to 3 the bonus stats.
	/// </summary>
	public bool HasStat(int n) {
		return n == 0 || rolls[n - 1] >= 0;
	}

	/// <summary>
	/// The item's value of one stat at its item level, 0 when it has none.
	/// </summary>
	public float GetStat(Stat stat) {
		for (int n = 0; n < 4; n++)
			if (GetStatType(n) == stat && HasStat(n))
				return StatValue(stat, GetItemLevel(), n == 0, n > 0 ? rolls[n - 1] : 0);
		return 0f;
	}

	public long attack { get { return (long)Mathf.Ceil(GetStat(Stat.ATTACK)); } }
	public long health { get { return (long)Mathf.Ceil(GetStat(Stat.HEALTH)); } }
	public float regen { get { return GetStat(Stat.REGEN); } }
	public float crit_chance { get { return GetStat(Stat.CRIT_CHANCE); } }
	public float crit_damage { get { return GetStat(Stat.CRIT_DAMAGE); } }
	public float auto_rate { get { return GetStat(Stat.AUTO_RATE); } }

	private static long CoinPrice(int quality, float itemLevel) {
		return (long)(QUALITY_PRICE[quality] * (20f + itemLevel * itemLevel));
	}

	/// <summary>
	/// Coins from the average item level of the range and the quality; artifacts cost gems.
	/// </summary>
	public long GetBuyPrice() {
		if (isArtifact()) return ARTIFACT_GEMS;
		return CoinPrice(quality, MinLevel(base_level, 0) + LEVEL_RANGE / 2f);
	}

	/// <summary>
	/// A quarter of the coin worth at the item's own level.
	/// </summary>
	public long GetSellPrice() {
		return CoinPrice(quality, GetItemLevel()) / 4L;
	}

	/// <summary>
	/// "type:quality:base_level:item_level:roll:roll:roll", digits, '-' and ':' only.
	/// </summary>
	public string ToSaveString() {
		return (int)type + ":" + quality + ":" + base_level + ":" + item_level + ":" + rolls[0] + ":" + rolls[1] + ":" + rolls[2];
	}

	public static ItemInfo FromSaveString(string s) {
		if (string.IsNullOrEmpty(s)) return null;
		string[] p = s.Split(':');
		ItemInfo item = new ItemInfo();
		item.type = (Type)int.Parse(p[0]);
		item.quality = int.Parse(p[1]);
		item.base_level = int.Parse(p[2]);
		item.item_level = int.Parse(p[3]);
		for (int i = 0; i < 3; i++)
			item.rolls[i] = int.Parse(p[4 + i]);
		return item;
	}
}
