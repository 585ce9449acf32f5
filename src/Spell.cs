/*
 * Runs one timed or instant player spell. Cast applies the effect and starts the cooldown; for
 * timed types it also starts an active duration. Update counts both down by Time.deltaTime, and
 * expiry calls Uncast. Countdown state lives in a PlayerState.SpellState looked up by _ID.
 * OnPlayerStateChange reloads it on player state changes or the SpellUnlocked message, then
 * reapplies or removes the effect so the bonuses match the loaded duration. Timed effects write
 * static bonus fields shared by every Spell, while PERMANENTDMG and DOUBLEEFFECT write to
 * PlayerStateManager.Current instead.
 */
using UnityEngine;
using System;

public class Spell : MonoBehaviour {
    public enum Type {
        AUTOCLICK,
        DMGALL,
        CRITCHANCE,
        GOLDPERCENT,
        GOLDCLICKS,
        PERMANENTDMG,
        CLICKPERCENT,
        DOUBLEEFFECT,
    }

    /// <summary>
    /// _ID selects this spell's SpellState and is compared with the integer Value of UNLOCKSPELL
    /// weapon abilities.
    /// </summary>
    public int _ID;
    public string _Name;
    public Type _Type;
    /// <summary>
    /// Bonus amount; for PERMANENTDMG it is a percentage, e.g. 10 multiplies the damage scalar by
    /// 1.1.
    /// </summary>
    public float _Value;
    /// <summary>
    /// In seconds, since Update subtracts Time.deltaTime from the copied countdown.
    /// </summary>
    public float _BaseCooldown;
    /// <summary>
    /// Seconds the effect stays on; Cast ignores it for PERMANENTDMG and DOUBLEEFFECT.
    /// </summary>
    public float _BaseDuration = 30f;
    public string _FlavorText;

	//actual values for these bonuses are set to the configured spell _Values while they're active
	//and subsequently referred to in the rest of the code when their meaning is needed
	public static float AutoClickRate = 0;
	public static float DamageAllBonus = 0;
	public static float CritChanceBonus = 0;
	public static float GoldPercentBonus = 0;      //percentage increase in gold from all kills
	public static float GoldClicksBonus = 0;       //percentage of gold from singled selected kills
	public static float ClickPercentBonus = 0;

    public GameObject _IconPrefab;
    public GameObject _VisualFx;

    /// <summary>
    /// Copied from _BaseDuration in Awake and used only in the description text.
    /// </summary>
    protected float _MaxDuration;
    protected bool _Unlocked;
    protected bool _AnySpellUnlocked;
    protected bool _Active; //have to track whether the spell is on or not so we can detect the change to off

    /// <summary>
    /// Null until player state exists; each method that touches the countdowns checks it first.
    /// </summary>
    protected PlayerState.SpellState _State;
    /// <summary>
    /// Only one effect object exists at a time; ShowVisualFx creates and destroys it.
    /// </summary>
    protected GameObject _VisualFxInstance;

    /// <summary>
    /// Clears every static bonus at once, whereas Uncast zeroes only its own type.
    /// </summary>
    public static void ResetAllBonuses() {
        AutoClickRate = 0f;
		DamageAllBonus = 0f;
		CritChanceBonus = 0f;
		GoldPercentBonus = 0f;
		GoldClicksBonus = 0f;
		ClickPercentBonus = 0f;
    }

    void Awake() {
        _MaxDuration = _BaseDuration;

        // Loading here lets a spell restored mid-duration reapply its bonus before its first
        // Update; the message listeners are not added until OnEnable.
        OnPlayerStateChange();
    }

    public void OnEnable() {
        Messenger.AddListener(gameObject, "PlayerStateChange", OnPlayerStateChange);
        Messenger.AddListener(gameObject, "SpellUnlocked", OnSpellUnlocked);
    }

    public void OnDisable() {
        Messenger.RemoveListener(gameObject, "PlayerStateChange", OnPlayerStateChange);
        Messenger.RemoveListener(gameObject, "SpellUnlocked", OnSpellUnlocked);
    }

    /// <summary>
    /// Cooldown and duration count down independently, and each is clamped at zero so the &gt; 0f
    /// checks elsewhere stay exact.
    /// </summary>
    void Update() {
        if (_State == null) {
            return;
        }

        if (_State.CooldownRemaining > 0f) {
            _State.CooldownRemaining -= Time.deltaTime;
            if (_State.CooldownRemaining <= 0f) {
                _State.CooldownRemaining = 0f;
            }
        }

        if (_State.ActiveDurationRemaining > 0f) {
			_State.ActiveDurationRemaining -= Time.deltaTime;
			// Reaching zero this frame ends the effect through Uncast, which also broadcasts
			// UpdateDPS.
			if (_State.ActiveDurationRemaining <= 0f) {
                _State.ActiveDurationRemaining = 0f;
                Uncast();
            }
		} else if (_Active) {
            Uncast(); // its time ran out while the game was away
        }
    }

    /// <summary>
    /// Rebuilds _State and both unlock flags from scratch, then brings the applied effect in line
    /// with the loaded duration.
    /// </summary>
    void OnPlayerStateChange() {
        _Unlocked = false;
        _AnySpellUnlocked = false;
        _State = null;
        if (PlayerStateManager.Current != null) {
            _State = PlayerStateManager.Current.GetSpellState(_ID);

            //_Unlocked is true only if this spell is unlocked through an ability
            //_AnySpellUnlocked is true whenever this spell OR ANOTHER is unlocked
            if (PlayerStateManager.Current.Weapons != null) {
                // Each owned weapon is resolved through the GetWeaponByID message; weapons that
                // come back null are skipped.
                foreach (var weaponState in PlayerStateManager.Current.Weapons.Values) {
                    var id = weaponState.ID;
                    Weapon weapon = null;
                    Messenger<int, Weapon>.BroadcastToAllListeners("GetWeaponByID", ref id, ref weapon);
                    if (null != weapon && weapon.Abilities != null) {
                        for (int i = 0; i < weapon.Abilities.Length; ++i) {
                            if (weapon.Abilities[i].AbilityType != Weapon.AbilityDescription.Type.UNLOCKSPELL)
                                continue;

                            var unlocksSpell = (int)weapon.Abilities[i].Value;
                            // Once some spell is known to be unlocked, abilities for other spells
                            // can no longer change either flag, so their state lookup is skipped.
                            if (unlocksSpell != _ID && _AnySpellUnlocked)
                                continue;
                            var abilityState = PlayerStateManager.Current.GetAbilityState(weaponState, i);
                            if (abilityState != null && abilityState.Unlocked != 0) {
                                if (unlocksSpell == _ID)
                                    _Unlocked = true;
                                _AnySpellUnlocked = true;
                            }
                        }
                    }
                }
            }
        }

        if (_State != null) {
			// E.g. a save loaded with 12 seconds left: the spell is not yet _Active, so the effect
			// is reapplied (doubled if EffectDoubled was stored) and marked active.
			if (!_Active && _State.ActiveDurationRemaining > 0f) {
				ApplyActualEffect(_State.EffectDoubled != 0);
                ShowVisualFx(true);
                _Active = true;
			} else if (_Active && _State.ActiveDurationRemaining <= 0f) {
				UnapplyActualEffect();
                ShowVisualFx(false);
                _Active = false;
			}
		}
    }

    void OnSpellUnlocked() {
        OnPlayerStateChange();
    }

    public bool IsActive() {
        if (_State == null) {
            return false;
        }
        //the double effect spell doesn't use the active time, it just uses a flag to indicate its helper
        //is ready to use the next spell
        if (_Type == Spell.Type.DOUBLEEFFECT) {
            return PlayerStateManager.Current.SpellDoubleActive != 0;
        } else {
            return _State.ActiveDurationRemaining > 0f;
        }
    }

    public bool IsUnlocked() {
        return _Unlocked;
    }

    public bool IsAnySpellUnlocked() {
        return _AnySpellUnlocked;
    }

    public void ResetCooldown() {
        if (_State != null) {
            _State.CooldownRemaining = 0f;
        }
    }

    public float GetCooldown() {
        return _State != null ? _State.CooldownRemaining : 0f;
    }

    /// <summary>
    /// Casting needs loaded state, no cooldown, no running duration, and an ability that unlocks
    /// this spell.
    /// </summary>
    public bool CheckCooldown() {
        if (_State == null || _State.CooldownRemaining > 0f || _State.ActiveDurationRemaining > 0f || !_Unlocked) {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// force skips the cooldown, duration and unlock checks but still needs loaded state.
    /// </summary>
    public bool Cast(bool force = false) {
        if (_State == null) {
            return false;
        }

        if (!force && !CheckCooldown()) {
            return false;
        }

        // Read before applying, so a DOUBLEEFFECT cast sees the flag as it was and not the value
        // its own effect sets.
        bool doubleEffect = PlayerStateManager.Current.SpellDoubleActive != 0;

        // Apply spell effect
        ApplyActualEffect(doubleEffect);

        // Start cooldown
        _State.CooldownRemaining = _BaseCooldown;
        // These two types have no timed effect, so _Active stays false and Update never calls
        // Uncast on them.
        if (_Type == Type.PERMANENTDMG || _Type == Type.DOUBLEEFFECT) {
            _State.ActiveDurationRemaining = 0f;
            _Active = false;
        } else {
            _State.ActiveDurationRemaining = _BaseDuration;
            _Active = true;
        }

        // Stored so OnPlayerStateChange can reapply the doubled value after a reload.
        _State.EffectDoubled = doubleEffect ? 1 : 0;

        // If we just used the double ability, it is.. um, used up
        if (doubleEffect && _Type != Type.DOUBLEEFFECT) {
            PlayerStateManager.Current.SpellDoubleActive = 0;
        }

        ShowVisualFx(true);

        // Listeners recompute damage per second with the new bonus.
        Messenger.BroadcastToAllListeners("UpdateDPS");

        return true;
    }

    public void ApplyActualEffect(bool doubleEffect) {
        // E.g. _Value 25 with the double flag set gives 50.
        var effectValue = doubleEffect ? _Value * 2f : _Value;
        
        switch (_Type) {
            case Type.AUTOCLICK:
			    Spell.AutoClickRate = effectValue;
                break;
            case Type.DMGALL:
			    Spell.DamageAllBonus = effectValue;
                break;
            case Type.CRITCHANCE:
			    Spell.CritChanceBonus = effectValue;
                break;
            case Type.GOLDPERCENT:
			    Spell.GoldPercentBonus = effectValue;
                break;
            case Type.GOLDCLICKS:
			    Spell.GoldClicksBonus = effectValue;
                break;
            case Type.PERMANENTDMG:
                // Multiplies instead of setting, so casts stack: two casts at 10 give 1.1 × 1.1 =
                // 1.21, and a doubled cast gives 1.2.
                PlayerStateManager.Current.SpellPermDmgScalar *= (1.0f + (effectValue * 0.01f));
                break;
            case Type.CLICKPERCENT:
			    Spell.ClickPercentBonus = effectValue;
                break;
            case Type.DOUBLEEFFECT:
                PlayerStateManager.Current.SpellDoubleActive = 1;
                break;
        }
    }

    /// <summary>
    /// Ends the effect. It zeroes the duration, clears _Active, removes the bonus and hides the
    /// effect object, while the cooldown keeps running.
    /// </summary>
    public void Uncast() {
        if (null == _State)
            return;
		_State.ActiveDurationRemaining = 0f;
        _Active = false;
        UnapplyActualEffect();
        ShowVisualFx(false);

        Messenger.BroadcastToAllListeners("UpdateDPS");
    }

    /// <summary>
    /// Zeroes instead of subtracting, so this type's static bonus ends even if another spell of the
    /// same type set it. PERMANENTDMG resets the scalar to 1, which drops every stacked cast.
    /// </summary>
    void UnapplyActualEffect() {
        switch (_Type) {
            case Type.AUTOCLICK:
			    Spell.AutoClickRate = 0;
                break;
            case Type.DMGALL:
			    Spell.DamageAllBonus = 0;
                break;
            case Type.CRITCHANCE:
			    Spell.CritChanceBonus = 0;
                break;
            case Type.GOLDPERCENT:
			    Spell.GoldPercentBonus = 0;
                break;
            case Type.GOLDCLICKS:
			    Spell.GoldClicksBonus = 0;
                break;
            case Type.PERMANENTDMG:
			    PlayerStateManager.Current.SpellPermDmgScalar = 1f;
                break;
            case Type.CLICKPERCENT:
			    Spell.ClickPercentBonus = 0;
                break;
            case Type.DOUBLEEFFECT:
                PlayerStateManager.Current.SpellDoubleActive = 0;
                break;
        }
    }

    /// <summary>
    /// Show creates the object only if none exists, so repeated calls don't duplicate it; hide
    /// destroys it and clears the reference.
    /// </summary>
    void ShowVisualFx(bool show) {
        if (null == _VisualFx) {
            return;
        }

        if (show) {
            if (null == _VisualFxInstance) {
                _VisualFxInstance = (GameObject)Instantiate(_VisualFx);
            }
        } else {
            if (null != _VisualFxInstance) {
                DestroyObject(_VisualFxInstance);
                _VisualFxInstance = null;
            }
        }
    }

    /// <summary>
    /// Tooltip text built from _Value and _MaxDuration; a type not listed gives an empty string.
    /// </summary>
    public string GetDescription() {
        switch (_Type) {
            case Type.AUTOCLICK:
                return "Automatically tap " + _Value + "x per second for " + _MaxDuration + " seconds.";
            case Type.DMGALL:
                return "Increase all damage by " + _Value + "% for " + _MaxDuration + " seconds.";
            case Type.CRITCHANCE:
                return "Increase crit chance by " + _Value + "% for " + _MaxDuration + " seconds.";
            case Type.GOLDPERCENT:
                return "Increase gold dropped by " + _Value + "% for " + _MaxDuration + " seconds.";
            case Type.GOLDCLICKS:
                return "Enemies drop " + _Value + "% of their gold each time you click them for " + _MaxDuration + " seconds.";
            case Type.PERMANENTDMG:
                return "Increase all damage by " + _Value + "% until next Chronoshift.";
            case Type.CLICKPERCENT:
                return "Increase tap damage by " + _Value + "% for " + _MaxDuration + " seconds.";
            case Type.DOUBLEEFFECT:
                return "Double the effect of the next spell you cast";
        }
        return string.Empty;
    }

    /// <summary>
    /// Adds a placeholder only for each nonzero hour, minute and second part, then formats once;
    /// string.Format ignores unused arguments. E.g. 5400 gives "Cooldown: 1h 30m", 45 gives
    /// "Cooldown: 45s" and 0 gives "Cooldown: None".
    /// </summary>
    public string GetCooldownText() {
        string timeString = "Cooldown:";
        if (_BaseCooldown > 0f) {
            TimeSpan timeSpan = TimeSpan.FromSeconds(_BaseCooldown);
            if (timeSpan.Hours > 0) {
                timeString += " {0}h";
            }
            if (timeSpan.Minutes > 0) {
                timeString += " {1}m";
            }
            if (timeSpan.Seconds > 0) {
                timeString += " {2}s";
            }
            timeString = string.Format(timeString, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        } else {
            timeString += " None";
        }
        return timeString;
    }
}
