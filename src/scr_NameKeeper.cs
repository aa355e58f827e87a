/*
 * Component carrying one serialized string, keptName, with no behaviour of its own.
 */
using UnityEngine;

[ExecuteInEditMode]
public class scr_NameKeeper : MonoBehaviour {
	public string keptName;
}
