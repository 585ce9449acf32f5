using UnityEngine;
using IntXLib;
using System.Linq;

public class Weapon : MonoBehaviour
{
	public int ID;
	public string Name;
	public GameObject Graphic;
	public string Lore;
	public string _BaseCost;
	public string _BaseDPS;
	public int ClickDamage;	//If this weap is a mastery weapon, then this value will be the number to multiple and add to normally calculated attack power.  Acts as the only weapn damage in that case (no auto).  Set to 0 for normal weapons.
	
	public AbilityDescription[] Abilities;
	
	[HideInInspector]
	public WeaponDescription UI;
	
	protected float DpsModifier = 1.0f;
	
	
	protected DecimalX? ActualBaseCost;
	public DecimalX BaseCost {
		get {
			if (!ActualBaseCost.HasValue) {
				ActualBaseCost = new DecimalX(!string.IsNullOrEmpty(_BaseCost) ? _BaseCost : "0");
			}
			return ActualBaseCost.Value;
		}
	}
	
	protected DecimalX? ActualBaseDPS;
	public DecimalX BaseDPS {
		get {
			if (!ActualBaseDPS.HasValue) {
				ActualBaseDPS = new DecimalX(!string.IsNullOrEmpty(_BaseDPS) ? _BaseDPS : "0");
			}
			return ActualBaseDPS.Value;
		}
	}
	
	
	public void Awake()
	{
		ResetModifiers();
	}
	
	public void ResetModifiers()
	{
		DpsModifier = 1.0f;
	}
	
	public void IncreaseDpsModifier(float increase)
	{
		DpsModifier *= increase;
	}

	public DecimalX GetCurrentDPS(int level)
	{
		if (ClickDamage > 0)	//Special case: this is a Mastery weapon!  Guide is a mix of click power and normal DPS so disable attack dps and set its own click power.
		{
			return 0;
		}

		int quads, decs;
		GetQuadAndDecBonuses(level, out quads, out decs);
		var power = (BaseDPS * level * DpsModifier * WeaponModifiers.AbilityDpsAll * Formulas.GetEpicWarMarkBonusDamage() * AchievementModifiers.DpsAll * Mathf.Pow(10, decs) * Mathf.Pow(4f, quads) * Mathf.Pow(1.5f, PlayerStateManager.Current.GetWeaponState(ID).TimesForged));
		return DecimalX.Round(power, 0);
	}
	
	
	public DecimalX GetCurrentClickDamage(int level)
	{
		if (ClickDamage <= 0)	//This is only for Mastery weapons
		{
			return 0;
		}
		
		return DecimalX.Ceiling((ClickDamage * level + AchievementModifiers.ClickDamage) * WeaponModifiers.ClickPercent * Formulas.GetEpicWarMarkBonusDamage());
	}

	protected void GetQuadAndDecBonuses(int level, out int quads, out int decs)
	{
		quads = Mathf.Max(0, (level-175) / 25);	//175 = time to hit Bronze Dec 1 + 25 for this to matter at all.  
		decs = quads / 25;
		quads = quads - decs;	//Since decs are quads*25, you'd get 25 quads AND 25 decs at 2775, but since its base multiplier is 10^2 * 4^25 I only want to use the dec multiplier at that point.  Then the next time we hit 4^26, we are at 10^2 * 4^26
	}
	
	public string GetAffectText(int AbilityID) {
		var retVal = string.Empty;
		switch (Abilities[AbilityID].AbilityType) {
		case AbilityDescription.Type.DPSSELF:
			retVal = "Auto Dmg +" + Abilities[AbilityID].Value + "%";
			break;
		case AbilityDescription.Type.DPSALL:
			retVal = "All Auto +" + Abilities[AbilityID].Value + "%";
			break;
		case AbilityDescription.Type.CRITCHANCE:
			retVal = "Crit % +" + Abilities[AbilityID].Value + "%";
			break;
		case AbilityDescription.Type.CRITDAMAGE:
			retVal = "Crit Dmg +" + Abilities[AbilityID].Value + "x";
			break;
		case AbilityDescription.Type.CLICKPERCENT:
			retVal = "Attack +" + Abilities[AbilityID].Value + "%";
			break;
		case AbilityDescription.Type.CLICKDPSMOD:
			retVal = "Attack +" + Abilities[AbilityID].Value + "% of Auto";
			break;
		case AbilityDescription.Type.ASCEND:
			retVal = "Chronoshift";
			break;
		case AbilityDescription.Type.GOLDPERCENT:
			retVal = "Gold +" + Abilities[AbilityID].Value + "%";
			break;
		case AbilityDescription.Type.UNLOCKSPELL:
			retVal = "Spell: ";
			int spellID = (int)Abilities[AbilityID].Value;
			Spell spell = null;
			Messenger<int, Spell>.BroadcastToAllListeners("GetSpell", ref spellID, ref spell);
			if(null != spell)
			{
				retVal += spell._Name;
			}
			break;
		default:
			break;
		}
		
		return retVal;
	}

	
	[System.Serializable]
	public class AbilityDescription {
		
		public enum Type {
			DPSSELF,
			DPSALL,
			CRITCHANCE,
			CRITDAMAGE,
			
			CLICKPERCENT,
			CLICKDPSMOD,
			
			ASCEND,
			GOLDPERCENT,
			UNLOCKSPELL,
		};
		
		public string Name;
		public int LevelMinimum;
		public PackedSprite Icon;
		public Type AbilityType;
		public float Value;
		
		protected DecimalX? _FinalCost;
		public DecimalX GetCost(Weapon weap) {
			if (!_FinalCost.HasValue) {
				_FinalCost = Formulas.GetAbilityCost(weap.BaseCost, LevelMinimum);
				if (weap.ClickDamage > 0) {	//Mult cost by 2 because this is a mastery weapon
					_FinalCost *= 2;
				}
			}
			return _FinalCost.Value;
		}
		
		public void Apply(Weapon weap) {
			switch (AbilityType) {
			case Type.DPSSELF:
				if (null != weap) {
					weap.IncreaseDpsModifier(1.0f + Value * 0.01f);
				}
				break;
			case Type.DPSALL:
				WeaponModifiers.AbilityDpsAll *= 1.0f + Value * 0.01f;
				break;
			case Type.CRITCHANCE:
				WeaponModifiers.CritChance += Value * 0.01f;
				break;
			case Type.CRITDAMAGE:
				WeaponModifiers.CritDamageModifier += Value * 0.01f;
				break;
			case Type.CLICKPERCENT:
				WeaponModifiers.ClickPercent *= 1.0f + Value * 0.01f;
				break;
			case Type.CLICKDPSMOD:
				WeaponModifiers.ClickDpsModifier += Value * 0.01f;
				break;
			case Type.ASCEND:
				break;
			case Type.GOLDPERCENT:
				WeaponModifiers.GoldPercent *= 1.0f + Value * 0.01f;
				break;
			case Type.UNLOCKSPELL:
				break;
			default:
				break;
			}
		}
	}
}
