/*
 * On spawn, shows the shield only once the avatar's amplifier relic tier reaches its
 * projectile-reflection tier, then activates exactly one of two parts at random.
 */
using UnityEngine;

public class scr_AmplifierPartition : MonoBehaviour
{
    public GameObject partA;
    public GameObject partB;
    public GameObject shield;

    void Start ()
    {
        scr_RelicAmplifier relic = scr_GOList.Instance.GetCurrentAvatarScript().relics.relicAmplifier;
        shield.SetActive(relic.tier >= relic.tierForProjectileReflection);

        // Random.value is in [0, 1], so each part is picked about half the time; the two SetActive
        // calls keep the parts mutually exclusive.
        bool random = Random.value > 0.5f;
        partA.SetActive(random);
        partB.SetActive(!random);
    }
}
