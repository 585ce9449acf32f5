/*
 * Shows the panel between stages and passes the level change on once it closes.
 * ShowStageTransition stores the target level, fills the texts and brings the panel in. When the
 * bring-in ends, a timer dismisses the panel, and when the dismissal ends the target level goes
 * out in PreSetMap. A PreAscend message sets a cancel flag that stops both steps and dismisses a
 * visible panel; only the next ShowStageTransition clears the flag.
 */
using UnityEngine;

public class StageTransitionPanel : PanelUtility {
    public SpriteText m_HeaderText;
    public SpriteText m_HeaderText2;
    public SpriteText m_NextStageText;
    public GameObject m_BossFight;
    public SpriteText m_BossName;
    public SpriteText m_UpNext;
    
    public float m_PanelDuration = 2f;
    public float m_ExtraBossDuration = 1f;
    public bool m_ShowFullStageName = false;
    /// <summary>
    /// Level the player moves to, also sent on in PreSetMap.
    /// </summary>
    int m_LevelTo;
    bool m_ThisIsBoss;
    bool m_NextIsBoss;
    bool m_CancelStageTransition;
	
    public override void OnEnable() {
        base.OnEnable();
        Messenger<int>.AddListener(gameObject, "ShowStageTransition", ShowStageTransition);
        Messenger.AddListener(gameObject, "PreAscend", OnPreAscend);
    }

    public override void OnDisable() {
        base.OnDisable();
        Messenger<int>.RemoveListener(gameObject, "ShowStageTransition", ShowStageTransition);
        Messenger.RemoveListener(gameObject, "PreAscend", OnPreAscend);
    }

    void ShowStageTransition(ref int level) {
        // Clears a cancel left from an earlier PreAscend so this transition runs to the end.
        m_CancelStageTransition = false;

        m_LevelTo = level;

        UpdateDisplay();

        BringIn();
    }

    void OnPreAscend() {
        m_CancelStageTransition = true;

        if (m_IsVisible) {
            Dismiss();
        }
    }

    void UpdateDisplay() {
        int levelTo = m_LevelTo;
        int stageTo = MapList.GetStageForLevel(levelTo);
        // The header describes the level being left, read from player state; the boss section
        // describes the target level.
        m_ThisIsBoss = MapList.Instance.IsBossLevel(PlayerStateManager.Current.CurrentLevel);
        m_NextIsBoss = MapList.Instance.IsBossLevel(levelTo);

        if (m_ThisIsBoss) {
            if (null != m_HeaderText) {
                m_HeaderText.Text = "Boss";
            }
            if (null != m_HeaderText2) {
                m_HeaderText2.Text = "Defeated!";
            }
        } else {
            if (null != m_HeaderText) {
                if (Attack.Instance.IsFinalStage) {
                    m_HeaderText.Text = "World";
                } else {
                    m_HeaderText.Text = "Stage";
                }
            }
            if (null != m_HeaderText2) {
                m_HeaderText2.Text = "Complete!";
            }
        }

		if(null != m_NextStageText) {
            if (m_ShowFullStageName) {
                if (Attack.Instance.IsFinalStage) {
					//show the next world's stage name, scaled by the next MobScaleFactor
                    m_NextStageText.Text = MapList.GetStageName(MapList.Next.MapName, stageTo, MapList.NextMobScaleFactor);
                } else {
                    m_NextStageText.Text = MapList.GetStageName(MapList.Current.MapName, stageTo, MapList.MobScaleFactor);
                }
            } else {
                if (Attack.Instance.IsFinalStage) {
					//show the next world's name and its difficulty scaling, but no stage number
                    m_NextStageText.Text = MapList.Next.MapName + (MapList.NextMobScaleFactor > 0f ? " " + ((int)MapList.NextMobScaleFactor + 1) : string.Empty);
                } else {
					//show the number of the next stage
                    m_NextStageText.Text = "Stage " + stageTo;
                }
            }
		}

        if (null != m_BossFight) {
            m_BossFight.SetActive(m_NextIsBoss);

            if (m_NextIsBoss && null != m_BossName) {
                DragonInfo bossInfo = null;
                MapList.MobType bossType = MapList.MobType.MOB;
                // Asks the map list which mob is at the target level so the boss can be named.
                MapList.Instance.onGetMob(ref levelTo, ref bossInfo, ref bossType);
                m_BossName.Text = bossInfo.Name;
            }
        }

        if (null != m_UpNext) {
            if(Attack.Instance.IsFinalStage && m_ShowFullStageName == false) {
				m_UpNext.Text = "New World!";
			} else {
                m_UpNext.Text = "Up Next:";
			}
        }
    }

    void HidePanel() {
        Dismiss();
    }
	
	public override void OnBringInEnd(EZTransition EZTFinished)
	{
		base.OnBringInEnd(EZTFinished);
        if (m_CancelStageTransition) {
            return;
        }
        // E.g. with the defaults 2 and 1, the panel stays 3 seconds when a boss is next and 2
        // otherwise.
        Invoke("HidePanel", m_PanelDuration + (m_NextIsBoss ? m_ExtraBossDuration : 0f));
	}
	
	public override void OnDismissEnd(EZTransition EZTFinished) {
		base.OnDismissEnd(EZTFinished);
        if (m_CancelStageTransition) {
            return;
        }
        bool success = false;
        // Sent only after the panel has finished leaving; the returned success flag is not read.
        Messenger<int, bool>.BroadcastToAllListeners("PreSetMap", ref m_LevelTo, ref success);
	}
}
