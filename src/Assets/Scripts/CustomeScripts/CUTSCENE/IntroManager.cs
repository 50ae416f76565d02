/*
 * Plays a three-stage intro cutscene at double game speed. Each stage plays a camera clip and
 * cross-fades Jett into a matching clip, then waits for one clip's length. At the end it activates
 * GreenGhul, plays its first clip and restores normal speed.
 */
using UnityEngine;
using System.Collections;

public class IntroManager : MonoBehaviour 
{
	public GameObject Jett;
	public GameObject GreenGhul;
	public GameObject CameraGO;
	
	public Animation JettAnimation;
	public Animation GreenGhulAnimation;
	public Animation CameraAnimation;
	
	// Use this for initialization
	void Start () 
	{
		GreenGhul.SetActiveRecursively(false);
		StartCoroutine("Intro");
	}
		
	IEnumerator Intro()
	{
		// WaitForSeconds counts scaled time, so each wait stays in step with clips running at
		// double speed.
		Time.timeScale = 2.0f;
		
		CameraAnimation.Play("Camera_anim_01");
		JettAnimation.CrossFade("anim_01");
		yield return new WaitForSeconds(CameraAnimation["Camera_anim_01"].length);

		CameraAnimation.Play("Camera_anim_02");
		JettAnimation.CrossFade("anim_02");
		// This stage and the next wait on Jett's clip length rather than the camera's.
		yield return new WaitForSeconds(JettAnimation["anim_02"].length);
		
		JettAnimation.CrossFade("anim_03");
		CameraAnimation.Play("Camera_anim_03");
		yield return new WaitForSeconds(JettAnimation["anim_03"].length);
		
		GreenGhul.SetActiveRecursively(true);
		GreenGhulAnimation.Play("anim_01");
		Time.timeScale = 1.0f;
	}
	
}
