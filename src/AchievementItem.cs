/*
 * Fills one achievement row in the list from a fixed text table. The row's number picks an entry,
 * which is split into icon index, title and reward. It checks the earned flag in GameStatistics,
 * and for unearned kill and coin tiers it adds a live progress line taken from the all-class
 * statistics. Earned rows get full colours. Locked rows are dimmed, and the reward line moves to
 * fit whether or not the progress line is shown.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class AchievementItem : MonoBehaviour {

    public Image image;
    public Text title;
    public Text progress;
    public Text reward;
    public Sprite[] sprites;

    /// <summary>
    /// The icon of a locked achievement is tinted grey and made half transparent, and its text is
    /// dimmed. The green reward colour is used only once the achievement is earned.
    /// </summary>
    private static Color LOCKED_IMAGE_COLOR = new Color(0.4f, 0.4f, 0.4f, 0.5f);
    private static Color LOCKED_TEXT_COLOR = new Color(0.3f, 0.3f, 0.3f, 1.0f);
    private static Color REWARD_TEXT_COLOR = new Color(0.0f, 0.6f, 0.0f, 1.0f);

    /// <summary>
    /// Each entry has the form "icon:title:reward" and is split on ':', so titles and rewards must
    /// not contain a colon. The position in the array is the achievement number. That same number
    /// indexes GameStatistics.haveAchList and the progress ranges in SetAch, so reordering entries
    /// changes all three.
    /// </summary>
    private static String[] details = new String[] {
        "0:100 Monster Kills:+2% experience",
        "0:500 Monster Kills:+3% experience",
        "0:2500 Monster Kills:+5% experience",
        "0:10k Monster Kills:+7% experience",
        "0:50k Monster Kills:+9% experience",
        "0:250k Monster Kills:+12% experience",
        "1:5 Boss Kills:+2% damage",
        "1:25 Boss Kills:+3% damage",
        "1:100 Boss Kills:+5% damage",
        "1:500 Boss Kills:+7% damage",
        "1:2500 Boss Kills:+9% damage",
        "1:10k Boss Kills:+12% damage",
        "2:25k Coins Earned:+4% coins",
        "2:250k Coins Earned:+6% coins",
        "2:2500k Coins Earned:+10% coins",
        "2:25m Coins Earned:+15% coins",
        "2:250m Coins Earned:+20% coins",
        "2:2500m Coins Earned:+25% coins",
        "3:Beat campaign with warrior:+2% damage, +2% health",
        "4:Beat campaign with mage:+5% damage",
        "5:Beat campaign with rogue:+2% crit chance, +5% crit damage",
        "6:Beat campaign with cleric:+3% health, +3% regen",
        "7:Beat boss lair with warrior:+15% health, +10% rank exp",
        "8:Beat boss lair with mage:+15% damage, +10% rank exp",
        "9:Beat boss lair with rogue:+50% crit damage, +10% rank exp",
        "10:Beat boss lair with cleric:+15% health regen, +10% rank exp",
        "11:Reach enemy 50 in endless:+2% exp, +2% coins, +2% rank exp",
        "11:Reach enemy 100 in endless:+3% exp, +3% coins, +3% rank exp",
        "11:Reach enemy 150 in endless:+4% exp, +4% coins, +4% rank exp",
        "11:Reach enemy 200 in endless:+6% exp, +6% coins, +6% rank exp",
        "11:Reach enemy 250 in endless:+8% exp, +8% coins, +8% rank exp",
        "12:Earn 1k points in 1 campaign:+2% rank exp",
        "12:Earn 5k points in 1 campaign:+3% rank exp",
        "12:Earn 30k points in 1 campaign:+5% rank exp",
        "12:Earn 200k points in 1 campaign:+7% rank exp",
        "12:Earn 1500k points in 1 campaign:+10% rank exp",
        "13:Reach rank 10 on all characters:ability cooldown -1 second",
        "13:Reach rank 20 on all characters:ability cooldown -1 second",
        "13:Reach rank 30 on all characters:ability cooldown -1 second",
        "13:Reach rank 40 on all characters:ability cooldown -1 second",
        "13:Reach rank 50 on all characters:ability cooldown -2 seconds"
    };

    public void SetAch(int achNum) {
        // Only the upper bound is checked. A number past the table leaves the row exactly as it
        // was.
        if (achNum >= details.Length) {
            return;
        }
        System.String[] split = details[achNum].Split(':');
        int iconNum;
        // An icon field that can't be parsed falls back to sprite 0. The table uses icons 0 to 13,
        // so sprites needs at least 14 entries.
        if (!Int32.TryParse(split[0], out iconNum)) iconNum = 0;

        bool have = GameStatistics.haveAchList[achNum];
        System.String prog = null;
        // Progress text is built only for unearned tiers 0 to 17, the kill and coin tiers. For
        // example, achNum 7 ("1:25 Boss Kills:+3% damage") while still locked shows "Current
        // kills: " followed by the total boss kills. Campaign, lair, endless, points and rank
        // tiers get no progress line.
        if (!have) {
            GameStatistics.Stats gs = GameStatistics.GetStats(GameState.PlayerClass.NONE);
            if (achNum >= 0 && achNum <= 5) {
                prog = "Current kills: " + GameState.FormatNum(gs.enemy_kills, false);
            }
            if (achNum >= 6 && achNum <= 11) {
                prog = "Current kills: " + GameState.FormatNum(gs.boss_kills, false);
            }
            if (achNum >= 12 && achNum <= 17) {
                prog = "Current coins: " + GameState.FormatNum(gs.total_coins, false);
            }
        }

        image.color = have ? Color.white : LOCKED_IMAGE_COLOR;
        title.color = have ? Color.black : LOCKED_TEXT_COLOR;
        progress.color = have ? Color.black : LOCKED_TEXT_COLOR;
        reward.color = have ? REWARD_TEXT_COLOR : LOCKED_TEXT_COLOR;

        image.sprite = sprites[iconNum];
        title.text = split[1];
        reward.text = split[2];
        // When the progress line is shown, the reward text moves down from y -38 to -48 so the two
        // lines don't overlap.
        if (prog != null) {
            progress.gameObject.SetActive(true);
            progress.text = prog;
            RectTransform rf = (RectTransform)reward.transform;
            rf.anchoredPosition = new Vector2(70, -48);
        } else {
            progress.gameObject.SetActive(false);
            RectTransform rf = (RectTransform)reward.transform;
            rf.anchoredPosition = new Vector2(70, -38);
        }
    }
}
