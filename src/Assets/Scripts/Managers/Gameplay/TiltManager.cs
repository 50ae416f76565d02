/*
 * Turns device motion into player commands on each physics step. A five-sample moving average of
 * scaled Y acceleration drives horizontal movement through a dead zone. A low-pass filter isolates
 * sudden acceleration to trigger jumps, and a held touch low on the screen fires the main weapon.
 * SetupTilt must run before enabling, because FixedUpdate relies on the list and filter factor it
 * creates.
 */
using UnityEngine;
using System.Collections.Generic;

public class TiltManager : MonoBehaviour {

    public static TiltManager Instance;

    int offset;
    List<float> mean_list;
    float mean_read_0;
    float mean_read_1;
    float mean_read_2;
    float mean_read_3;
    float mean_read_4;
    float mean_avg;
    float mean_avg2;

    // filtering for gravity accel 
    float lowPassFilterFactor;
    Vector3 acceleration;
    Vector3 deltaAcceleration;

    float _fireLimit;

    public bool ENABLED {
        get;
        set;
    }

   float sensitivity = 10;      // for normalizing pitch between 1 and negative 1 
   float mavg_factor = 20;      // for smoothing the result, bigger the value smother the result a bit more smoothing
   float accelerometerUpdateInterval = 1.0f / 60.0f;
   float lowPassKernelWidthInSeconds = 1.0f;    // tweakable

   float shakeDetectionThreshold = 1.0f;        // sensitivity of the shake detection
   Vector3 lowPassValue = Vector3.zero;

    void Awake () {
        Instance = this;
    }
    
    public void SetupTilt() {

        mean_list = new List<float>();
        
        // With these defaults the factor is (1/60)/1 ≈ 0.0167, so each step moves lowPassValue
        // about 1.7% toward the current reading.
        lowPassFilterFactor = accelerometerUpdateInterval / lowPassKernelWidthInSeconds;
        // Squared so it can be compared with sqrMagnitude without a square root.
        shakeDetectionThreshold *= shakeDetectionThreshold;

        lowPassValue = Input.acceleration;
        
        _fireLimit = Screen.height * 0.7f;
    }
    

	void FixedUpdate () {

        if(!ENABLED)
            return;
        
        // For example, an acceleration y of -0.05 adds 0.5.
        mean_list.Add(offset - sensitivity * Input.acceleration.y);

        // The stored reads only update once a sixth sample arrives, so the average stays zero for
        // the first five steps.
        if (mean_list.Count > 5) {

            mean_list.RemoveAt(0);

            mean_read_0 = mean_list[0];
            mean_read_1 = mean_list[1];
            mean_read_2 = mean_list[2];
            mean_read_3 = mean_list[3];
            mean_read_4 = mean_list[4];
        }

        mean_avg = (mean_read_0 + mean_read_1 + mean_read_2 + mean_read_3 + mean_read_4) / 5;     // mean_avg is between 1 and negative 1

        float horizontalMovement = mean_avg;
        if(horizontalMovement < 0.3f && horizontalMovement > -0.3f )
            horizontalMovement = 0f;

        Player.Instance.UpdateMovement(horizontalMovement);

        acceleration = Input.acceleration;
        lowPassValue = Vector3.Lerp(lowPassValue, acceleration, lowPassFilterFactor);
        deltaAcceleration = acceleration - lowPassValue;

        if (deltaAcceleration.sqrMagnitude >= shakeDetectionThreshold)
            Player.Instance.Jump();
        
         if(Input.touchCount > 0) {
        Touch touch = Input.GetTouch(0);
            if(touch.phase == TouchPhase.Stationary) {
                // Touch y is measured from the bottom of the screen, so only the lower 70% fires.
                if(touch.position.y < _fireLimit) {
                    Player.Instance.MainWeaponFire();    
                }
            }
        }
       
	}
    
    public void EnableTilt (bool val) {
        ENABLED = val;
    }
}
