/*
 * Waits two frames after RezChangeMat, then replaces the renderer's materials with its first
 * material followed by newMat.
 */
using UnityEngine;
using System.Collections;

public class scr_nme_19_rezMaterialChanger : MonoBehaviour
{
    public Renderer rendererToChange;
    public int matId;
    public Material newMat;

    void RezChangeMat()
    {
        StartCoroutine(ChangeMatCo());
    }

    IEnumerator ChangeMatCo()
    {
        yield return null;
        yield return null;

        rendererToChange.materials = new Material[] { rendererToChange.materials[0], newMat };
    }
}
