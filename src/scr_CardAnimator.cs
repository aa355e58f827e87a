using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the card's turn. turning is set while it plays and turned once it has played; a faster
/// animator (the table speeds some flips up) shortens the turn.
/// </summary>
public class scr_CardAnimator : MonoBehaviour
{
	public float turnTime = 0.5f;

	public bool turning { get; private set; }
	public bool turned { get; private set; }

	Animator _Animator;

	void Awake()
	{
		_Animator = GetComponent<Animator>();
	}

	public void StartTurning()
	{
		StartCoroutine(TurnCo());
	}

	IEnumerator TurnCo()
	{
		turning = true;
		turned = false;
		float speed = 1f;
		if (_Animator)
		{
			_Animator.SetTrigger("Turn");
			speed = Mathf.Max(_Animator.speed, 0.01f);
		}
		yield return new WaitForSeconds(turnTime / speed);
		turning = false;
		turned = true;
	}
}
