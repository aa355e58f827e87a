/*
 * Groups an avatar's audio items into serializable classes so they can be assigned in the Unity
 * inspector. Character-specific basic-attack and special sets are their own nested classes.
 */
using System;
using UnityEngine;

[Serializable]
public class Avatar_AudioParameters
{
    public LoF_AudioItem basicAttack;
    public LoF_AudioItem hurt;
    public LoF_AudioItem death;
    public LoF_AudioItem footstep;
    public LoF_AudioItem invincibility;
    public LoF_AudioItem levitation;
    public LoF_AudioItem confused;
    public LoF_AudioItem hurt_BigMo;
    public LoF_AudioItem death_BigMo;
    public BigMoBasicAttack_AudioParameters basicAttack_BigMo;
    public LoF_AudioItem shieldLost_Mukai;
    public LoF_AudioItem shieldLost_Explosive_Mukai;
    public RasimovBasicAttack_AudioParameters basicAttack_Rasimov;
    public RasimovSpecial_AudioParameters special_Rasimov;
    public LoF_AudioItem tutorial_Death;
    public LoF_AudioItem tutorial_Respawn;
    public LoF_AudioItem tutorial_EndSequence;

    /// <summary>
    /// Loads event instances for only six items, basicAttack through levitation. This method does
    /// not load the other items or the nested sets.
    /// </summary>
    public void LoadAllAvatarSFX()
    {
        basicAttack.eventInstance = LoF_AudioUtilities.LoadSFX(basicAttack);
        hurt.eventInstance = LoF_AudioUtilities.LoadSFX(hurt);
        death.eventInstance = LoF_AudioUtilities.LoadSFX(death);
        footstep.eventInstance = LoF_AudioUtilities.LoadSFX(footstep);
        invincibility.eventInstance = LoF_AudioUtilities.LoadSFX(invincibility);
        levitation.eventInstance = LoF_AudioUtilities.LoadSFX(levitation);
    }
}

/// <summary>
/// Sounds for the BigMo basic attack: its two phases, overheat, error and recharge. This class is
/// referenced from basicAttack_BigMo.
/// </summary>
[Serializable]
public class BigMoBasicAttack_AudioParameters
{
    public LoF_AudioItem attackPhase1;
    public LoF_AudioItem attackPhase2;
    public LoF_AudioItem attackOverheat;
    public LoF_AudioItem attackError;
    public LoF_AudioItem attackRecharge;
}

[Serializable]
public class RasimovBasicAttack_AudioParameters
{
    public LoF_AudioItem flamethrower;
    public LoF_AudioItem flamethrowerEnd;
    public LoF_AudioItem chargeIndicator;
}

[Serializable]
public class RasimovSpecial_AudioParameters
{
    public LoF_AudioItem hardToKillAmbiance;
    public LoF_AudioItem hardToKillCountdown;
    public LoF_AudioItem hardToKillRevive;
    public LoF_AudioItem levelUp;
    public LoF_AudioItem levelUpCard;
    public LoF_AudioItem bloodyKarmaActivation;
}
