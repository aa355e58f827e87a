/*
 * Applies heat and greying full-screen materials to this camera's image. The component enables
 * itself only while at least one effect is on, which keeps OnRenderImage from running otherwise.
 */
using UnityEngine;

public class scr_CameraBlit : MonoBehaviour
{
    public Material heatMaterial;
    public Material greyingMaterial;

    private bool _HeatActive;
    private bool _GreyActive;

    public void SetActiveHeat(bool activate)
    {
        _HeatActive = activate;
        SetEnabled();
    }

    public void SetActiveGrey(bool activate)
    {
        _GreyActive = activate;
        SetEnabled();
    }

    void SetEnabled()
    {
        // Unity calls OnRenderImage only on an enabled component, so turning both effects off
        // stops all blits.
        enabled = _HeatActive || _GreyActive;
    }


    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {

        if(_HeatActive)
        {
            Graphics.Blit(src, dest, heatMaterial);
        }
        if(_GreyActive)
        {
            Graphics.Blit(src, dest, greyingMaterial);
        }

    }

}
