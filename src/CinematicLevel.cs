/*
 * Serializable bundle of one NPC material and mesh object lists for aeon, bigmo, mukai and
 * rasimov.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct CinematicLevel
{
    public Material npcMaterial;
    public List<GameObject> aeonMeshes;
    public List<GameObject> bigmoMeshes;
    public List<GameObject> mukaiMeshes;
    public List<GameObject> rasimovMeshes;
}
