/*
 * Holds three UIPanel references, for title, cinematics and achievements, and has no behaviour of
 * its own.
 */
using UnityEngine;

using Pathfinding.Ionic.Zip;
using Rewired;
using Pathfinding.Serialization.JsonFx;
using UnityEngine.UI;
using Pathfinding;

	public class wrp_SplashKit : MonoBehaviour
	{
		public UIPanel splashTitle;
		public UIPanel splashCinematics;
		public UIPanel splashAchievements;
		
	}
