/*
 * Owns the live Spell objects. Awake instantiates each configured prefab under this object, and
 * the GetSpell message hands back the instance whose _ID matches. ResetSpellCooldowns clears every
 * running cooldown.
 */
using UnityEngine;

public class SpellList : MonoBehaviour {
    public Spell[] _List;

	protected Spell[] _ListInstances;

	void Awake () {
        _ListInstances = new Spell[_List.Length];
		for (int i = 0; i < _List.Length; ++i) {
            _ListInstances[i] = (Spell)Instantiate(_List[i]);
            _ListInstances[i].transform.parent = transform;
		}
	}

    void OnEnable() {
        Messenger<int, Spell>.AddListener(gameObject, "GetSpell", OnGetSpell);
    }

    void OnDisable() {
        Messenger<int, Spell>.RemoveListener(gameObject, "GetSpell", OnGetSpell);
    }

    /// <summary>
    /// Gives the first instance with a matching ID, or null when none matches.
    /// </summary>
    void OnGetSpell(ref int ID, ref Spell spell) {
        spell = null;
        for (int i = 0; i < _ListInstances.Length; ++i) {
            if (null != _ListInstances[i] && _ListInstances[i]._ID == ID) {
                spell = _ListInstances[i];
                break;
            }
        }
    }

    public void ResetSpellCooldowns() {
        if (null == _ListInstances) {
            return;
        }
        for (int i = 0; i < _ListInstances.Length; ++i) {
            if (null != _ListInstances[i] && _ListInstances[i].GetCooldown() > 0f) {
                _ListInstances[i].ResetCooldown();
            }
        }
    }
}
