/*
 * Fills one bestiary entry from a DragonInfo. Its lore button broadcasts "UpdateBeastiaryLore"
 * with the stored dragon ID and show set to true.
 */
using UnityEngine;
using System;

public class BeastiaryDefinition : MonoBehaviour
{
    public SpriteText DragonName;
    public GameObject IconPlaceholder;
    public SpriteText DiscoveredDate;
    public UIBtnChangePanel LoreButton;

    /// <summary>
    /// Stays -1 until Setup runs; OnLoreClick sends whatever value it holds.
    /// </summary>
    private int DragonID = -1;

    public void Setup(DragonInfo dragon, DateTime discovered, UIPanelManager panelManager)
    {
        DragonID = dragon.ID;

        if (DragonName != null)
        {
            DragonName.Text = dragon.Name;
        }

        if(DiscoveredDate != null)
        {
            // Shows the discovery time as the short date followed by the long time, both in the
            // current culture's format.
            DiscoveredDate.Text = discovered.ToShortDateString() + " " + discovered.ToLongTimeString();
        }

        if(LoreButton != null)
        {
            LoreButton.panelManager = panelManager;
        }

        if(IconPlaceholder != null && dragon.Image != null)
        {
            PackedSprite graphic = (PackedSprite)Instantiate(dragon.Image);
            if (graphic != null)
            {
                graphic.gameObject.transform.parent = IconPlaceholder.gameObject.transform;
                // The copied sprite is centred on the placeholder and offset 0.01 along its
                // negative local z.
                graphic.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.01f);
            }
        }
    }

    public void OnLoreClick()
    {
        bool show = true;
        Messenger<int, bool>.BroadcastToAllListeners("UpdateBeastiaryLore", ref DragonID, ref show);
    }
}
