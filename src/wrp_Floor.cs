/*
 * Declares an empty MonoBehaviour component with no members or behaviour.
 */
using UnityEngine;

using Pathfinding.Ionic.Zip;
using Rewired;
using Pathfinding.Serialization.JsonFx;
using UnityEngine.UI;
using Pathfinding;

	public class wrp_Floor : MonoBehaviour {
	
}
