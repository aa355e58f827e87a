/*
 * Holds two GameObject references and has no behaviour of its own.
 */
using UnityEngine;

public class scr_RagdollUpdater : MonoBehaviour {

	public GameObject originalRagdoll;
	public GameObject newRagdoll;
}
