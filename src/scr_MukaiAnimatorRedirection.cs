/*
 * Relays animation events from this object to the avatar by SendMessage, using the same method
 * names.
 */
using UnityEngine;

public class scr_MukaiAnimatorRedirection : MonoBehaviour {
    public scr_Avatar avatar;

    private void PlayFootstep()
    {
        avatar.SendMessage("PlayFootstep");
    }

    private void ShootRelic()
    {
        avatar.SendMessage("ShootRelic");
    }

    private void StopRelicHandFX()
    {
        avatar.SendMessage("StopRelicHandFX");
    }
}
