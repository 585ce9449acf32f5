/*
 * Every frame calls HideAllRecursively on this object with false while EpicWarMarks is above zero,
 * and with true otherwise.
 */
using UnityEngine;

public class TitanButtonActivator : MonoBehaviour {

	// Update is called once per frame
	void Update() {
        if( PlayerStateManager.Current.EpicWarMarks > 0 ) {
            Utilities.HideAllRecursively(gameObject,false);
        } else {
            Utilities.HideAllRecursively(gameObject,true);
        }
	}
}
