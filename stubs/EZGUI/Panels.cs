// Stand-in for the EZGUI interface kit's panels and their transitions (nothing drawn or animated):
// a transition runs its start delegates, then its end delegates, at once. A panel only records
// whether it is shown; its GameObject stays active either way.
using System.Collections.Generic;
using UnityEngine;

public class EZTransition
{
    public delegate void TransitionDelegate(EZTransition transition);

    private List<TransitionDelegate> startDelegates = new List<TransitionDelegate>();
    private List<TransitionDelegate> endDelegates = new List<TransitionDelegate>();

    public void AddTransitionStartDelegate(TransitionDelegate del)
    {
        startDelegates.Add(del);
    }

    public void AddTransitionEndDelegate(TransitionDelegate del)
    {
        endDelegates.Add(del);
    }

    internal void Run()
    {
        foreach (TransitionDelegate del in startDelegates.ToArray())
        {
            del(this);
        }
        foreach (TransitionDelegate del in endDelegates.ToArray())
        {
            del(this);
        }
    }
}

public class UIPanel : MonoBehaviour
{
    // One per UIPanelManager.SHOW_MODE, in its order.
    private EZTransition[] transitions = { new EZTransition(), new EZTransition(), new EZTransition(), new EZTransition() };
    private bool shown;

    // Whether the panel is brought in; a panel starts dismissed.
    public bool IsShown
    {
        get { return shown; }
    }

    public EZTransition GetTransition(UIPanelManager.SHOW_MODE mode)
    {
        return transitions[(int)mode];
    }

    public void StartTransition(UIPanelManager.SHOW_MODE mode)
    {
        shown = mode == UIPanelManager.SHOW_MODE.BringInForward || mode == UIPanelManager.SHOW_MODE.BringInBack;
        transitions[(int)mode].Run();
    }

    public void BringIn()
    {
        StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
    }

    public void Dismiss()
    {
        StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
    }

    // Whether the object is active in hierarchy and neither it nor a parent holds a dismissed panel.
    public static bool InView(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            UIPanel panel = t.GetComponent<UIPanel>();
            if (panel != null && !panel.shown)
            {
                return false;
            }
        }
        return go.activeInHierarchy;
    }
}

// Shows one of its panels at a time: the panels below it that have no nearer manager.
public class UIPanelManager : MonoBehaviour
{
    public enum SHOW_MODE { BringInForward, BringInBack, DismissForward, DismissBack }

    public void BringIn(string panelName)
    {
        List<UIPanel> panels = new List<UIPanel>();
        UIPanel target = null;
        foreach (UIPanel panel in GetComponentsInChildren<UIPanel>(true))
        {
            if (ManagerOf(panel) == this)
            {
                panels.Add(panel);
                if (target == null && panel.name == panelName)
                {
                    target = panel;
                }
            }
        }
        if (target == null)
        {
            Debug.LogWarning("UIPanelManager " + name + " has no panel " + panelName);
            return;
        }
        foreach (UIPanel panel in panels)
        {
            if (panel != target && panel.IsShown)
            {
                panel.Dismiss();
            }
        }
        target.BringIn();
    }

    static UIPanelManager ManagerOf(UIPanel panel)
    {
        for (Transform t = panel.transform.parent; t != null; t = t.parent)
        {
            UIPanelManager manager = t.GetComponent<UIPanelManager>();
            if (manager != null)
            {
                return manager;
            }
        }
        return null;
    }
}
