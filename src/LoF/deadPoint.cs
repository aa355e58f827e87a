using UnityEngine;

namespace LoF
{
	/// <summary>
	/// Spot where an enemy died without leaving a ragdoll, kept so creatures that head to the dead
	/// can walk there. The marker object exists only while some creature holds the point.
	/// </summary>
	public class deadPoint
	{
		Vector3 _Position;
		Transform _Room;
		GameObject _Marker;

		public deadPoint(scr_NmeMain nme)
		{
			_Position = nme.tr.position;
			_Room = nme.tr.parent;
		}

		/// <summary>
		/// False once the room the enemy died in is gone or switched off.
		/// </summary>
		public bool canBeGrabbed()
		{
			return _Room != null && _Room.gameObject.activeInHierarchy;
		}

		/// <summary>
		/// Releases the point: its marker is removed until the next holder asks for it.
		/// </summary>
		public void Free()
		{
			if (_Marker)
			{
				Object.Destroy(_Marker);
			}
			_Marker = null;
		}

		public GameObject GetGameObject()
		{
			if (!_Marker)
			{
				_Marker = new GameObject("DeadPoint");
				_Marker.transform.position = _Position;
				_Marker.transform.parent = _Room;
			}
			return _Marker;
		}
	}
}
