/*
 * Fills the character screen for the current class from GameState when the panel is enabled. It
 * shows each attribute as its base value plus a green bonus. It then lists the ability slots,
 * choosing which tier of each ability to show from the player's rank. Each ability's duration and
 * cooldown text is adjusted for equipped artifacts and the achievement cooldown bonus.
 */
using System;
using System.Text;

using UnityEngine;
using UnityEngine.UI;

public class CharacterPanel : MonoBehaviour {
    public GameObject abilitiesTab;
    public Text header;
    public Text rank;
    public Text rank_xp;
    public Text level;
    public Text xp;
    public Text attack;
    public Text health;
    public Text regen;
    public Text crit_chance;
    public Text crit_damage;
    public Text auto_rate;

    public GameObject[] abilityObjs;
    public Image[] abilityIcons;
    public Text[] abilityNames;
    public Text[] abilityDescs;
    public GameObject upgradeHeader;

    void OnEnable() {
        GameState.PlayerClass pc = GameState.playerClass;

        header.text = GameState.PlayerClassName(pc).ToUpper();

        ShowStats(pc);
        ShowAbilities(pc);
    }

    /// <summary>
    /// Opens the help page that matches whichever tab is open.
    /// </summary>
    public void GoHelp() {
        GameController.inst.GotoHelpSection(abilitiesTab.activeSelf ? "Abilities" : "Attributes");
    }

    /// <summary>
    /// Each bonus shown in green is the current value minus the base value, so it covers every
    /// source of bonus together.
    /// </summary>
    private void ShowStats(GameState.PlayerClass pc) {
        rank.text = "<color=#009900>" + GameState.RankName(pc, GameState.rank) + "</color>";

        rank_xp.text = "<color=#009900>" + GameState.rank_xp + "</color>";
        level.text = "" + GameState.level;
        xp.text = GameState.FormatNum(GameState.xp, false) + " / " + GameState.FormatNum(GameState.NextLevelXp(), false);
        attack.text = GameState.FormatNum(GameState.base_attack, false) + " (<color=#009900>" +
            GameState.FormatNum(GameState.attack - GameState.base_attack, true) + "</color>)";
        health.text = GameState.FormatNum(GameState.base_health, false) + " (<color=#009900>" +
            GameState.FormatNum(GameState.max_health - GameState.base_health, true) + "</color>)";
        regen.text = GameState.FormatNum(GameState.base_regen, true) + "/s (<color=#009900>" +
            GameState.FormatNum(GameState.regen - GameState.base_regen, true) + "/s</color>)";
        crit_chance.text = GameState.FormatNum(GameState.crit_chance, false) + "% (<color=#009900>" +
            GameState.FormatNum(GameState.crit_chance - GameState.base_crit_chance, true) + "%</color>)";
        crit_damage.text = GameState.FormatNum(GameState.crit_damage, true) + "% (<color=#009900>" +
            GameState.FormatNum(GameState.crit_damage - GameState.base_crit_damage, true) + "%</color>)";
        auto_rate.text = GameState.FormatNum(GameState.base_auto_rate, true) + "/s (<color=#009900>" +
            GameState.FormatNum(GameState.auto_rate - GameState.base_auto_rate, true) + "/s</color>)";
    }

    private void ShowAbilities(GameState.PlayerClass pc) {
        int rank = GameState.rank;

        int upgCount = 0;
        // Counts how many of the upgrade abilities (types 3 to 8) the current rank has unlocked,
        // from 0 to 6.
        for (int i = 3; i < 9; i++) {
            if (rank >= AbilityInfo.UNLOCK_RANKS[i]) {
                upgCount++;
            }
        }
        // The upgrade header is hidden once all six upgrades are unlocked.
        upgradeHeader.SetActive(upgCount < 6);
        for (int i = 0; i < abilityNames.Length; i++) {
            int abilityType = i + upgCount;
            if (i < 3 && upgCount > 0) {
                // The first three slots show the highest unlocked tier of abilities i, i+3 and
                // i+6. With upgCount 1, the slots get types 3, 1 and 2. With upgCount 4, they get
                // 6, 4 and 5. Slots from 3 onward show type i + upgCount, and any type of 9 or
                // more hides the slot. For example, with upgCount 4 the slots show 7 and 8, and
                // slot 5 onward are hidden.
                abilityType = (upgCount + 2 - i) / 3 * 3 + i;
            }
            bool show = abilityType < 9;
            abilityObjs[i].SetActive(show);
            if (!show) {
                continue;
            }
            abilityNames[i].text = AbilityInfo.GetName(pc, abilityType);
            abilityIcons[i].sprite = AbilityInfo.GetSprite(pc, abilityType);
            AbilityInfo.Stats st = AbilityInfo.GetStats(pc, abilityType);
            StringBuilder s = new StringBuilder(AbilityInfo.GetDesc(pc, abilityType));
            s.Append("\nDuration: ");
            if (st.duration == 0) {
                s.Append("immediate");
            } else if (GameState.isArtifactEquiped(ItemInfo.Type.LEGS)) {
                s.Append("<color=#009900>").Append(st.duration + 2).Append("</color> seconds");
            } else {
                s.Append(st.duration).Append(" seconds");
            }
            s.Append("\nCooldown: ");
            // The cooldown reduction is 3 seconds from the BOOTS artifact plus the achievement
            // bonus. A 20-second cooldown with boots and a bonus of 2 is shown as a green 15.
            int bonus = (GameState.isArtifactEquiped(ItemInfo.Type.BOOTS) ? 3 : 0) + GameStatistics.cooldownBonus;
            if (bonus > 0) {
                s.Append("<color=#009900>").Append(st.cooldown - bonus).Append("</color> seconds");
            } else {
                s.Append(st.cooldown).Append(" seconds");
            }
            // Slots that show a tier the current rank hasn't unlocked yet get a red line naming
            // the rank needed.
            if (rank < AbilityInfo.UNLOCK_RANKS[abilityType])
            {
                s.Append("\n<color=#FF0000><i>Requires rank </i>").Append(GameState.RankName(pc, AbilityInfo.UNLOCK_RANKS[abilityType]))
                    .Append("</color>");
            }
            abilityDescs[i].text = s.ToString();
        }
    }
}
