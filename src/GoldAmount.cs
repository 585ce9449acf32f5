/*
 * A coin post hands out its gold once. OnClick broadcasts AddGold with Amount, shows the amount on
 * a pooled coin text, and returns the whole hierarchy to the pool. OnClick is reached three ways:
 * a click, a timer started on enable, or the PreAscend message. The timer is cancelled on disable
 * and restarted on enable, so each reuse of the post gets a fresh timer.
 */
using UnityEngine;
using IntXLib;

/// <summary>
/// Controls the amount Gold a Post adds to the player's gold supply.
/// </summary>
public class GoldAmount : MonoBehaviour {
    // -=- Public Properties -=-
    /// <summary>
    /// Sets the amount of Gold this Post gives to the player.
    /// </summary>
    public void SetAmount(IntXLib.DecimalX newAmount) {
        // The new amount is used the next time OnClick runs.
        this.Amount = newAmount;
    }

    /// <summary>
    /// The amount of time before this Post is automatically destroyed.
    /// </summary>
    // -=- Public Fields (Unity Inspector-Assignable) -=-
    public float AutoClickTime = 5;
    public GameObject CoinText;

    
    // -=- Private Fields -=-
    // The amount of Gold this Post gives to the player the first time it is clicked.
    IntXLib.DecimalX Amount = 1;


    /// ======================================================================================
    #region MonoBehaviour Stuff
    /// <summary>
    /// Initialize this Post's event listeners.
    /// <summary>
    void Awake() {
        // The listener stays registered while the post sits idle in the pool, because pooling
        // deactivates it rather than destroying it. This is why OnPreAscend checks
        // activeInHierarchy.
        Messenger.AddListener(this.gameObject, "PreAscend", OnPreAscend);
    }

    /// <summary>
    /// Clean up this Post's event listeners.
    /// <summary>
    void OnDestroy() {
        Messenger.RemoveListener(this.gameObject, "PreAscend", OnPreAscend);
    }

    /// <summary>
    /// Sets an automatic timer to destroy this Post after no user input is given.
    /// <summary>
    void OnEnable() {
        // Cause this post to auto-destroy after a set time so the player doesn't
        // have to worry about not clicking quickly enough to get all their Gold.
        // Random value introduced to make it feel more organic.
        base.Invoke("OnClick", AutoClickTime + Random.Range(0f, 0.7f));
    }
    
    /// <summary>
    /// Cancel any previous automatic timers.
    /// </summary>
    void OnDisable() {
        // When the post is returned to its pool, this stops the pending auto-click. On reuse,
        // OnEnable schedules a new one: with the default AutoClickTime of 5, it fires between 5
        // and 5.7 seconds.
        base.CancelInvoke();
    }
    #endregion


    /// ======================================================================================

    /// <summary>
    /// Awards Gold to the player and destroys this Post faster than normal.
    /// <summary>
    void OnPreAscend() {
        if (this.gameObject.activeInHierarchy) {
            // Cancelling first means the timer can't run a second OnClick.
            CancelInvoke();
            this.OnClick();
        }
    }


    /// <summary>
    /// Gives the player Gold and destroys this Post. Should be called when the Post is clicked, or the automatic timer expires.
    /// <summary>
    public void OnClick() {
        // Amount is passed by reference to every AddGold listener.
        Messenger<IntXLib.DecimalX>.BroadcastToAllListeners("AddGold", ref Amount);

		if (null != CoinText) {
			GameObject coinTextInstance = GameObjectPoolManager.Instantiate(CoinText, this.gameObject.transform.position, Quaternion.identity);

			if(null != coinTextInstance) {
				SpriteText text = Utilities.GetComponentInChildren<SpriteText>(coinTextInstance);
	
				if(null != text) {
					// The text is assigned only when it differs, to avoid a needless update.
					string str = Amount.ToShortString();
					if (text.Text != str)
						text.Text = str;
				}
			}
		}
		
		// The root of the hierarchy is returned, not just this object. A root that did not come
		// from a pool is destroyed.
		GameObjectPoolManager.Destroy (this.transform.root.gameObject);
	}
}
