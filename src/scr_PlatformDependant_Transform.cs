/*
 * On enable, applies the ios or pc preset to local position, rotation and scale, chosen by whether
 * the performance manager behaves like iOS.
 */
using UnityEngine;

public class scr_PlatformDependant_Transform : MonoBehaviour {

	[SerializeField] public TargetTransform android;
	public TargetTransform ios;
	public TargetTransform pc;
	
	void OnEnable () {
		if (scr_PerformanceManager.instance.BehaveLikeIOS){
			transform.localPosition = ios.position;
			Quaternion q = transform.localRotation;
			// The rotation is stored as Euler angles in degrees.
			q.eulerAngles = ios.rotation;
			transform.localRotation = q;
			transform.localScale = ios.scale;
		}else if (!scr_PerformanceManager.instance.BehaveLikeIOS ){
			transform.localPosition = pc.position;
			Quaternion q = transform.localRotation;
			q.eulerAngles = pc.rotation;
			transform.localRotation = q;
			transform.localScale = pc.scale;
		}
	}

	[System.Serializable]
	public class TargetTransform {
		public Vector3 position;
		public Vector3 rotation;
		/// <summary>
		/// Scale defaults to one, so an untouched preset keeps the object's size.
		/// </summary>
		public Vector3 scale = Vector3.one;
	}
}
