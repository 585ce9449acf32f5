/*
 * Drives one weapon's row in the weapon list. UpdateTemplate looks up the weapon and its saved
 * state by WeaponID, then writes level, damage, cost, ability buttons, mastery icons and forge
 * count into the row's texts and objects. It ends with UpdateDisableOverlays, which greys out what
 * the player cannot afford. Messenger events for state changes, ability purchases, gold and
 * forging trigger refreshes; while the row is inactive the request is only flagged, then replayed
 * by a zero-delay Invoke in OnEnable.
 */
using UnityEngine;
using IntXLib;
using System.Linq;

public class WeaponDescription : MonoBehaviour
{
	public SpriteText CurrentDPS;
	public UIBtnChangePanel WeaponButton;
	public UIButton Upgrade;
	public UIButton[] Ability;
	public SpriteText CurrentLevel;
	public SpriteText WeaponName;
	public SpriteText UpgradeCost;
	public SpriteText UpgradeDPS;
	
	public GameObject DisabledOverlay;
	
	public PackedSprite[] MasteryIcon;
	public GameObject NewIcon;
	
	public GameObject ForgeButton;
	public SpriteText ForgeText;

	/// <summary>
	/// Set through SetID; every messenger lookup and player-state query here keys on it, so it must
	/// be set before UpdateTemplate runs.
	/// </summary>
	private int WeaponID;
	
	/// <summary>
	/// WeaponByID and State are both filled by UpdateTemplate; UpdateDisableOverlays, the purchase
	/// methods and GetNextWeaponLevelCostSum read them, so they depend on UpdateTemplate having run
	/// at least once.
	/// </summary>
	private Weapon WeaponByID;
	private GameObject WeaponGraphic;
	
	private PlayerState.WeaponState State;
	/// <summary>
	/// Parallel to Ability: slot i holds the icon instantiated for button i, so each icon is
	/// created at most once.
	/// </summary>
	private PackedSprite[] AbilityGraphic;
	
	private UIPanelManager WeaponListPanelManager;
	
	/// <summary>
	/// Cost of the next upgrade step (GetNumLevelsToUpgrade levels), recomputed only in
	/// UpdateTemplate; UpdateDisableOverlays compares gold against this cached value instead of
	/// recomputing it.
	/// </summary>
	private DecimalX NextWeaponLevelCost = 0;	//Cached value
	
	/// <summary>
	/// These flags are set when a refresh is requested while the row is inactive in the hierarchy;
	/// OnEnable consumes and clears both.
	/// </summary>
	private bool m_NeedUpdateTemplate = false;
	private bool m_NeedUpdateDisableOverlays = false;
	
	public void Awake()
	{
		// Sized to match Ability so that index i in both arrays refers to the same button.
		AbilityGraphic = new PackedSprite[Ability.Length];
		
		Messenger<UIPanelManager>.BroadcastToAllListeners("GetWeaponPopupPanelManager", ref WeaponListPanelManager);
		
		if (WeaponButton != null)
		{
			WeaponButton.panelManager = WeaponListPanelManager;
		}
		// Each subscription here is removed in OnDestroy with the same gameObject and handler.
		Messenger.AddListener(gameObject, "AbilityPurchased", OnAbilityPurchased);
		Messenger.AddListener(gameObject, "PlayerStateChange", OnPlayerStateChange);
		Messenger<DecimalX>.AddListener(gameObject, "AddGold", OnAddGold);
		Messenger.AddListener(gameObject, "ForgeStatusChanged", OnForgeStatusChanged);
	}
	
	public void OnDestroy()
	{
		Messenger.RemoveListener(gameObject, "AbilityPurchased", OnAbilityPurchased);
		Messenger.RemoveListener(gameObject, "PlayerStateChange", OnPlayerStateChange);
		Messenger<DecimalX>.RemoveListener(gameObject, "AddGold", OnAddGold);
		Messenger.RemoveListener(gameObject, "ForgeStatusChanged", OnForgeStatusChanged);
	}
	
	protected bool m_Enabled = false;
	public void OnEnable()
	{
		// Paired with OnDisable so that repeated enable callbacks do the work only once per enable
		// cycle.
		if (m_Enabled)
		{
			return;
		}
		
		m_Enabled = true;
		
		// Showing the row while the weapon menu is open counts as viewing the weapon, so its new
		// flag is cleared.
		if (null != WeaponList.Instance && WeaponList.Instance.IsMenuOpen && PlayerStateManager.Current != null)
		{
			PlayerStateManager.Current.UnflagNewWeapon(WeaponID);
		}
		
		// A template refresh already ends with UpdateDisableOverlays, so the overlay-only pass is
		// scheduled only when no full refresh is pending; Invoke with zero delay runs it on a
		// later update instead of inside OnEnable.
		if (m_NeedUpdateTemplate)
		{
			Invoke("UpdateTemplate", 0.0f);
		}
		else if (m_NeedUpdateDisableOverlays)
		{
			Invoke("UpdateDisableOverlays", 0.0f);
		}
		m_NeedUpdateTemplate = m_NeedUpdateDisableOverlays = false;
	}
	public void OnDisable()
	{
		if (!m_Enabled)
		{
			return;
		}
		
		m_Enabled = false;
	}
	
	public void SetID(int id)
	{
		WeaponID = id;
	}
	
	public void UpdateTemplate()
	{
		Messenger<int, Weapon>.BroadcastToAllListeners("GetWeaponByID", ref WeaponID, ref WeaponByID);
		// WeaponByID and State must be assigned before the cost line, because
		// GetNumLevelsToUpgrade and GetNextWeaponLevelCostSum read both.
		State = PlayerStateManager.Current.GetWeaponState(WeaponID);
		NextWeaponLevelCost = GetNextWeaponLevelCostSum(GetNumLevelsToUpgrade());
		
		if (null != WeaponName && WeaponName.Text != WeaponByID.Name)
		{
			WeaponName.Text = WeaponByID.Name;
		}
		
		
		if (null != CurrentLevel)
		{
			var str = string.Empty;
			// From level 200, normal weapons show a mastery tier instead of a plain level, with
			// quads counting 25-level steps. Example: level 200 gives 1, Bronze Level 1; level 825
			// gives 26, Silver Level 1; level 2075 gives 76, Platinum Level 1.
			if (WeaponByID.ClickDamage <= 0 && State.Level >= 200)
			{	
				var quads = (State.Level - 175) / 25;
				if (quads > 75)
				{
					str = "[#D7FFFF]Platinum Level " + (quads-75);
				}
				else if (quads > 50)
				{
					str = "[#FFE300]Gold Level " + (quads-50);
				}
				else if (quads > 25)
				{
					str = "[#AAB4BE]Silver Level " + (quads-25);
				}
				else
				{
					str = "[#CD7F32]Bronze Level " + (quads );
				}
			}
			else 
			{
				str = "Level " + State.Level;
			}
			// Text is assigned only when it differs, here and in the labels below.
			if (CurrentLevel.Text != str)
			{
				CurrentLevel.Text = str;
			}
		}
		
		// Mastery weapons have no auto damage, so both labels show click damage; the upgrade label
		// previews the level one purchase would reach.
		if (WeaponByID.ClickDamage > 0)	//Mastery
		{
			if (null != CurrentDPS)
			{
				var cdps = WeaponByID.GetCurrentClickDamage(State.Level).ToShortString() + " Attack";
				if (CurrentDPS.Text != cdps)
				{
					CurrentDPS.Text = cdps;
				}
			}
			
			if (null != UpgradeDPS)
			{
				var cdpsup = WeaponByID.GetCurrentClickDamage(State.Level + GetNumLevelsToUpgrade()).ToShortString() + " Attack";
				if (UpgradeDPS.Text != cdpsup)
				{
					UpgradeDPS.Text = cdpsup;
				}
			}
		}
		else
		{
			if (null != CurrentDPS)
			{
				var cdps = WeaponByID.GetCurrentDPS(State.Level).ToShortString() + " Auto";
				if (CurrentDPS.Text != cdps)
				{
					CurrentDPS.Text = cdps;
				}
			}
			
			if (null != UpgradeDPS)
			{
				var cdpsup = WeaponByID.GetCurrentDPS(State.Level + GetNumLevelsToUpgrade()).ToShortString() + " Auto";
				if (UpgradeDPS.Text != cdpsup)
				{
					UpgradeDPS.Text = cdpsup;
				}
			}
		}

		if (null != UpgradeCost)
		{
			var newCost = NextWeaponLevelCost.ToShortString();
			if (UpgradeCost.Text != newCost)
			{
				UpgradeCost.Text = newCost;	
			}
		}
		
		//Weapon graphic
		if (null != WeaponButton && null == WeaponGraphic && null != WeaponByID.Graphic)
		{
			// Instantiated once per row and kept, because the null check on WeaponGraphic skips
			// this on later refreshes.
			WeaponGraphic = (GameObject)GameObject.Instantiate(WeaponByID.Graphic);
			if (null != WeaponGraphic)
			{
				WeaponGraphic.gameObject.transform.parent = WeaponButton.gameObject.transform;
				WeaponGraphic.gameObject.transform.localPosition = new Vector3();
			}
		}
		
		//Record the greatest ability level unlocked on this weapon, so we can check to see if we need to unlock Ascend
		var greatestAbilityUnlocked = -1;
		// Finds the highest ability index whose Unlocked is above 0, or -1 if none; this decides
		// which locked ability is offered next.
		for (var i = 0; i < Ability.Length; i++)
		{
			PlayerState.AbilityState abilityState = PlayerStateManager.Current.GetAbilityState(State, i);
			
			if (abilityState.Unlocked > 0)
			{
				greatestAbilityUnlocked = i;
			}
		}
			
		for (var i = 0; i < Ability.Length; i++)
		{
			if (null != Ability[i])
			{
				if (i + 1 > WeaponByID.Abilities.Length)
				{
					Ability[i].gameObject.SetActive(false);
					continue;
				}
				
				//Lazily load in the ability graphic
				if (null != WeaponByID.Abilities[i].Icon && null == AbilityGraphic[i])
				{
					// Created at the button's world position and then parented to it, only while
					// the slot is still empty.
					AbilityGraphic[i] = (PackedSprite)Instantiate(WeaponByID.Abilities[i].Icon, Ability[i].gameObject.transform.position, Quaternion.identity);
					if (null != AbilityGraphic[i])
					{
						AbilityGraphic[i].gameObject.transform.parent = Ability[i].gameObject.transform;
					}
				}
				
				PlayerState.AbilityState abilityState = PlayerStateManager.Current.GetAbilityState(State, i);
				
				var ad = Ability[i].GetComponent<AbilityDescriptor>();
				if (null != ad)
				{
					ad.SetInfo(WeaponID, i);
					if (null != ad.LevelLock)
					{
						//If weapon level < minimum level, show LevelLock icon
						if (State.Level < WeaponByID.Abilities[i].LevelMinimum)
						{
							//Show the lock icon
							ad.LevelLock.gameObject.SetActive(true);
							ad.LevelLock.Text = WeaponByID.Abilities[i].LevelMinimum.ToString();
						}
						else
						{
							//Hide the lock icon
							ad.LevelLock.gameObject.SetActive(false);
						}
					}
					
					//Update the affect text
					if (null != ad.Affect && null != ad.Cost)
					{
						// Affect and cost text are always filled here; UpdateDisableOverlays
						// decides whether they are visible.
						ad.Affect.Text = WeaponByID.GetAffectText(i);
						var abilityCost = WeaponByID.Abilities[i].GetCost(WeaponByID);
						ad.Cost.Text = abilityCost.ToShortString();
					}
				}
				
				// Ability 0 follows whether the weapon is owned (Level > 0). Any other ability
				// shows if it is unlocked or comes right after the highest unlocked one. Example:
				// with abilities 0 and 1 unlocked, greatest is 1, so ability 2 shows and 3 onward
				// are hidden.
				if (i == 0)	//Base ability
				{
					//Should be shown as long as the weapon is unlocked, which is Level > 0
					if (State.Level > 0)
					{
						Ability[i].gameObject.SetActive(true);
					}
					else	//Locked
					{
						Ability[i].gameObject.SetActive(false);
					}
				}
				//Should also be shown if the ability is unlocked (Unlocked > 0) 
				//  or if we are on the next highest unlocked ability (abilityIndex == greatestAbilityUnlocked + 1)
				else if (abilityState.Unlocked > 0 || i == greatestAbilityUnlocked + 1)
				{
					//Show
					Ability[i].gameObject.SetActive(true);
					
					// A visible ASCEND ability shows the Chronoshift dialog only while
					// ChronoshiftUnlocked is still false, then sets the flag so later refreshes
					// skip the dialog.
					if (WeaponByID.Abilities[i].AbilityType == Weapon.AbilityDescription.Type.ASCEND)
					{
						if (false == PlayerStateManager.Current.ChronoshiftUnlocked)
						{
							UIHelper.Instance.DisplayDialog(YesNoDialog.DialogType.CONTINUE, "Chronoshift", "Chronoshift now available!\n\nChronoshifting will reset all of your weapons and progress and unlock any Epic War Marks that you have collected, giving you a +10% damage bonus per Epic War Mark.\n\nChronoshift when your progress has slowed down.");
						}
						//Track the fact that chronoshift has been unlocked
						PlayerStateManager.Current.ChronoshiftUnlocked = true;
					}
				}
				else
				{
					//Hide
					Ability[i].gameObject.SetActive(false);
				}
			}
		}
			
		//Mastery
		var masteryLevel = -1;
		// Uses the same thresholds as the level label: masteryLevel 0 to 3 for Bronze to Platinum,
		// and -1 below level 200 or for mastery weapons.
		if (WeaponByID.ClickDamage <= 0 && State.Level >= 200)
		{	
			var quads = (State.Level - 175) / 25;
			if (quads > 75)
			{
				masteryLevel = 3;
			}
			else if (quads > 50)
			{
				masteryLevel = 2;
			}
			else if (quads > 25)
			{
				masteryLevel = 1;
			}
			else
			{
				masteryLevel = 0;
			}
		}
		for (var i = 0; i < MasteryIcon.Length; i++)
		{
			// Only the icon whose index equals masteryLevel is active; -1 hides every icon.
			MasteryIcon[i].gameObject.SetActive(masteryLevel == i);
		}
	
		// The forge button appears with the forge count, for example x2, only while TimesForged is
		// above 0.
		if (State.TimesForged > 0) {
			if (null != ForgeButton) {
				ForgeButton.SetActive(true);
				
				if (null != ForgeText) {
					ForgeText.Text = "x" + State.TimesForged;
				}
			}
		}
		else if (null != ForgeButton) {
			ForgeButton.SetActive(false);
		}
		
		//Check for disabled overlays
		UpdateDisableOverlays();
	}
	
	public void UpdateDisableOverlays()
	{
		// Uses the cost cached by the last UpdateTemplate, so a gold change needs only this
		// method, not a full refresh.
		if (NextWeaponLevelCost > PlayerStateManager.Current.Gold)	//Case: Can't afford weapon level (regardless of level lock)
		{
			if (null != DisabledOverlay) {
				DisabledOverlay.gameObject.SetActive(true);
			}
		}
		else
		{
			if (null != DisabledOverlay) {
				DisabledOverlay.gameObject.SetActive(false);
			}
		}
			
		// Unlike UpdateTemplate, this pass skips inactive buttons, so the highest unlocked index
		// is taken among the buttons currently shown.
		var greatestAbilityUnlocked = -1;
		for (var i = 0; i < Ability.Length; i++)
		{
			if (null == Ability[i] || i + 1 > WeaponByID.Abilities.Length)
			{
				continue;
			}
			
			if (!Ability[i].gameObject.activeInHierarchy)
			{
				continue;
			}
			
			PlayerState.AbilityState abilityState = PlayerStateManager.Current.GetAbilityState(State, i);
			if (abilityState.Unlocked > 0)
			{
				greatestAbilityUnlocked = i;
			}
		}
		
		//Update the new icon (in case we are viewing the weapon right now and buying abilities)
		if (null != NewIcon) {
			var isNew = PlayerStateManager.Current.IsWeaponNew(WeaponID);
			NewIcon.gameObject.SetActive(isNew);
			
			// Unflagging happens only while the row is enabled and the menu is open; the icon
			// still shows for this pass and is cleared on the next refresh.
			if (isNew && null != WeaponList.Instance && PlayerStateManager.Current != null && WeaponList.Instance.IsMenuOpen && m_Enabled)
			{
				PlayerStateManager.Current.UnflagNewWeapon(WeaponID);
			}
		}
		
		for (var i = 0; i < Ability.Length; i++)
		{
			if (null != Ability[i])
			{
				//Hide non-null overlays if we have more ability buttons than we have abilities
				if (i + 1 > WeaponByID.Abilities.Length)
				{
					Ability[i].gameObject.SetActive(false);
					continue;
				}
				
				// Hidden buttons keep their overlay state untouched.
				if (!Ability[i].gameObject.activeInHierarchy)
				{
					continue;
				}
				
				var ad = Ability[i].GetComponent<AbilityDescriptor>();
				PlayerState.AbilityState abilityState = PlayerStateManager.Current.GetAbilityState(State, i);
				if (null != ad && null != ad.DisabledOverlay)
				{
					// The overlay is hidden when the ability is owned, or when the weapon meets
					// LevelMinimum and gold covers the cost. The check mark then marks only the
					// affordable but unowned case (Unlocked == 0).
					if (abilityState.Unlocked == 1// Case: Owned
						|| State.Level >= WeaponByID.Abilities[i].LevelMinimum && WeaponByID.Abilities[i].GetCost(WeaponByID) <= PlayerStateManager.Current.Gold)	//Or is not owned, but meets level and money requirements
					{
						//Hide disabled overlay
						ad.DisabledOverlay.gameObject.SetActive(false);
						
						if (null != ad.CheckMark)
						{
							ad.CheckMark.gameObject.SetActive(abilityState.Unlocked == 0);
						}
					}
					else
					{
						//Show disabled overlay
						ad.DisabledOverlay.gameObject.SetActive(true);
						
						if (null != ad.CheckMark)
						{
							ad.CheckMark.gameObject.SetActive(false);
						}
					}
				}
				
				if (null != ad.Affect && null != ad.Cost)
				{
					// Affect and cost labels show only on the next ability to buy, at index
					// greatestAbilityUnlocked + 1.
					if (i == greatestAbilityUnlocked + 1)
					{
						ad.Affect.gameObject.SetActive(true);
						ad.Cost.gameObject.SetActive(true);
					}
					else
					{
						ad.Affect.gameObject.SetActive(false);
						ad.Cost.gameObject.SetActive(false);
					}
				}
			}
		}
	}
	
	public void OnPlayerStateChange()
	{
		CheckForUpdateTemplate();
	}
	
	/// <summary>
	/// Gold changes affect only affordability, so only the overlays are refreshed.
	/// </summary>
	public void OnAddGold(ref DecimalX amount)
	{
		CheckForUpdateDisableOverlays();
	}

	public void OnClickWeaponUpgrade()
	{
		AttemptToBuyUpgrade(GetNumLevelsToUpgrade());
	}
	
	public void AttemptToBuyUpgrade(int levelsToGain)
	{
		// Cost is recomputed for levelsToGain instead of read from the cache, because the caller
		// may pass a different count.
		DecimalX levToUpCost = GetNextWeaponLevelCostSum(levelsToGain);
		if (PlayerStateManager.Current.Gold >= levToUpCost)
		{
			// Gold is spent by broadcasting a negative AddGold, which also reaches this row's
			// OnAddGold.
			DecimalX goldChange = -levToUpCost;
			Messenger<DecimalX>.BroadcastToAllListeners("AddGold", ref goldChange);
			
			// The level is added before UpdateTemplate so the refreshed labels and cached cost
			// reflect the new level; UpdateDPS is broadcast after that.
			PlayerStateManager.Current.AddWeaponLevel(State.ID, levelsToGain);
			UpdateTemplate();
			Messenger.BroadcastToAllListeners("UpdateDPS");
			
			// A level of 1 right after a purchase means the weapon was just bought from level 0.
			if (State.Level == 1)
			{
				Messenger<int>.BroadcastToAllListeners("WeaponUnlock", ref State.ID);
			}
			// Tier dialogs fire when quads lands on a tier's first step: 1, 26, 51 or 76.
			// OnClickWeaponUpgrade steps by one below 200, then to the next multiple of 25, so
			// levels 200, 825, 1450 and 2075 are each hit exactly.
			if (WeaponByID.ClickDamage <= 0 && State.Level >= 200)
			{	
				var quads = (State.Level - 175) / 25;
				if (quads == 1)
				{
					UIHelper.Instance.DisplayDialog(YesNoDialog.DialogType.CONTINUE, string.Empty, "Congratulations!  You've just unlocked [#CD7F32]Bronze Mastery Levels[#FFFFFF] for [#11FF11]" + WeaponByID.Name + "[#FFFFFF]!  Levels will be more expensive but much stronger!");
				}
				else if (quads - 25 == 1)
				{
					UIHelper.Instance.DisplayDialog(YesNoDialog.DialogType.CONTINUE, string.Empty, "Congratulations!  You've just unlocked [#AAB4BE]Silver Mastery Levels[#FFFFFF] for [#11FF11]" + WeaponByID.Name + "[#FFFFFF]!  Levels will be more expensive but much stronger!");
				}
				else if (quads - 50 == 1)
				{
					UIHelper.Instance.DisplayDialog(YesNoDialog.DialogType.CONTINUE, string.Empty, "Congratulations!  You've just unlocked [#FFE300]Gold Mastery Levels[#FFFFFF] for [#11FF11]" + WeaponByID.Name + "[#FFFFFF]!  Levels will be more expensive but much stronger!");
				}
				else if (quads - 75 == 1)
				{
					UIHelper.Instance.DisplayDialog(YesNoDialog.DialogType.CONTINUE, string.Empty, "Congratulations!  You've just unlocked [#D7FFFF]Platinum Mastery Levels[#FFFFFF] for [#11FF11]" + WeaponByID.Name + "[#FFFFFF]!  Levels will be more expensive but much stronger!");
				}
			}
		}
	}
	
	public int GetNumLevelsToUpgrade()
	{
		var retVal = 1;
		//25 - State.Level % 25 is the number of levels until the next 25
		if (WeaponByID.ClickDamage <= 0 && State.Level >= 200)
		{	
			// Rounds up to the next multiple of 25: level 200 buys 25 levels to reach 225, and
			// level 210 buys 15. Mastery weapons and levels below 200 buy one level at a time.
			retVal = 25 - State.Level % 25;
		}
		return retVal;
	}
	
	public DecimalX GetNextWeaponLevelCostSum(int numLevels = 1)
	{
		// Sums the formula's per-level values from Level through Level + numLevels - 1. The first
		// term is always added, so numLevels of 0 or less still costs one level. Example:
		// numLevels 3 at level 10 adds the values for 10, 11 and 12.
		DecimalX retVal;
		if (WeaponByID.ClickDamage > 0)	//Mastery weapon
		{
			retVal = Formulas.GetNextClickMasterLevelCost(State.Level);
			for (var i = 1; i < numLevels; i++)
			{
				retVal += Formulas.GetNextClickMasterLevelCost(State.Level + i);
			}
		}
		else
		{
			retVal = Formulas.GetNextWeaponLevelCost(WeaponByID.BaseCost, State.Level);
			for (var i = 1; i < numLevels; i++)
			{
				retVal += Formulas.GetNextWeaponLevelCost(WeaponByID.BaseCost, State.Level + i);
			}
		}
		return retVal;
	}
	
	public void OnClickPopup()
	{
		// Passes this row's WeaponID to whichever listener shows the weapon popup.
		Messenger<int>.BroadcastToAllListeners("UpdateWeaponPopup", ref WeaponID);
	}
	
	private void OnAbilityPurchased()
	{
		//May need to update the locks, checkmarks, etc
		CheckForUpdateTemplate();
	}
	
	public void OnSmelt() {
		if (null != State) {
			// Smelting needs at least 2 Epic War Marks; even then, OKToSmelt runs only after the
			// player confirms the YES_NO dialog.
			if (PlayerStateManager.Current.EpicWarMarks >= 2) {
				UIHelper.Instance.DisplayDialog(YesNoDialog.DialogType.YES_NO, "Smelt Weapon", "Are you sure you want to remove 1 of your forge bonuses? Doing so will forge another random weapon.\n\nCost is [#CD7F32]2 Epic War Marks[#FFFFFF].", OKToSmelt);
			}
			else {
				UIHelper.Instance.DisplayDialog(YesNoDialog.DialogType.CONTINUE, string.Empty, "You must have [#CD7F32]2 Epic War Marks[#FFFFFF] to smelt a weapon.\n\nSmelting transfers 1 forge bonus to another random weapon.");
			}
		}
	}
	
	public void OKToSmelt() {
		if (null != State) {
			// Moves one forge bonus: this weapon loses one and another weapon gains one. Each
			// forge multiplies a weapon's DPS by 1.5 in Weapon.GetCurrentDPS.
			State.TimesForged--;
			PlayerStateManager.Current.EpicWarMarks -= 2;
			
			var random = 0;
			var specialWeaponId = 0;
			Weapon forgedWeapon = null;
			Messenger<int>.BroadcastToAllListeners("GetSpecialWeaponID", ref specialWeaponId);
			//You can't get the player's special weapon (they have to forge it) nor can you forge it on the same weapon again.
			while (random == specialWeaponId || random == State.ID) {
				random = Random.Range(0, PlayerStateManager.Current.Weapons.Count);
			}
			
			var forgedState = PlayerStateManager.Current.GetWeaponState(random);
			forgedState.TimesForged++;
			
			Messenger<int, Weapon>.BroadcastToAllListeners("GetWeaponByID", ref random, ref forgedWeapon);
			if (null != forgedWeapon) {
				UIHelper.Instance.DisplayDialog(YesNoDialog.DialogType.CONTINUE, string.Empty, "Congratulations!  You've just forged [#CD7F32]" + forgedWeapon.Name + "[#FFFFFF]!  Damage from that weapon will now increase by 50%!");
			}
			
			//Forge status changed
			Messenger.BroadcastToAllListeners("ForgeStatusChanged");
			// UpdateDPS recalculates damage with the moved forge bonus.
			Messenger.BroadcastToAllListeners("UpdateDPS");
		}
	}
	
	public void OnForgeStatusChanged() {
		CheckForUpdateTemplate();
	}
	
	/*
	Called when player state changes
	*/
	public void CheckForUpdateTemplate()
	{
		// activeInHierarchy is false when this object or any parent is inactive; the refresh is
		// then deferred to OnEnable instead of updating hidden UI.
		if (!gameObject.activeInHierarchy)
		{
			m_NeedUpdateTemplate = true;
			return;
		}
		
		UpdateTemplate();
	}
	
	/*
	Called when we actually need to change the appearance of the overlays
	*/
	public void CheckForUpdateDisableOverlays()
	{
		// Same deferral as CheckForUpdateTemplate, but only the overlay pass is queued.
		if (!gameObject.activeInHierarchy)
		{
			m_NeedUpdateDisableOverlays = true;
			return;
		}
		
		UpdateDisableOverlays();
	}
}
