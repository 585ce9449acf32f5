// Stand-in for the EZGUI interface kit's scroll list and its item containers (nothing drawn or
// scrolled): the list parents its items and stacks them downward by the height of their controls.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
    private List<GameObject> items = new List<GameObject>();
    private bool batching;
    private float scrollPosition;

    // From 0 (top) to 1 (bottom); recorded only, as nothing is scrolled.
    public float ScrollPosition
    {
        get { return scrollPosition; }
        set { scrollPosition = Mathf.Clamp01(value); }
    }

    // Between BeginBatch and EndBatch, added items are positioned once, at the end.
    public void BeginBatch()
    {
        batching = true;
    }

    public void EndBatch()
    {
        batching = false;
        PositionItems();
    }

    public void AddItem(GameObject item)
    {
        item.transform.parent = transform;
        items.Add(item);
        if (!batching)
        {
            PositionItems();
        }
    }

    // Destroys the items, or deactivates them and takes them out of the list's hierarchy.
    public void ClearList(bool destroy)
    {
        foreach (GameObject item in items)
        {
            if (item == null)
            {
                continue;
            }
            if (destroy)
            {
                Destroy(item);
            }
            else
            {
                item.SetActive(false);
                item.transform.parent = null;
            }
        }
        items.Clear();
    }

    // Stacks the active items downward from the list's origin, each below the one before.
    public void PositionItems()
    {
        float y = 0f;
        foreach (GameObject item in items)
        {
            if (item == null || !item.activeSelf)
            {
                continue;
            }
            UIListItemContainer container = item.GetComponent<UIListItemContainer>();
            float top = 0f, height = 0f;
            if (container != null)
            {
                container.FindOuterEdges();
                top = container.Top;
                height = container.Top - container.Bottom;
            }
            item.transform.localPosition = new Vector3(0f, -y - top, item.transform.localPosition.z);
            y += height;
        }
    }
}

// A list item made of the sprites and texts below it.
public class UIListItemContainer : MonoBehaviour
{
    private List<Component> controls = new List<Component>();
    private bool scanned;

    // The highest and lowest points of its active controls, relative to the container.
    public float Top { get; private set; }
    public float Bottom { get; private set; }

    public void ScanChildren()
    {
        controls.Clear();
        controls.AddRange(GetComponentsInChildren<SpriteRoot>(true));
        controls.AddRange(GetComponentsInChildren<SpriteText>(true));
        scanned = true;
        FindOuterEdges();
    }

    // Sprites extend half their height each way; texts extend downward by their size.
    public void FindOuterEdges()
    {
        if (!scanned)
        {
            ScanChildren();
            return;
        }
        bool any = false;
        Top = Bottom = 0f;
        foreach (Component control in controls)
        {
            if (control == null || !control.gameObject.activeSelf)
            {
                continue;
            }
            float y = control.transform.position.y - transform.position.y;
            SpriteRoot sprite = control as SpriteRoot;
            float high = sprite != null ? y + sprite.height / 2 : y;
            float low = sprite != null ? y - sprite.height / 2 : y - ((SpriteText)control).Size.y;
            Top = any ? Mathf.Max(Top, high) : high;
            Bottom = any ? Mathf.Min(Bottom, low) : low;
            any = true;
        }
    }

    // The list it sits in.
    public UIScrollList GetScrollList()
    {
        for (Transform t = transform.parent; t != null; t = t.parent)
        {
            UIScrollList list = t.GetComponent<UIScrollList>();
            if (list != null)
            {
                return list;
            }
        }
        return null;
    }
}
