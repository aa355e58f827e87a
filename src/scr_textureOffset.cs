/*
 * Scrolls a renderer material's main texture offset along X or Y at scrollSpeed, measured from the
 * last reset on enable.
 */
using UnityEngine;

public class scr_textureOffset : MonoBehaviour {
	public float startingOffset;
	
	public float scrollSpeed = 0.5f;
	
	public bool yAxis;
	
	public bool resetOnEnable;

	private float _ResetTime;

	private float _BaseOffset;

	void OnEnable()
	{
		if (resetOnEnable)
		{
			_ResetTime = Time.time;
			_BaseOffset = startingOffset;
			if (!yAxis) {
				GetComponent<Renderer> ().material.mainTextureOffset = new Vector2 (startingOffset, 0);
			} else {
				GetComponent<Renderer> ().material.mainTextureOffset = new Vector2 (0, startingOffset);
			}
		}		
	}

	void Update () {
		// The offset is recomputed from total elapsed time: 4 s after a reset at speed 0.5 with
		// startingOffset 0.25, it is 2.25. Without resetOnEnable, both terms stay 0 and the clock
		// runs from game start.
		float offset = _BaseOffset + (Time.time - _ResetTime) * scrollSpeed;

		if (!yAxis)
		{
			if (transform.localScale.x > 0)
			{
				GetComponent<Renderer>().material.mainTextureOffset = new Vector2 (offset, 0);
			}
			else
			{
				GetComponent<Renderer>().material.mainTextureOffset = new Vector2 (offset, 0);
			}
		} else {
			if (transform.localScale.x > 0) {
				GetComponent<Renderer>().material.mainTextureOffset = new Vector2 (0, offset);
			} else {
				GetComponent<Renderer>().material.mainTextureOffset = new Vector2 (0, offset);
			}
		}
	}

	public void StartAlarm()
	{
		// Pair with StopAlarm; the new speed applies to all elapsed time, so the offset jumps.
		scrollSpeed *= 2;
	}
	
	public void StopAlarm()
	{
		scrollSpeed *= 0.5f;
	}
}
