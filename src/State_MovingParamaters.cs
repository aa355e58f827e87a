/*
 * Movement settings for a behavior state: difficulty-based speed, movement type, and
 * collision-damage options with a material swap and an impact effect; auto-properties carry
 * runtime state that Unity does not serialize.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding;

[System.Serializable]
public class State_MovingParamaters  {

	/// <summary>
	/// Nullable so the difficulty lookup runs only on the first read of Speed; setting Speed
	/// replaces the cached value, and later edits to the list are then ignored.
	/// </summary>
	private float? _speed;
    public float Speed {
		get 
		{ 
			if (!_speed.HasValue)
				_speed = DifficultyUtil.GetFloatInList(speedByDifficulty);
            return _speed.Value; 
		}
        set { _speed = value; }
    }
	public List<DifficultyToFloat> speedByDifficulty;
	
	public LoF.nmeMovementTypeEnum movementType;
	public bool damageByCollider;
	public bool damageByColliderChangeMaterial;
	public float damageByColliderChangeMaterialTime;
	public Material damageByColliderChangeMaterialMaterial;
	public bool useImpactFxOnDamageByCollision;
	public GameObject impactFxForDamageByCollision;
	public float impactHeightForDamageByCollision = 1.5f;
	public Collider avatarCollider;
	public bool ignoreOthers;
	
	public Material RegularMaterial { get; set; }
	public float MaterialChangeStartTime { get; set; }
	
	public Rigidbody momitoMoverRigid;
	
	public bool OnIceFloor { get; set; }
	
	public bool ShowMovementParameters { get; set; }
}
