/*
 * Defines one achievement: the stat it tracks, the target it must reach and the reward it grants.
 * The target is stored as a string and parsed lazily into a big decimal. AchievementList writes
 * the latest stat reading into ProgressValue, and Unlockable and Progress compare that reading
 * with the target. InitUI and RefreshUI fill an AchievementItem row, and Apply folds the reward
 * into the static AchievementModifiers.
 */
using UnityEngine;
using System;
using IntXLib;

public class AchievementDef : MonoBehaviour
{
    [FlagsAttribute]
    public enum AchievementType
    {
        CLICK = 1 << 0,
        DPS = 1 << 1,
        GOLD = 1 << 2,
        LEVEL = 1 << 3,
        KILL = 1 << 4,
        WEAPON = 1 << 5,
        UPGRADE = 1 << 6,
        BOSS = 1 << 7,
        ASCENSION = 1 << 8,
        GOLD_GAINED = 1 << 9,
        GOLD_SPENT = 1 << 10,
        KILL_BOSS = 1 << 11
    };
    
    [FlagsAttribute]
    public enum AchievementScope
    {
        Session = 1,
        AllTime = 2
    };
    
    [FlagsAttribute]
    public enum RewardType
    {
        DPS_ALL = 1 << 0,
        CRIT_CHANCE = 1 << 1,
        CRIT_DAMAGE = 1 << 2,
        GOLD_PERCENT = 1 << 3,
        CLICK_DAMAGE = 1 << 4,
        STARTING_CLICK_DAMAGE = 1 << 5  
    };
    
	public int ID;
	
	public AchievementType Type;
	public AchievementScope Scope;
	
	public string Name;
	public string Description;
	
	public PackedSprite Icon;

    public string _Value;
	[NonSerialized]
	private IntXLib.DecimalX? _realValue;
	/// <summary>
	/// Parsed once from _Value and then cached. Null or empty text reads as 0, and unparsable text
	/// also becomes 0. Changes to _Value after the first read are not seen.
	/// </summary>
	public IntXLib.DecimalX Value
	{
	    get
	    {
	        if (!_realValue.HasValue)
	        {
	            try
	            {
	                _realValue = new IntXLib.DecimalX(string.IsNullOrEmpty(_Value) ? "0" : _Value);
	            }
	            catch
	            {
	                _realValue = 0;
	            }
	        }
	        return _realValue.Value;
	    }
	}
	/// <summary>
	/// Matched by switch cases, so only a single flag counts; a combined value gets empty reward
	/// text and no effect.
	/// </summary>
	public RewardType Reward;
	public float RewardValue;
	
	[HideInInspector]
	public AchievementItem UI;
	
	[HideInInspector]
	public IntXLib.DecimalX? ProgressValue;
	
	public bool Unlockable
	{
	    get
	    {
	        if (ProgressValue.HasValue && ProgressValue.Value >= Value) return true;
	        return false;
	    }
	}
	
	/// <summary>
	/// Fraction of the target reached, e.g. 25 of 100 gives 0.25; returns 0 when there is no
	/// reading or the reading exceeds the target.
	/// </summary>
	public double Progress
	{
	    get
	    {
	        if (ProgressValue.HasValue && Value >= ProgressValue.Value)
	        {
	            return (double)(ProgressValue.Value / Value);
	        }
	        return 0;
	    }
	}
	
	void Start ()
	{
	}
	
	/// <summary>
	/// AchievementList calls this only right after instantiating the row, since each call adds
	/// another icon copy. The row starts in its disabled look until RefreshUI checks ownership.
	/// </summary>
	public void InitUI()
	{
	    if (null == UI) return;
	    
	    if (null != UI.Name) UI.Name.Text = Name;
	    if (null != UI.Description) UI.Description.Text = Description;
	    
	    if (null != UI.Reward)
	    {
	        string rewardText = "Reward: " + GetRewardText();
	        if (UI.Reward.Text != rewardText) UI.Reward.Text = rewardText;
	    }
	    if (null != UI.Completion) UI.Completion.Text = string.Empty;
	    
	    if (null != UI.IconPlaceholder && null != Icon)
	    {
	        var iconObj = (PackedSprite)Instantiate(Icon);
	        if (iconObj != null)
	        {
	            iconObj.gameObject.transform.parent = UI.IconPlaceholder.gameObject.transform;
	            iconObj.gameObject.transform.localPosition = Vector3.zero;
	        }
	    }
	    
	    if (null != UI.DisabledState) UI.DisabledState.gameObject.SetActive(true);
	}
	
	public string GetRewardText()
	{
	    // Example: GOLD_PERCENT with RewardValue 5 gives "+5% Gold"; an unmatched Reward leaves
	    // the format empty, so the result is an empty string.
	    string text = string.Empty;
	    switch (Reward)
	    {
	        case RewardType.DPS_ALL:
	            text = "+{0}% Auto Damage";
	            break;
	        case RewardType.CRIT_CHANCE:
	            text = "+{0}% Crit Chance";
	            break;
	        case RewardType.CRIT_DAMAGE:
	            text = "+{0}% Crit Damage";
	            break;
	        case RewardType.GOLD_PERCENT:
	            text = "+{0}% Gold";
	            break;
	        case RewardType.CLICK_DAMAGE:
	            text = "+{0} Click Damage";
	            break;
	        case RewardType.STARTING_CLICK_DAMAGE:
	            text = "+{0} Starting Click Damage";
	            break;
	    }
        return string.Format(text, RewardValue);
	}
	
	public void RefreshUI()
	{
	    if (null == UI) return;
	    
	    bool unlocked = PlayerStateManager.Current.HasAchievement(ID);
	    if (null != UI.DisabledState) UI.DisabledState.gameObject.SetActive(!unlocked);
	    if (null != UI.Completion)
	    { 
	        // Owned achievements and ones with no reading yet hide the counter; the rest show
	        // reading over target in short form.
	        if (unlocked || !ProgressValue.HasValue)
	        {
	            UI.Completion.gameObject.SetActive(false);
	        }
	        else
	        {
	            UI.Completion.gameObject.SetActive(true);
	            UI.Completion.Text = string.Format("{0}/{1}", ProgressValue.Value.ToShortString(), Value.ToShortString());
	        }
	    }
	}
	
	/// <summary>
	/// Expects freshly reset modifiers, as ApplyAllAchievements provides; applying twice without a
	/// reset stacks the reward twice.
	/// </summary>
	public void Apply()
	{
	    switch (Reward)
	    {
	        case RewardType.DPS_ALL:
	            // Percent rewards multiply, so two +10% auto damage achievements give 1.1 × 1.1 =
	            // 1.21.
	            AchievementModifiers.DpsAll *= (1f + RewardValue * 0.01f);
	            break;
	        case RewardType.CRIT_CHANCE:
	            // Crit rewards add as fractions, so RewardValue 5 adds 0.05; the click rewards
	            // below add the raw value.
	            AchievementModifiers.CritChance += RewardValue * 0.01f;
	            break;
	        case RewardType.CRIT_DAMAGE:
	            AchievementModifiers.CritDamageModifier += RewardValue * 0.01f;
	            break;
	        case RewardType.GOLD_PERCENT:
	            AchievementModifiers.GoldPercent *= (1f + RewardValue * 0.01f);
	            break;
	        case RewardType.CLICK_DAMAGE:
	            AchievementModifiers.ClickDamage += RewardValue;
	            break;
	        case RewardType.STARTING_CLICK_DAMAGE:
	            AchievementModifiers.StartingClickDamage += RewardValue;
	            break;
	    }
	}
}
