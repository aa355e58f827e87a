using UnityEngine;

using Pathfinding.Ionic.Zip;
using Rewired;
using Pathfinding.Serialization.JsonFx;
using UnityEngine.UI;
using Pathfinding;

	/// <summary>
	/// Marker component; its Start and Update do nothing.
	/// </summary>
	public class wrp_Lifebar : MonoBehaviour
	{
		// Use this for initialization
		void Start()
		{
        
		}
        

		// Update is called once per frame
	void Update () {
	    
            
		}
	}
