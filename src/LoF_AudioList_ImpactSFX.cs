/// <summary>
/// Impact sounds, one per impact category.
/// </summary>
[System.Serializable]
public class LoF_AudioList_ImpactSFX : LoF_AudioList
{
	/// <summary>
	/// No impact item passes a second or third argument, so each plays as a one-off with no kept
	/// instance and ignores combat_status; its event path is "event:/SFX/Impacts/" followed by the
	/// field's own name.
	/// </summary>
	public LoF_AudioItem playerBasicAttackHit = Event("SFX/Impacts/playerBasicAttackHit");
	public LoF_AudioItem blade = Event("SFX/Impacts/blade");
	public LoF_AudioItem bullet = Event("SFX/Impacts/bullet");
	public LoF_AudioItem electricity = Event("SFX/Impacts/electricity");
	public LoF_AudioItem explosion = Event("SFX/Impacts/explosion");
	public LoF_AudioItem fire = Event("SFX/Impacts/fire");
	public LoF_AudioItem force = Event("SFX/Impacts/force");
	public LoF_AudioItem magic = Event("SFX/Impacts/magic");
	public LoF_AudioItem missile = Event("SFX/Impacts/missile");
	public LoF_AudioItem shadowwalk = Event("SFX/Impacts/shadowwalk");
}
