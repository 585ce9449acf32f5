/*
 * Stats screen that refreshes every second while shown. On each tick, UpdateText creates a
 * StatItem row for any Stat value not seen before, adding all new rows to the scroll list in a
 * single batch, then refreshes every row. m_Items, created in Start, keeps the rows so later ticks
 * only refresh them.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatsPanel : PanelUtility {
    public enum Stat {
        DPS,
        ClickDamage,
        Gold,
        WeaponLevels,
        Clicks,
        Kills,
        BossKills,
        GoldGained,
        GoldSpent,
        UpgradesPurchased,
        MaxLevel,
        TimePlayed,
    }
    public UIScrollList m_ScrollList;
    public StatItem m_ItemTemplate;

    Dictionary<Stat, StatItem> m_Items;

    public override void Start() {
        base.Start();

        m_Items = new Dictionary<Stat, StatItem>();
    }

    public override void OnBringInStart(EZTransition EZTFinished) {
        base.OnBringInStart(EZTFinished);

        // Ticks immediately, then every second until OnDismissEnd cancels it.
        InvokeRepeating("UpdateText", 0f, 1f);
    }

    public override void OnDismissEnd(EZTransition EZTFinished)
    {
        CancelInvoke();
    }

    void UpdateText() {
        if (null == m_ScrollList || null == m_ItemTemplate) {
            return;
        }

        bool isBatching = false;

        foreach (var stat in (Stat[])System.Enum.GetValues(typeof(Stat))) {
            if (!m_Items.ContainsKey(stat)) {
                var item = (StatItem)Instantiate(m_ItemTemplate);
                if (null != item) {
                    // A batch opens only when at least one row is new, so later ticks leave the
                    // list layout alone.
                    if (!isBatching) {
                        m_ScrollList.BeginBatch();
                        isBatching = true;
                    }

                    item.m_Stat = stat;

                    var container = item.gameObject.GetComponent<UIListItemContainer>();
                    if (null == container) {
                        container = item.gameObject.AddComponent<UIListItemContainer>();
                    }
                    // The container collects its children before the list receives it.
                    container.ScanChildren();

                    m_ScrollList.AddItem(item.gameObject);

                    m_Items.Add(stat, item);
                }
            }

            if (m_Items.ContainsKey(stat)) {
                m_Items[stat].Refresh();
            }
        }

        if (isBatching) {
            m_ScrollList.EndBatch();
            // Rescanning upward lets the parent containers pick up the new rows.
            Utilities.ScanChildrenUpward(m_ScrollList.transform);
        }
    }
}
