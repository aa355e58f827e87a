/*
 * Kill volume that removes whatever enters it, except during the controls tutorial and for the
 * player, who is only logged. Checks run in order: ragdoll layer, enemy tag, EnemyNoCollision
 * layer, then anything else.
 */
using UnityEngine;

public class scr_YKill : MonoBehaviour {

	void OnTriggerEnter(Collider other) {
		if (scr_GameManager.Instance.inTutorial == LoF.InTutorialEnum.ControlsTutorial) {
			return;
		}

		if (other.tag == "Player") {
			Debug.LogWarning("YKill touch Avatar in this object :: " + other.name);
		} else if (other.gameObject.layer == LoF.Layer.Ragdoll) {
			scr_Ragdoll ragdoll = other.GetComponentInParent<scr_Ragdoll>();
			
			if (ragdoll != null) {
				ragdoll.DestroyRagdollImmediate(false);
			} else if (other.name.StartsWith("E_09")) {
				Transform root = other.transform;
				// Climbs while the parent is tagged nme or sits on the EnemyNoCollision or Ragdoll
				// layer, so the whole linked enemy is removed.
				while (root.parent && (root.parent.CompareTag("nme") || root.parent.gameObject.layer == LoF.Layer.EnemyNoCollision || root.parent.gameObject.layer == LoF.Layer.Ragdoll)) {
					root = root.parent;
				}
				
				Destroy(root.gameObject);
			} else {
				Destroy (other.gameObject);
			}
		} else if (other.CompareTag("nme")) {
			scr_NmeMain nme = other.GetComponentInParent<scr_NmeMain>();

			if (nme) {
				if (!nme.Dead) {
					nme.NMEDeath(false, new LoF.HitData(false, 0, false, false, false, Vector3.zero, null, null, false));
				}
				// After its death is run, this removes only the scr_NmeMain component, not its
				// GameObject.
				Destroy(nme);
			} else {
				Destroy (other.gameObject);
			}
		} else if (other.gameObject.layer == LoF.Layer.EnemyNoCollision) {
			scr_NmeMain nme = other.GetComponentInParent<scr_NmeMain>();		

			if (nme) {
				if (!nme.Dead) {
					nme.NMEDeath(false, new LoF.HitData(false, 0, false, false, false, Vector3.zero, null, null, false));
				}
				Destroy(nme);
			} else {
				Destroy (other.gameObject);
			}
		} else {
			string roomName = other.transform.root.gameObject.name;
			// Scene roots with these prefixes keep the rest of their content; any other root is
			// removed entirely.
			if (roomName.StartsWith("room") || roomName.StartsWith("Tutorial_Room") || roomName.StartsWith("MAIN")) {
				Destroy (other.gameObject);
			} else {
				Destroy(other.transform.root.gameObject);
			}
		}
	}
}
