using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AbilityController : MonoBehaviour
{
	//List of custom variables
	public GameObject triggerListObj;
	public GameObject activeListObj;
	public ItemImageController itemPrefab;
	public AudioSource audioSource;
	[HideInInspector]
	public ItemImageController activeDivine;

	private List<ItemImageController> stoneImages = new List<ItemImageController>();
	private List<Ability> abilities = new List<Ability>();

	// Update is called once per frame
	void Update ()
	{
		//Don't update abilities when game is paused/over
		if(GameController.inst.IsPaused() || GameState.health <= 0) return;

		for(int i = 0; i < abilities.Count; ++i)
			abilities[i].UpdateTime(Time.deltaTime);		//Update ability cooldown timers
    }



	//Build UI entries to represent ready stones and chosen abilities
	public void StartAbilities()
	{
		// Clearing first keeps a restart from stacking duplicate stones, buttons or lingering
		// stun.
		StopAbilities();

		//Make 4 stone items in order for player to see what is ready
		for(int i = 0; i < 4; ++i)
		{
			ItemImageController stone = Instantiate(itemPrefab, activeListObj.transform.position, activeListObj.transform.rotation);
			stone.transform.SetParent(activeListObj.transform);
			stone.transform.localScale = Vector3.one;
			stone.SetType(ItemInfo.Type.STONE, i+1);
			stone.gameObject.SetActive(false);
			stoneImages.Add(stone);
		}

		//Add one least, greater, and perfect ability per 4 ranks until the player's current rank
		int rank = (int)GameState.rank;
		// Loops from slot 2 down to 0, so abilities are added and numbered in that order;
		// clickParameter is the list index and must match the abilities list.
		for(int i = 2; i >= 0; --i)	//Start with highest level
		{
			// Slots 0, 1 and 2 unlock at ranks 0, 4 and 12; a slot the rank has not reached gets
			// no button at all.
			if(rank < AbilityInfo.UNLOCK_RANKS[i])
				continue;		//Go to next (lower) level if the player rank is too low

			int abNum;
			// Starting at i, step by 3 while the next tier's unlock rank is met; abNum ends as i,
			// i+3 or i+6. Example: rank 30 with i=0 passes UNLOCK_RANKS[3]=20 but fails
			// UNLOCK_RANKS[6]=36, so abNum is 3.
			for(abNum = i; (abNum + 3) < AbilityInfo.UNLOCK_RANKS.Length && rank >= AbilityInfo.UNLOCK_RANKS[abNum + 3]; abNum += 3);		//Find greatest level for given player rank

			//Create and add ability
			AbilityInfo.Stats stats = AbilityInfo.GetStats(GameState.playerClass, abNum);

			ItemImageController trigger = Instantiate(itemPrefab, triggerListObj.transform.position, triggerListObj.transform.rotation);
			trigger.transform.SetParent(triggerListObj.transform);
			trigger.transform.localScale = Vector3.one;
			trigger.SetSprite(AbilityInfo.GetSprite(stats.type));

			ItemImageController active = null;
			// Divine Shield has zero duration but still needs an active icon to show its absorb
			// counter, so it gets one like the timed abilities do.
			if(stats.duration > 0 || stats.type == AbilityInfo.AbilityType.DIVINE_SHIELD)
			{
				active = Instantiate(itemPrefab, activeListObj.transform.position, activeListObj.transform.rotation);
				active.transform.SetParent(activeListObj.transform);
				active.transform.localScale = Vector3.one;
				active.SetSprite(AbilityInfo.GetSprite(stats.type));
				active.gameObject.SetActive(false);

				if(stats.type == AbilityInfo.AbilityType.DIVINE_SHIELD)
					activeDivine = active;
			}

			trigger.clickListener = this.gameObject;
			// This index is what ItemClicked receives, so it must be read before the Add below.
			trigger.clickParameter = abilities.Count;

			abilities.Add(new Ability(stats, trigger, active));
		}
	}

	//Show when each of stones have prwviously recieved bonus
	public void UpdateStones()
	{
		for(int i = 0; i < 4; ++i)
		{
			// stonesActive is indexed from 1, while stoneImages is indexed from 0.
			if(GameState.stonesActive[i+1])
				stoneImages[i].gameObject.SetActive(true);
		}
	}

	//Remove any ongoing ability effects and any ability buttons
	public void StopAbilities()
	{
		// Resets any stun or freeze so a stopped ability cannot leave the enemy locked.
		GameController.inst.enemy.SetStunState(EnemyController.StunState.FREE);
		stoneImages.Clear();
		abilities.Clear();

		// Destroy is deferred to the end of the frame, so the children can be enumerated while
		// being destroyed.
		foreach(Transform t in triggerListObj.transform)
			GameObject.Destroy(t.gameObject);
		foreach(Transform t in activeListObj.transform)
			GameObject.Destroy(t.gameObject);
	}

	//Button has been pressed, activate given ability
	public void ItemClicked(int id)
	{
		// Throws if id is outside the abilities list, as after StopAbilities clears it.
		abilities[id].Trigger(audioSource);
	}



	private class Ability
	{
		private AbilityInfo.Stats stats;
		private ItemImageController triggerImage;
		private ItemImageController activeImage;

		private float coolTime;
		private float coolRemain;

		private float repCount;
		private float repTime;
		private float repRemain;

		public Ability(AbilityInfo.Stats stats, ItemImageController triggerImage, ItemImageController activeImage)
		{
			this.stats = stats;
			this.triggerImage = triggerImage;
			this.activeImage = activeImage;
			// Every ability starts on a 10 second cooldown, whatever its table cooldown.
			this.coolTime = 10;
			this.coolRemain = coolTime;
			this.repCount = 0;
			this.repTime = 0;
			this.repRemain = 0;

			triggerImage.SetCoolProgress(1);
			triggerImage.SetCounter((GameState.abilityCounters) ? Mathf.CeilToInt(coolRemain) : 0);
		}

		//Update cooldown timer and repeated actions over time
		public void UpdateTime(float deltaTime)
		{
			if(coolRemain > 0)
			{
				coolRemain -= deltaTime;
				if(coolRemain <= 0) coolRemain = 0;
				triggerImage.SetCoolProgress(coolRemain / coolTime);
				triggerImage.SetCounter((GameState.abilityCounters) ? Mathf.CeilToInt(coolRemain) : 0);
			}

			if(repCount > 0)
			{
				repRemain -= deltaTime;
				if(repRemain <= 0)
				{
					// At most one repetition fires per frame; repRemain keeps the overshoot so the
					// schedule does not drift.
					--repCount;
					repRemain += repTime;
					bool lastAction = (repCount <= 0);
					RepeatAction(lastAction);
				}

				if(activeImage != null)
				{
					if(repCount > 0)
						activeImage.SetCounter((GameState.abilityCounters) ? Mathf.CeilToInt(repRemain + (repCount-1) * repTime) : 0);
					else
						activeImage.gameObject.SetActive(false);
				}
			}
		}

		//Activate ability effect and prepare cooldown timer for next trigger
		public void Trigger(AudioSource audioSource)
		{
			//Cannot trigger during cooldown
			if(stats == null || coolRemain > 0) return;

			repTime = stats.duration;
			// Only timed effects get the extra 2 seconds; instant abilities keep duration 0.
			if(repTime > 0 && GameState.isArtifactEquiped(ItemInfo.Type.LEGS))
				repTime += 2;		//Berserker Roar boots ability

			coolTime = stats.cooldown - GameStatistics.cooldownBonus;
			// The 3 second cut applies only while coolTime is above 3, so it never drops to zero
			// or below from this step.
			if(coolTime > 3 && GameState.isArtifactEquiped(ItemInfo.Type.BOOTS))
				coolTime -= 3;		//Swift Strikes boots ability
			coolRemain = coolTime;

			repRemain = repTime;
			// A plain timed effect repeats once, so RepeatAction fires once at expiry to undo the
			// effect.
			repCount = (repTime > 0) ? 1 : 0;

			PlayerController player = GameController.inst.player;
			switch(stats.type)
			{
				case AbilityInfo.AbilityType.SHIELD_SLAM:
					player.TryHit(true, stats.type, stats.val1);
					GameController.inst.enemy.SetStunState(EnemyController.StunState.STUNNED);
					break;
				case AbilityInfo.AbilityType.REINFORCE:
					GameState.abilReinforce = stats.val1;
					break;
				case AbilityInfo.AbilityType.BERSERKER:
					GameState.abilBerserker1 = stats.val1;
					GameState.abilBerserker2 = stats.val2;
					break;
				case AbilityInfo.AbilityType.ICE_NOVA:
					player.TryHit(true, stats.type, stats.val1);
					GameController.inst.enemy.SetStunState(EnemyController.StunState.FROZEN);
					break;
				case AbilityInfo.AbilityType.FIREBALL:
					player.TryHit(true, stats.type, stats.val1);
					break;
				case AbilityInfo.AbilityType.MAGE_ARMOR:
					GameState.abilMageArmor1 = stats.val1;
					GameState.abilMageArmor2 = stats.val2;
					break;
				case AbilityInfo.AbilityType.POISON:
					// Poison ticks twice per second. Example: duration 10 gives repCount 20 and,
					// after the division below, repTime 0.5.
					repCount = 2 * repTime;
					GameState.abilPoison = true;
					break;
				case AbilityInfo.AbilityType.FLURRY:
					// Flurry repeats val1 times per second. Example: val1 6, duration 10 gives 60
					// hits, 1/6 s apart.
					repCount = stats.val1 * repTime;
					GameState.abilFlurry = true;
					break;
				case AbilityInfo.AbilityType.EVASION:
					GameState.abilEvasion = stats.val1;
					break;
				case AbilityInfo.AbilityType.HOLY_SHOCK:
					player.TryHit(true, stats.type, stats.val1);
					break;
				case AbilityInfo.AbilityType.HEAL:
					// Heals val1 percent of max health, capped at the missing health; with full
					// health amt is 0 and nothing happens.
					long amt = (long)Mathf.Min(GameState.max_health * stats.val1 / 100f, GameState.max_health - GameState.health);
					if(amt > 0)
					{
						GameState.health += amt;
						player.UpdateHealthBar(amt, false);		//Do not allow overheal, just heal difference to full instead
					}
					// One heal tick per second of duration, each healing val2 percent.
					repCount = repTime;
					GameState.abilHeal = true;
					break;
				case AbilityInfo.AbilityType.DIVINE_SHIELD:
					GameState.abilDivineShield = Mathf.Max(GameState.abilDivineShield, stats.val1);		//Allow upgrading an active divine shield, but not downgrading
					break;
			}

			// Splits the total duration evenly across repCount ticks; a single repetition keeps
			// the full duration.
			if(repCount > 1 && repTime > 0)
			{
				//First repetition occurs at time of trigger, so divide time between remaining intervals only
				repTime /= repCount;
				repRemain = repTime;
			}

			if(activeImage != null)
			{
				activeImage.gameObject.SetActive(true);
				if(stats.type == AbilityInfo.AbilityType.DIVINE_SHIELD && GameState.abilityCounters)
					activeImage.SetCounter(stats.val1);
			}

			//Play sound effect
			AudioClip sound = AbilityInfo.GetSound(stats.type);
			audioSource.clip = sound;
			audioSource.volume = GameState.effectsVolume;
			audioSource.Play();
		}

		//Perform an action that takes place over time (afterimage)
		public void RepeatAction(bool lastAction)
		{
			PlayerController player = GameController.inst.player;
			switch(stats.type)
			{
				// For non-repeating effects this runs once at expiry and undoes what Trigger set.
				case AbilityInfo.AbilityType.SHIELD_SLAM:
					GameController.inst.enemy.SetStunState(EnemyController.StunState.FREE);
					break;
				case AbilityInfo.AbilityType.REINFORCE:
					GameState.abilReinforce = 0;
					break;
				case AbilityInfo.AbilityType.BERSERKER:
					GameState.abilBerserker1 = 0;
					GameState.abilBerserker2 = 0;
					break;
				case AbilityInfo.AbilityType.ICE_NOVA:
					GameController.inst.enemy.SetStunState(EnemyController.StunState.FREE);
					break;
				case AbilityInfo.AbilityType.MAGE_ARMOR:
					GameState.abilMageArmor1 = 0;
					GameState.abilMageArmor2 = 0;
					break;
				case AbilityInfo.AbilityType.POISON:
					player.TryHit(true, stats.type, stats.val1);
					if(lastAction)
						GameState.abilPoison = false;
					break;
				case AbilityInfo.AbilityType.FLURRY:
					// Each Flurry tick is a plain 100 percent hit; val1 only sets how many ticks
					// there are.
					player.TryHit(true, stats.type, 100);
					if(lastAction)
						GameState.abilFlurry = false;
					break;
				case AbilityInfo.AbilityType.EVASION:
					GameState.abilEvasion = 0;
					break;
				case AbilityInfo.AbilityType.HEAL:
					long amt = (long)Mathf.Min(GameState.max_health * stats.val2 / 100f, GameState.max_health - GameState.health);
					if(amt > 0)
					{
						GameState.health += amt;
						player.UpdateHealthBar(amt, false);		//Do not allow overheal, just heal difference to full instead
					}

					if(lastAction)
						GameState.abilHeal = false;
					break;
			}
		}
	}
}
