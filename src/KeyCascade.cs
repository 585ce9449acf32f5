/*
 * Routes one key's presses to the listeners registered for that key, in priority order. Each
 * KeyCascade adds itself to a static table in Awake, and KeyCascadeListener components look it up
 * and register in their own Start, so the cascade must be awake before its listeners start. On the
 * frame the key goes down, Update asks listeners from the highest priority down, skipping inactive
 * ones, and stops at the first that reports the press as handled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/* KeyCascade is our main component when using this poor mans event handling, it is simple enough to do
 * as much as possible inside it's script, minimizing how much needs to be added to the KeyCascades and the 
 * KeyCascadeListeners. Avoiding the following keys is always advised (Escape, Space, Left, Right, Up, Down, Return)
 * as these are the main keys for controlling the UI elements of Unity itself and would probably lead to conflicts
 * with your own key handling.
 */
public class KeyCascade : MonoBehaviour {
    public KeyCode cascadingKeyCode; // The keycode for which this KeyCascade is handling events.
    /// <summary>
    /// Shared by every scene and holds one cascade per key code; a second cascade for the same key
    /// makes Dictionary.Add throw in Awake.
    /// </summary>
    public static Dictionary<KeyCode, KeyCascade> cascadeManagers = new Dictionary<KeyCode, KeyCascade>();
    public static string version = "1.0"; // Root kit version set (sort of boring?)
    /// <summary>
    /// Keys sort ascending, so the highest priority is always at index Count - 1.
    /// </summary>
    private SortedList<int, KeyCascadeListener> keyListeners = new SortedList<int, KeyCascadeListener>(); // Sorted list of listeners according to priority, for cascading events.

    /* Registers this KeyCascade in the static hash table for KeyCascades.
     */
    void Awake()
    {
        cascadeManagers.Add(cascadingKeyCode, this);
    }

    /* Handle input in the update loop, simply call the handles of the children until we find one handling the event.
     */
    void Update() {
        // GetKeyDown is true only on the frame the key is first pressed, so holding the key fires
        // the cascade once.
        if (Input.GetKeyDown(cascadingKeyCode) && keyListeners != null)
        {
            // Hierarchy traversal + search
            for (int i = keyListeners.Count - 1; i >= 0; i--)
            {
                if (null == keyListeners.Values[i]) continue; // Should not happen (TM) as they unregister when destroyed?

                // A listener that is inactive, or under an inactive parent, is skipped and lets the
                // press fall to the next lower priority.
                if (keyListeners.Values[i].gameObject.activeInHierarchy && keyListeners.Values[i].HandleKeyDown())
                {
                    break; // Handling, end the cascade.
                }
            }
        }
    }

    /* Unregisters this KeyCascade from the static hash table
     */
    void OnDestroy()
    {
        cascadeManagers.Remove(cascadingKeyCode);
    }

    /* Method is used by a newly instatiated listener to register itself in the hash table, and check for
     * collisions using the same behavior as Dictionary in C#. (Neat!)
     */
    public void RegisterListener(KeyCascadeListener listenerToRegister)
    {
        if(keyListeners != null && null != listenerToRegister)
        {
            // Keys must be unique, so a clashing priority is raised until free; if 2 and 3 are
            // taken, a listener asking for 2 ends up with 4, and this adjusted value is stored on
            // the listener.
            while(keyListeners.ContainsKey(listenerToRegister.cascadePriority)) // LOL This is a big order value though.
                listenerToRegister.cascadePriority++;
            keyListeners.Add(listenerToRegister.cascadePriority, listenerToRegister);
        }
    }

    /* Remove the listener from the hash table management, when a listener is destroyed.
     */
    public void ForgetListener(KeyCascadeListener listenerToForget)
    {
        if (keyListeners != null && null != listenerToForget)
        {
            // Removes by the listener's current cascadePriority, which is the adjusted key from
            // RegisterListener.
            keyListeners.Remove(listenerToForget.cascadePriority);
        }
    }
}
