/*
 * Fills the statistics panel each time it is enabled. Overall totals come from the NONE class
 * stats, and row i of each array shows player class i + 1. Best rank is the rank name of the class
 * with the highest rank XP, and the first such class wins ties.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StatsPanel : MonoBehaviour {

    public Text enemies;
    public Text bosses;
    public Text coins;
    public Text bestRank;

    public Text[] rank;
    public Text[] rankExp;
    public Text[] campaign;
    public Text[] endless;
    public Text[] bossLair;

    void OnEnable() {
        ShowStats();
    }

    private void ShowStats() {
        GameStatistics.Stats all = GameStatistics.GetStats(GameState.PlayerClass.NONE);
        String bestRankClass = String.Empty;
        // Starting at -1 means the first class always takes the lead, even with zero XP; with no
        // rank entries the label stays empty.
        long bestRankXp = -1;
        for(int i = 0; i < rank.Length; i++) {
            GameState.PlayerClass playerClass = (GameState.PlayerClass)(i + 1);
            GameStatistics.Stats s = GameStatistics.GetStats(playerClass);
            if(s.rank_xp > bestRankXp) {
                bestRankClass = GameState.RankName(playerClass, s.rank);
                bestRankXp = s.rank_xp;
            }
        }

        enemies.text = all.enemy_kills.ToString();
        // The boss count adds ordinary and ulti boss kills.
        bosses.text = (all.boss_kills + all.ulti_kills).ToString();
        coins.text = GameState.FormatNum(all.total_coins, false);
        bestRank.text = bestRankClass;

        // All the per-class arrays are indexed up to rank.Length, so each must be at least that
        // long.
        for(int i = 0; i < rank.Length; i++) {
            GameState.PlayerClass playerClass = (GameState.PlayerClass)(i + 1);
            GameStatistics.Stats s = GameStatistics.GetStats(playerClass);
            rank[i].text = GameState.RankName(playerClass, s.rank);
            rankExp[i].text = s.rank_xp.ToString();
            // With, say, 10 waves per stage, best_waves 23 gives stage 3 wave 3, and 20 gives
            // stage 2 wave 10, which is shown as Boss. best_waves 0 gives wave 0, because -1 % 10
            // is -1 in C#, so the row shows None.
            int stageNum = (s.best_waves - 1) / EnemyInfo.WAVES_PER_STAGE + 1;
            int wave = (s.best_waves - 1) % EnemyInfo.WAVES_PER_STAGE + 1;
            campaign[i].text = (wave <= 0 ? "None" : ("Stage " + stageNum + " - " + (wave == EnemyInfo.WAVES_PER_STAGE ? "Boss" : "Wave " + wave)));
            endless[i].text = (s.best_kills > 0 ? s.best_kills.ToString() : "None");
            bossLair[i].text = (s.best_ulti_bosses > 0 ? s.best_ulti_bosses.ToString() : "None");
        }
    }
}
