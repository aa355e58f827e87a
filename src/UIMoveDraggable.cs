/*
 * Moves target only vertically while dragged. It starts at the top edge of the box collider, and
 * drags that would take it below that height are refused.
 */
using UnityEngine;

public class UIMoveDraggable : MonoBehaviour {
	
	public GameObject target;
	
	private BoxCollider _cachedCollider;

	private float _colliderMinY;
	private float _colliderMaxY;
	
	void Start () {
		
		_cachedCollider			= (BoxCollider)GetComponent<Collider>();

		float colliderMaxOffset	= _cachedCollider.size.y / 2;
		// For example, size.y 4 and center.y 1 give 1 + 2 = 3.
		_colliderMinY			= _cachedCollider.center.y + colliderMaxOffset;

		target.transform.localPosition		= new Vector3(0, _colliderMinY,0);
	}
	
	void OnDrag(Vector2 delta)
	{
		Vector3 move = new Vector3(0, target.transform.localPosition.y + delta.y, 0);

		if(_colliderMinY > move.y)
		{
			return;
		}

		target.transform.localPosition		= move;
	}
}
