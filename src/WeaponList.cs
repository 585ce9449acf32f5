/*
 * Holds the weapon definitions, builds their rows in a scroll list, and answers message queries
 * about weapons using sums over the player state. Start stores the static Instance, reapplies
 * every unlocked ability, then rebuilds the list. A player state change runs the same sequence,
 * adding gold only appends rows that can now be shown, and an ability purchase only reapplies
 * abilities. Ability effects are always rebuilt from a reset: WeaponModifiers and each weapon's
 * modifiers are cleared first, and UpdateDPS is broadcast at the end. Query handlers write their
 * answer into the ref argument.
 */
using UnityEngine;
using IntXLib;

public class WeaponList : MonoBehaviour
{
	public Weapon[]			List;							// the weapons
	public WeaponDescription WeaponTemplate;				// template for the weapons
	public UIScrollList		WeaponScrollList;				// parent for all the weapons to show up in

	/// <summary>
	/// Matched against Weapon.ID, not an array index; that weapon's row is
	/// SpecialClickWeaponTemplate itself rather than a new instance, and ClearList never destroys
	/// it.
	/// </summary>
	public int				SpecialClickWeapon;				// weapon to use for click damage
	public WeaponDescription	SpecialClickWeaponTemplate;	// the template used for the click weapon

    public UIPanelManager   WeaponPopupPanelManager;		// needed to queue in the show of the weapon's popup info
	
	public GameObject NewIcon;								// put indicator here
	public GameObject[]	FirstTimeWeaponIndicators;

	/// <summary>
	/// Assigned in Start, so it is null until this component's Start has run.
	/// </summary>
	public static WeaponList	Instance;
	[HideInInspector]
    public 	bool				IsMenuOpen;                // when we open the weapon menu, we update the show of the weapon descriptions

    /// <summary>
    /// Gates UpdateFirstTimeWeaponState; it turns false once the special click weapon has a level,
    /// and OnPlayerStateChange turns it back on when the state looks like a fresh start.
    /// </summary>
    protected bool              NeedToCheckFirstTimeWeapon = true;
	
		// hook into messaging
	public void OnEnable()
	{
		// Each listener is registered against this gameObject, and OnDisable must remove every one
		// with the same type arguments and message name.
		Messenger<int, Weapon>.AddListener(gameObject, "GetWeaponByID", onGetWeaponByID);
		Messenger<DecimalX>.AddListener(gameObject, "GetTotalDPS", onGetTotalDPS);
        Messenger<DecimalX>.AddListener(gameObject, "GetTotalClickDamage", onGetTotalClickDamage);

		Messenger.AddListener(gameObject, "PlayerStateChange", OnPlayerStateChange);
		Messenger.AddListener(gameObject, "AbilityPurchased", OnAbilityPurchased);

        Messenger<UIPanelManager>.AddListener(gameObject, "GetWeaponPopupPanelManager", OnGetWeaponPopupPanelManager);
								
		Messenger<int>.AddListener(gameObject, "GetTotalWeaponLevels", onGetTotalWeaponLevels);
		Messenger<int>.AddListener(gameObject, "GetTotalWeaponAbilityLevels", onGetTotalWeaponAbilityLevels);

        Messenger<int>.AddListener(gameObject, "GetStrongestWeapon", onGetStrongestWeapon);
		
		Messenger<DecimalX>.AddListener(gameObject, "AddGold", OnAddGold);
		Messenger<int>.AddListener(gameObject, "WeaponUnlock", OnWeaponUnlock);
		
		Messenger<int>.AddListener(gameObject, "GetSpecialWeaponID", onGetSpecialWeaponID);
	}
	
	public void OnDisable()
	{
		Messenger<int, Weapon>.RemoveListener(gameObject, "GetWeaponByID", onGetWeaponByID);
		Messenger<DecimalX>.RemoveListener(gameObject, "GetTotalDPS", onGetTotalDPS);
        Messenger<DecimalX>.RemoveListener(gameObject, "GetTotalClickDamage", onGetTotalClickDamage);

		Messenger.RemoveListener(gameObject, "PlayerStateChange", OnPlayerStateChange);
		Messenger.RemoveListener(gameObject, "AbilityPurchased", OnAbilityPurchased);

        Messenger<UIPanelManager>.RemoveListener(gameObject, "GetWeaponPopupPanelManager", OnGetWeaponPopupPanelManager);

		Messenger<int>.RemoveListener(gameObject, "GetTotalWeaponLevels", onGetTotalWeaponLevels);
		Messenger<int>.RemoveListener(gameObject, "GetTotalWeaponAbilityLevels", onGetTotalWeaponAbilityLevels);

        Messenger<int>.RemoveListener(gameObject, "GetStrongestWeapon", onGetStrongestWeapon);
		
		Messenger<DecimalX>.RemoveListener(gameObject, "AddGold", OnAddGold);		
		Messenger<int>.RemoveListener(gameObject, "WeaponUnlock", OnWeaponUnlock);
		
		Messenger<int>.RemoveListener(gameObject, "GetSpecialWeaponID", onGetSpecialWeaponID);
	}
	
	void Start()
	{
		Instance = this;
        ApplyAllAbilities();
        
    	if( null != WeaponScrollList )
    	{
    		// Passing clearList as true destroys any rows built earlier, so the list is rebuilt
    		// from the current state.
    		RefreshUI(false, true);
		}
    	
		UpdateNewState();

		UpdateFirstTimeWeaponState();
	}
	
	public void onGetSpecialWeaponID( ref int Special )
	{
		Special = SpecialClickWeapon;
	}

    // manual apply, as oppose to via messages as before
    // the resulting dps for each weapon gets combined at the end
    void ApplyAllAbilities()
    {
        // Reset all the weapon states
        WeaponModifiers.Reset();

        // Reset all the weapon modifiers
		// Loop through all the weapons
        for (int i = 0; i < List.Length; i++)
        {
            // Every weapon is reset before the ownership check, so a weapon that is no longer
            // owned also drops any earlier ability effects.
            List[i].ResetModifiers();
            
            // get the state
            PlayerState.WeaponState WeaponState = PlayerStateManager.Current.GetWeaponState(List[i].ID);

            // if not bought, don't bother applying any modifies
            if (WeaponState == null || WeaponState.Level <= 0)
                continue;
                
            // loop through all the weapons abilities
            for (int a = 0; a < List[i].Abilities.Length; a++)
            {
                // Ability states are looked up by index within the weapon state; only owned
                // weapons reach here, and only abilities with Unlocked above zero are applied.
                PlayerState.AbilityState AbilityState = PlayerStateManager.Current.GetAbilityState(WeaponState, a);

                // if ability doesn't need purchasing, ignore it
                if (AbilityState == null || AbilityState.Unlocked <= 0)
                    continue;
                
                List[i].Abilities[a].Apply(List[i]);
            }
        }
        
        // let them know that the DPS total needs to be updated
        Messenger.BroadcastToAllListeners("UpdateDPS");
    }
    
    public void OnGetWeaponPopupPanelManager(ref UIPanelManager WeaponsPopupPanel)
    {
        WeaponsPopupPanel = WeaponPopupPanelManager;
    }
	
	public void OnPlayerStateChange()
	{
        ApplyAllAbilities();
		RefreshUI(false, true);
		UpdateNewState();
        
        // Treats max level at most 1, no ascensions and zero gold as a new game, so the first-time
        // click indicator is checked again.
        if (PlayerStateManager.Current.AllTimeStats.MaxLevel <= 1 && PlayerStateManager.Current.AllTimeStats.Ascensions == 0 && PlayerStateManager.Current.Gold == new DecimalX(0))
        {
            NeedToCheckFirstTimeWeapon = true;
        }
		UpdateFirstTimeWeaponState();
	}
	
	/// <summary>
	/// flagNewItems marks each weapon whose row is created during this call as new. Without
	/// clearList, existing rows only refresh their overlays and missing rows are appended.
	/// </summary>
	void RefreshUI(bool flagNewItems = false, bool clearList = false)
	{
		if( null != WeaponScrollList && null != WeaponTemplate )
		{
			if(clearList)
				ClearList();
			
			// started makes sure EndBatch runs only after a matching BeginBatch; doneWithFromGold
			// stops creating rows after the first weapon that fails the test, so visible rows stay
			// contiguous in List order.
			bool started = false;
			bool doneWithFromGold = false;
					
			// loop through all the weapons that need display
			// and instantiate new ones or just update them
			for( int i = 0; i < List.Length; i++)
			{
				if( List[i].UI == null )
				{
					if(List[i].ID != SpecialClickWeapon)
					{
						if(doneWithFromGold)
							continue;
						
						PlayerState.WeaponState CurrentWeaponState = PlayerStateManager.Current.GetWeaponState(List[i].ID);
						PlayerState.WeaponState PreviousWeaponState = i > 0 ? PlayerStateManager.Current.GetWeaponState(List[i - 1].ID) : CurrentWeaponState;
						// A row appears for the first weapon, for an owned weapon, for a weapon
						// that follows an owned one, or when gold covers one level of the previous
						// weapon at its BaseCost. Example: with weapons 1 and 2 both unowned,
						// weapon 3 appears only if gold is at least weapon 2's one-level cost. The
						// i == 0 check short-circuits before List[i - 1] is read.
						if( 0 == i || CurrentWeaponState.Level > 0 || PreviousWeaponState.Level > 0 || Formulas.GetNextWeaponLevelCost(List[i - 1].BaseCost, 1) <= PlayerStateManager.Current.Gold)
						{
							List[i].UI = (WeaponDescription)Instantiate(WeaponTemplate);
							if( null != List[i].UI )
							{
								if( flagNewItems )
									PlayerStateManager.Current.FlagNewWeapon( List[i].ID );
								
								List[i].UI.SetID( List[i].ID );
								List[i].UI.UpdateTemplate();
								
								// we don't want to start the batching process until we know we need a batch.
								if(false == started)
								{
									WeaponScrollList.BeginBatch();
									started = true;
								}
								// The row needs a UIListItemContainer whose children are scanned
								// before the scroll list receives it.
								UIListItemContainer container = List[i].UI.gameObject.GetComponent<UIListItemContainer>();
								if( null == container )
								{
									container = List[i].UI.gameObject.AddComponent<UIListItemContainer>();
								}
								container.ScanChildren();								
								
								WeaponScrollList.AddItem(List[i].UI.gameObject);
							}
						}
						else
							doneWithFromGold = true;
					}
					else // Special Click Weapon
					{
						if(null != SpecialClickWeaponTemplate)
						{
							// The scene object is used directly and is not added to
							// WeaponScrollList here.
							List[i].UI = SpecialClickWeaponTemplate;
							List[i].UI.SetID( List[i].ID);
							List[i].UI.UpdateTemplate();
						}					
					}
				}
				else
				{
					// Rows that already exist are not rebuilt; only their disable overlays are
					// refreshed.
					List[i].UI.UpdateDisableOverlays();
				}
			}
			
			if(true == started)
			{
				WeaponScrollList.EndBatch();
				// After the batch closes, children are rescanned upward from the list, and the
				// new-weapon icon is updated because rows created here may have been flagged.
				Utilities.ScanChildrenUpward(WeaponScrollList.transform);
				UpdateNewState();
			}
		}

	}

	public void ClearList()
	{
		// Only called from RefreshUI after WeaponScrollList has been checked. Nulling UI makes the
		// next RefreshUI instantiate the rows again.
		WeaponScrollList.ClearList(false);
		for( int i = 0; i < List.Length; i++)
		{
			if( List[i].UI != null && List[i].ID != SpecialClickWeapon )
			{
				Destroy(List[i].UI.gameObject);
				List[i].UI = null;
			}
		}
	}
	
	private void onGetWeaponByID(ref int ID, ref Weapon WeaponFromID)
	{
		// The first matching ID wins; with no match the ref argument is left as the caller passed
		// it.
		for( int i = 0; i < List.Length; i++)
		{
			if(List[i].ID == ID)
			{
				WeaponFromID = List[i];
				return;
			}
		}
	}
	
	private void onGetTotalDPS(ref DecimalX TotalDPS)
	{
		// Sums over every weapon at its stored level with no ownership filter, so GetCurrentDPS
		// decides what a level of zero contributes.
		TotalDPS = 0;
		for( int i = 0; i < List.Length; i++)
		{
			PlayerState.WeaponState WeaponState = PlayerStateManager.Current.GetWeaponState(List[i].ID);
			TotalDPS += List[i].GetCurrentDPS(WeaponState.Level);

		}
	}
    
    private void onGetTotalClickDamage(ref DecimalX TotalClickDamage)
	{
		TotalClickDamage = 0;
		for( int i = 0; i < List.Length; i++)
		{
			PlayerState.WeaponState WeaponState = PlayerStateManager.Current.GetWeaponState(List[i].ID);
			TotalClickDamage += List[i].GetCurrentClickDamage(WeaponState.Level);
		}
	}
	
	void OnAbilityPurchased()
	{	
        // Only modifiers are rebuilt here; the list rows are not refreshed.
        ApplyAllAbilities();
	}
	
	public void onGetTotalWeaponLevels(ref int TotalLevels)
	{
		TotalLevels = 0;
		for( int i = 0; i < List.Length; i++)
		{
            PlayerState.WeaponState WeaponState = PlayerStateManager.Current.GetWeaponState(List[i].ID);
			TotalLevels += WeaponState.Level;
		}	
	}
	
	public void onGetTotalWeaponAbilityLevels(ref int TotalAbilityLevels)
	{
		TotalAbilityLevels = 0;
		for( int i = 0; i < List.Length; i++)
		{
            PlayerState.WeaponState WeaponState = PlayerStateManager.Current.GetWeaponState(List[i].ID);
        	// Adds up the Unlocked value of every stored ability state; a weapon with no ability
        	// dictionary adds nothing.
        	if(null != WeaponState.Abilities)
			{
				foreach(PlayerState.AbilityState AbilityState in WeaponState.Abilities.Values)
				{
					TotalAbilityLevels += AbilityState.Unlocked;
				}
					
			}
		}		
		
	}

    public void onGetStrongestWeapon(ref int StrongestWeapon)
    {
        // Returns an ID rather than an index. The strict comparison keeps the earlier weapon on
        // ties, and if no weapon has DPS above zero the result stays 0. Example: DPS values 5, 8,
        // 8 give the ID of the second weapon.
        StrongestWeapon = 0;
        DecimalX HighestDPS = 0;
        for (int i = 0; i < List.Length; i++)
        {
            PlayerState.WeaponState WeaponState = PlayerStateManager.Current.GetWeaponState(List[i].ID);
            if (List[i].GetCurrentDPS(WeaponState.Level) > HighestDPS)
            {
                StrongestWeapon = List[i].ID;
                HighestDPS = List[i].GetCurrentDPS(WeaponState.Level);
            }
        }
    }
	
	public void OnAddGold(ref DecimalX Amount)
	{
		// Amount is not read; gold only changes which rows qualify, and rows created here are
		// flagged as new.
		RefreshUI(true);
		
		UpdateFirstTimeWeaponState();
	}
	
	public void OnWeaponUnlock(ref int WeaponID)
	{
		// Only unlocking the special click weapon affects the first-time indicators.
		if( WeaponID == SpecialClickWeapon)
		{
			UpdateFirstTimeWeaponState();
		}
	}
		
	// determine the opened state and need to refresh
	public void MenuOpened( bool opened )
	{
		// Refreshes overlays and appends any newly qualifying rows, without flagging them or
		// clearing the list.
		IsMenuOpen = opened;
		RefreshUI();
		UpdateNewState();
	}
	
	public void UpdateNewState()
	{
		if( null != NewIcon )
		{
			NewIcon.SetActive(PlayerStateManager.Current.AnyNewWeapons());
		}
	}
	
	public void UpdateFirstTimeWeaponState()
	{
		// If the special weapon isn't bought at all, flash the click indicator
		if(null != SpecialClickWeaponTemplate && true == NeedToCheckFirstTimeWeapon)
		{
			// On the call that first finds the weapon owned, OverlayOn stays false, so the
			// indicators are switched off once before the flag stops further checks. While it is
			// unowned, they show only when gold covers its first level.
			bool OverlayOn = false;
			PlayerState.WeaponState WeaponState = PlayerStateManager.Current.GetWeaponState(SpecialClickWeapon);
			if(WeaponState.Level > 0)
            {
                NeedToCheckFirstTimeWeapon = false;
            }
			else
			{
				OverlayOn = PlayerStateManager.Current.Gold >= Formulas.GetNextClickMasterLevelCost( 0);
			}
			
			for(int i=0; i < FirstTimeWeaponIndicators.Length; i++)
			{
				if(null != FirstTimeWeaponIndicators[i])
				{
					FirstTimeWeaponIndicators[i].SetActive(OverlayOn);
				}				
			}
		}
	}
}
