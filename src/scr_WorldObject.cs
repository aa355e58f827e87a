/*
 * Base MonoBehaviour with an objectName and empty virtual Awake, Start and Update, so subclasses
 * can override them without calling the base versions. SendFloatingText has an empty body.
 */
using UnityEngine;

using Pathfinding.Ionic.Zip;
using Rewired;
using Pathfinding.Serialization.JsonFx;
using UnityEngine.UI;
using Pathfinding;

	public class scr_WorldObject : MonoBehaviour
	{
		public string objectName;
        

		protected virtual void Awake()
		{
		}
        
		protected virtual void Start()
		{
		}
        

		protected virtual void Update()
		{
	    
		}
        
        
        
		public void SendFloatingText(string text, Vector3 target)
		{
		}
	}
