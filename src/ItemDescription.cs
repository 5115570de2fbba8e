/*
 * Builds the rich-text strings shown for shop offers and items, using parallel tables indexed
 * directly by quality or by the Type and Stat enums. GetKnownDesc describes an existing item at
 * its own level, GetUnknownDesc describes a shop offer as ranges over its possible levels and
 * rolls, and SetPopupDeltas passes before-and-after stat pairs to a PopupDialog. Attack and health
 * are rounded up before they are shown or compared.
 */
using System.Text;
using UnityEngine;

/// <summary>
/// Texts for items: names in their quality's colour, stats, ranges and the popup's delta lines.
/// </summary>
public static class ItemDescription {

	/// <summary>
	/// Indexed 0 to 4 by quality; index 4 also colours artifact effect lines.
	/// </summary>
	private static string[] QUALITY_COLORS = { "#FFFFFF", "#00FF00", "#0066FF", "#CC00FF", "#FF6600" };
	private static string[] QUALITY_NAMES = { "", "Common ", "Rare ", "Epic ", "Legendary " };
	private static string[] TYPE_NAMES = { "None", "Weapon", "Shield", "Helmet", "Armor", "Gloves", "Belt", "Legs", "Boots", "Stone" };
	private static string[] STONE_NAMES = { "", "Stone of Experience", "Stone of Coins", "Stone of Damage", "Stone of Rank" };
	private static string[] STONE_EFFECTS = { "", "+50% experience", "+50% coins", "+50% damage", "+50% rank experience" };
	private static string[] STAT_NAMES = { "Attack", "Max Health", "Regen", "Crit Chance", "Crit Damage", "Auto Attacks" };
	/// <summary>
	/// STAT_NAMES and STAT_SUFFIX follow the ItemInfo.Stat order, and SetPopupDeltas casts their
	/// index to a Stat, so all three must stay aligned.
	/// </summary>
	private static string[] STAT_SUFFIX = { "", "", "/s", "%", "%", "/s" };

	public static string GetTypeString(ItemInfo.Type type) {
		return TYPE_NAMES[(int)type];
	}

	public static string GetLabel(ItemInfo item) {
		// Stones are named by quality alone, other items by quality plus type, so a quality 2
		// weapon gives "<color=#0066FF>Rare Weapon</color>".
		string name = item.type == ItemInfo.Type.STONE ? STONE_NAMES[item.quality] : QUALITY_NAMES[item.quality] + TYPE_NAMES[(int)item.type];
		return "<color=" + QUALITY_COLORS[item.quality] + ">" + name + "</color>";
	}

	public static string GetStoneEffect(int quality) {
		return STONE_EFFECTS[quality] + " for one life";
	}

	// attack and health are whole numbers
	private static float Round(ItemInfo.Stat stat, float v) {
		// Relies on ATTACK and HEALTH being the first two Stat values; 12.1 health shows as 13.
		return stat <= ItemInfo.Stat.HEALTH ? Mathf.Ceil(v) : v;
	}

	private static string StatText(ItemInfo.Stat stat, float v) {
		return GameState.FormatNum(Round(stat, v), true) + STAT_SUFFIX[(int)stat];
	}

	private static string ArtifactEffect(ItemInfo.Type type) {
		switch (type) {
			case ItemInfo.Type.SHIELD:
				// The shield's text depends on the class being played at the moment the
				// description is built.
				if (GameState.playerClass == GameState.PlayerClass.MAGE) return "+25% damage";
				if (GameState.playerClass == GameState.PlayerClass.ROGUE) return "25% chance of an extra hit per tap";
				return "Blocks 25% of enemy hits";
			case ItemInfo.Type.GLOVES: return "Double tap damage";
			case ItemInfo.Type.BELT: return "+20% rank experience";
			case ItemInfo.Type.LEGS: return "+2 seconds ability duration";
			case ItemInfo.Type.BOOTS: return "-3 seconds ability cooldowns";
		}
		// Weapons, helmets and armor get no effect line.
		return null;
	}

	public static string GetKnownDesc(ItemInfo item) {
		if (item.type == ItemInfo.Type.STONE) return GetStoneEffect(item.quality);
		StringBuilder str = new StringBuilder("Item Level " + item.GetItemLevel());
		for (int n = 0; n < 4; n++) {
			// Skips bonus stats the item did not roll; the primary is always listed.
			if (!item.HasStat(n)) continue;
			ItemInfo.Stat stat = item.GetStatType(n);
			str.Append('\n').Append(STAT_NAMES[(int)stat]).Append(' ').Append(StatText(stat, item.GetStat(stat)));
		}
		string effect = item.isArtifact() ? ArtifactEffect(item.type) : null;
		if (effect != null)
			str.Append("\n<color=").Append(QUALITY_COLORS[4]).Append('>').Append(effect).Append("</color>");
		return str.ToString();
	}

	/// <summary>
	/// What a shop offer may roll; an artifact's stats are fixed, so it is described as known.
	/// </summary>
	public static string GetUnknownDesc(ItemInfo item) {
		if (item.type == ItemInfo.Type.STONE) return GetStoneEffect(item.quality);
		if (item.isArtifact()) return GetKnownDesc(item);
		// With base_level 0, low is 1 and high 5, so the attack primary spans 3 × 1 × 1.025 =
		// 3.075, shown as 4, to 3 × 5 × 1.125 = 16.875, shown as 17.
		int low = ItemInfo.MinLevel(item.base_level, 0), high = low + ItemInfo.LEVEL_RANGE;
		StringBuilder str = new StringBuilder("Item Level " + low + " - " + high);
		for (int n = 0; n < 4; n++) {
			ItemInfo.Stat stat = item.GetStatType(n);
			// Unlike GetKnownDesc this lists all three bonus stats, headed by how many a quality 1
			// or 2 offer will get; quality 3 gets all three.
			if (n == 1)
				str.Append('\n').Append(item.quality < 3 ? "+" + item.quality + " of:" : "Bonus:");
			str.Append('\n').Append(STAT_NAMES[(int)stat]).Append(' ')
				.Append(StatText(stat, ItemInfo.StatValue(stat, low, n == 0, 0))).Append(" to ")
				.Append(StatText(stat, ItemInfo.StatValue(stat, high, n == 0, 100)));
		}
		return str.ToString();
	}

	public static void SetPopupDeltas(PopupDialog popup, ItemInfo current, ItemInfo candidate) {
		for (int i = 0; i < STAT_NAMES.Length; i++) {
			ItemInfo.Stat stat = (ItemInfo.Stat)i;
			// A missing current item counts as zero, and a missing candidate makes every delta
			// zero so only the current values show.
			float from = current != null ? Round(stat, current.GetStat(stat)) : 0f;
			float to = candidate != null ? Round(stat, candidate.GetStat(stat)) : from;
			// Stats that neither item has are left out of the popup.
			if (from == 0f && to == 0f) continue;
			popup.SetDelta(STAT_NAMES[i], from, to - from, false, STAT_SUFFIX[i]);
		}
	}
}
