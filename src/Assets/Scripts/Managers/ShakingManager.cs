/*
 * Detects shakes by low-pass filtering the accelerometer each frame and logging when the raw
 * reading departs from the smoothed one by at least 2.
 */
using UnityEngine;

public class ShakingManager : MonoBehaviour {
	
	private float accelerometerUpdateInterval = 1.0f / 60.0f;
	private float lowPassKernelWidthInSeconds = 1.0f;
	private float shakeDetectionThreshold = 2.0f;
	private float lowPassFilterFactor;
	private Vector3 lowPassValue = Vector3.zero;
	private Vector3 acceleration;
	private Vector3 deltaAcceleration;
	
	void Start()
	{
	    // (1/60)/1 ≈ 0.0167, so each frame moves the smoothed value about 1.7% toward the raw one.
	    lowPassFilterFactor = accelerometerUpdateInterval / lowPassKernelWidthInSeconds;
	    // Squared once, so 2 becomes 4, to compare against sqrMagnitude without a square root.
	    shakeDetectionThreshold *= shakeDetectionThreshold;
	    lowPassValue = Input.acceleration;
	}
	
	void Update()
	{
	    acceleration = Input.acceleration;
	    lowPassValue = Vector3.Lerp(lowPassValue, acceleration, lowPassFilterFactor);
	    deltaAcceleration = acceleration - lowPassValue;
		
	    // A shake is only logged here.
	    if (deltaAcceleration.sqrMagnitude >= shakeDetectionThreshold)
		{
	        Debug.Log("Shake event detected at time "+Time.time);
	    }
	}
}
