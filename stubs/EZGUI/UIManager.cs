// Stand-in for the EZGUI interface kit's UI manager (nothing drawn): it holds the UI cameras and
// tells whether the pointer lies on a visible button.
using UnityEngine;

[System.Serializable]
public class UICameraSettings
{
    public Camera camera;
}

public class UIManager : MonoBehaviour
{
    public UICameraSettings[] uiCameras = new UICameraSettings[0];

    private static UIManager s_Instance;

    public static UIManager instance
    {
        get { return s_Instance; }
    }

    public static bool Exists()
    {
        return s_Instance != null;
    }

    void Awake()
    {
        s_Instance = this;
    }

    void OnDestroy()
    {
        if (s_Instance == this)
        {
            s_Instance = null;
        }
    }

    // Whether Input.mousePosition lies, through the first UI camera, on the rectangle (its width
    // and height around its position) of a button that is active, rendered and not in a dismissed
    // panel.
    public bool DidAnyPointerHitUI()
    {
        Camera cam = uiCameras.Length > 0 && uiCameras[0] != null ? uiCameras[0].camera : null;
        if (cam == null)
        {
            return false;
        }
        Vector3 pointer = Input.mousePosition;
        foreach (GameObject go in Engine.Objects)
        {
            if (!UIPanel.InView(go))
            {
                continue;
            }
            Renderer shown = go.GetComponent<Renderer>();
            if (shown != null && !shown.enabled)
            {
                continue;
            }
            foreach (UIButton button in go.GetComponents<UIButton>())
            {
                Vector3 half = new Vector3(button.width / 2, button.height / 2, 0f);
                Vector3 low = cam.WorldToScreenPoint(button.transform.position - half);
                Vector3 high = cam.WorldToScreenPoint(button.transform.position + half);
                if (pointer.x > Mathf.Min(low.x, high.x) && pointer.x < Mathf.Max(low.x, high.x) &&
                    pointer.y > Mathf.Min(low.y, high.y) && pointer.y < Mathf.Max(low.y, high.y))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
