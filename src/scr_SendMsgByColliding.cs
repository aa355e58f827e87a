using UnityEngine;

/// <summary>
/// Forwards msgToSend to gameObjectTarget when something tagged tagToCheck touches this object.
/// isTrigger chooses between the trigger and the collision callbacks, and the other pair is
/// ignored.
/// </summary>
public class scr_SendMsgByColliding : MonoBehaviour {
	public bool isTrigger;
	public GameObject gameObjectTarget;

	public string tagToCheck;

	public string msgToSend;

	public bool sendUpward;

	public bool requireReceiver;

	public bool canSendMultipleTime;

	public bool resetOnExit;

	bool _AlreadySent;

	public void SetGameObjectTarget(GameObject  target) {
		gameObjectTarget = target;
	}

	/// <summary>
	/// With no target nothing is sent, but the callers still mark the message as sent.
	/// </summary>
	void SendTheMessage() {
		// we have nothing to notify
		if (gameObjectTarget == null) {
			return;
		}

		if (!sendUpward) {
			gameObjectTarget.SendMessage(msgToSend, requireReceiver ? SendMessageOptions.RequireReceiver : SendMessageOptions.DontRequireReceiver);
		} else {
			gameObjectTarget.SendMessageUpwards(msgToSend, requireReceiver ? SendMessageOptions.RequireReceiver : SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnTriggerEnter(Collider hit) {
		// we are not concerned by the trigger event
		if (!isTrigger) {
			return;
		}

		// we have alread called
		if (!canSendMultipleTime && _AlreadySent) {
			return;
		}

		if (hit.tag != tagToCheck) {
			return;
		}

		SendTheMessage();
		_AlreadySent = true;
	}

	void OnCollisionEnter(Collision hit) {
		// we are not concerned by the trigger event
		if (isTrigger) {
			return;
		}

		// we have alread called
		if (!canSendMultipleTime && _AlreadySent) {
			return;
		}

		if (hit.collider.tag != tagToCheck) {
			return;
		}

		SendTheMessage();
		_AlreadySent = true;
	}

	/// <summary>
	/// Stay callbacks fire on every physics step during contact, so with canSendMultipleTime the
	/// message repeats each step.
	/// </summary>
	void OnTriggerStay(Collider hit) {
		// we are not concerned by the trigger event
		if (!isTrigger) {
			return;
		}

		// we have alread called
		if (!canSendMultipleTime && _AlreadySent) {
			return;
		}

		if (hit.tag != tagToCheck) {
			return;
		}

		SendTheMessage();
		_AlreadySent = true;
	}

	void OnCollisionStay(Collision hit) {
		// we are not concerned by the trigger event
		if (isTrigger) {
			return;
		}

		// we have alread called
		if (!canSendMultipleTime && _AlreadySent) {
			return;
		}

		if (hit.collider.tag != tagToCheck) {
			return;
		}

		SendTheMessage();
		_AlreadySent = true;
	}

	void OnTriggerExit(Collider hit) {
		// we are not concerned by the trigger event
		if (!isTrigger) {
			return;
		}

		// we don't need to reset
		if (!resetOnExit) {
			return;
		}

		if (hit.tag != tagToCheck) {
			return;
		}
		
		// Only a matching tag leaving the trigger re-arms it. Without resetOnExit or
		// canSendMultipleTime, the first message is the only one.
		_AlreadySent = false;
	}
	
	void OnCollisionExit(Collision hit) {
		// we are not concerned by the trigger event
		if (isTrigger) {
			return;
		}

		// we don't need to reset
		if (!resetOnExit) {
			return;
		}

		if (hit.collider.tag != tagToCheck) {
			return;
		}
		
		_AlreadySent = false;
	}
}
