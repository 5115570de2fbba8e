using System.Collections.Generic;
using UnityEngine;

public class AbilityInfo : MonoBehaviour
{
    //List of all possible abilities
    public enum AbilityType
    {
        NONE = 0,
        SHIELD_SLAM = 1,
        REINFORCE = 2,
        BERSERKER = 3,
        ICE_NOVA = 4,
        FIREBALL = 5,
        MAGE_ARMOR = 6,
        POISON = 7,
        FLURRY = 8,
        EVASION = 9,
        HOLY_SHOCK = 10,
        HEAL = 11,
        DIVINE_SHIELD = 12
    };

    //Class for holding data about each specific ability
    public class Stats
    {
        public AbilityType type;    //Which ability this data is relevant to
        public int cooldown;        //Time in seconds before player may activate the ability again
        /// <summary>
        /// Seconds the effect lasts; 0 means an instant ability with no RepeatAction.
        /// </summary>
        public int duration;        //If the ability is an afterimage type, this is the time between repeats otherwise this is 0
        public int val1;            //A value used for many effects
        public int val2;            //A value used for some effects

        //Constructor takes all member variables in same order
        public Stats(AbilityType t, int cool, int dur, int v1, int v2)
        {
            this.type = t;
            this.cooldown = cool;
            this.duration = dur;
            this.val1 = v1;
            this.val2 = v2;
        }
    };

    //Helper array named after each ability for displaying to player
    public static string[] BASE_NAMES = new string[]{ "None", "Shield Slam", "Reinforce", "Berserker", "Ice Nova", "Fireball", "Mage Armor",
        "Poison", "Flurry", "Evasion", "Holy Shock", "Heal", "Divine Shield" };
    /// <summary>
    /// Indexed by abNum / 3, so columns 0-2, 3-5 and 6-8 of allStats map to Lesser, plain and
    /// Greater.
    /// </summary>
    private static string[] NAME_PREFIXES = new string[]{ "Lesser ", "", "Greater " };    //Use as prefix to other names to show how strong the ability is

    //Used to determine which abilities are unlocked by level
    //  Unlock the three lesser abilities at ranks 0, 4 and 12, then upgrade them at higher ranks
    public static int[] UNLOCK_RANKS = new int[]{ 0, 4, 12, 20, 28, 36, 36, 44, 44 };
    //Each class has access to three abilities named in BASE_NAMES
    //Create stats here for each class to determine cooldown, duration, and effect magnitude
    public static AbilityInfo.Stats[,] allStats = new AbilityInfo.Stats[4,9]{
        {   // Warrior
            new AbilityInfo.Stats( AbilityType.SHIELD_SLAM, 30, 3, 1200, 0 ), new AbilityInfo.Stats( AbilityType.REINFORCE, 50, 6, 30, 0 ), new AbilityInfo.Stats( AbilityType.BERSERKER, 85, 25, 40, 30 ),
            new AbilityInfo.Stats( AbilityType.SHIELD_SLAM, 25, 4, 1600, 0 ), new AbilityInfo.Stats( AbilityType.REINFORCE, 40, 8, 40, 0 ), new AbilityInfo.Stats( AbilityType.BERSERKER, 75, 30, 50, 25 ),
            new AbilityInfo.Stats( AbilityType.SHIELD_SLAM, 20, 6, 2200, 0 ), new AbilityInfo.Stats( AbilityType.REINFORCE, 30, 10, 50, 0 ), new AbilityInfo.Stats( AbilityType.BERSERKER, 60, 35, 60, 20 )
        },
        {   // Mage
            new AbilityInfo.Stats( AbilityType.ICE_NOVA, 35, 5, 900, 0 ), new AbilityInfo.Stats( AbilityType.FIREBALL, 30, 0, 1800, 0 ), new AbilityInfo.Stats( AbilityType.MAGE_ARMOR, 90, 30, 25, 10 ),
            new AbilityInfo.Stats( AbilityType.ICE_NOVA, 30, 6, 1200, 0 ), new AbilityInfo.Stats( AbilityType.FIREBALL, 25, 0, 2500, 0 ), new AbilityInfo.Stats( AbilityType.MAGE_ARMOR, 75, 35, 35, 20 ),
            new AbilityInfo.Stats( AbilityType.ICE_NOVA, 25, 8, 1800, 0 ), new AbilityInfo.Stats( AbilityType.FIREBALL, 20, 0, 3500, 0 ), new AbilityInfo.Stats( AbilityType.MAGE_ARMOR, 60, 40, 50, 25 )
        },
        {   // Rogue
            new AbilityInfo.Stats( AbilityType.POISON, 35, 10, 150, 0 ), new AbilityInfo.Stats( AbilityType.FLURRY, 60, 10, 6, 0 ), new AbilityInfo.Stats( AbilityType.EVASION, 60, 6, 50, 0 ),
            new AbilityInfo.Stats( AbilityType.POISON, 30, 15, 200, 0 ), new AbilityInfo.Stats( AbilityType.FLURRY, 50, 12, 8, 0 ), new AbilityInfo.Stats( AbilityType.EVASION, 50, 9, 60, 0 ),
            new AbilityInfo.Stats( AbilityType.POISON, 25, 20, 300, 0 ), new AbilityInfo.Stats( AbilityType.FLURRY, 40, 15, 12, 0 ), new AbilityInfo.Stats( AbilityType.EVASION, 40, 15, 75, 0 )
        },
        {   // Cleric
            new AbilityInfo.Stats( AbilityType.HOLY_SHOCK, 25, 0, 1500, 0 ), new AbilityInfo.Stats( AbilityType.HEAL, 35, 5, 50, 10 ), new AbilityInfo.Stats( AbilityType.DIVINE_SHIELD, 30, 0, 1, 0 ),
            new AbilityInfo.Stats( AbilityType.HOLY_SHOCK, 20, 0, 2000, 0 ), new AbilityInfo.Stats( AbilityType.HEAL, 30, 7, 50, 12 ), new AbilityInfo.Stats( AbilityType.DIVINE_SHIELD, 25, 0, 2, 0 ),
            new AbilityInfo.Stats( AbilityType.HOLY_SHOCK, 15, 0, 3000, 0 ), new AbilityInfo.Stats( AbilityType.HEAL, 25, 10, 50, 15 ), new AbilityInfo.Stats( AbilityType.DIVINE_SHIELD, 20, 0, 3, 0 )
        }
    };

	public static AbilityInfo inst = null;

	//Inspector referenced list of ability sprites (also used for stones) to display to player
	public Sprite[] abilitySprites;
	public AudioClip[] abilitySounds;



	//Singleton design allows access from anywhere through inst variable
	void Awake()
    {
        inst = this;
    }

    //Get the specific stats for any ability (arbitrarily prodded with a rank since stats do not matter before unlocking)
    public static Stats GetStats(GameState.PlayerClass pc, int abNum)
    {
        // Any class value outside the four rows, other than NONE, gives an out of range index.
        int classId = (pc == GameState.PlayerClass.NONE) ? 0 : (int)pc - 1;   //Treat NONE the same as WARRIOR
        return allStats[classId, abNum];
    }

    //Get the name for any ability as it appears to the player (arbitrarily prodded with a rank since names do not matter before unlocking)
    public static string GetName(GameState.PlayerClass pc, int abNum)
    {
        Stats stats = GetStats(pc, abNum);
        return NAME_PREFIXES[abNum / 3] + BASE_NAMES[(int)stats.type];
    }

    //Get the sprite for any particular ability based on the stats (used for specific class ability)
    public static Sprite GetSprite(GameState.PlayerClass pc, int abNum)
    {
        Stats stats = GetStats(pc, abNum);
        // Sprites are stored from SHIELD_SLAM onward, so index is type minus 1; NONE falls back to
        // the first sprite.
        return inst.abilitySprites[Mathf.Max((int)stats.type - 1, 0)];      //One less because there is no effect for AbilityType.NONE
    }

    //Get the sprite for any particular ability (used for stones)
    public static Sprite GetSprite(AbilityType type)
    {
        return inst.abilitySprites[Mathf.Max((int)type - 1, 0)];      //One less because there is no effect for AbilityType.NONE
    }

    //Get the sound for any particular ability
    public static AudioClip GetSound(AbilityType type)
    {
        // abilitySounds must follow the same type-minus-1 order as abilitySprites.
        return inst.abilitySounds[Mathf.Max((int)type - 1, 0)];      //One less because there is no effect for AbilityType.NONE
    }

    //Get the description text for a particular ability used when selecting an ability (arbitrarily prodded with a rank)
    public static string GetDesc(GameState.PlayerClass pc, int abNum)
    {
        Stats stats = GetStats(pc, abNum);

        switch(stats.type)
        {
            case AbilityType.SHIELD_SLAM:   return "Deal " + stats.val1 + "% damage and stun";
            case AbilityType.REINFORCE:     return "Reduce damage taken by " + stats.val1 + "%";
            case AbilityType.BERSERKER:     return "Increase damage +" + stats.val1 + "%, but +" + stats.val2 + "% damage taken";
            case AbilityType.ICE_NOVA:      return "Deal " + stats.val1 + "% damage and freeze";
            case AbilityType.FIREBALL:      return "Deal " + stats.val1 + "% damage";
            case AbilityType.MAGE_ARMOR:    return "Increase damage +" + stats.val1 + "% and reduce damage taken by " + stats.val2 + "%";
            // Matches the two ticks per second that Poison uses in AbilityController.
            case AbilityType.POISON:        return "Deal " + stats.val1 + "% damage every 0.5 seconds";
            case AbilityType.FLURRY:        return "Do " + stats.val1 + " auto attacks per second";
            case AbilityType.EVASION:       return stats.val1 + "% chance of evading incoming attacks";
            case AbilityType.HOLY_SHOCK:    return "Deal " + stats.val1 + "% damage";
            case AbilityType.HEAL:          return "Heal " + stats.val1 + "% max health and then " + stats.val2 + "% per second";
            case AbilityType.DIVINE_SHIELD: return "Absorb " + stats.val1 + " incoming attack" + ((stats.val1 > 1) ? "s" : "");
        }

        // Reached only for NONE or an unlisted type.
        return "Unknown";
    }
}
