/*
 * In the editor, draws a red sphere at this position and a "Boss" icon 1.5 units above it, but
 * only while no scr_GameManager instance exists.
 */
using UnityEngine;

using Pathfinding.Ionic.Zip;
using Rewired;
using Pathfinding.Serialization.JsonFx;
using UnityEngine.UI;
using Pathfinding;

	public class wrp_BossSpawner : MonoBehaviour
	{
		public virtual void OnDrawGizmos()
		{
			if (scr_GameManager.Instance)
			{
				return;
			}
			
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(transform.position, 0.4f);
			Gizmos.DrawIcon(transform.position + Vector3.up * 1.5f, "Boss");
		}
	}
