/*
 * Tells AchievementList when the achievements panel opens and closes, so rows are built and
 * refreshed only while the panel is shown.
 */
using UnityEngine;

public class AchievementsPanel : PanelUtility
{
    public override void OnBringInStart(EZTransition EZTFinished)
    {
        base.OnBringInStart(EZTFinished);
        
        AchievementList.Instance.MenuOpened(true);
    }

    // Overrides
    public override void OnDismissEnd(EZTransition EZTFinished)
    {
        base.OnDismissEnd(EZTFinished);
        AchievementList.Instance.MenuOpened(false);
    }
}
