/*
 * Grows a line by stretching its local z scale from the start point to the end point over fillTime
 * seconds of unscaled time. Init copies scale and rotation from the prefab and records both ends.
 * It then either snaps the line full or, with autoPlay, begins filling, after which Update calls
 * Fill each frame until done. When filling ends, an optional callback is sent by name to the
 * registered object.
 */
using UnityEngine;

public class scr_EnergyLine_Stretcher_TalentMan : MonoBehaviour
{
	public float fillTime;
	
	private Vector3 _StartPos;
	private Vector3 _EndPose;
	private bool _Filled;
	private bool _StartFill;
	
	private float _Distance;
	private float _Travelled;
	private float _StartTime;
	
	private float _ReverseRatio;
	private Transform _Tr;

	public bool notifyOnFinish {get; set;}
	public GameObject objectToNotify {get; set;}
	public string callBackFunction {get; set;}
	
	private float _TravelledNorm {
		get { return _Travelled / _Distance; }
	}

	/*****************************MONO BEHAVIOUR************************/
	private void OnEnable()
	{
		// Init relies on _Tr being cached here; resetting the flags means a re-enabled line waits
		// for a new StartFilling.
		_Tr = transform;
		_Filled = false;
		_StartFill = false;
		_Travelled = 0f;
	}
	
	private void Update()
	{
		if (_StartFill && !_Filled) {
			Fill();
		}
	}
	
	/***********************INIT*******************************/
	public void Init(
		GameObject prefab, 
		Transform start, 
		Transform end, 
		bool autoPlay = false, 
		bool needNotify = false, //true if need to notify filled line
		GameObject caller = null, 
		string callbackName = "",
		bool filled = false)
	{
		ResetTransform(prefab);
		
		if (needNotify) { SetCallback(caller, callbackName); }
		
		if (filled) {
			InitAlreadyFilled(start, end);
		} else {
			InitExtremities(start, end);
		}
		
		//Start filling only when autoplay is requested and the line is not already filled
		if (!filled && autoPlay) { StartFilling(); }
	}
	
	public void InitExtremities(Transform start, Transform end)
	{
		_StartPos = start.localPosition;
		_EndPose = end.localPosition;
		// Length in local units that becomes the z scale when full; ends at (0,0,0) and (3,4,0)
		// give 5.
		_Distance = (_StartPos - _EndPose).magnitude;
	}
	
	public void InitAlreadyFilled(Transform start, Transform end)
	{
		//Setup extremities
		InitExtremities(start, end);
		
		//Immediatly fill line
		Vector3 newScale = _Tr.localScale;
		_Travelled = _Distance;
		newScale.z = _Travelled;
		_Tr.localScale = newScale;
		_Filled = true;
	}
	
	private void ResetTransform(GameObject prefab)
	{
		//Setup scale and rotation
		_Tr.localScale = prefab.transform.localScale;
		_Tr.localRotation = prefab.transform.localRotation;
	}
	
	/**********************START********************************/
	public void SetCallback(GameObject toNotify, string funcName)
	{
		notifyOnFinish = true;
		objectToNotify = toNotify;
		callBackFunction = funcName;
	}
	
	public void StartFilling()
	{
		_StartFill = true;
		_StartTime = Time.unscaledTime;
		// Multiplying elapsed time by this inverse gives progress; a fillTime of 2 gives 0.5, so
		// one second in is halfway.
		_ReverseRatio = 1f / fillTime;
	}
	
	/*****************************RESET*******************************************/
	public void ResetFilling()
	{
		_Filled = false;
		_StartFill = false;
		
		//Init length of energy line to zero
		Vector3 newScale = _Tr.localScale;
		newScale.z = 1f;
		_Tr.localScale = newScale;
	}
	
	/**********************FILL*************************************************/
	private void Fill()
	{
		//Ratio for this frame
		float newTime = (Time.unscaledTime - _StartTime) * _ReverseRatio;
		// Clamped so the last frame never overshoots the full length.
		if (newTime > 1) { newTime = 1f; }	//Security

		Vector3 newScale = _Tr.localScale;
		_Travelled = _Distance * newTime;
		newScale.z = _Travelled;
		_Tr.localScale = newScale;
		
		// Setting _Filled stops Update calling Fill again, so the callback is sent once.
		if (newTime >= 1) {
			_Filled = true;

			if (notifyOnFinish) {
				objectToNotify.SendMessage(callBackFunction); 
			}
		}
	}
}
