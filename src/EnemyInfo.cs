/*
 * Holds the enemy stat tables and builds the stats of each new enemy into the static curStats,
 * which EnemyController reads for health, mana and rewards. Story and ultimate rows are picked by
 * stage and wave, and endless mode always starts from the first row and scales it by its progress.
 * SpawnMonster then applies the boss, chest, special or monster-type adjustments and returns the
 * sprite to show. The monster type is random in story mode, using the static lastMType to reroll a
 * repeat once, and cycles with enemyNum otherwise.
 */
using UnityEngine;
using System;

public class EnemyInfo : MonoBehaviour
{
    /// <summary>
    /// Base and derived stats of one enemy. Reward values come from health in the constructor and
    /// SpawnMonster adjusts them afterward.
    /// </summary>
    public struct Stats
    {
        public long health;
        public long attack;
        public float attack_delay;
        public float crit_chance;
        public float crit_damage;
        public long xp;
        public long coins;
        public long gems;
        public int mana;
        public long mattack;
        public float mattack_delay;
        public int boss_num;
        public int chest_num;
        
        /// <summary>
        /// Shorter constructors default crit_chance to 5 and crit_damage to 50, and the first one
        /// also sets mana to 0.
        /// </summary>
        public Stats(long health, long attack, long gems) : this(health, attack, 5f, 50f, gems, 0)
        {
        }

        public Stats(long health, long attack, long gems, int mana) : this(health, attack, 5f, 50f, gems, mana)
        {
        }       

        public Stats(long health, long attack, float crit_chance, float crit_damage, long gems, int mana)
        {
            this.health = health;
            this.attack = attack;
            attack_delay = 0f;
            this.crit_chance = crit_chance;
            this.crit_damage = crit_damage;
            // Rewards are derived from health: health 150 gives xp 15 and coins (long)(2 * 150^0.7
            // / 3), about 22.
            xp = health / 10L;
            coins = (long)(2f * Mathf.Pow((float)health, 0.7f) / 3f);
            this.gems = gems;
            this.mana = mana;
            mattack = 0L;
            mattack_delay = 0f;
            boss_num = 0;
            chest_num = 0;
        }
    }

    public Sprite[] specSprites;
    public Sprite[] strSprites;
    public Sprite[] agilSprites;
    public Sprite[] magSprites;
    public Sprite[] bossSprites;
    public Sprite[] ultiSprites;
    public Sprite[] backSprites;

    public const int MAIN_STAGES = 10;
    public const int WAVES_PER_STAGE = 6;
    public const int MWAVES_PER_STAGE = 5;
    public const int ULTI_STAGES = 9;
    public const int ULTI_PER_STAGE = 3;
    public const int NUM_SPEC_SPRITES = 9;

    static int lastMType = -1;

    /// <summary>
    /// Rows are indexed stageNum * WAVES_PER_STAGE + waveNum, six per stage over MAIN_STAGES
    /// stages. The sixth row of each stage is the boss base and is the only one given mana.
    /// </summary>
    static Stats[] waveStats = {
        new Stats(       150L,       12L,   1L),
        new Stats(       200L,       14L,   1L),
        new Stats(       250L,       15L,   1L),
        new Stats(       300L,       17L,   1L),
        new Stats(       350L,       18L,   1L),
        new Stats(       400L,       20L,   2L,  5),
        new Stats(       800L,       28L,   2L),
        new Stats(      1200L,       34L,   2L),
        new Stats(      1600L,       40L,   2L),
        new Stats(      2000L,       44L,   2L),
        new Stats(      2400L,       48L,   2L),
        new Stats(      2800L,       52L,   3L,  6),
        new Stats(      2250L,       47L,   2L),
        new Stats(      3600L,       60L,   2L),
        new Stats(      4950L,       70L,   2L),
        new Stats(      6300L,       79L,   2L),
        new Stats(      7650L,       87L,   2L),
        new Stats(      9000L,       94L,   4L,  7),
        new Stats(      4800L,       69L,   3L),
        new Stats(      8000L,       89L,   3L),
        new Stats(     11200L,      105L,   3L),
        new Stats(     14400L,      120L,   3L),
        new Stats(     17600L,      132L,   3L),
        new Stats(     20800L,      144L,   6L,  8),
        new Stats(      8750L,       93L,   3L),
        new Stats(     15000L,      122L,   3L),
        new Stats(     21250L,      145L,   3L),
        new Stats(     27500L,      165L,   3L),
        new Stats(     33750L,      183L,   3L),
        new Stats(     40000L,      200L,   8L,  9),
        new Stats(     36720L,      191L,   4L),
        new Stats(     47520L,      217L,   4L),
        new Stats(     58320L,      241L,   4L),
        new Stats(     69120L,      262L,   4L),
        new Stats(     79920L,      282L,   4L),
        new Stats(     90720L,      301L,  12L,  10),
        new Stats(     65170L,      255L,   4L),
        new Stats(     82320L,      286L,   4L),
        new Stats(     99470L,      315L,   4L),
        new Stats(    116620L,      341L,   4L),
        new Stats(    133770L,      365L,   4L),
        new Stats(    150920L,      388L,  14L,  11),
        new Stats(    107520L,      327L,   5L),
        new Stats(    133120L,      364L,   5L),
        new Stats(    158720L,      398L,   5L),
        new Stats(    184320L,      429L,   5L),
        new Stats(    209920L,      458L,   5L),
        new Stats(    235520L,      485L,  16L,  12),
        new Stats(    167670L,      409L,   5L),
        new Stats(    204120L,      451L,   5L),
        new Stats(    240570L,      490L,   5L),
        new Stats(    277020L,      526L,   5L),
        new Stats(    313470L,      559L,   5L),
        new Stats(    349920L,      591L,  20L,  13),
        new Stats(    250000L,      500L,   7L),
        new Stats(    300000L,      547L,   7L),
        new Stats(    350000L,      591L,   7L),
        new Stats(    400000L,      632L,   7L),
        new Stats(    450000L,      670L,   7L),
        new Stats(    500000L,      707L,  25L,  14),
    };

    /// <summary>
    /// Ultimate boss rows, indexed stageNum * ULTI_PER_STAGE + waveNum, each with explicit crit
    /// values and mana.
    /// </summary>
    static Stats[] ultiStats = {
        new Stats(      1996500L,      900L,  5f,  50f,   4L,  45),
        new Stats(      2662000L,     1000L,  6f,  60f,   5L,  48),
        new Stats(      3327500L,     1150L,  7f,  70f,   6L,  51),
        new Stats(      4787000L,     1400L,  8f,  80f,   7L,  54),
        new Stats(      5651000L,     1500L,  9f,  90f,   8L,  57),
        new Stats(      6515000L,     1600L, 10f, 100f,  10L,  60),
        new Stats(      9020500L,     1900L, 11f, 110f,  12L,  63),
        new Stats(     10119000L,     2000L, 12f, 120f,  14L,  66),
        new Stats(     11217500L,     2100L, 13f, 130f,  16L,  69),
        new Stats(     15051000L,     2450L, 14f, 140f,  18L,  72),
        new Stats(     16423000L,     2550L, 15f, 150f,  20L,  75),
        new Stats(     17795000L,     2650L, 16f, 160f,  22L,  78),
        new Stats(     22058500L,     3000L, 17f, 170f,  24L,  81),
        new Stats(     23746000L,     3100L, 18f, 180f,  26L,  84),
        new Stats(     25433500L,     3200L, 19f, 190f,  28L,  87),
        new Stats(     32889000L,     3600L, 20f, 200f,  30L,  90),
        new Stats(     34937000L,     3700L, 21f, 210f,  32L,  93),
        new Stats(     36985000L,     3850L, 22f, 220f,  34L,  96),
        new Stats(     46794500L,     4300L, 23f, 230f,  36L,  99),
        new Stats(     49251000L,     4400L, 24f, 240f,  38L, 102),
        new Stats(     51707500L,     4550L, 25f, 250f,  40L, 105),
        new Stats(     64273000L,     5050L, 26f, 260f,  45L, 108),
        new Stats(     67189000L,     5200L, 27f, 270f,  50L, 111),
        new Stats(     70105000L,     5300L, 28f, 280f,  55L, 114),
        new Stats(    115883500L,     7000L, 35f, 350f,  75L, 150),
    };

    /// <summary>
    /// Chest level per stage (modulo its length), used both for the chest sprite index and for
    /// GenerateChestItem's base item level.
    /// </summary>
    static int[] chestLevels = { 1, 1, 2, 2, 3, 3, 3, 4, 4, 4};

    /// <summary>
    /// Shared result of the latest SpawnMonster call; it is overwritten on every spawn.
    /// </summary>
    public static Stats curStats;

    public Sprite SpawnMonster(int stageNum, int waveNum, int enemyNum)
    {
        if (GameState.gameMode == GameState.GameMode.ULTIMATE)
        {
            // attackBoost shortens the attack delays as the index grows: index 0 gives 0.97 and a
            // 2.91 s attack delay, index 10 gives 0.67 and 2.01 s.
            int ultiIndex = stageNum * ULTI_PER_STAGE + waveNum;
            curStats = ultiStats[ultiIndex];
            float attackBoost = 0.97f - ultiIndex * 0.03f;
            // The original attack is kept so mattack is 2.5 times the table value, not the boosted
            // one: for row 0 attack becomes ceil(1440) = 1440 and mattack 2250.
            long damage = curStats.attack;
            curStats.health *= 15L;
            curStats.attack = (long)Mathf.Ceil((float)damage * 1.6f);
            curStats.attack_delay = 3f * attackBoost;

            // xp here is still the constructor's health / 10 from the unscaled table health,
            // multiplied by 300.
            curStats.xp *= 300L;
            curStats.coins *= 10L;
            curStats.mana = curStats.mana * 2;

            curStats.mattack = (long)Mathf.Ceil((float)damage * 2.5f);
            curStats.mattack_delay = 2.5f * attackBoost;

            // A positive boss_num makes EnemyController treat the enemy as a boss.
            curStats.boss_num = ultiIndex + 1;
            return ultiSprites[ultiIndex % (ultiSprites.Length)];
        }

        // Endless mode always starts from row 0 and gets its scaling further down; story uses the
        // stage and wave row.
        int waveIndex = GameState.gameMode == GameState.GameMode.ENDLESS ? 0 : stageNum * WAVES_PER_STAGE + waveNum; 
        curStats = waveStats[waveIndex];
        // Attack delays shrink by 5 percent per stage: stage 0 gives 1, stage 4 gives 0.8, and
        // from stage 9 the factor is 0.5.
        float attackDelayBoost = stageNum >= 9 ? 0.5f : 1f - stageNum * 0.05f;
        // Wave 5 is the boss: for stage 0 the 400 health and 20 attack row becomes 2400 health, 40
        // attack, 50 mattack and a 3 s attack delay.
        if (waveNum == 5)
        {
            long damage = curStats.attack;
            curStats.health *= 6L;
            curStats.attack *= 2L;
            curStats.attack_delay = 3f * attackDelayBoost;

            curStats.xp *= 3L;
            curStats.coins *= 3L;

            curStats.mattack = (long)Mathf.Ceil((float)damage * 2.5f);
            curStats.mattack_delay = 2.5f * attackDelayBoost;

            curStats.boss_num = stageNum + 1;
            return bossSprites[stageNum % (bossSprites.Length)];
        }

        // The enemy after the first in a story wave has a 1 percent chance (r == 0) of the
        // reward-less, non-attacking special. It has another 1 percent chance (r == 1) of a chest
        // with half health, no attack or xp, and five times the coins.
        if (GameState.gameMode == GameState.GameMode.STORY && enemyNum > 1)
        {
            int r = UnityEngine.Random.Range(0, 100);
            if (r < 1)
            {
                curStats.attack = 0L;
                curStats.attack_delay = 0f;
                curStats.xp = 0L;
                curStats.coins = 0L;
                curStats.gems = 0L;
                return specSprites[0];
            }
            if (r < 2)
            {
                curStats.chest_num = chestLevels[stageNum % chestLevels.Length];
                curStats.health /= 2L;
                curStats.attack = 0L;
                curStats.attack_delay = 0f;
                curStats.xp = 0L;
                curStats.coins *= 5L;
                return specSprites[curStats.chest_num * 2 - 1];
            }
        }
        int loc_stage = stageNum % MAIN_STAGES;
        // spriteIndex uses 5 entries per stage, so the strength, agility and magic sprite arrays need
        // MAIN_STAGES * 5 entries. waveNum here is below 5 because wave 5 returned earlier as a
        // boss.
        int spriteIndex = loc_stage * MWAVES_PER_STAGE + waveNum;
        // Endless mode cycles strength, agility and magic types with enemyNum; story mode rolls
        // randomly and rerolls once on a repeat, so a repeat is still possible.
        int mType = enemyNum % 3;
        if (GameState.gameMode == GameState.GameMode.STORY)
        {
            mType = UnityEngine.Random.Range(0, 3);
            if (mType == lastMType)
            {
                mType = UnityEngine.Random.Range(0, 3);
            }
        }
        else
        {
            // Endless growth: lfactor = (endlessIndex + 14) / 15. Index 1 gives 1, and index 16
            // gives 2, which means 8 times health, 4 times attack, xp ceil(50 * 2^2.5) = 283 and
            // coins 400.
            int endlessIndex = (stageNum * MWAVES_PER_STAGE + waveNum) * 3 + mType;
            float lfactor = (endlessIndex + 14) / 15f;
            curStats.health = (long)Mathf.Ceil((float)(curStats.health) * Mathf.Pow(lfactor, 3));
            curStats.attack = (long)Mathf.Ceil((float)(curStats.attack) * Mathf.Pow(lfactor, 2));
            curStats.xp = (long)Mathf.Ceil(50 * Mathf.Pow(lfactor, 2.5f));
            curStats.coins = (long)Mathf.Ceil(100 * Mathf.Pow(lfactor, 2));
        }
        lastMType = mType;
        // Regular monsters never carry gems, whatever their table row held.
        curStats.gems = 0L;
        // Strength type: double health, 1.5 times attack, and the slowest delay (3 s times the
        // boost).
        if (mType == 0)
        {
            curStats.health *= 2L;
            curStats.attack = (long)Mathf.Ceil((float)curStats.attack * 1.5f);
            curStats.attack_delay = 3f * attackDelayBoost;
            curStats.xp = (int)Mathf.Ceil((float)(curStats.xp) * 1.5f);
            return strSprites[spriteIndex];
        }
        else if (mType == 1)
        {
            curStats.health = (long)Mathf.Ceil((float)(curStats.health) * 1.5f);
            curStats.attack = (long)Mathf.Ceil((float)(curStats.attack) * 1.5f);
            curStats.attack_delay = 1.5f * attackDelayBoost;
            curStats.crit_chance = Mathf.CeilToInt(curStats.crit_chance * 1.5f);
            curStats.crit_damage = Mathf.CeilToInt(curStats.crit_damage * 1.5f);
            curStats.xp = (long)Mathf.Ceil((float)(curStats.xp) * 1.2f);
            curStats.coins = (long)Mathf.Ceil((float)(curStats.coins) * 1.5f);
            return agilSprites[spriteIndex];
        }
        else if (mType == 2)
        {
            curStats.health = (long)Mathf.Ceil((float)(curStats.health) * 1.2f);
            curStats.attack = (long)Mathf.Ceil((float)(curStats.attack) * 2.5f);
            curStats.attack_delay = 2.5f * attackDelayBoost;
            curStats.xp = (long)Mathf.Ceil((float)(curStats.xp) * 1.3f);
            curStats.coins = (long)Mathf.Ceil((float)(curStats.coins) * 1.3f);
            return magSprites[spriteIndex];
        }

        return null;
    }
}
