using UnityEngine;

/// <summary>
/// Help panel of the last-hit room ("LastHitHelp").
/// </summary>
public class scr_Panel_LastHitHelp : MonoBehaviour
{
}
