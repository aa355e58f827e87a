using UnityEngine;

namespace LoF
{
	/// <summary>
	/// The project's physics layers, at fixed numbers from 8 up (0 to 7 are the engine's own).
	/// Each constant is a layer number; shift it (1 << layer) to build a mask. AllEnemyMask is
	/// already a mask.
	/// </summary>
	public static class Layer
	{
		public const int Character = 8;
		public const int EnemyGround = 9;
		public const int EnemyFlying = 10;
		public const int EnemyNoCollision = 11;
		public const int EnemyToAvatarCollider = 12;
		public const int Ground = 13;
		public const int Hole = 14;
		public const int Obstacle = 15;
		public const int InnerBoundary = 16;
		public const int OuterBoundary = 17;
		public const int ProjectileAlly = 18;
		public const int ProjectileEnemy = 19;
		public const int Ragdoll = 20;
		public const int Shield = 21;
		public const int Amplifier = 22;

		public const int AllEnemyMask = (1 << EnemyGround) | (1 << EnemyFlying);

		/// <summary>
		/// Names the layers, so that LayerMask.NameToLayer and LayerToName know them.
		/// </summary>
		public static void Init()
		{
			LayerMask.SetLayerName(Character, "Character");
			LayerMask.SetLayerName(EnemyGround, "EnemyGround");
			LayerMask.SetLayerName(EnemyFlying, "EnemyFlying");
			LayerMask.SetLayerName(EnemyNoCollision, "EnemyNoCollision");
			LayerMask.SetLayerName(EnemyToAvatarCollider, "EnemyToAvatarCollider");
			LayerMask.SetLayerName(Ground, "Ground");
			LayerMask.SetLayerName(Hole, "Hole");
			LayerMask.SetLayerName(Obstacle, "Obstacle");
			LayerMask.SetLayerName(InnerBoundary, "InnerBoundary");
			LayerMask.SetLayerName(OuterBoundary, "OuterBoundary");
			LayerMask.SetLayerName(ProjectileAlly, "ProjectileAlly");
			LayerMask.SetLayerName(ProjectileEnemy, "ProjectileEnemy");
			LayerMask.SetLayerName(Ragdoll, "Ragdoll");
			LayerMask.SetLayerName(Shield, "Shield");
			LayerMask.SetLayerName(Amplifier, "Amplifier");
		}
	}
}
