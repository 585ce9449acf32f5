/*
 * Holds every DragonInfo and exposes, as Instance, the last one to run Awake. GetDragonByID scans
 * List in order and returns the first match or null; UnlockAll unlocks each listed ID in the
 * player's state.
 */
using UnityEngine;

public class DragonList : MonoBehaviour
{
    public DragonInfo[]             List;
    public UIPanelManager           BeastiaryPanelManager;
    public UIScrollList             DragonLoreScrollList;
    public GameObject               BeastiaryTemplate;

    public static DragonList        Instance;

    public void Awake()
    {
        Instance = this;
    }

    public DragonInfo GetDragonByID(int id)
    {
        for (int i = 0; i < List.Length; i++)
        {
            if (List[i].ID == id)
            {
                return List[i];
            }
        }

        return null;
    }

    public void UnlockAll()
    {
        for(int i = 0; i < List.Length; i++)
        {
            PlayerStateManager.Current.UnlockDragon(List[i].ID);
        }
    }
}
