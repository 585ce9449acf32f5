using UnityEngine;

public class TitanButtonListener : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		if( PlayerStateManager.Current.ChronoshiftUnlocked ) {
            Utilities.HideAllRecursively(gameObject,false);
		} else {
            Utilities.HideAllRecursively(gameObject,true);
		}
	}
}
