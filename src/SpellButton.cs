/*
 * Drives one on-screen spell button. It finds its Spell by _ID through the GetSpell message, casts
 * it on a tap and shows a details panel after a long press. Every frame it restyles itself from
 * the spell's active, cooldown and unlock state, writing a property only when the value changes. A
 * release that follows a shown details panel only closes the panel and does not cast.
 */
using UnityEngine;

public class SpellButton : MonoBehaviour {
    public int _ID;
    public SpriteRoot _BgSprite;
    public Color _ActiveBgColor;
    public Color _InactiveBgColor;
    public SpriteText _CooldownText;
    public GameObject _DisabledOverlay;
    public GameObject _LockIcon;
    public AudioSource _SoundOnClickSuccess;
    public AudioSource _SoundOnClickFail;

    public UIPanel _DetailsPanel;
    public SpriteText _DetailsName;
    public SpriteText _DetailsDescription;
    public SpriteText _DetailsCooldown;

    protected AutoSizer _DetailsPanelSizer;

    protected Spell _Spell;
    protected GameObject _SpellIcon;

    /// <summary>
    /// True while the details panel is in; OnInput uses it to tell a long press from a tap.
    /// </summary>
    protected bool _detailsActive;

    void Start() {
        // The lookup runs through Invoke instead of directly, and FindSpell keeps rescheduling
        // itself until some listener supplies the spell.
        Invoke("FindSpell", 0f);

        _SoundOnClickFail = Utilities.GetAudioSourceInScene(_SoundOnClickFail);
        _SoundOnClickSuccess = Utilities.GetAudioSourceInScene(_SoundOnClickSuccess);
        
        UIButton button = gameObject.GetComponent<UIButton>();
        if (null != button) {
            button.AddInputDelegate(OnInput);
        }

        if (null != _DetailsPanel) {
            _DetailsPanelSizer = _DetailsPanel.gameObject.GetComponent<AutoSizer>();
            HideDetails();
        }
    }

    /// <summary>
    /// Any event other than no change, release outside the button or drag cancels a pending panel
    /// and hides a shown one. A press schedules the panel after 0.5 seconds; a release casts only
    /// if the panel was not already showing, which is why hadDetails is read before hiding.
    /// </summary>
    void OnInput(ref POINTER_INFO ptr) {
        bool hadDetails = _detailsActive;

        if (ptr.evt != POINTER_INFO.INPUT_EVENT.NO_CHANGE && ptr.evt != POINTER_INFO.INPUT_EVENT.RELEASE_OFF && ptr.evt != POINTER_INFO.INPUT_EVENT.DRAG) {
            CancelInvoke("ShowDetails");
            HideDetails();
        }

        switch (ptr.evt) {
            case POINTER_INFO.INPUT_EVENT.PRESS:
                Invoke("ShowDetails", 0.5f);
                break;
            case POINTER_INFO.INPUT_EVENT.RELEASE:
                if (hadDetails) {
                } else {
                    OnPress();
                }
                break;
        }
    }

    void Update() {
        UpdateState();
    }

    void FindSpell() {
        // _ID goes out by reference, and _Spell comes back filled by whichever listener matches
        // it.
        Messenger<int, Spell>.BroadcastToAllListeners("GetSpell", ref _ID, ref _Spell);

        if (null == _Spell) {
            Invoke("FindSpell", 0f);
        }
    }

    void OnPress() {
        if (null != _Spell) {
            // Cast returns false while cooling down, active, locked or without state, and the fail
            // sound plays instead.
            if (_Spell.Cast()) {
                if (_SoundOnClickSuccess != null) {
                    _SoundOnClickSuccess.PlayOneShot(_SoundOnClickSuccess.clip, AudioListener.volume);
                }
            } else {
                if (_SoundOnClickFail != null) {
                    _SoundOnClickFail.PlayOneShot(_SoundOnClickFail.clip, AudioListener.volume);
                }
            }
        }
    }

    /// <summary>
    /// All three texts are filled before resizing, so the sizer measures the final content.
    /// </summary>
    void ShowDetails() {
        if (null == _DetailsPanel || null == _Spell) {
            return;
        }

        if (null != _DetailsName) {
            _DetailsName.Text = _Spell._Name;
        }

        if (null != _DetailsDescription) {
            _DetailsDescription.Text = _Spell.GetDescription();
        }

        if (null != _DetailsCooldown) {
            _DetailsCooldown.Text = _Spell.GetCooldownText();
        }
        
        if (null != _DetailsPanelSizer) {
            _DetailsPanelSizer.Resize();
        }

        _DetailsPanel.BringIn();
        _detailsActive = true;
    }

    void HideDetails() {
        if (null == _DetailsPanel) {
            return;
        }

        _DetailsPanel.Dismiss();
        _detailsActive = false;
    }

    void UpdateState() {
        if (null == _Spell) {
            return;
        }

        // Created once the spell is known. The icon is sized to the button, and the button's own
        // renderer is switched off so only the icon draws.
        if (null == _SpellIcon && null != _Spell._IconPrefab) {
            _SpellIcon = (GameObject)Instantiate(_Spell._IconPrefab, transform.position, Quaternion.identity);
            _SpellIcon.transform.parent = transform;

            // Set icon size to match button size
            SpriteRoot outerSprite = GetComponent<SpriteRoot>();
            SpriteRoot innerSprite = _SpellIcon.GetComponent<SpriteRoot>();
            if (null != outerSprite && null != innerSprite) {
                innerSprite.SetSize(outerSprite.width, outerSprite.height);
            }

            if (null != renderer) {
                renderer.enabled = false;
            }
        }

        if (null != _BgSprite) {
            Color color = _Spell.IsActive() ? _ActiveBgColor : _InactiveBgColor;
            if (_BgSprite.Color != color) {
                _BgSprite.Color = color;
            }
        }

        if (null != _CooldownText) {
            // Rounds up so 0.2 seconds left still shows 1. E.g. 3725 shows "1h", 125 shows "2:05",
            // 45 shows "45" and 0 shows nothing.
            var cooldown = Mathf.CeilToInt(_Spell.GetCooldown());
            string cooldownText = string.Empty;
            if (cooldown > 0) {
                if (cooldown >= 3600) {
                    cooldownText = (cooldown / 3600).ToString() + "h";
                } else if (cooldown >= 60) {
                    cooldownText = (cooldown / 60).ToString() + ":" + (cooldown % 60).ToString("D2");
                } else {
                    cooldownText = cooldown.ToString();
                }
            }
            
            if (_CooldownText.Text != cooldownText) {
                _CooldownText.Text = cooldownText;
            }
        }

        if (null != _DisabledOverlay) {
            // Greyed out while cooling down or while no ability unlocks this spell.
            var disabled = _Spell.GetCooldown() > 0 || !_Spell.IsUnlocked();
            if (_DisabledOverlay.activeSelf != disabled) {
                _DisabledOverlay.SetActive(disabled);
            }
        }

        if (null != _LockIcon) {
            // The lock shows only when this spell is locked but some spell is unlocked; with none
            // unlocked, the whole button is hidden below.
            var locked = !_Spell.IsUnlocked() && _Spell.IsAnySpellUnlocked();
            if (_LockIcon.activeSelf != locked) {
                _LockIcon.SetActive(locked);
            }
        }

        Utilities.HideAllRecursively(gameObject, !_Spell.IsAnySpellUnlocked());
    }
}
