/*
 * Runs the single on-screen enemy: it applies player hits, pays out rewards on a kill, plays the
 * death animation and steps the stage, wave and enemy counters held in GameState. Hit stacks
 * multipliers onto GameState.CalcDamage and lowers curHealth. Once health reaches zero it credits
 * xp, coins, gems and kill counts, and may open story unlock popups. Update then sees the
 * non-positive health each frame and drives EnemyDead, which animates before calling SpawnEnemy.
 * SpawnEnemy has EnemyInfo.SpawnMonster fill the static EnemyInfo.curStats and resets health, mana
 * and the HUD from it. NextEnemy advances the counters that SpawnEnemy and UpdateEnemiesInWave
 * read.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class EnemyController : MonoBehaviour
{
    /// <summary>
    /// Outcome of Hit: NONE when the enemy was already at zero health, so no damage or rewards are
    /// applied; KILLED only on the hit that takes health to zero or below.
    /// </summary>
    public enum HitResult
    {
        NONE,
        HIT,
        KILLED,
    }

    /// <summary>
    /// Only the FREE state counts as not stunned in isStunned; both STUNNED and FROZEN block it.
    /// </summary>
    public enum StunState
    {
        FREE,
        STUNNED,
        FROZEN,
    }

	static Color hitColor = new Color(1f, 0f, 0f);
    static Color critColor = new Color(1f, 0.6f, 0.2f);
    static Color slamColor = new Color(0.4f, 0.2f, 0f);
    static Color freezeColor = new Color(0f, 0f, 0.6f);
    static Color fireColor = new Color(1f, 0.8f, 0f);
    static Color poisonColor = new Color(0.5f, 0f, 0.6f);
    static Color holyColor = new Color(1f, 0.9f, 0.5f);


    /// <summary>
    /// Seconds the death animation lasts for a normal enemy and for a chest enemy; EnemyDead
    /// divides the elapsed time by one of these.
    /// </summary>
    const float DIE_TIME = 0.5f;
    const float CHEST_DIE_TIME = 2.5f;

    public StatusBar healthBar;
    public StatusBar manaBar;
    public ParticleSystem hitParticles;
    public SpriteRenderer background;
    public Text stageNumDisplay;
    public Text enemyNumDisplay;
    public CoinDropper coinDropper;
    public ChestItemController chestItem;
    public Toaster waveToaster;
    public Toaster enemyToaster;

    /// <summary>
    /// Enemies per story wave, indexed by stageNum; for example stage 3 gives 25 enemies in each
    /// normal wave.
    /// </summary>
    static int[] enemiesInStageWave = {10, 15, 20, 25, 30, 40, 50, 75, 100, 150};
    int enemiesInWave;
    EnemyInfo enemyInfo;
    /// <summary>
    /// Health is long because table values are multiplied up, for example ultimate bosses are
    /// scaled by 15 in EnemyInfo.SpawnMonster.
    /// </summary>
    long maxHealth = 10L;
    long curHealth = 10L;

    int maxMana;
    int curMana;
    /// <summary>
    /// Seconds since health reached zero; EnemyDead adds to it each frame and SpawnEnemy resets it
    /// to 0.
    /// </summary>
    float deadTime;

    StunState stunState;

    void Awake()
    {
        enemyInfo = GetComponent<EnemyInfo>();
    }

    void Start()
    {
        // The background is scaled only horizontally, and only when the screen is wider than the
        // 0.666 reference. For example 1536x2048 gives 0.75, so the x scale becomes 0.75 / 0.666,
        // about 1.126; a 1080x1920 screen (0.5625) keeps scale 1.
        float screen_ratio = (float)(Screen.width) / (float)(Screen.height);
        // iPhone 4S ratio: width: 640 / height: 960
        float background_ratio = 0.666f;
        if (background_ratio < screen_ratio)
        {
            background.transform.localScale = new Vector3(screen_ratio / background_ratio, 1, 1);
        }
        hitParticles.GetComponent<Renderer>().sortingLayerName = "Foreground";
        manaBar.DimBar(0.8f);
    }

    void Update()
    {
        // Death is handled by polling: while curHealth stays non-positive EnemyDead runs every
        // frame, and the loop ends only when SpawnEnemy restores curHealth.
        if (curHealth <= 0L)
        {
            EnemyDead();
        }
    }

    /// <summary>
    /// Damage is built in a fixed order, and each step rounds (ceil for percentage and multiplier
    /// steps, floor for the two ability bonuses), so reordering steps changes the results. The out
    /// damage is the final amount subtracted and shown.
    /// </summary>
    public HitResult Hit(bool autoHit, AbilityInfo.AbilityType abilityType, int abilityDamage, out long damage)
    {
        damage = 0L;
        if (curHealth <= 0L)
        {
            return HitResult.NONE;
        }

        bool crit;
        damage = GameState.CalcDamage(GameState.attack, GameState.crit_chance, GameState.crit_damage, out crit);

		// abilityDamage is a percentage of the normal hit, for example 150 turns 100 damage into
		// ceil(100 * 150 / 100) = 150.
		if (abilityType != AbilityInfo.AbilityType.NONE && abilityDamage != 0)
        {
            damage = (long)Mathf.Ceil((float)(damage) * (float)abilityDamage / 100f);
        }

		// A positive damageBonus raises damage by that percentage. For example, with a bonus of
		// 20, 100 damage becomes ceil(100 * 1.2) = 120.
		if (GameStatistics.damageBonus > 0)
		{
			damage = (long)Mathf.Ceil((float)(damage) * (1f + GameStatistics.damageBonus/100f));
		}

        // The glove doubling applies only to hits where autoHit is false.
        if (!autoHit && GameState.isArtifactEquiped(ItemInfo.Type.GLOVES))
        {
            damage = damage * 2L;
        }

        // Adds a floored percentage of the current damage, for example 7 percent of 120 adds
        // floor(8.4) = 8, giving 128.
        if (GameState.abilBerserker1 > 0)
        {
            damage = damage + (long)Mathf.Floor((float)damage * (float)GameState.abilBerserker1 / 100f);
        }

        if (GameState.abilMageArmor1 > 0)
        {
            damage = damage + (long)Mathf.Floor((float)damage * (float)GameState.abilMageArmor1 / 100f);
        }

        if (GameState.isArtifactEquiped(ItemInfo.Type.SHIELD) && GameState.playerClass == GameState.PlayerClass.MAGE)
        {
            damage = (long)Mathf.Ceil((float)damage * 1.25f);
        }

        if (GameState.stonesActive[3])
        {
            damage = (long)Mathf.Ceil((float)damage * 1.5f);
        }
        
        curHealth -= damage;
        hitParticles.Emit(UnityEngine.Random.Range(2, 4));
        // The number flies mostly upward with a random sideways tilt; on a crit the direction is
        // blended toward straight up (0.3 up plus 0.8 of the tilt).
        Vector3 dir = Vector3.up + UnityEngine.Random.Range(-0.4f, 0.4f) * Vector3.right;
        if (crit)
        {
            dir = 0.3f * Vector3.up + 0.8f * dir;                
        }

        // Starts the floating number at half the sprite width from the enemy's centre along dir.
        Vector3 pos = transform.position + GetComponent<Renderer>().bounds.size.x / 2f * dir;
        if (abilityType != AbilityInfo.AbilityType.NONE)
        {
            // Ability hits replace that position with a fixed point 0.1 units back along z, not an
            // offset from the enemy.
            pos = 0.1f * Vector3.back;
        }

        FloatingNumber newFN = GameController.inst.floatingNumbers.Spawn(pos, transform.rotation);
        newFN.transform.SetParent(GameController.inst.dynamicItems);
        newFN.GetComponent<Rigidbody2D>().AddForce(3f * dir, ForceMode2D.Impulse);
        // Crit or normal colour and size are the defaults; the switch below overrides both for the
        // listed abilities, and any other ability keeps them.
        Color col = crit ? critColor : hitColor;
        FloatingNumber.TextSize ts = crit ? FloatingNumber.TextSize.BIG : FloatingNumber.TextSize.NORMAL;

        switch (abilityType)
        {
            case AbilityInfo.AbilityType.SHIELD_SLAM:
                ts = FloatingNumber.TextSize.VERY_BIG;
                col = slamColor;
                break;

            case AbilityInfo.AbilityType.ICE_NOVA:
                ts = FloatingNumber.TextSize.VERY_BIG;
                col = freezeColor;
                break;

            case AbilityInfo.AbilityType.FIREBALL:
                ts = FloatingNumber.TextSize.VERY_BIG;
                col = fireColor;
                break;

            case AbilityInfo.AbilityType.POISON:
                ts = FloatingNumber.TextSize.BIG;
                col = poisonColor;
                break;

            case AbilityInfo.AbilityType.HOLY_SHOCK:
                ts = FloatingNumber.TextSize.VERY_BIG;
                col = holyColor;
                break;
        }
        
        newFN.SetText(GameState.FormatNum(-damage, true), col, ts, crit ? 2f : 1f, 1f);

        GetComponent<AudioSource>().volume = GameState.effectsVolume;
		GetComponent<AudioSource>().Play();

        healthBar.SetBar(curHealth, maxHealth);
        // The text clamps negative health to 0 so overkill shows as "0 / max".
        healthBar.SetText((long)Mathf.Max(curHealth, 0f) + " / " + maxHealth);

        if (curHealth <= 0L)
        {
            // Rank boost and xpBonus are percentages that multiply together before rounding up.
            // For example base xp 15, rank boost 10 and no bonus gives ceil(1.1 * 15) = 17.
            long xp = (long)Mathf.Ceil((1f + GameState.RankBoostXp((int)GameState.rank) / 100f) * (1f + GameStatistics.xpBonus / 100f) * EnemyInfo.curStats.xp);
            if (GameState.stonesActive[1])
            {
                xp = (long)Mathf.Ceil((float)xp * 1.5f);
            }
            GameState.xp += xp;

            // A positive boss_num counts the kill as a boss kill; boss_kills is incremented before
            // CheckStoryUnlock reads it.
            int boss_num = EnemyInfo.curStats.boss_num;
            if (boss_num > 0)
            {
                GameState.boss_kills++;
            }
            else
            {
                GameState.enemy_kills++;

            }

            if (boss_num > 0 && GameState.gameMode == GameState.GameMode.STORY)
            {
                CheckStoryUnlock();
            }

            int chest_num = EnemyInfo.curStats.chest_num;
            if (chest_num > 0)
            {
                ((SpriteRenderer)GetComponent<Renderer>()).sprite = enemyInfo.specSprites[chest_num * 2];
                GenerateChestItem(chest_num);
            }
            // Coins are computed per group, rounded up, then multiplied back, so the credited
            // total can exceed the base. For example 10 coins over 3 groups gives ceil(3.33) = 4
            // per group and 12 credited.
            int numCoinGroups = chest_num > 0 ? 10 : 3;
            long coins = (long)Mathf.Ceil((1f + GameState.RankBoostCoins((int)GameState.rank) / 100f) * (1f + GameStatistics.coinsBonus / 100f) * EnemyInfo.curStats.coins / numCoinGroups);
            if (GameState.stonesActive[2])
            {
                coins = (long)Mathf.Ceil((float)coins * 1.5f);
            }
            GameState.coins += numCoinGroups * coins;
            GameState.coins_aquired += numCoinGroups * coins;

            // Gems go to GameStatistics and are flushed straight away, while xp and coins only
            // change GameState.
            if (EnemyInfo.curStats.gems > 0L)
            {
                GameStatistics.gems += EnemyInfo.curStats.gems;
                GameStatistics.Flush();
            }

            coinDropper.DropCoins(numCoinGroups, coins, EnemyInfo.curStats.gems);

            return HitResult.KILLED;
        }
        else
        {
            return HitResult.HIT;
        }
    }

    /// <summary>
    /// Shows at most two popups, keyed on the exact boss-kill count: the fourth boss unlocks
    /// Endless and the MAIN_STAGES-th unlocks Boss Lair. Each appears only while this class's
    /// recorded max_stage_completed is still below that stage.
    /// </summary>
    void CheckStoryUnlock()
    {
        int boss_kills = (int)GameState.boss_kills;
        GameState.PlayerClass pc = GameState.playerClass;
        GameStatistics.Stats stats = GameStatistics.GetStats(pc);

        if (boss_kills == 4 && stats.max_stage_completed < 4)
        {
            Sprite[] classImages = GameController.inst.player.playerClassImages;
            PopupDialog pdlg = GameController.inst.OpenMainPopup("Unlocked Endless");
            if ((int)pc <= classImages.Length)
            {
                // Class images are looked up with the PlayerClass value minus one.
                pdlg.SetImageSprite(classImages[(int)pc - 1]);
            }
            pdlg.SetDescription(GameState.ReplacePCinText("<color=#009900>Stage 4 completed.\nEndless mode is now\nunlocked for the %PC%.</color>"));
            pdlg.CloseControl(false, 300f);
            pdlg.SetButtonDelay(1f);
            pdlg.SetButton(1, "OK", null, null);
            GameController.inst.player.PlayBattleSound(PlayerController.BattleSound.TADA, 0f);
        }
        if (boss_kills == EnemyInfo.MAIN_STAGES && stats.max_stage_completed < EnemyInfo.MAIN_STAGES)
        {
            Sprite[] classImages = GameController.inst.player.playerClassImages;
            PopupDialog pdlg = GameController.inst.OpenMainPopup("Unlocked Boss Lair");
            if ((int)pc <= classImages.Length)
            {
                pdlg.SetImageSprite(classImages[(int)pc - 1]);
            }
            pdlg.SetDescription(GameState.ReplacePCinText("<color=#009900>Final stage completed.\nBoss Lair is now\nunlocked for the %PC%.\n\nYour starting level on Boss Lair is level " + GameState.level + ".</color>"));
            pdlg.CloseControl(false, 300f);
            pdlg.SetButtonDelay(1f);
            pdlg.SetButton(1, "OK", GameController.inst.player.gameObject, "GotoScores");
            GameController.inst.player.PlayBattleSound(PlayerController.BattleSound.TADA, 0f);
        }
    }

    /// <summary>
    /// Uses up one mana point per cast and refreshes the mana bar; returns false without changing
    /// anything when mana is already 0.
    /// </summary>
    public bool CastSpell()
    {
        if (curMana == 0)
        {
            return false;
        }
        curMana--;
        manaBar.SetBar(curMana, maxMana);
        manaBar.SetText(curMana + " / " + maxMana);
        return true;
    }

    /// <summary>
    /// Creates a rarity-3 item of a random type, Random.Range(1, 9) giving types 1 to 8, with a
    /// base level from baseItemLevels[chestNum]. It goes into the first null inventory slot, or is
    /// sold for coins if every slot is taken. chestItem is shown either way.
    /// </summary>
    void GenerateChestItem(int chestNum)
    {
        int[] baseItemLevels = { 0, 20, 50, 80, 120};
        ItemInfo.Type type = (ItemInfo.Type)UnityEngine.Random.Range(1, 9);
        int rarity = 3;
        chestItem.SetType(type, rarity);
        chestItem.gameObject.SetActive(true);
        int i = 0;
        while (i < GameState.inv.Length && GameState.inv[i] != null)
        {
            i++;
        }
        ItemInfo ii = new ItemInfo((int)GameState.level, type, rarity, baseItemLevels[chestNum]);
        if (i < GameState.inv.Length)
        {
            GameState.inv[i] = ii;
        }
        else
        {
            GameState.coins += ii.GetSellPrice();
        }
    }

    /// <summary>
    /// Normal enemies shrink and fade to transparent red over DIE_TIME. Chest enemies keep their
    /// size and stay fully opaque while 4 * scale is at least 1, which lasts until 1.875 s of
    /// CHEST_DIE_TIME. They then fade over the last 0.625 s. SpawnEnemy runs once scale reaches 0.
    /// </summary>
    void EnemyDead()
    {
        deadTime += Time.deltaTime;
        int chest_num = EnemyInfo.curStats.chest_num;
        float scale = 1f - deadTime / (chest_num > 0 ? CHEST_DIE_TIME : DIE_TIME);
        if (scale <= 0f)
        {
            SpawnEnemy();
        }
        else 
        {
            if (chest_num > 0)
            {
                scale = Mathf.Min((4f * scale), 1);
                GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, scale);
            }
            else
            {
                transform.localScale = new Vector3(scale, scale, scale);
                GetComponent<Renderer>().material.color = new Color(1f, 0f, 0f, scale);
            }
        }
    }

    /// <summary>
    /// Endless waves hold 3 enemies; story waves 0 to 4 use the stage table, and every other wave
    /// holds 1 enemy (story boss wave, ultimate).
    /// </summary>
    public void UpdateEnemiesInWave(bool disp)
    {
        enemiesInWave = GameState.gameMode == GameState.GameMode.ENDLESS ? 3 : 1;
        if (GameState.gameMode == GameState.GameMode.STORY && GameState.waveNum < 5)
        {
            enemiesInWave = enemiesInStageWave[GameState.stageNum];
        }

        if (disp)
        { 
            if (GameState.gameMode == GameState.GameMode.ENDLESS)
            {
                // Endless shows a running kill count: for stage 1, wave 2, enemy 2 it is (1 * 5 +
                // 2) * 3 + 1 = 22.
                enemyNumDisplay.text = "Killed: " + ((GameState.stageNum * EnemyInfo.MWAVES_PER_STAGE + GameState.waveNum) * 3 + (GameState.enemyNum - 1));
            }
            else
            {
                enemyNumDisplay.text = "Enemy " + GameState.enemyNum + " / " + enemiesInWave;
            }
        }
    }

    /// <summary>
    /// Returns false, leaving the counters unchanged, after the last story boss (stage 9, wave 5)
    /// or from ultimate stage 8. Otherwise it advances them. A full wave rolls waveNum and resets
    /// enemyNum, and a full stage rolls stageNum. enemyNum is then incremented, so it is 1-based
    /// afterward.
    /// </summary>
    public bool NextEnemy()
    {
        if (GameState.gameMode == GameState.GameMode.STORY && GameState.stageNum >= 9 && GameState.waveNum >= 5)
        {
            return false;
        }
        if (GameState.gameMode == GameState.GameMode.ULTIMATE && GameState.stageNum >= 8)
        {
            return false;
        }

        bool newWave = false;

        UpdateEnemiesInWave(false);

        // For example, story stage 0 with enemyNum 10 of 10 moves to wave 1, resets enemyNum to 0,
        // and then enemyNum becomes 1.
        if (GameState.enemyNum >= enemiesInWave)
        {
            GameState.waveNum++;
            GameState.enemyNum = 0;
            newWave = true;
        }

        int numWaves = EnemyInfo.WAVES_PER_STAGE;
        if (GameState.gameMode == GameState.GameMode.ENDLESS)
        {
            numWaves = EnemyInfo.MWAVES_PER_STAGE;
        }
        if (GameState.gameMode == GameState.GameMode.ULTIMATE)
        {
            numWaves = EnemyInfo.ULTI_PER_STAGE;
        }

        // Story uses 6 waves per stage, the sixth being the boss wave; passing it starts the next
        // stage at wave 0, which triggers the NEXT STAGE toast below.
        if (GameState.waveNum >= numWaves)
        {
            GameState.stageNum++;
            GameState.waveNum = 0;
        }

        GameState.enemyNum++;

        if (newWave)
        {
            if (GameState.gameMode == GameState.GameMode.STORY && GameState.waveNum == 0)
            {
                waveToaster.ResetToast();
                waveToaster.MakeToast("NEXT STAGE");
            }
            ToastWave();
        }

        return true;
    }

    public void ToastWave()
    {
        if (GameState.gameMode == GameState.GameMode.ENDLESS)
        {
            return;
        }

        if (GameState.gameMode == GameState.GameMode.ULTIMATE)
        {
            // Ultimate bosses are numbered across stages: stage 2, wave 1 shows "ULTIMATE BOSS 8".
            int wave_num = GameState.stageNum * EnemyInfo.ULTI_PER_STAGE + GameState.waveNum + 1;
            waveToaster.MakeToast("ULTIMATE BOSS " + wave_num);
        }
        else
        {
            // Wave index 5 is the story boss wave, so it is announced as BOSS instead of a wave
            // number.
            if (GameState.waveNum >= 5)
            {
                waveToaster.MakeToast("BOSS");
            }
            else
            {
                waveToaster.MakeToast("WAVE " + (GameState.waveNum + 1));
            }
        }
    }

    /// <summary>
    /// Stunned and frozen states get a coloured toast; FREE clears the toast.
    /// </summary>
    public void SetStunState(StunState ss)
    {
        stunState = ss;
        switch (stunState)
        {
            case StunState.STUNNED:
                enemyToaster.SetColor(slamColor);
                enemyToaster.MakeToast("Enemy Stunned");
                break;

            case StunState.FROZEN:
                enemyToaster.SetColor(freezeColor);
                enemyToaster.MakeToast("Enemy Frozen");
                break;

            default:
                enemyToaster.ResetToast();
                break;
        }
    }

    public bool isStunned()
    {
        return stunState != StunState.FREE;
    }

    /// <summary>
    /// Reads the current GameState counters without changing them. It fills EnemyInfo.curStats
    /// through SpawnMonster, so curStats must only be read after that call. It then resets health,
    /// mana, the death timer and the scale and colour that EnemyDead changed.
    /// </summary>
    public void SpawnEnemy()
    {
        if (GameState.gameMode == GameState.GameMode.ENDLESS)
        {
            stageNumDisplay.text = "Endless";
        }
        else
        {
            stageNumDisplay.text = "Stage " + (GameState.stageNum + 1) + " - " + (GameState.waveNum + 1);
        }

        Sprite sprite = enemyInfo.SpawnMonster(GameState.stageNum, GameState.waveNum, GameState.enemyNum);

        UpdateEnemiesInWave(true);

        maxHealth = EnemyInfo.curStats.health;
        curHealth = maxHealth;

        maxMana = EnemyInfo.curStats.mana;
        curMana = maxMana;

        deadTime = 0;
        // Bosses hide the stage and enemy counters and show the mana bar; other enemies do the
        // reverse.
        if (EnemyInfo.curStats.boss_num > 0)
        {
            stageNumDisplay.gameObject.SetActive(false);
            enemyNumDisplay.gameObject.SetActive(false);

            manaBar.gameObject.SetActive(true);
            manaBar.SetBar(curMana, maxMana);
            manaBar.SetText(curMana + " / " + maxMana);
        }
        else
        {
            manaBar.gameObject.SetActive(false);

            stageNumDisplay.gameObject.SetActive(true);
            enemyNumDisplay.gameObject.SetActive(true);
        }
        transform.localScale = new Vector3(1, 1, 1);
        GetComponent<Renderer>().material.color = Color.white;
        ((SpriteRenderer)GetComponent<Renderer>()).sprite = sprite;

        // Backgrounds repeat every 10 stages, and ultimate mode uses entries 10 to 19.
        int bgNum = GameState.stageNum % 10;
        if (GameState.gameMode == GameState.GameMode.ULTIMATE)
        {
            bgNum += 10;
        }
        background.sprite = enemyInfo.backSprites[bgNum];

        healthBar.SetBar(curHealth, maxHealth);
        healthBar.SetText(curHealth + " / " + maxHealth);
    }
}
