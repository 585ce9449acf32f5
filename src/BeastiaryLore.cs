/*
 * Shows the name, lore text, discovery time and icon of one dragon in a panel. An
 * "UpdateBeastiaryLore" message stores the dragon ID and asks PanelManager to bring the panel in.
 * RefreshUI runs from OnBringInStart and reads that ID, and ResetUI clears the fields once
 * dismissal ends.
 */
using UnityEngine;
using System;

public class BeastiaryLore : PanelUtility
{
    public SpriteText DragonLoreName;
    public SpriteText DragonLore;
    public UIListItemContainer LoreContainer;
    public UIPanelManager PanelManager;
    public GameObject IconPlaceholder;
    public SpriteText DiscoveredDate;

    /// <summary>
    /// The icon copy this panel made; it is destroyed on reset and before a new one is made.
    /// </summary>
    private PackedSprite m_Graphic;
    private int m_DragonID = -1;

    public override void OnEnable()
    {
        base.OnEnable();

        Messenger<int, bool>.AddListener(gameObject, "UpdateBeastiaryLore", OnUpdateBeastiaryLore);
    }

    /// <summary>
    /// OnDisable() - On disable
    /// </summary>
    public override void OnDisable()
    {
        base.OnDisable();

        Messenger<int, bool>.RemoveListener(gameObject, "UpdateBeastiaryLore", OnUpdateBeastiaryLore);
    }

    public override void OnBringInStart(EZTransition EZTFinished)
    {
        base.OnBringInStart(EZTFinished);

        RefreshUI();
    }
    public override void OnDismissEnd(EZTransition EZTFinished)
    {
        base.OnDismissEnd(EZTFinished);

        ResetUI();
    }

    public void OnUpdateBeastiaryLore(ref int dragonID, ref bool show)
    {
        // Requests that arrive while the panel is visible are ignored, so the dragon shown does
        // not change under an open panel.
        if (GetIsVisible())
        {
            return;
        }

        m_DragonID = dragonID;

        // With show false, the ID is only stored and is used at the next bring-in.
        if (show && PanelManager != null)
        {
            PanelManager.BringIn(gameObject.name);
        }
    }

    public void ResetUI()
    {
        if (DragonLoreName != null)
        {
            DragonLoreName.Text = "";
        }

        if (DragonLore != null)
        {
            DragonLore.Text = "";
        }

        if (m_Graphic != null)
        {
            Destroy(m_Graphic.gameObject);
        }

        if(DiscoveredDate != null)
        {
            DiscoveredDate.Text = "";
        }
    }

    public void RefreshUI()
    {
        DragonInfo dragonInfo = DragonList.Instance.GetDragonByID(m_DragonID);

        // An ID with no matching dragon, such as the initial -1, leaves every field cleared.
        if(dragonInfo == null)
        {
            ResetUI();
            return;
        }

        if (DragonLoreName != null)
        {
            DragonLoreName.Text = dragonInfo.Name;
        }

        if (DragonLore != null)
        {
            DragonLore.Text = dragonInfo.Lore;

            // The container's edges are recomputed after the new text is set, and only then is the
            // list scrolled to the top and repositioned, so the layout matches the new lore
            // length.
            if (LoreContainer != null)
            {
                LoreContainer.FindOuterEdges();
            }

            UIScrollList scrollList = LoreContainer != null ? LoreContainer.GetScrollList() : null;
            if (scrollList != null)
            {
                scrollList.ScrollPosition = 0;
                scrollList.PositionItems();
            }
        }

        // Discovery times are keyed by the ID as a string; a dragon missing from the player's
        // record leaves the date text unchanged.
        if(DiscoveredDate != null && PlayerStateManager.Current.Dragons.ContainsKey(m_DragonID.ToString()))
        {
            DateTime discovered = PlayerStateManager.Current.Dragons[m_DragonID.ToString()];
            DiscoveredDate.Text = discovered.ToShortDateString() + " " + discovered.ToLongTimeString();
        }

        if (IconPlaceholder != null && dragonInfo.Image != null)
        {
            if (m_Graphic != null)
            {
                Destroy(m_Graphic.gameObject);
            }

            m_Graphic = (PackedSprite)Instantiate(dragonInfo.Image);
            if (m_Graphic != null)
            {
                m_Graphic.gameObject.transform.parent = IconPlaceholder.gameObject.transform;
                m_Graphic.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.01f);
            }
        }
    }
}
