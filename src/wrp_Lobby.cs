/*
 * Declares a MonoBehaviour whose only member is an Awake with an empty body.
 */
using UnityEngine;

using Pathfinding.Ionic.Zip;
using Rewired;
using Pathfinding.Serialization.JsonFx;
using UnityEngine.UI;
using Pathfinding;

	public class wrp_Lobby : MonoBehaviour {

		void Awake () {
            
		}
	}
