/*
 * Fills a scroll list with one entry per dragon in the player's record, building each entry from a
 * template as the panel starts to come in. Entries are kept in m_Items by dragon ID, so each
 * refresh adds only dragons not yet listed and leaves existing entries as they are.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Beastiary : PanelUtility
{
    public UIScrollList m_ScrollList;
    public BeastiaryDefinition m_ItemTemplate;
    public UIPanelManager m_PanelManager;

    /// <summary>
    /// Created in Start; RefreshUI needs it to be non-null.
    /// </summary>
    private Dictionary<int, BeastiaryDefinition> m_Items;

    public override void Start()
    {
        base.Start();

        m_Items = new Dictionary<int, BeastiaryDefinition>();
    }

    public override void OnBringInStart(EZTransition EZTFinished)
    {
        base.OnBringInStart(EZTFinished);

        RefreshUI();
    }

    private void RefreshUI()
    {
        if (m_ScrollList == null || m_ItemTemplate == null)
        {
            return;
        }


        bool batchBegan = false;

        // Keys are dragon IDs stored as strings, with the discovery time as the value; an ID with
        // no matching DragonInfo is skipped.
        foreach (KeyValuePair<string, DateTime> dragon in PlayerStateManager.Current.Dragons)
        {
            DragonInfo dragonInfo = DragonList.Instance.GetDragonByID(int.Parse(dragon.Key));
            if (dragonInfo == null)
            {
                continue;
            }

            if (!m_Items.ContainsKey(dragonInfo.ID))
            {
                //We don't have this one!  Create it.
                BeastiaryDefinition go = (BeastiaryDefinition)Instantiate(m_ItemTemplate);
                if (go != null)
                {
                    // The batch opens only when the first new entry is made, so a refresh with
                    // nothing new leaves the list untouched.
                    if (!batchBegan)
                    {
                        m_ScrollList.BeginBatch();
                        batchBegan = true;
                    }

                    UIListItemContainer listItem = go.gameObject.GetComponent<UIListItemContainer>();
                    if (listItem == null)
                    {
                        listItem = go.gameObject.AddComponent<UIListItemContainer>();
                    }

                    go.Setup(dragonInfo, dragon.Value, m_PanelManager);
                    // ScanChildren runs after Setup, so the container takes in the icon that Setup
                    // has just added.
                    listItem.ScanChildren();
                    m_ScrollList.AddItem(go.gameObject);

                    m_Items.Add(dragonInfo.ID, go);
                }
            }
        }

        if (batchBegan)
        {
            m_ScrollList.EndBatch();
            Utilities.ScanChildrenUpward(m_ScrollList.transform);
        }
    }
}
