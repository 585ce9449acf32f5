using UnityEngine;

public class WeaponDetailsDefinition : MonoBehaviour
{
    public UIScrollList	    AbilitiesList;					// list for project all the abilities (WeaponAbilityDescriptor)
    public GameObject	    AbilityTemplate;				// template to instantiate and add to the AbilitiesList
    public SpriteText	    Lore;							// Description of the weapon
    public SpriteText	    WeaponName;						// WeaponName for the panel

	private Weapon			WeaponByID;						// cached current weapon being displayed in the details panel
	private UIListItemContainer LoreContainer;				// cached lore list item container used, in this case, only for scrolling

	public void Start()
	{
		if(null != Lore)
		{
			LoreContainer = Lore.gameObject.GetComponent<UIListItemContainer>();
		}
	}
    // hook into the update message of weapon popup
    public void OnEnable()
    {
        Messenger<int>.AddListener(gameObject, "UpdateWeaponPopup", onUpdateWeaponPopup);
    }

    public void OnDisable()
    {
        Messenger<int>.RemoveListener(gameObject, "UpdateWeaponPopup", onUpdateWeaponPopup);
    }

    public void onUpdateWeaponPopup(ref int WeaponID)
    {
		// Get the weapon from the list of weapons, which is
		// really just here to cache it to out ID
		Messenger<int, Weapon>.BroadcastToAllListeners("GetWeaponByID", ref WeaponID, ref WeaponByID); 

        if( Lore != null )
        {    
            Lore.Text = WeaponByID.Lore;
			if(null != LoreContainer)
			{
				// Always reset and scroll to the top
				LoreContainer.FindOuterEdges();
				UIScrollList scrollList = LoreContainer.GetScrollList();
				if( null != scrollList)
				{
					scrollList.ScrollPosition = 0;
					scrollList.PositionItems();
				}
			}
        }
        if( WeaponName != null )
        {
            WeaponName.Text = WeaponByID.Name;
        }

        // loop through all the weapons abilities
        // see latest one unlocked
        PlayerState.WeaponState WeaponState = PlayerStateManager.Current.GetWeaponState(WeaponID);
        int LatestUnlocked = -1;
        for (int i = 0; i < WeaponByID.Abilities.Length; i++)
        {
            PlayerState.AbilityState AbilityState = PlayerStateManager.Current.GetAbilityState(WeaponState, i);
            if( AbilityState.Unlocked > 0 )
                LatestUnlocked = i;
        }


        if( AbilitiesList != null && AbilityTemplate != null )
        {
            AbilitiesList.ClearList(true);

            // loop through all the weapons abilities
            for( int i = 0; i < WeaponByID.Abilities.Length; i++)
            {
                // instantiate a new one
                GameObject newGo = (GameObject)Instantiate(AbilityTemplate);

                // cache the descriptor
                WeaponAbilityDescriptor Descriptor = null;
                if( newGo != null )
                    Descriptor = newGo.GetComponent<WeaponAbilityDescriptor>();

                // attach the icon
                if(WeaponByID.Abilities[i].Icon != null && Descriptor != null )
                {
                    PackedSprite Sprite = (PackedSprite)Instantiate(WeaponByID.Abilities[i].Icon, Descriptor.CheckMark.gameObject.transform.position, Quaternion.identity);
                    if (Sprite != null)
                    {
                        Sprite.gameObject.transform.parent = newGo.gameObject.transform;
                    }
                }

                PlayerState.AbilityState AbilityState = PlayerStateManager.Current.GetAbilityState(WeaponState, i);

                if( Descriptor != null)
                {
                    // update the check mark
                    if( Descriptor.CheckMark != null )
                    {
                        if( AbilityState.Unlocked == 0)
                            Descriptor.CheckMark.gameObject.SetActive(true);
                        else
                            Descriptor.CheckMark.gameObject.SetActive(false);
                    }
                    // mask the level needed
                    if( Descriptor.LevelLock != null )
                    {
                        if (WeaponState.Level < WeaponByID.Abilities[i].LevelMinimum)
                        {
                            Descriptor.LevelLock.gameObject.SetActive(true);
                            Descriptor.LevelLock.Text = WeaponByID.Abilities[i].LevelMinimum.ToString();
                        }
                        else
                            Descriptor.LevelLock.gameObject.SetActive(false);
                    }
                    // update the affect
                    if(Descriptor.Affect != null )
                        Descriptor.Affect.Text = WeaponByID.GetAffectText(i);

                    // update the name
                    if( Descriptor.AbilityName != null )
                        Descriptor.AbilityName.Text = WeaponByID.Abilities[i].Name;

                }

                // only the first is always shown, with all others being reliant on the latest unlocked or the next one
                if(i == 0)
                {
                    if(WeaponState.Level > 0 )
                        newGo.gameObject.SetActive(true);
                    else
                        newGo.gameObject.SetActive(false);
                }
                else if( AbilityState.Unlocked > 0 || i == LatestUnlocked + 1 )
                {
                    newGo.gameObject.SetActive(true);
                }
                else
                {
                    newGo.gameObject.SetActive(false);
                }
    

                AbilitiesList.AddItem(newGo);
            }
        }
    }
}
