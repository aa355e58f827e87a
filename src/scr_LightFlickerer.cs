/*
 * Drives a Light's intensity from an AnimationCurve sampled over a duration that is randomly
 * stretched or shrunk, and repeats this indefinitely. Start finds the Light, records its starting
 * intensity as the curve's scale, and begins at a random point in the first cycle. Each frame,
 * Update advances a timer and draws a new duration whenever a cycle ends.
 */
using UnityEngine;

using Pathfinding.Ionic.Zip;
using Rewired;
using Pathfinding.Serialization.JsonFx;
using UnityEngine.UI;
using Pathfinding;
using System;

	/// <summary>
	/// Used to create flickering lights
	/// </summary>
	public class scr_LightFlickerer : MonoBehaviour
	{   
		public Light light;
        
		public AnimationCurve curve;

		public float curveDuration;
		
		[Range(1, 3)]
        public float durationRandomStrength = 1;
		
		float _CurrentDuration;
		float _Timer;
		float _MaxIntensity;
        
		// Use this for initialization
		void Start()
		{
			//Get light component if not manually set
			if (!light)
			{
				light = (Light)GetComponent(typeof(Light));
			}
            
			//Stop script if light component does not exist
			if (!light)
			{
				Debug.LogError("Missing Light Reference");
				enabled = false;
				return;
			}			
			
            GetNewDuration();
            _Timer = UnityEngine.Random.Range(0, _CurrentDuration);
            
            _MaxIntensity = light.intensity;
            
			AssignIntensity();
		}
		
		void Update()
		{           
			_Timer += Time.deltaTime;
			
			if (_Timer > _CurrentDuration )
			{
                GetNewDuration();
			}
			
			AssignIntensity();
		}
		
		void AssignIntensity()
		{
			// The clamp is needed because time carried over from the last cycle can exceed a newly
			// shortened duration.
			float n = _Timer / _CurrentDuration;
			n = Mathf.Clamp01(n);
			
			light.intensity = curve.Evaluate(n) * _MaxIntensity;
		}
          
        void GetNewDuration()
        {
            // Subtracting the finished duration carries leftover time into the next cycle instead
            // of resetting the timer to 0.
            _Timer -= _CurrentDuration;
            _CurrentDuration = curveDuration;

            // Float Random.Range gives a factor from 1 to durationRandomStrength. With strength 2
            // and a 1 s curve, a cycle lasts anywhere from 0.5 s to 2 s.
            float randomDuration = UnityEngine.Random.Range(1, durationRandomStrength);
        
            if (UnityEngine.Random.value > 0.5f)
            {
                _CurrentDuration /= randomDuration;
            }
            else
            {
                _CurrentDuration *= randomDuration;
            }
        }
	}
