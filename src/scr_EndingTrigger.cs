/*
 * Starts the ending when the current avatar's collider enters this trigger. Other colliders are
 * ignored, and repeated entries are absorbed by StartEnd.
 */
using UnityEngine;

using Pathfinding.Ionic.Zip;
using Rewired;
using Pathfinding.Serialization.JsonFx;
using UnityEngine.UI;
using Pathfinding;

	public class scr_EndingTrigger : MonoBehaviour
	{
		public scr_Ending endingScript;
        
		void OnTriggerEnter(Collider mustBeAvatar)
		{           
			if (mustBeAvatar.gameObject == scr_GOList.Instance.GetCurrentAvatar())
			{
				endingScript.StartEnd();
			}
		}
	}
