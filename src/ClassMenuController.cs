using UnityEngine;
using UnityEngine.UI;

public class ClassMenuController : MonoBehaviour
{
	//Class buttons
	public CanvasGroup warrior;
	public Text warriorLine1;
	public Text warriorLine2;
	public CanvasGroup mage;
	public Text mageLine1;
	public Text mageLine2;
	public CanvasGroup rogue;
	public Text rogueLine1;
	public Text rogueLine2;
	public CanvasGroup cleric;
	public Text clericLine1;
	public Text clericLine2;

	
	
	//Called when menu is opened, so recheck status (and progress) of class options
	void OnEnable()
	{
		UpdateButton(GameState.PlayerClass.WARRIOR, warrior, warriorLine1, warriorLine2);
		UpdateButton(GameState.PlayerClass.MAGE, mage, mageLine1, mageLine2);
		UpdateButton(GameState.PlayerClass.ROGUE, rogue, rogueLine1, rogueLine2);
		UpdateButton(GameState.PlayerClass.CLERIC, cleric, clericLine1, clericLine2);
	}

	//Update the status of a class based on progress in the game
	private void UpdateButton(GameState.PlayerClass pc, CanvasGroup cg, Text line1, Text line2)
	{
		GameStatistics.Stats stats = GameStatistics.GetStats(pc);

		switch(GameState.gameMode)
		{
			case GameState.GameMode.STORY:
				//Story Mode shows class rank and best stage reached
				int stageNumber = (stats.best_waves - 1) / EnemyInfo.WAVES_PER_STAGE + 1;
				int waveNumber = (stats.best_waves - 1) % EnemyInfo.WAVES_PER_STAGE + 1;

				line1.text = GameState.RankName(pc, stats.rank);
				// Ten completed stages count as the whole campaign, which also gates Ultimate
				// below.
				line2.text = "Best: " + ((stats.max_stage_completed >= EnemyInfo.MAIN_STAGES) ? "Completed" : (waveNumber <= 0) ? "None" : "Stage " + stageNumber + " - " + ((waveNumber == EnemyInfo.WAVES_PER_STAGE) ? "Boss" : waveNumber.ToString()));
				cg.alpha = 1;
				cg.interactable = true;
				break;
			case GameState.GameMode.ENDLESS:
				//Endless Mode shows special message until stage 4 has been completed
				if(stats.max_stage_completed < 4)
				{
					line1.text = "Beat Campaign";
					line2.text = "stage 4 to unlock";
					cg.alpha = 0.5f;
					cg.interactable = false;
				}
				else
				{
					line1.text = GameState.RankName(pc, stats.rank);
					line2.text = "Best: " + ((stats.best_kills <= 0) ? "None" : stats.best_kills.ToString());
					cg.alpha = 1;
					cg.interactable = true;
				}
				break;
			case GameState.GameMode.ULTIMATE:
				//Ultimate Mode shows special message until the final stage has been completed
				if(stats.max_stage_completed < EnemyInfo.MAIN_STAGES)
				{
					line1.text = "Complete Campaign";
					line2.text = "final stage to unlock";
					cg.alpha = 0.5f;
					cg.interactable = false;
				}
				else
				{
					line1.text = "Start level: " + stats.ulti_level;
					line2.text = "Best: " + ((stats.best_ulti_bosses <= 0) ? "None" : stats.best_ulti_bosses.ToString());
					cg.alpha = 1;
					cg.interactable = true;
				}
				break;
		}
    }



    //Warrior Button
	public void SelectWarrior()
	{
		GameController.inst.CloseWindow();
		GameController.inst.StartNewFight(GameState.PlayerClass.WARRIOR);
	}

	//Mage Button
	public void SelectMage()
	{
		GameController.inst.CloseWindow();
		GameController.inst.StartNewFight(GameState.PlayerClass.MAGE);
	}

	//Rogue Button
	public void SelectRogue()
	{
		GameController.inst.CloseWindow();
		GameController.inst.StartNewFight(GameState.PlayerClass.ROGUE);
	}

	//Cleric Button
	public void SelectCleric()
	{
		GameController.inst.CloseWindow();
		GameController.inst.StartNewFight(GameState.PlayerClass.CLERIC);
	}

	public void GoBack()
	{
		// Clears the chosen mode so the main menu starts with none selected.
		GameState.gameMode = GameState.GameMode.NONE;
		GameController.inst.CloseWindow();
		GameController.inst.OpenPanel(GameController.inst.mainMenu);
	}
}
