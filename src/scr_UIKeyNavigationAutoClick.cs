/*
 * Adds no members; it is a scr_UIKeyNavigationOverride under its own component-menu entry.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Key Navigation AutoClick")]
public class scr_UIKeyNavigationAutoClick : scr_UIKeyNavigationOverride
{
}
