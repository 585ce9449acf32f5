using UnityEngine;

// A button of the stage list: picks its level without a stage transition
public class MapButton : MonoBehaviour
{
    public SpriteText   LevelText;

    private int         Level;

    public void SetLevel(int level)
    {
        Level = level;
        LevelText.Text = level.ToString();
    }

    public void OnClick()
    {
        int NewLevel = Level;
        bool ShowTransition = false;
        Messenger<int, bool>.BroadcastToAllListeners("PreSetMap", ref NewLevel, ref ShowTransition);
    }
}
