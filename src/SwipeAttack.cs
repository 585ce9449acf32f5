/*
 * Each trigger entry and exit broadcasts Attack, so one pass attacks twice.
 */
using UnityEngine;

public class SwipeAttack : MonoBehaviour {
    void OnTriggerEnter(Collider other) {
        Messenger.BroadcastToAllListeners("Attack");
    }

    void OnTriggerExit(Collider other) {
        Messenger.BroadcastToAllListeners("Attack");
    }
}
