/*
 * Flickers the engine flame by jumping the main texture offset to random values every 0.01
 * seconds. Flicker stops while the game is paused and restarts when it resumes.
 */
using UnityEngine;

public class MotorshipEngineFire : MonoBehaviour
{
	Renderer muzzleFlash;
	float[] offSetmatrix;
	
	void Start () 
	{
		muzzleFlash = this.renderer;
		offSetmatrix = new float[2];
		offSetmatrix[0] = 1f;
		offSetmatrix[1] = 0.5f;
		InvokeRepeating("AnimateFlame", 0f, 0.01f);
	}

    void OnEnable()
    {
        // With no GameplayManager instance, nothing is subscribed and pausing won't stop the
        // flicker.
        if (GameplayManager.Instance)
        {
            GameplayManager.Instance.onPauseGameChanged += HandleOnPauseGameChanged;
        }
    }

    void OnDisable()
    {
        if (GameplayManager.Instance)
        {
            GameplayManager.Instance.onPauseGameChanged -= HandleOnPauseGameChanged;
        }
    }

    private void HandleOnPauseGameChanged(bool val)
    {
        if (!val)
        {
            InvokeRepeating("AnimateFlame", 0f, 0.01f);
        }
        else
        {
            CancelInvoke("AnimateFlame");
        }
    }
		
	void AnimateFlame ()
    {
	    // Integer Random.Range excludes its upper bound, so each axis picks index 0 or 1, giving
	    // offset 1 or 0.5.
	    muzzleFlash.material.SetTextureOffset("_MainTex", new Vector2(offSetmatrix[Random.Range(0,2)],offSetmatrix[Random.Range(0,2)]));
	}
	
	public void EnableEngineFlame(bool val)
	{
		// Hiding the renderer leaves the offset flicker running.
		muzzleFlash.enabled = val;
	}
}
