using UnityEngine;

// attached the map descriptor panel, for hooking up the 
// this just gets object references and hooks up the buttons
// that inform the state/MapList
public class WorldDescriptor : MonoBehaviour
{
    public GameObject WorldLeft;				// left button so we can look at  previous maps
    public GameObject WorldRight;				// right button so we can look at future maps
	public GameObject MinibossForward1;			// if the current level is the minon, the right button displays the
	public GameObject MinibossForward2;			// miniboss buttons
	public GameObject BossForward;				// if the current level is a miniboss, the right button displays the big boss
	
	public UIPanel ButtonPanel;
	public UIPanel TabletPanel;
	
	private bool MapExpanded;
    
    public void OnEnable()
	{
		Messenger<int>.AddListener(gameObject, "SetMapStage", OnStageChange);
        Messenger<int>.AddListener(gameObject, "UpdateFromStage", OnUpdateFromStage);
	}
	
	public void OnDisable()
	{
		Messenger<int>.RemoveListener(gameObject, "SetMapStage", OnStageChange);
        Messenger<int>.RemoveListener(gameObject, "UpdateFromStage", OnUpdateFromStage);
	}
    
    // arrow Left clicked
    public void GoLeft()
    {
        // message to state saying if we can show overkill or not
        int LastLevel = 1;
        if (PlayerStateManager.Current.CurrentLevel > MapList.LevelsPerMap)
        {
            LastLevel = PlayerStateManager.Current.CurrentLevel - MapList.LevelsPerMap;
        }
        bool ShowOverkill = false;
        Messenger<int, bool>.BroadcastToAllListeners("PreSetMap", ref LastLevel, ref ShowOverkill);
    }

    // arrow Right clicked
    public void GoRight()
    {
        // message to state saying if we can show overkill or not
        int NextMap = PlayerStateManager.Current.CurrentLevel + MapList.LevelsPerMap;
        if( NextMap > PlayerStateManager.Current.SessionStats.MaxLevel )
        {
            NextMap = PlayerStateManager.Current.SessionStats.MaxLevel;
        }
                
        bool ShowOverkill = false;
        Messenger<int, bool>.BroadcastToAllListeners("PreSetMap", ref NextMap, ref ShowOverkill);
    }
	
	// MINIBOSS Right clicked, goes forward to the boss, button is disabled for miniboss 2
	public void GoRightBoss()
    {
        // message to state saying if we can show overkill or not
        int LevelBoss = PlayerStateManager.Current.SessionStats.MaxLevel;
        
                
        bool ShowOverkill = false;
        Messenger<int, bool>.BroadcastToAllListeners("PreSetMap", ref LevelBoss, ref ShowOverkill);
    }
    
    // Can we go left? Is it a miniboss or a boss?
    public void OnStageChange(ref int Stage)
    {
        int CurLevel = PlayerStateManager.Current.CurrentLevel;
        int MaxLevel = PlayerStateManager.Current.SessionStats.MaxLevel;
		
        bool CanGoLeft = CurLevel > MapList.LevelsPerMap;
        bool CanGoRight = Mathf.Ceil(MaxLevel / (float)MapList.LevelsPerMap) > Mathf.Ceil(CurLevel / (float)MapList.LevelsPerMap);

		
		// Enable/Disable goLeft
		if (null != WorldLeft)
        {
            WorldLeft.SetActive(CanGoLeft);
        }

		// Enable/Disable Right
		if (null != WorldRight)
        {
            WorldRight.SetActive(CanGoRight);
        }

		// if we are going right and it doesn't have to be a boss still, set it to the boss 
		// or we are a good player and haven't moved off the boss. haha, loser..get good
		int rem = MaxLevel % MapList.LevelsPerMap;
		int boss = rem > 0 ? MaxLevel + (MapList.LevelsPerMap - rem) : MaxLevel;
		int miniboss2 = boss - MapList.LevelsPerMap / 3;
		int miniboss1 = boss - 2 * MapList.LevelsPerMap / 3;
		
				
		// handle two game objects which shift the miniboss 1 and 2
		// if going left is true, we don't show
		if(null != MinibossForward1)
		{
			bool isMiniboss = MaxLevel == miniboss1;
			MinibossForward1.SetActive(isMiniboss && !CanGoRight && CurLevel < MaxLevel);
		}
		if(null != MinibossForward2)
		{
			bool isMiniboss = MaxLevel == miniboss2;
			MinibossForward2.SetActive(isMiniboss && !CanGoRight && CurLevel < MaxLevel);
		}
		// handle just one boss
		if(null != BossForward)
		{
			bool isBoss = MaxLevel == boss;
			BossForward.SetActive(isBoss && !CanGoRight && CurLevel < MaxLevel);
		}

    }
	
	public void OnToggle()
	{
		if( null != ButtonPanel && null != TabletPanel )
		{
			if(MapExpanded == false)
			{
				ButtonPanel.BringIn();
				TabletPanel.BringIn();
				MapExpanded = true;
			}
			else
			{
				ButtonPanel.Dismiss();
				TabletPanel.Dismiss();
				MapExpanded = false;
			}
		}
	}
    private void OnUpdateFromStage(ref int StageOffset)
    {
        OnToggle();
    }
}
