/*
 * Draws a half-transparent red sphere gizmo showing the avatar's damage-aura radius, read when
 * enabled.
 */
using UnityEngine;

public class scr_DamageAura : MonoBehaviour
{
    float _Radius;

    void OnEnable()
    {
        _Radius = scr_GOList.Instance.GetCurrentAvatarScript().attack.damageAura.radius;
    }

    void OnDrawGizmos ()
    {
        Gizmos.color = new Color(1f, 0, 0, .5f);
        Gizmos.DrawSphere(transform.position, _Radius);
    }
}
