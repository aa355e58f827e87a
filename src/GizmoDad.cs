using UnityEngine;

/// <summary>
/// Draws its object's collider bounds (as the sphere around them) in the editor, in its colour.
/// </summary>
public class GizmoDad : MonoBehaviour
{
	public Couleur myColour;

	void OnDrawGizmos()
	{
		Collider col = GetComponent<Collider>();
		if (col == null)
			return;
		Gizmos.color = myColour == Couleur.red ? Color.red : Color.white;
		Gizmos.DrawWireSphere(col.bounds.center, col.bounds.extents.magnitude);
	}
}
