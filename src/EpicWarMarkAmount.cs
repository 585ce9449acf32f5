/*
 * Claims Amount epic war marks on a click, on a timed auto-click, or at once on a "PreAscend"
 * message. It then pops an "EPIC!" text and hands its root object back to the pool.
 */
using UnityEngine;

public class EpicWarMarkAmount : MonoBehaviour {

    public GameObject CoinText;
    private int Amount = 1;
    public float AutoClickTime = 5;

    public void SetAmount(int newAmount)
    {
        Amount = newAmount;
    }

	void Awake()
	{
        Messenger.AddListener(this.gameObject, "PreAscend", OnPreAscend);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener(this.gameObject, "PreAscend", OnPreAscend);
    }

    void OnEnable()
    {
        // Each enable schedules the auto-click AutoClickTime plus up to 0.7 random seconds later;
        // OnDisable cancels it.
        Invoke("OnClick", AutoClickTime + UnityEngine.Random.Range(0.0f, 0.7f));
    }

    void OnDisable()
    {
        this.CancelInvoke();
    }

    private void OnPreAscend()
    {
        if (this.gameObject.activeInHierarchy)
        {
            // The pending auto-click is cancelled before the immediate claim, so OnClick is
            // reached from one path only.
            this.CancelInvoke();
            this.OnClick();
        }
    }

    public void OnClick()
    {
        PlayerStateManager.Current.SessionStats.PendingEpicWarMarks += Amount;
        Messenger.BroadcastToAllListeners("ReceivedEpicWarMark");

        if (CoinText != null)
        {
            GameObject go = GameObjectPoolManager.Instantiate(CoinText, this.gameObject.transform.position, Quaternion.identity);
            if (go != null)
            {
                SpriteText text = Utilities.GetComponentInChildren<SpriteText>(go);
                if (text != null)
                {
                    text.Text = "EPIC!";
                }
            }
        }

        GameObjectPoolManager.Destroy(this.transform.root.gameObject, true);
    }
}
