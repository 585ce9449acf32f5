// Stand-in for the EZGUI interface kit's buttons and progress bar (nothing drawn). A press and a
// release arrive through OnInput; a release clicks the button.
using System.Collections.Generic;
using UnityEngine;

public struct POINTER_INFO
{
    public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, RELEASE_OFF, DRAG }

    public INPUT_EVENT evt;
}

public class UIButton : SpriteRoot
{
    public delegate void InputDelegate(ref POINTER_INFO ptr);

    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke = "";

    private List<InputDelegate> inputDelegates = new List<InputDelegate>();

    public void AddInputDelegate(InputDelegate del)
    {
        inputDelegates.Add(del);
    }

    // Every event goes to the input delegates; a release then clicks.
    public virtual void OnInput(ref POINTER_INFO ptr)
    {
        foreach (InputDelegate del in inputDelegates.ToArray())
        {
            del(ref ptr);
        }
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
        {
            Click();
        }
    }

    protected virtual void Click()
    {
        if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
        {
            scriptWithMethodToInvoke.gameObject.SendMessage(methodToInvoke);
        }
    }
}

// A button of two states: a click moves to the other one.
public class UIStateToggleBtn : UIButton
{
    [SerializeField] private int stateNum;

    public void SetToggleState(int state)
    {
        stateNum = state;
    }

    protected override void Click()
    {
        stateNum = (stateNum + 1) % 2;
        base.Click();
    }
}

// A button that, after its method, brings in the named panel of its panel manager.
public class UIBtnChangePanel : UIButton
{
    public UIPanelManager panelManager;
    public string panel = "";

    protected override void Click()
    {
        base.Click();
        if (panelManager != null && !string.IsNullOrEmpty(panel))
        {
            panelManager.BringIn(panel);
        }
    }
}

public class UIProgressBar : SpriteRoot
{
    [SerializeField] private float fill;

    // Between 0 (empty) and 1 (full).
    public float Value
    {
        get { return fill; }
        set { fill = Mathf.Clamp01(value); }
    }
}
