/*
 * Leaves a burning patch after a burst: DataLoad builds a mobility-modified damage-over-time hit
 * without pushback, and Update ends it after the normal duration measured in avatar time. Enemies
 * standing in it get a flame DoT, and SelfDestruct informs the burst-remaining power before
 * destroying the object.
 */
using UnityEngine;

public class scr_BurstRemains : MonoBehaviour
{
    public float duration;
    public LoF.HitData hitData;
    public float tickRate;

    public float Timer{get; set;}
    public void DataLoad(scr_MobilityBurstRemaining param)
    {
        hitData = new LoF.HitData(false, scr_GOList.Instance.GetCurrentAvatarScript().GetModifiedMobilityDamage(param.dotDamage), false, param.useSpecialDeath, param.useExplosiveDeath, new Vector3(), null);
        tickRate = param.tickRate;
        duration = param.normalDuration;
    }

    void Update ()
    {
        Timer += Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio();
        if (Timer > duration)
            SelfDestruct();
	}
    
    public void SelfDestruct()
    {
        // The power is told first so it can drop this remain from whatever it tracks before the
        // object goes.
        scr_PowerInfoManager.instance.mobility.burstRemaining.RemainsSelfDestructing(this);
        Destroy(gameObject);
    }

    public void OnTriggerStay(Collider other)
    {
        // Only trigger colliders tagged nme that carry scr_NmeMain directly are affected.
        if (other.tag != "nme")
            return;

        if (!other.isTrigger)
            return;

        scr_NmeMain nme = other.GetComponent<scr_NmeMain>();
        if (!nme)
            return;

        // When ResetBuff returns false, a fresh RemainsFlame DoT is added and the sound plays;
        // otherwise no new buff and no sound.
        if(!nme.ResetBuff("RemainsFlame"))
        {
            Nme_BuffItem buff = new Nme_BuffItem_DoT("RemainsFlame", hitData, tickRate, 0.1f);
            nme.AddBuff(buff, false, false);
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.burstRemains, false);
        }
    }
}
