/*
 * Serializable data: a package ties a cinematic's name and ID to a list of lines, and each line is
 * a localization key with two timeline ints.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LoF_SubtitleLine {
    public string localizationKey;
    public int posTimeline;
    public int deathTimeline;
}

[System.Serializable]
public class LoF_SubtitlePackage {
    public string cinematicName;
    public Cinematics cinematicID;    
    public List<LoF_SubtitleLine> lines;
}
