/*
 * Moves this object along a curved path from the avatar to endPoint at a set speed, then notifies
 * a receiver, parents itself to the target or destroys itself. If the target disappears, the
 * object turns back, flies to the avatar at returnSpeed and is destroyed on arrival.
 */
using UnityEngine;

public class scr_StolenPowerMover : MonoBehaviour {
	public Vector3 startPoint;
	public Vector3 midPoint;
	public float returnSpeed = 16;

	public Transform endPoint;

	public float speed;

	float _StartTime;
	float _ReverseRatio;
	bool _Playing;

	bool _Returning;
	float _Time;

	public bool waitToPlay;

	public bool destroyOnArrival;

	public float offsetSize;

	public bool noticeOnArrival;
	public bool attachOnArrival;
	public GameObject  objectToNotify;
	public string functionToCall;

	public int parentPriorToParentToReattachBehind;

	// Use this for initialization
	void Start () {
		startPoint = scr_GOList.Instance.GetCurrentAvatarScript().tr.position;
		startPoint.y = endPoint.transform.position.y;

		// The control point is the midpoint pushed sideways in the horizontal plane, with (x, z)
		// turned into (−z, x): from (0,0,0) to (10,0,0) with offsetSize 2, it ends at (5,0,−2).
		midPoint = (endPoint.position + startPoint) * 0.5f;
		Vector3 delta = (startPoint - midPoint);
		float tmp = delta.x;
		delta.x = - delta.z;
		delta.z = tmp;

		delta = delta.normalized;
		delta *= offsetSize;

		midPoint += delta;

		// calculate moving time
		_Time = (endPoint.position - startPoint).magnitude / speed;
		
		// Ratio later equals elapsed / _Time: 10 units at speed 5 gives a _Time of 2, so ratio
		// reaches 1 after 2 s.
		_ReverseRatio = 1f / _Time;
		_StartTime = Time.time;
		_Playing = true;

		// orphan
		Transform parent = transform.parent;
		// Climbs that many parents; if the chain runs out, the object becomes a root.
		for (int i = 0; i < parentPriorToParentToReattachBehind; i++) {
			if (parent) {
				parent = parent.parent;
			}
		}

		transform.parent = parent;
	}
	
	// Update is called once per frame
	void Update () {
		// The Equals(null) test also catches a target that Unity has destroyed.
		if (endPoint == null || endPoint.Equals(null)) {
			PrepareReturn();
			return;
		}

		if (_Playing || !waitToPlay) {
			float ratio = (Time.time - _StartTime) * _ReverseRatio;
			if (ratio > 1) {
				transform.position = endPoint.position;
			} else {
				// Quadratic Bézier (1−t)² start + 2(1−t)t mid + t² end, read from the live end
				// position so a moving target is followed.
				float t2 = ratio * ratio;
				float t0 = 1 - ratio;
				float t02 = t0 * t0;
				Vector3 newPos = t02 * startPoint;
				newPos += 2 * t0 * ratio * midPoint;
				newPos += t2 * endPoint.position;

				transform.position = newPos;
			}

			// Arrival actions other than the notice run on every frame from here on. Destroy is
			// deferred to the end of the frame, so attachOnArrival still applies that frame.
			if (ratio >= 1) {
				if (noticeOnArrival) {
					// Cleared before the call so the message is sent only once.
					noticeOnArrival = false;
					SendCallback();
				}

				if (destroyOnArrival) {
					Destroy(gameObject);
				}

				if (attachOnArrival) {
					transform.parent = endPoint;
				}
			}
		}
	}

	void PrepareReturn() {
		startPoint = transform.position;
		endPoint = scr_GOList.Instance.GetCurrentAvatarScript().tr;
		midPoint = (endPoint.position + startPoint) * 0.5f;
		Vector3 delta = (startPoint - midPoint);
		float tmp = delta.x;
		delta.x = - delta.z;
		delta.z = tmp;
		
		delta = delta.normalized;
		delta *= offsetSize;

		midPoint += delta;
		
		// calculate moving time
		_Time = (endPoint.position - startPoint).magnitude / returnSpeed;
		
		_ReverseRatio = 1f / _Time;
		_StartTime = Time.time;
		
		destroyOnArrival = true;
		_Playing = true;
	}

	public void SetCallBack(string functionName, GameObject  target) {
		noticeOnArrival = true;
		functionToCall = functionName;
		objectToNotify = target;
	}

	void SendCallback() {
		objectToNotify.SendMessage(functionToCall);
	}
}
