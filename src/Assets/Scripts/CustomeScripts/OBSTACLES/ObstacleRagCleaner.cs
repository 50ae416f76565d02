/*
 * Stores each direct child's starting local position and rotation so ResetObject can rebuild the
 * broken obstacle. While enabled it listens for pause changes. On pause it puts the children's
 * rigidbodies to sleep, and on resume it wakes them. Each time it is enabled it plays its audio
 * clip once.
 */
using UnityEngine;

public class ObstacleRagCleaner : MonoBehaviour 
{
	private Transform _myTransform;
	private Transform[] childernArray;
	private Vector3[] childernPositions;
	private Quaternion[] childernRotations;
	
	// Use this for initialization
	void Start () 
	{
		_myTransform = this.transform;
		
		// Only direct children are captured. Deeper descendants are restored only through their
		// parents.
		childernArray 	  = new Transform[this.transform.childCount];
		childernPositions = new Vector3[childernArray.Length];
		childernRotations = new Quaternion[childernArray.Length];
		
		for (int i = 0; i < childernArray.Length; i++)
		{
			childernArray[i] = _myTransform.GetChild(i);	
		}
		
		for (int i = 0; i < childernArray.Length; i++)
		{
			childernPositions[i] = childernArray[i].localPosition;
			childernRotations[i] = childernArray[i].localRotation;
		}
	}

    void OnEnable()
    {
        GameplayManager.Instance.onPauseGameChanged += HandleOnPauseGameChanged;

        // The sound plays only when an AudioSource is attached.
        if (audio)
        {
            audio.PlayOneShot(audio.clip);
        }
    }

    void OnDisable()
    {
        GameplayManager.Instance.onPauseGameChanged -= HandleOnPauseGameChanged;
    }

    private void HandleOnPauseGameChanged(bool val)
    {
        if (val)
        {
            Debug.Log("Stop Particle!");
            // On the first activation OnEnable runs before Start, so a pause event can arrive
            // before this array exists. This check skips it in that case.
            if (childernArray != null)
            {
                for (int i = 0; i < childernArray.Length; i++)
                {
                    // Children without a rigidbody are skipped.
                    if (childernArray[i].rigidbody)
                    {
                        childernArray[i].rigidbody.Sleep();
                    }
                }
            }
        }
        else
        {
            if (childernArray != null)
            {
                for (int i = 0; i < childernArray.Length; i++)
                {
                    if (childernArray[i].rigidbody)
                    {
                        childernArray[i].rigidbody.WakeUp();
                    }
                }
            }
        }
    }

	/// <summary>
	/// Only the local pose is restored; any velocity left on the children's rigidbodies is not
	/// cleared here.
	/// </summary>
	public void ResetObject () 
	{
        for (int i = 0; i < childernArray.Length; i++)
        {
            childernArray[i].localPosition = childernPositions[i];
            childernArray[i].localRotation = childernRotations[i];
        }
	}
}
