/*
 * Lets the player claim a waiting forge by clicking. The click picks a random weapon other than
 * the special one, raises its forge count, uses up one waiting forge, shows a dialog and
 * broadcasts the status and DPS updates. Update shows or hides the object every frame from the
 * waiting count.
 */
using UnityEngine;

public class Forge : MonoBehaviour
{
    private Weapon                 WeaponByID;

    public void OnClick()
    {
        if(PlayerStateManager.Current.ForgeWaitingToClaim > 0)
        {
            int weaponID = 0;
            int specialID = 0;

            Messenger<int>.BroadcastToAllListeners("GetSpecialWeaponID", ref specialID);

            // Random.Range with ints excludes the upper bound, so indexes run from 0 to
            // Weapons.Count - 1; a pick equal to the special ID is redrawn.
            do
            {
                weaponID = Random.Range(0, PlayerStateManager.Current.Weapons.Count);
            }
            while(weaponID == specialID);

            PlayerState.WeaponState state = PlayerStateManager.Current.GetWeaponState(weaponID);
            ++state.TimesForged;
            --PlayerStateManager.Current.ForgeWaitingToClaim;
            // The listener fills WeaponByID by ref, and the dialog then reads its Name.
            Messenger<int, Weapon>.BroadcastToAllListeners("GetWeaponByID", ref weaponID, ref WeaponByID);

            UIHelper.Instance.DisplayDialog(YesNoDialog.DialogType.CONTINUE, string.Empty, "Congratulations!  You've just forged [#CD7F32]" + WeaponByID.Name + "[#FFFFFF]!  Damage from that weapon will now increase by 50%!", null, null);

            Messenger.BroadcastToAllListeners("ForgeStatusChanged");
            Messenger.BroadcastToAllListeners("UpdateDPS");
        }
    }

    public void Update()
    {
        if(PlayerStateManager.Current.ForgeWaitingToClaim > 0)
        {
            Utilities.HideAllRecursively(this.gameObject, false);
        }
        else
        {
            Utilities.HideAllRecursively(this.gameObject, true);
        }
    }
}
