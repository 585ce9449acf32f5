/*
 * Connects a scene object to the KeyCascade for one key, calling a method chosen by name in the
 * editor on another behaviour. In Start it finds the cascade in the static table and registers,
 * and in OnDestroy it unregisters. When the cascade calls HandleKeyDown, the named method runs
 * through SendMessage, and the return value tells the cascade whether to stop.
 */
using UnityEngine;

/* Base class, distinguishing a component supporting the event handling and communication,
 * this class mostly exposes the variables needed inside the Unity editor to setup the desires.
 * Further it handles registering and unregistering of the listener using the static methods
 * of the KeyCascade.
 * 
 * It will match up to the correct KeyCascade automatically if it is added after the respective
 * KeyCascade.
 */
public class KeyCascadeListener : MonoBehaviour {
    public KeyCode cascadingKeyCode = KeyCode.Escape; // The keycode handled in this KeyCascade. (Escape default)
    /// <summary>
    /// Higher values are asked first; RegisterListener may raise this value when another listener
    /// already holds it.
    /// </summary>
    public int cascadePriority; // The order in which the HandleKeyDown is called
    /// <summary>
    /// When true, HandleKeyDown always returns false, so lower priority listeners also get the
    /// press.
    /// </summary>
    public bool passEventsThrough; // Whether or not to break the handling and let previous created KeyCascadeListeners handle the events.
    public MonoBehaviour targetBehavior; // The behavior to call, holding the desired method signature... ex. True if wait for .HandleKeyDown()
    public string method; // The method (as a string, since C# cant handle .*)

    KeyCascade KeyCascadeManager;

    /* Start method, registering this existing listener with the correct KeyCascade using the hash table.
     */
    void Start()
    {
        // Start runs after every Awake in the scene, so a cascade loaded with this listener is
        // already in the table.
        if (KeyCascade.cascadeManagers.ContainsKey(cascadingKeyCode))
        {
            KeyCascadeManager = KeyCascade.cascadeManagers[cascadingKeyCode];
        }

        if (null != KeyCascadeManager)
        {
            KeyCascadeManager.RegisterListener(this);
        }
        else
        {
            // The listener then stays unregistered and is never called.
            Debug.LogError("No matching KeyCascade found in this scene, events will not be handled.");
        }
    }


    /* Unregister this listener in the destroy method of unity, making sure that we wont step on dead listeners during event handling.
     */
    void OnDestroy()
    {
        if (null != KeyCascadeManager)
        {
            KeyCascadeManager.ForgetListener(this);
        }
    }


    /* Handle the user defined events by calling the configured method on the target behavior.
     */
    public bool HandleKeyDown()
    {
        bool handled = false;
        if (null != targetBehavior)
        {
            // Call the method on the desired behavior.
            targetBehavior.SendMessage(method);
            handled = true;
        }
        // A missing target also returns false, so the press moves on to the next listener.
        return !passEventsThrough && handled;
    }
}
