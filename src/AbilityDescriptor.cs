/*
 * Drives one ability-upgrade entry. SetInfo stores the weapon and ability indices and fetches the
 * Weapon through a messenger query. A click then checks gold and weapon level before buying.
 * Ordinary abilities are bought at once, while an ASCEND ability first asks for confirmation and,
 * if accepted, buys and then broadcasts the ascend events. A purchase takes gold by broadcasting a
 * negative AddGold amount and marks the ability unlocked in the player state.
 */
using UnityEngine;

public class AbilityDescriptor : MonoBehaviour
{
    public PackedSprite CheckMark;
    public SpriteText LevelLock;
    public GameObject DisabledOverlay;
    
    public SpriteText Affect;
    public SpriteText Cost;
    
    int LocalWeaponID;
    int Ability;
    /// <summary>
    /// Assigned only through the ref argument of the GetWeaponByID broadcast, so SetInfo must run
    /// before either click handler uses it.
    /// </summary>
    Weapon WeaponByID;
    
    public void SetInfo(int WeaponID, int AbilityID)
    {
        LocalWeaponID = WeaponID;
        Ability = AbilityID;
        
        Messenger<int, Weapon>.BroadcastToAllListeners("GetWeaponByID", ref LocalWeaponID, ref WeaponByID);   
    }
    
    public void OnClickAbilityUpgrade()
    {
        IntXLib.DecimalX thisCost = WeaponByID.Abilities[Ability].GetCost(WeaponByID);
        PlayerState.WeaponState wstate = PlayerStateManager.Current.GetWeaponState(LocalWeaponID);
        // Both gates must pass; failing either one does nothing and shows no message.
        if(PlayerStateManager.Current.Gold >= thisCost && WeaponByID.Abilities[Ability].LevelMinimum <= wstate.Level)
        {
            if (WeaponByID.Abilities[Ability].AbilityType == Weapon.AbilityDescription.Type.ASCEND)
            {
                UIHelper.Instance.DisplayDialog(YesNoDialog.DialogType.YES_NO, "Are you sure?", "Chronoshifting will reset all of your weapons and progress and unlock any Epic War Marks that you have collected, giving you a +10% damage bonus per Epic War Mark.\n\nChronoshift when your progress has slowed down.", AcceptChronoshift, null);
            }
            else
            {
                UnlockAbility();
            }
        }
    }
    
    public void AcceptChronoshift()
    {
        UnlockAbility();
        Messenger.BroadcastToAllListeners("PreAscend");
        Messenger.BroadcastToAllListeners("Ascend");
    }

    /// <summary>
    /// Does not check gold or level itself and relies on the caller to have done so, as
    /// OnClickAbilityUpgrade does before both of its paths.
    /// </summary>
    public void UnlockAbility()
    {
        IntXLib.DecimalX thisCost = WeaponByID.Abilities[Ability].GetCost(WeaponByID);
        PlayerState.WeaponState wstate = PlayerStateManager.Current.GetWeaponState(LocalWeaponID);
       
        IntXLib.DecimalX deductCost = -thisCost;
        Messenger<IntXLib.DecimalX>.BroadcastToAllListeners("AddGold", ref deductCost);

        PlayerState.AbilityState ability = PlayerStateManager.Current.GetAbilityState(wstate, Ability);
        ability.Unlocked = 1;
        
        PlayerStateManager.Current.AddUpgrade();
        
        Messenger.BroadcastToAllListeners("AbilityPurchased");
        
        if (WeaponByID.Abilities[Ability].AbilityType == Weapon.AbilityDescription.Type.UNLOCKSPELL)
        {
            Messenger.BroadcastToAllListeners("SpellUnlocked");
        }
    }
}
