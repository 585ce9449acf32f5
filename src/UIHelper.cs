/*
 * Spawns announcement and level-entry text prefabs at fixed positions, destroying the previous
 * copy of each first. It also shows a yes/no dialog that is created once from a prefab and then
 * reused. Start publishes the static Instance and calls PlayerStateManager.Instance.EnterGame.
 */
using UnityEngine;

public class UIHelper : MonoBehaviour
{
    public GameObject m_AnnounceText;
    public Vector3 m_AnnounceSpawnPosition;
    public GameObject m_EnterLevelText;
    public Vector3 m_EnterLevelSpawnPosition;
    public YesNoDialog m_DialogPanel;

    /// <summary>
    /// Set in Start, not Awake, so it is still null for callers that run before this component's
    /// Start.
    /// </summary>
    public static UIHelper Instance;

    private GameObject m_AnnounceTextInstance;
    private GameObject m_EnterLevelTextInstance;
    private YesNoDialog m_DialogInstance;

    // Use this for initialization
    void Start()
    {
        Instance = this;
        PlayerStateManager.Instance.EnterGame();
    }

    public void Announce(string text)
    {
        if (null != m_AnnounceTextInstance)
        {
            Destroy(m_AnnounceTextInstance);
        }
        // Instantiate returns Object, hence the cast; the spawned copy's child SpriteText, if it
        // has one, receives the text.
        m_AnnounceTextInstance = (GameObject)Instantiate(m_AnnounceText, m_AnnounceSpawnPosition, Quaternion.identity);
        if (m_AnnounceTextInstance != null)
        {
            SpriteText sprite = Utilities.GetComponentInChildren<SpriteText>(m_AnnounceTextInstance);
            if (sprite != null)
            {
                sprite.Text = text;
            }
        }
    }

    public void EnterLevelAnnounce(string levelName)
    {
        if (null != m_EnterLevelTextInstance)
        {
            Destroy(m_EnterLevelTextInstance);
        }
        m_EnterLevelTextInstance = (GameObject)Instantiate(m_EnterLevelText, m_EnterLevelSpawnPosition, Quaternion.identity);
        if (m_EnterLevelTextInstance != null)
        {
            SpriteText sprite = Utilities.GetComponentInChildren<SpriteText>(m_EnterLevelTextInstance);
            if (sprite != null)
            {
                // Unlike Announce, this shows the level name after the fixed prefix "Entered: ".
                sprite.Text = "Entered: " + levelName;
            }
        }
    }

    public void DisplayDialog(YesNoDialog.DialogType type, string title, string message, YesNoDialog.ResponseDelegate acceptCallback = null, YesNoDialog.ResponseDelegate declineCallback = null)
    {
        if (null == m_DialogPanel)
        {
            return;
        }

        // Created on first use and then kept, so later calls reuse one dialog and only pass new
        // content and callbacks.
        if (null == m_DialogInstance)
        {
            m_DialogInstance = (YesNoDialog)Instantiate(m_DialogPanel);
        }

        if (null != m_DialogInstance)
        {
            m_DialogInstance.Display(type, title, message, acceptCallback, declineCallback);
        }
    }
}
