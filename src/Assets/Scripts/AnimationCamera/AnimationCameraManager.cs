/*
 * Moves the animation camera along a route through the stage and flashes a screen effect at each
 * waypoint. MoveToTarge walks the stage pieces from the piece nearest the camera to the piece
 * nearest the target and queues their positions and rotations. Update then eases the camera toward
 * the head of that queue each frame and pops the next waypoint once it is within 6 units.
 * MoveAndLookAtTarge is a separate mode that glides toward a point while turning toward another.
 * StopAnimation ends both modes. Start must run before MoveToTarge because it creates the queues,
 * and LoadTextures should run first so the flash has a texture.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationCameraManager : MonoBehaviour
{	
	/// <summary>
	/// Set in Awake, so whichever instance wakes last is the one other scripts reach.
	/// </summary>
	public static 	  AnimationCameraManager 	Instance;
	
	public Transform		CameraTransform;
	Camera					_myCamera;
	bool					_isMovingToTarget;
	bool					_isMovingAndLookinAtTarget;
	bool					_rotateCamera;
	
	/// <summary>
	/// Records that the route turned the outside camera on, so StopAnimation knows it must turn it
	/// off and recycle the cities.
	/// </summary>
	bool					_shouldTurnOutSideCamera;
	
	/// <summary>
	/// Waypoint queue consumed from index 0. _pathRot holds the rotations of the same pieces, in
	/// the same order.
	/// </summary>
	List<Vector3>			_pathPos;
	List<Quaternion>		_pathRot;
	
	Vector3					_targetPos;
	Vector3					_lookAtTarget;
	Quaternion				_targetRotation;
	
	ScreenOverlay			_screenOverlay;
	Texture2D				_generalEffectTexture;
	/// <summary>
	/// Field of view that Update eases toward. It is 160 while a route is running and 60 once the
	/// last waypoint is reached.
	/// </summary>
	float					_fieldOfViewVal;
	
	#region Awake, Start, LoadTextures, Update	
	void Awake()
	{
		Instance = this;	
	}
	void Start()
	{
		_myCamera = CameraTransform.camera;		
		_screenOverlay = CameraTransform.GetComponent<ScreenOverlay>();
		
		_pathPos = new List<Vector3>();
		_pathRot = new List<Quaternion>();
	}
	
	public void LoadTextures()
	{
		_generalEffectTexture = Resources.Load("_CameraEffects/4") as Texture2D;
	}
		
	// Update is called once per frame
	void Update ()
	{
		if(_isMovingToTarget)
		{			
			// A factor of 4*deltaTime at 60 fps is about 0.067, so each frame closes roughly 7% of
			// the remaining gap. The camera never lands exactly on the point, which is why arrival
			// is tested with a 6-unit radius below.
			CameraTransform.position = Vector3.Lerp(CameraTransform.position, _targetPos, 4.0f*Time.deltaTime);
			_myCamera.fieldOfView = Mathf.Lerp(_myCamera.fieldOfView, _fieldOfViewVal, 1.0f*Time.deltaTime);
			
			if(_rotateCamera == true)
			{
				// With no waypoints left, the camera faces its direction of travel. The zero check
				// keeps LookRotation from receiving a zero vector.
				if(_pathPos.Count == 0)
				{
					Vector3 relativePos = _targetPos-CameraTransform.position;
					if(relativePos != Vector3.zero)
					{
						Quaternion rotation = Quaternion.LookRotation(relativePos, Vector3.up);
						CameraTransform.rotation = Quaternion.Slerp(CameraTransform.rotation, rotation, 8.0f * Time.deltaTime);	
					}
				}
				else
				{
					CameraTransform.rotation = Quaternion.Slerp(CameraTransform.rotation, _targetRotation, 8.0f * Time.deltaTime);
				}
			}
			
			
			// On arrival the next waypoint is popped and the effect flashes. At the final point
			// the view widens back to 60 and rotation stops, but the position keeps easing until
			// StopAnimation.
			if(Vector3.Distance(CameraTransform.position, _targetPos)<6.0f)
			{
				if(_pathPos.Count > 0)
				{
					SetGeneralEffect();			
					_targetPos = _pathPos[0];
					_pathPos.RemoveAt(0);
					
					if(_pathPos.Count >1)
					{
						_targetRotation = _pathRot[0];
						_pathRot.RemoveAt(0);
					}
				}
				else
				{
					_fieldOfViewVal =60;
					_rotateCamera = false;
				}
			}
		}
		
		if(_isMovingAndLookinAtTarget)
		{
			CameraTransform.position = Vector3.Slerp(CameraTransform.position, _targetPos, 1.0f*Time.deltaTime);
			Quaternion _lookRotation = Quaternion.LookRotation(_lookAtTarget - CameraTransform.position, Vector3.up);
			CameraTransform.rotation = Quaternion.Slerp(CameraTransform.rotation, _lookRotation, 1f * Time.deltaTime);
		}
	}
	#endregion
	
	void SetGeneralEffect()
	{
		SFXBGMManager.Instance.PlayHeartBeatSFX();
		
		_screenOverlay.texture = _generalEffectTexture;
		_screenOverlay.enabled = true;
		
		// Invoked by method name, so renaming DisableGeneralEffect silently breaks the flash reset
		// after 0.6 s.
		Invoke("DisableGeneralEffect", 0.6f);
	}
	
	void DisableGeneralEffect()
	{
		_screenOverlay.texture = null;		
		_screenOverlay.enabled = false;
	}
	
	#region EnableCamera
	public void EnableCamera(bool val)
	{
		_myCamera.enabled = val;
	}
	#endregion	
	
	#region MoveToTarge
	public void MoveToTarge(Vector3 targePos)
	{
		_isMovingToTarget = true;
		_rotateCamera = true;
		_pathPos.Clear();
		_pathRot.Clear();
		
		Transform camPiece = StageManager.Instance.GetNearestPiece(CameraTransform.position);
		Transform thePiece 	= StageManager.Instance.GetNearestPiece(targePos);			
		
		// Follows POST_PIECE links until the piece nearest the target is reached, queueing each
		// visited piece. The target point itself is appended after the loop.
		while(camPiece.position != thePiece.position)
		{		
			StagePieceInfo pieceInfo = camPiece.GetComponent<StagePieceInfo>();
			int pieceID = pieceInfo.PIECE_ID;			
			// Pieces with ID 8 or 9 turn on the outside camera and fetch their city, but only
			// while that camera is still off.
			if(pieceID == 8 || pieceID ==9)
			{
				if(CameraManager.Instance.IsOutsideCameraEnabled() == false)
				{
					Debug.Log("Turn On Skybox!!!!!");
					
					CameraManager.Instance.EnableOutsideCamera(true);	
					CityManager.Instance.FetchCity(pieceInfo);
					
					_shouldTurnOutSideCamera = true;
				}
			}
			
			_pathPos.Add(camPiece.position);
			_pathRot.Add(camPiece.rotation);
			
			camPiece = pieceInfo.POST_PIECE;			
		}
	
		_pathPos.Add(targePos);
		
		// The first queued point becomes the current target at once, so Update starts moving on
		// the next frame.
		_targetPos = _pathPos[0];
		_pathPos.RemoveAt(0);
		
		if(_pathRot.Count > 0)
		{
			_targetRotation = _pathRot[0];
			_pathRot.RemoveAt(0);
		}
		
		// The view starts wide at 160, and Update eases it toward this value during the move.
		_fieldOfViewVal = 160;
		
		SetGeneralEffect();
	}	
	
	public void MoveAndLookAtTarge(Vector3 targePos, Vector3 lookAt)
	{
		_rotateCamera = true;
		_isMovingAndLookinAtTarget = true;
		
		_targetPos = targePos;	
		_lookAtTarget = lookAt;
	}	
	#endregion	
	
	#region StopAnimation
	public void StopAnimation()
	{
		if(_shouldTurnOutSideCamera == true)
		{
			Debug.Log("Turn off Skybox!!!!!");
			CameraManager.Instance.EnableOutsideCamera(false);	
			CityManager.Instance.RecycleAllCitys();
		}
		
		_rotateCamera  = false;
		_isMovingToTarget = false;
		_isMovingAndLookinAtTarget = false;
		_shouldTurnOutSideCamera = false;
		
		// The field of view is snapped back to 60 immediately rather than eased.
		_myCamera.fieldOfView = 60;
	}
	#endregion	
}
