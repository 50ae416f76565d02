/*
 * Drives a heavy melee demon enemy. ActionPicker runs once per frame as a Job and dispatches on
 * MY_STATUS to handlers that apply gravity through the CharacterController, turn toward the target
 * and move between approach, attack, block, wait, flee and sleep states. Animation events added in
 * Start call LaunchAttack, LaunchAttack2 and FinishAttack2 at fixed clip times to deal damage and
 * end attacks. Invoke timers schedule teleports through the magic circle (FlashTransportation) and
 * a timed retreat (MakeMeFlee), and the pause handler stretches those timers. A one-time intro
 * camera sequence is gated by a preference flag, and ResetDemon rebuilds the Start state and
 * restarts the loop.
 */
using UnityEngine;
using System.Collections;
using System;

public class General : Demon
{
	/// <summary>
	/// Indexed 0 to 2 in this class (Trace picks 0 or 1, the far attack plays 2), so at least three
	/// clips are needed.
	/// </summary>
	public AudioClip[] DemonicSFX;
	/// <summary>
	/// Only element 0 is used, for the crush impact sound in LaunchAttack.
	/// </summary>
	public AudioClip[] AttackSFX;
	 AudioSource _audioSource;
	/// <summary>
	/// Hidden on Start and reset; FlashTransportation detaches it, places it and starts its show.
	/// </summary>
	public Transform MagicCircle;
	
	 AnimationState IdleAnim;
	 AnimationState TurnAroundAnim;
	 AnimationState BlockAnim;
	 AnimationState SendFlyAnim;
	 AnimationState HummerCrushAnim;
	 AnimationState StandHummerCrushAnim;
	 AnimationState WalkAnim;
	
	 /// <summary>
	 /// Extra renderers that share MY_TEXTURE and visibility with MY_RENDERER.
	 /// </summary>
	 Renderer[] _otherRenderers;

	
	 /// <summary>
	 /// Yaw that Flee, Wait and Sleep slerp toward; MakeMeFlee sets it facing away from the target,
	 /// PlayerIsDead sets it to the current yaw.
	 /// </summary>
	 Quaternion _sleepRotation;
	
	 /// <summary>
	 /// Landing point for the jump crush, captured once when the attack starts so the jump does not
	 /// follow the target mid-air.
	 /// </summary>
	 Vector3 _crushDirection;
	 /// <summary>
	 /// Upward offset added to the landing point; it starts at 30 units and shrinks by one unit per
	 /// frame, so the arc rises first and then comes down.
	 /// </summary>
	 Vector3 _upDirection;
	
	 /// <summary>
	 /// Seconds added while paused; MakeMeFlee and FlashTransportation reschedule themselves by
	 /// this amount once, then clear it.
	 /// </summary>
	 float _delayedTime_MakeMeFlee;
	 float _delayedTime_FlashTransportation;
	 /// <summary>
	 /// Time of the hit that started a block; Block returns to Idle 0.5 s later.
	 /// </summary>
	 float _lastTimeWasHit;
	 /// <summary>
	 /// Time.time when Wait began; Wait acts 2 s after it, and each pause pushes that 3 s later.
	 /// </summary>
	 float _waitingTime;
	
	 /// <summary>
	 /// Pending plan that Trace carries out once the distance is right, then sets back to None;
	 /// _lastAttackType lets FlashTransportation alternate plans.
	 /// </summary>
	 AttackType _attackType;
	 AttackType _lastAttackType;
	enum AttackType
	{
		None,
		Near,
		Far,
		Block,
	}
	
	 Job _actionPickerJob;
	
	 /// <summary>
	 /// Last digit of the texture name, reported to GameplayManager on death.
	 /// </summary>
	 int _soldierId;
	
	 Collider[] _objectsAround;
	
	 GameObject _door;
	 GameObject _wall;
	 GameObject _upperWall;
	
	/// <summary>
	/// Subscribed on enable and removed in OnDisable, so a disabled demon gets no pause events.
	/// </summary>
	void OnEnable()
	{
		GameplayManager.Instance.onPauseGameChanged += HandleOnPauseGameChanged;
	}
	
	void OnDisable ()
	{
		GameplayManager.Instance.onPauseGameChanged -= HandleOnPauseGameChanged;
	}
	
	/// <summary>
	/// val is true when the game pauses. ENABLED mirrors it, the loop job is paused, and every clip
	/// is frozen by setting its speed to zero.
	/// </summary>
	void HandleOnPauseGameChanged (bool val)
	{
		ENABLED = !val;
		if(val)
		{
			if(_actionPickerJob !=null && _actionPickerJob.running)
				_actionPickerJob.pause();
			if(MY_ANIMATION)
			{
				MY_ANIMATION[IdleAnim.name].speed = 0.0f;
				MY_ANIMATION[TurnAroundAnim.name].speed = 0.0f;
				MY_ANIMATION[BlockAnim.name].speed = 0.0f;
				MY_ANIMATION[SendFlyAnim.name].speed = 0.0f;
				MY_ANIMATION[HummerCrushAnim.name].speed = 0.0f;
				MY_ANIMATION[StandHummerCrushAnim.name].speed = 0.0f;
				MY_ANIMATION[WalkAnim.name].speed = 0.0f;
			}
			
			// Pausing adds 3 s to each pending timer's reschedule delay. For example, two pauses
			// before MakeMeFlee fires make it wait 6 s more before acting.
			if(IsInvoking("MakeMeFlee"))
				_delayedTime_MakeMeFlee += 3.0f;
			if(IsInvoking("FlashTransportation"))
				_delayedTime_FlashTransportation += 3.0f;
			
			if(MY_STATUS == DemonStatus.Wait)
				_waitingTime += 3.0f;
		}
		else
		{
			// Resuming restores the speeds set in Start: 2 for SendFly and both crush clips, 1 for
			// the rest.
			if(_actionPickerJob !=null && _actionPickerJob.paused)
				_actionPickerJob.unPause();
			if(MY_ANIMATION)
			{
				MY_ANIMATION[IdleAnim.name].speed = 1.0f;
				MY_ANIMATION[TurnAroundAnim.name].speed = 1.0f;
				MY_ANIMATION[BlockAnim.name].speed = 1.0f;
				MY_ANIMATION[SendFlyAnim.name].speed = 2.0f;
				MY_ANIMATION[HummerCrushAnim.name].speed = 2.0f;
				MY_ANIMATION[StandHummerCrushAnim.name].speed = 2.0f;
				MY_ANIMATION[WalkAnim.name].speed = 1.0f;
			}
		}
	}
	
	void Start ()
	{
		// Setting this key to 0 makes the first Trace of this demon always choose the Near plan.
		PlayerPrefsManager.Instance.SetValue("FTTMTG",0);
		
		// Id passed to DemonManager when recycling or spawning the ragdoll.
		MY_ID = 3;
		
		ENABLED = true;
		IS_FRESH = true;
		
		MY_TRANSFORM = transform;
		MY_BODY = MY_TRANSFORM.FindChild("Body");
		MY_MESH_BODY = MY_BODY.FindChild("MeshBody");
		
		MY_RENDERER = MY_MESH_BODY.FindChild("root").renderer;
		
		MY_CONTROLLER = GetComponent<CharacterController>();	
		MY_ANIMATION = MY_BODY.GetComponentInChildren<Animation>();
		
		_audioSource = audio;
		_otherRenderers = new Renderer[2];
		_otherRenderers = MY_MESH_BODY.FindChild("root_ctrl").FindChild("curve3").GetComponentsInChildren<Renderer>();
		
		IdleAnim = MY_ANIMATION["Idle"];
		IdleAnim.blendMode = AnimationBlendMode.Blend;
		IdleAnim.wrapMode = WrapMode.Loop;
		
		TurnAroundAnim = MY_ANIMATION["TurnAround"];
		TurnAroundAnim.blendMode = AnimationBlendMode.Blend;
		// ClampForever holds the last frame of the clip once it ends.
		TurnAroundAnim.wrapMode = WrapMode.ClampForever;
		
		BlockAnim = MY_ANIMATION["Block"];
		BlockAnim.blendMode = AnimationBlendMode.Blend;
		BlockAnim.wrapMode = WrapMode.Loop;
		
		SendFlyAnim = MY_ANIMATION["SendFly"];
		SendFlyAnim.blendMode = AnimationBlendMode.Blend;
		SendFlyAnim.wrapMode = WrapMode.Loop;
		SendFlyAnim.speed = 2.0f;
		
		// Clip names are looked up exactly as spelled here ("HummerCrash", "StandHummerCrash").
		HummerCrushAnim = MY_ANIMATION["HummerCrash"];
		HummerCrushAnim.blendMode = AnimationBlendMode.Blend;
		HummerCrushAnim.wrapMode = WrapMode.ClampForever;
		HummerCrushAnim.speed = 2.0f;
		
		StandHummerCrushAnim = MY_ANIMATION["StandHummerCrash"];
		StandHummerCrushAnim.blendMode = AnimationBlendMode.Blend;
		StandHummerCrushAnim.wrapMode = WrapMode.ClampForever;
		StandHummerCrushAnim.speed = 2.0f;
		
		WalkAnim = MY_ANIMATION["Walk"];
		WalkAnim.blendMode = AnimationBlendMode.Blend;
		WalkAnim.wrapMode = WrapMode.Loop;
		
		// One event is added to both crush clips, so LaunchAttack fires at 1.4 s of clip time in
		// either. At speed 2 that is about 0.7 s of real time.
		AnimationEvent HummerCrushEvent = new AnimationEvent();
		HummerCrushEvent.time = 1.4f;
		HummerCrushEvent.functionName = "LaunchAttack";
		
		MY_ANIMATION[HummerCrushAnim.name].clip.AddEvent(HummerCrushEvent);
		MY_ANIMATION[StandHummerCrushAnim.name].clip.AddEvent(HummerCrushEvent);
		
		
		// LaunchAttack2 fires at 0.53 s of clip time. FinishAttack2 fires at the clip's end, which
		// is the only way SendFlyAttack hands control back to Trace.
		AnimationEvent SendFlyBeginEvent = new AnimationEvent();
		SendFlyBeginEvent.time = 0.53f;
		SendFlyBeginEvent.functionName = "LaunchAttack2";
		
		MY_ANIMATION[SendFlyAnim.name].clip.AddEvent(SendFlyBeginEvent);
		
		AnimationEvent SendFlyEndEvent = new AnimationEvent();
		SendFlyEndEvent.time = SendFlyAnim.length;
		SendFlyEndEvent.functionName = "FinishAttack2";
		
		MY_ANIMATION[SendFlyAnim.name].clip.AddEvent(SendFlyEndEvent);
		
		MY_RENDERER.material.mainTexture = MY_TEXTURE;
		foreach(Renderer renderer in _otherRenderers)
			renderer.material.mainTexture = MY_TEXTURE;
		
		MagicCircle.gameObject.SetActiveRecursively(false);
		
		// Gathers the joints under root; HitBYBullet passes them to the ragdoll as JOINT_LIST.
		FillJointList(MY_MESH_BODY.FindChild("root"));
		
		MAX_FLY_FORCE = 10.0f;
		GRAVITY_FORCE = -11.0f;
		
		// Needs MY_TEXTURE's name to end in a digit, because SetDemonPropierties parses that
		// digit.
		SetDemonPropierties();
		
		MY_STATUS = DemonStatus.Idle;
		MY_ANIMATION.CrossFade(IdleAnim.name);
		_audioSource.clip = DemonicSFX[1];
		_audioSource.loop = false;
		_audioSource.Play();
		
		// The loop starts at once; if the intro runs, it pauses gameplay around the loop.
		_actionPickerJob = Job.make(ActionPicker(),true);
		_actionPickerJob.jobComplete+= (wasKilled) =>
		{
		};
		
		// The intro plays only while G_SHOW is 0. Setting it to 1 right away keeps later spawns
		// from replaying it.
		if(PlayerPrefsManager.Instance.GetInt("G_SHOW") == 0)
		{
			StartCoroutine("GeneralShow");
			PlayerPrefsManager.Instance.SetValue("G_SHOW",1);
		}
	}
	
	void SetDemonPropierties()
	{
		// Convert.ToInt32 parses the last character, so a name ending in "1" gives id 1 and
		// strength 5500. A non-digit ending throws FormatException, and any digit other than 0 or
		// 1 leaves the previous values unchanged.
		int id = Convert.ToInt32(MY_TEXTURE.name.Substring(MY_TEXTURE.name.Length -1));
		_soldierId = id;
		switch(id)
		{
		case 0:			
			STRENGTH = 4000.0f;	
			IDLE_DISTANCE = 65.0f;
			TRACE_DISTANCE = 65.0f;
			OUT_OF_RANGE_DISTANCE = 300.0f;
			ROTATION_SPEED = 8.0f;
			break;
		case 1:			
			STRENGTH = 5500.0f;	
			IDLE_DISTANCE = 70.0f;
			TRACE_DISTANCE = 75.0f;
			OUT_OF_RANGE_DISTANCE = 300.0f;
			ROTATION_SPEED = 9.0f;
			break;
		}
	}
	
	IEnumerator GeneralShow()
	{
		// Stays in PauseGameAnim until EndGeneralShow sets RunGame.
		GameplayManager.Instance.MAIN_GAME_STATE = GameplayManager.MainGameState.PauseGameAnim;
		
		GameObject door = null;
		GameObject wall = null;
		
		if(StageManager.Instance.CURRENT_CATEGORY == StageManager.StageCategories.Single)
		{
			StagePieceInfo spi = SinglePieceManager.Instance.GetLastSPI();
			
			// Pieces 3 to 5 get a 100-unit door offset; every other piece gets 60.
			int offset = 60;
			if(spi.PIECE_ID == 3 || spi.PIECE_ID == 4 || spi.PIECE_ID == 5)
				offset = 100;
			
			// Decorations are created only when no door exists. They are kept in fields so that
			// EndGeneralShow can recycle them.
			if(DoorManager.Instance.GetDoorCount() == 0)
				_door = DoorManager.Instance.FetchDecorationDoor(spi,offset,SinglePieceManager.Instance.SINGLE_THEME.THEME_ID);
		}
		else if(StageManager.Instance.CURRENT_CATEGORY == StageManager.StageCategories.Double)
		{
			StagePieceInfo spi = DoublePieceManager.Instance.GetLastSPI();
			
			int offset = 60;
			
			if(DoorManager.Instance.GetDoorCount() == 0)
			{
				_door = DoorManager.Instance.FetchDecorationDoor(spi,offset,SinglePieceManager.Instance.SINGLE_THEME.THEME_ID);
				_wall = DoorManager.Instance.FetchDecorationDoorWall(SinglePieceManager.Instance.SINGLE_THEME.THEME_ID, spi.MY_TRANSFORM); 
				_upperWall = DoublePieceManager.Instance.FetchDecorationWall();
			}
		}
		else if(StageManager.Instance.CURRENT_CATEGORY == StageManager.StageCategories.Building)
		{
		}
		
		SFXBGMManager.Instance.StartCoroutine("FadeOutBGM");
		
		GameplayManager.Instance.PauseToPlayAnimation(true);
		// After 1 s a tap calls SkipGeneralShow on this object.
		OtherInputManager.Instance.EnableOtherInputAfter(gameObject,"SkipGeneralShow",1.0f,"Tap to skip...");
		
		// Turns 180° for the intro; EndGeneralShow undoes it with +180°, so the two must stay
		// paired.
		MY_TRANSFORM.rotation = Quaternion.Euler(MY_TRANSFORM.eulerAngles.x,MY_TRANSFORM.eulerAngles.y -180.0f,MY_TRANSFORM.eulerAngles.z);		
		// A positive forward direction plays TurnAround from 0.4 s; otherwise the demon only
		// idles.
		if(GetTargetForwardDirection()>0)
		{			
			MY_ANIMATION[TurnAroundAnim.name].time = 0.4f;
			MY_ANIMATION[TurnAroundAnim.name].speed = 1.0f;
			MY_ANIMATION.CrossFade(TurnAroundAnim.name);
		}
		else
			MY_ANIMATION[IdleAnim.name].speed = 1.0f;
		
		AnimationCameraManager.Instance.CameraTransform.position = CameraManager.Instance.CameraTransform.position;
		AnimationCameraManager.Instance.CameraTransform.rotation = CameraManager.Instance.CameraTransform.rotation;
		
		CameraManager.Instance.EnableCamera(false);
		AnimationCameraManager.Instance.EnableCamera(true);
		
		// Camera goal: 4 units behind the turned demon's forward and 2.5 units up.
		Vector3 targetPos = MY_TRANSFORM.position + MY_TRANSFORM.forward*-4.0f + MY_TRANSFORM.up*2.5f;
		AnimationCameraManager.Instance.MoveToTarge(targetPos);
		
		if(MY_ANIMATION.IsPlaying(TurnAroundAnim.name))
		{
			// Together the two waits last the full clip length, with the roar starting 4 s before
			// the end.
			yield return new WaitForSeconds(TurnAroundAnim.length - 4.0f);
			
			_audioSource.clip = DemonicSFX[0];
			_audioSource.loop = false;
			_audioSource.Play();
			
			yield return new WaitForSeconds(4.0f);
			
		}
		else
		{
			// Without the turn, the same total time is split 60/40 around a second camera move.
			yield return new WaitForSeconds(TurnAroundAnim.length*0.6f);
			
			AnimationCameraManager.Instance.StopAnimation();
			AnimationCameraManager.Instance.MoveAndLookAtTarge(MY_TRANSFORM.position + MY_TRANSFORM.forward*3.0f + MY_TRANSFORM.up*3.0f,targetPos);
			
			yield return new WaitForSeconds(TurnAroundAnim.length*0.4f);
		}
		// Skip input is disabled first, so that SkipGeneralShow cannot run EndGeneralShow a second
		// time.
		OtherInputManager.Instance.EnableOtherInput(false);
		EndGeneralShow();
	}
	
	/// <summary>
	/// Shared by the natural end of the intro and the skip. It restores the gameplay camera, undoes
	/// the intro rotation, recycles any decorations and starts the 50–55 s flee timer.
	/// </summary>
	void EndGeneralShow()
	{
		SFXBGMManager.Instance.StartCoroutine("FadeInBGM");
		
		AnimationCameraManager.Instance.StopAnimation();
		AnimationCameraManager.Instance.EnableCamera(false);
		CameraManager.Instance.EnableCamera(true);
		
		MY_TRANSFORM.rotation = Quaternion.Euler(MY_TRANSFORM.eulerAngles.x,MY_TRANSFORM.eulerAngles.y +180.0f,MY_TRANSFORM.eulerAngles.z);

		if(_door)
		{
			DoorManager.Instance.RecycleDecorationDoor(_door);
		}
		
		if(_wall)
		{
			DoorManager.Instance.RecycleDoorWall(_wall);
		}
		
		if(_upperWall)
		{
			DoublePieceManager.Instance.RecycleWall(_upperWall);
		}	
		
		
		GameplayManager.Instance.StartCoroutine("ResumeAfterAnimation");
		MY_ANIMATION.CrossFade(IdleAnim.name);
		_audioSource.PlayOneShot(DemonicSFX[1]);
		
		// Lifts one unit along up; the gravity in the state handlers settles the demon again.
		MY_TRANSFORM.position+=MY_TRANSFORM.up* 1.0f;
		
		Invoke("MakeMeFlee",UnityEngine.Random.Range(50.0f,55.0f));
		
		GameplayManager.Instance.MAIN_GAME_STATE = GameplayManager.MainGameState.RunGame;
	}
	
	void SkipGeneralShow()
	{		
		OtherInputManager.Instance.EnableOtherInput(false);
		// Stopping by name works because Start launched GeneralShow with the string overload.
		StopCoroutine("GeneralShow");
		
		EndGeneralShow();
		
		GameplayManager.Instance.MAIN_GAME_STATE = GameplayManager.MainGameState.RunGame;
	}
	
	/// <summary>
	/// Runs one state handler per frame while ENABLED holds. When ENABLED is false at the check,
	/// the coroutine ends, and only the new Job made in ResetDemon starts it again.
	/// </summary>
	IEnumerator ActionPicker ()
	{
		while(ENABLED)
		{	
			// A direction change costs an extra frame, then the state handler still runs in that
			// same pass.
			if(IS_CHANGING_DIRECTION)
			{
				ChangeDirectionUpdate();
				yield return null;
			}
			
			switch(MY_STATUS)
			{
			case DemonStatus.Idle:	
				Idle();				
				break;
				
			case DemonStatus.Trace:
				Trace();
				break;
				
			case DemonStatus.Attack:
				JumpHummerCrushAttack();
				break;
				
			case DemonStatus.Attack2:
				StandHummerCrushAttack();
				break;
				
			case DemonStatus.Attack3:
				SendFlyAttack();
				break;
				
			case DemonStatus.Block:
				Block();
				break;
				
			case DemonStatus.Catch:
				Catch();
				break;
				
			case DemonStatus.Flee:
				Flee();
				
				break;
				
			case DemonStatus.Wait:
				Wait();
				break;
				
			case DemonStatus.Sleep:
				Sleep();				
				break;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Applies gravity only. Within IDLE_DISTANCE the demon switches to Trace, and walks only if
	/// FORWARD_FORCE is already positive.
	/// </summary>
	void Idle()
	{
		Vector3 move = new Vector3(0,GRAVITY_FORCE,0);
		move = MY_TRANSFORM.TransformDirection(move);
		MY_CONTROLLER.Move(move * Time.deltaTime);
		
		if(TARGET_TRANSFORM)
		{
			if(Vector3.Distance(MY_TRANSFORM.position,TARGET_TRANSFORM.position)<IDLE_DISTANCE)
			{
				if(FORWARD_FORCE>0)
					MY_ANIMATION.CrossFade(WalkAnim.name);
				MY_STATUS = DemonStatus.Trace;
			}
		}
	}
	/// <summary>
	/// Core decision step. It despawns the demon past OUT_OF_RANGE_DISTANCE, waits and teleports
	/// when the target faces away beyond 15 units, and otherwise steps toward the target. A pending
	/// plan launches at its own range: None below 5, Block below 20 (to Catch), Near below 25, and
	/// Far below 60 while the direction is positive.
	/// </summary>
	void Trace()
	{
		if(!_audioSource.isPlaying)
		{
			// Integer Random.Range excludes the upper bound, so the pick is clip 0 or 1.
			_audioSource.clip = DemonicSFX[UnityEngine.Random.Range(0,2)];
			_audioSource.loop = false;
			_audioSource.Play();
		}
		
		float dist = Vector3.Distance(MY_TRANSFORM.position,TARGET_TRANSFORM.position);
		if(dist> OUT_OF_RANGE_DISTANCE)
		{
			DisableDemon();
			DemonManager.Instance.RecycleDemon(gameObject,MY_ID);
			return;
		}
		
		
		
		if(GetTargetForwardDirection() < 0 && dist > 15.0f)
		{			
			MY_ANIMATION.CrossFade(IdleAnim.name,0.1f);
			MY_STATUS = DemonStatus.Wait;
			_waitingTime = Time.time;
			Invoke("FlashTransportation",UnityEngine.Random.Range(0.7f,1.5f));
			return;
		}
		
		FaceTarget(TARGET_TRANSFORM.position + TARGET_TRANSFORM.up*2.0f);
		
		Vector3 move = new Vector3(0,GRAVITY_FORCE,FORWARD_FORCE);
		move = MY_TRANSFORM.TransformDirection(move);
		MY_CONTROLLER.Move(move * Time.deltaTime);
		
		// Runs only on the first Trace after Start or ResetDemon, to choose the opening plan.
		if(IS_FRESH)
		{
			if(PlayerPrefsManager.Instance.GetInt("FTTMTG")==0)
			{
				PlayerPrefsManager.Instance.SetValue("FTTMTG",1);
				_attackType = AttackType.Near;
				_lastAttackType = _attackType;
				FORWARD_FORCE = 5.0f;
				MY_ANIMATION.CrossFade(WalkAnim.name);
			}
			else
			{
				// A 50/50 choice: 0 gives Far with no walking, 1 gives Near while walking at 5.
				int attackPicker = UnityEngine.Random.Range(0,2);
				if(attackPicker == 0)
				{
					_attackType = AttackType.Far;
					_lastAttackType = _attackType;
				}
				else
				{
					_attackType = AttackType.Near;
					_lastAttackType = _attackType;
					FORWARD_FORCE = 5.0f;
					MY_ANIMATION.CrossFade(WalkAnim.name);
				}
			}
			
			IS_FRESH = false;
		}
		
		// With no plan the demon walks until it is within 5 units, then does the standing crush.
		if(_attackType == AttackType.None)
		{
			FORWARD_FORCE = 5.0f;
			MY_ANIMATION.CrossFade(WalkAnim.name);
			if(dist < 5.0f)
			{
				MY_ANIMATION.CrossFade(StandHummerCrushAnim.name);
				MY_STATUS = DemonStatus.Attack2;
				_attackType = AttackType.None;
				FORWARD_FORCE = 0.0f;
			}
		}
		
		if(_attackType == AttackType.Block)
		{
			if(dist < 20.0f)
			{
				MY_ANIMATION.CrossFade(BlockAnim.name);
				MY_STATUS = DemonStatus.Catch;
				_attackType = AttackType.None;
				FORWARD_FORCE = 0.0f;
			}	
			return;
		}
		
		if(_attackType == AttackType.Near)
		{
			if(dist <25)
			{
				MY_ANIMATION.CrossFade(StandHummerCrushAnim.name);
				MY_STATUS = DemonStatus.Attack2;
				_attackType = AttackType.None;
				FORWARD_FORCE = 0.0f;
			}
			return;
		}
		
		if(_attackType == AttackType.Far)
		{
			if(dist < 60.0f && GetTargetForwardDirection() > 0)
			{
				// Fixes the landing point one unit above the target at launch, with a 30-unit rise
				// on top of it.
				_crushDirection = TARGET_TRANSFORM.position + TARGET_TRANSFORM.up*1.0f;
				_upDirection = MY_TRANSFORM.up*30.0f;
				MY_ANIMATION.CrossFade(HummerCrushAnim.name);
				MY_STATUS = DemonStatus.Attack;
				_audioSource.PlayOneShot(DemonicSFX[2]);
				_attackType = AttackType.None;
			}
			return;
		}
	}
	
	/// <summary>
	/// Each frame it moves a deltaTime fraction of the way toward the landing point plus the
	/// shrinking offset. At 60 fps the offset reaches zero after 30 frames, about 0.5 s. The attack
	/// returns to Trace once the clip is no longer playing.
	/// </summary>
	void JumpHummerCrushAttack()
	{
		if(!MY_ANIMATION.IsPlaying(HummerCrushAnim.name))
		{
			MY_STATUS = DemonStatus.Trace;
			MY_ANIMATION.CrossFade(IdleAnim.name);
			return;
		}
		
		FaceTarget(TARGET_TRANSFORM.position + TARGET_TRANSFORM.up*2.0f);
		if(_upDirection.y >0)
			_upDirection -= Vector3.up;
		
		MY_TRANSFORM.position = Vector3.Slerp(MY_TRANSFORM.position,_crushDirection +_upDirection,1.0f*Time.deltaTime);
		
		Vector3 move = new Vector3(0,GRAVITY_FORCE,0);
		move = MY_TRANSFORM.TransformDirection(move);
		
		MY_CONTROLLER.Move(move * Time.deltaTime);
	}
	
	/// <summary>
	/// Stays in place and keeps facing the target until the clip stops, then returns to Trace.
	/// </summary>
	void StandHummerCrushAttack()
	{
		if(!MY_ANIMATION.IsPlaying(StandHummerCrushAnim.name))
		{
			MY_STATUS = DemonStatus.Trace;
			MY_ANIMATION.CrossFade(IdleAnim.name);
			return;
		}
		
		FaceTarget(TARGET_TRANSFORM.position + TARGET_TRANSFORM.up*2.0f);
		
		Vector3 move = new Vector3(0,GRAVITY_FORCE,0);
		move = MY_TRANSFORM.TransformDirection(move);
		
		MY_CONTROLLER.Move(move * Time.deltaTime);
	}
	
	/// <summary>
	/// After any pause delay, picks a new plan and places the magic circle ahead of the target.
	/// posY depends on the player's pitch: exactly 0 or nose-down gives 5, positive gives 6.
	/// </summary>
	void FlashTransportation ()
	{	
		if(_delayedTime_FlashTransportation > 0)
		{
			Invoke("FlashTransportation",_delayedTime_FlashTransportation);
			_delayedTime_FlashTransportation = 0.0f;
			return;
		}
		
		if(_audioSource.isPlaying)
			_audioSource.Stop();
		
		int posY = 0;
		
		if(Player.Instance.MY_TRANSFORM.eulerAngles.x == 0.0f)
		{
			posY = 5;
		}
		else if(Mathf.DeltaAngle(0.0f, Player.Instance.MY_TRANSFORM.eulerAngles.x) > 0.0f)
		{
			posY = 6;
		}
		else if(Mathf.DeltaAngle(0.0f, Player.Instance.MY_TRANSFORM.eulerAngles.x) < 0.0f)
		{
			posY = 5;
		}
		
		// The integer range gives 60 to 79. Values 74–79 alternate Near and Far; 67–73 choose Near
		// or Block, then walk at 5 or stand at 0; 60–66 alternate Block and Near at force 10. For
		// example, 70 after Near gives Block.
		int posZ = UnityEngine.Random.Range(60,80);
		if(posZ >= 74)
		{
			if(_lastAttackType == AttackType.Far)
			{
				_attackType = AttackType.Near;
			}
			else
			{
				_attackType = AttackType.Far;
			}
			
			_lastAttackType = _attackType;
		}
		else if(posZ > 66)
		{
			if(_lastAttackType == AttackType.Near)
			{
				_attackType = AttackType.Block;
			}
			else
			{
				_attackType = AttackType.Near;
			}
			_lastAttackType = _attackType;
			
			int attackValue = UnityEngine.Random.Range(0,2);
			if(attackValue == 0)
				FORWARD_FORCE = 5.0f;
			else
				FORWARD_FORCE = 0.0f;
		}
		else if(posZ <=66)
		{
			if(_lastAttackType == AttackType.Block)
			{
				_attackType = AttackType.Near;
			}
			else
			{
				_attackType = AttackType.Block;
			}
			_lastAttackType = _attackType;
			
			FORWARD_FORCE = 10.0f;
		}
		
		// The circle goes to the stage piece nearest a point posZ ahead of the target and posY
		// above it, shifted sideways by −4 to 4 units.
		Transform target = StageManager.Instance.GetNearestPiece(TARGET_TRANSFORM.position + TARGET_TRANSFORM.forward*posZ + TARGET_TRANSFORM.up*posY);
		
		MagicCircle.parent = null;
		int posX = UnityEngine.Random.Range(-4,5);
		MagicCircle.position = target.position + target.right*posX;
		MagicCircle.rotation = Quaternion.identity;
		
		MagicCircle.GetComponent<MagicCircle>().StartMagicCircleShow();
	}
	
	/// <summary>
	/// Uses the same face-away retreat as Trace. Once the target is within 5 units and its side
	/// direction lies between −0.4 and 0.4, the player is slowed and SendFly starts. Until then the
	/// demon approaches at the current FORWARD_FORCE.
	/// </summary>
	void Catch()
	{
		float dist = Vector3.Distance(MY_TRANSFORM.position,TARGET_TRANSFORM.position);
		
		if(GetTargetForwardDirection() < 0 && dist > 15.0f)
		{			
			MY_ANIMATION.CrossFade(IdleAnim.name,0.1f);
			MY_STATUS = DemonStatus.Wait;
			_waitingTime = Time.time;
			Invoke("FlashTransportation",UnityEngine.Random.Range(0.7f,1.5f));
			return;
		}
		
		float targetDir = GetTargetSideDirection();
		
		if(targetDir < 0.4f && targetDir > -0.4f && dist < 5.0f)
		{
			Player.Instance.SlowDownSpeed(Player.Instance.F_VELOCITY);
			MY_ANIMATION.CrossFade(SendFlyAnim.name);
			MY_STATUS = DemonStatus.Attack3;
			return;
		}
		
		FaceTarget(TARGET_TRANSFORM.position + TARGET_TRANSFORM.up*2.0f);
		Vector3 move = new Vector3(0,GRAVITY_FORCE,FORWARD_FORCE);
		move = MY_TRANSFORM.TransformDirection(move);
		MY_CONTROLLER.Move(move * Time.deltaTime);
	}
	
	/// <summary>
	/// Stays in place; the SendFly clip events deal the damage and return the demon to Trace.
	/// </summary>
	void SendFlyAttack()
	{		
		FaceTarget(TARGET_TRANSFORM.position + TARGET_TRANSFORM.up*2.0f);
		
		Vector3 move = new Vector3(0,GRAVITY_FORCE,0.0f);
		move = MY_TRANSFORM.TransformDirection(move);
		MY_CONTROLLER.Move(move * Time.deltaTime);
	}
	
	/// <summary>
	/// After any pause delay, the demon turns to face opposite the target's yaw and walks at 5.
	/// CancelInvoke also drops any pending FlashTransportation, and the object is recycled 5 s
	/// later.
	/// </summary>
	void MakeMeFlee()
	{
		if(_delayedTime_MakeMeFlee > 0)
		{
			Invoke("MakeMeFlee",_delayedTime_MakeMeFlee);
			_delayedTime_MakeMeFlee = 0.0f;
			return;
		}
		
		_sleepRotation = Quaternion.Euler(0,TARGET_TRANSFORM.eulerAngles.y +180.0f,0);
		FORWARD_FORCE = 5.0f;
		MY_STATUS = DemonStatus.Flee;
		MY_ANIMATION.CrossFade(WalkAnim.name);
		
		CancelInvoke();	
		
		Invoke("AfterFlee",5.0f);
	}
	
	void AfterFlee()
	{
		DisableDemon();
		DemonManager.Instance.RecycleDemon(gameObject,MY_ID);
	}
	
	/// <summary>
	/// Same as Sleep, plus forward movement.
	/// </summary>
	void Flee()
	{
		Vector3 move = new Vector3(0,GRAVITY_FORCE,FORWARD_FORCE);
		move = MY_TRANSFORM.TransformDirection(move);
		
		MY_CONTROLLER.Move(move * Time.deltaTime);
		
		MY_TRANSFORM.rotation = Quaternion.Slerp(MY_TRANSFORM.rotation,_sleepRotation,3.0f*Time.deltaTime);
		MY_BODY.rotation = Quaternion.Slerp(MY_BODY.rotation,MY_TRANSFORM.rotation,3.0f*Time.deltaTime);
		
	}
	
	
	void Sleep ()
	{
		Vector3 move = new Vector3(0,GRAVITY_FORCE,0);
		move = MY_TRANSFORM.TransformDirection(move);
		MY_CONTROLLER.Move(move * Time.deltaTime);
		
		MY_TRANSFORM.rotation = Quaternion.Slerp(MY_TRANSFORM.rotation,_sleepRotation,3.0f*Time.deltaTime);
		MY_BODY.rotation = Quaternion.Slerp(MY_BODY.rotation,MY_TRANSFORM.rotation,3.0f*Time.deltaTime);
	}
	
	/// <summary>
	/// Returns to Idle 0.5 s after the blocking hit. Hits taken during Block never reset
	/// _lastTimeWasHit, because HitBYBullet only starts a block from Idle or Trace.
	/// </summary>
	void Block()
	{
		if(Time.time > _lastTimeWasHit + 0.5f)
		{			
			MY_ANIMATION.CrossFade(IdleAnim.name);
			MY_STATUS = DemonStatus.Idle;
			return;
		}
		Vector3 move = new Vector3(0,GRAVITY_FORCE,0);
		move = MY_TRANSFORM.TransformDirection(move);
		MY_CONTROLLER.Move(move * Time.deltaTime);
	}
	
	/// <summary>
	/// Once 2 s have passed and the player is alive, it calls FlashTransportation directly. Until
	/// then it stands and turns toward _sleepRotation.
	/// </summary>
	void Wait()
	{
		if(Player.Instance.IS_ALIVE && Time.time > _waitingTime + 2.0f)
		{
			Debug.Log("I've been waiting so LONG! Muhahahha");
			FlashTransportation();
			return;
		}
		
		Vector3 move = new Vector3(0,GRAVITY_FORCE,0);
		move = MY_TRANSFORM.TransformDirection(move);
		MY_CONTROLLER.Move(move * Time.deltaTime);
		
		MY_TRANSFORM.rotation = Quaternion.Slerp(MY_TRANSFORM.rotation,_sleepRotation,3.0f*Time.deltaTime);
		MY_BODY.rotation = Quaternion.Slerp(MY_BODY.rotation,MY_TRANSFORM.rotation,3.0f*Time.deltaTime);			
	}
	
	/// <summary>
	/// Freezes the current yaw as the sleep heading and cancels every timer. A random start time on
	/// the idle clip makes demons not loop it in sync.
	/// </summary>
	public void PlayerIsDead()
	{		
		_sleepRotation = Quaternion.Euler(0,MY_TRANSFORM.eulerAngles.y,0);
		CancelInvoke();	
		_actionPickerJob.pause();
		MY_STATUS = DemonStatus.Sleep;
		MY_ANIMATION[IdleAnim.name].time = UnityEngine.Random.Range(0.0f,MY_ANIMATION[IdleAnim.name].length);
		MY_ANIMATION.CrossFade(IdleAnim.name);
		_actionPickerJob.unPause();
		
	}
	
	
	/// <summary>
	/// Runs from the crush clip event. Within 15 units the camera shakes at 1.0, otherwise at 0.5.
	/// It deals 8 damage within 8 units for the jump crush or 7 for the standing one; if neither
	/// clip is playing the limit stays 0 and no damage is dealt.
	/// </summary>
	public override void LaunchAttack()
	{
		float dist = Vector3.Distance(MY_TRANSFORM.position,TARGET_TRANSFORM.position);
		_audioSource.PlayOneShot(AttackSFX[0]);
		if(dist < 15.0f)
		{
			CameraManager.Instance.ShakeCamera(1.0f);
		}
		else
		{
			CameraManager.Instance.ShakeCamera(0.5f);
		}
		
		int errorLimit = 0;
		if(MY_ANIMATION.IsPlaying(HummerCrushAnim.name))
		{
			errorLimit = 8;
		}
		else if(MY_ANIMATION.IsPlaying(StandHummerCrushAnim.name))
		{
			errorLimit = 7;
		}
		
		if(dist < errorLimit)
		{
			Player.Instance.HitBYBullet(8);
		}

	}
	
	/// <summary>
	/// Hits only within 5 units: ToughHit(4) when the forward direction is positive, HitBYBullet(4)
	/// otherwise.
	/// </summary>
	public override void LaunchAttack2()
	{
		float dist = Vector3.Distance(MY_TRANSFORM.position,TARGET_TRANSFORM.position);
		
		if(dist < 5.0f)
		{
			CameraManager.Instance.ShakeCamera(0.5f);
			if(GetTargetForwardDirection() > 0)
			{
				Player.Instance.ToughHit(4);
			}
			else
			{
				Player.Instance.HitBYBullet(4);
			}
		}
	}
	
	public override void FinishAttack2()
	{
		MY_STATUS = DemonStatus.Trace;
		MY_ANIMATION.CrossFade(IdleAnim.name);
	}
	
	public override void SetIdle()
	{
		MY_ANIMATION.CrossFade(IdleAnim.name,0.1f);
		MY_STATUS = DemonStatus.Idle;
	}
	
	/// <summary>
	/// A block cuts damage to 10%, so 100 damage costs 10 strength. On death the ragdoll is fetched
	/// before recycling, and the kill is reported with _soldierId.
	/// </summary>
	public override void HitBYBullet (float damage)
	{
		if(MY_STATUS == DemonStatus.Block)
		{
			STRENGTH -= damage*0.1f;
		}
		else
		{
			STRENGTH -= damage;
		} 
		
		if(STRENGTH<=0)
		{
			DisableDemon();
			DemonManager.Instance.FetchDemonRagdoll(MY_ID,MY_TRANSFORM,JOINT_LIST,MY_TEXTURE);
			
			DemonManager.Instance.RecycleDemon(gameObject,MY_ID);
			GameplayManager.Instance.ReportHuntedGeneral(_soldierId);
			SFXBGMManager.Instance.PlayPlayerPositiveSFX("HuntDemon");
			return;
		}
		
		// A block starts only while the forward direction is positive and the demon is idle,
		// idling in Trace, or walking in Trace and hit for more than 40.
		if(GetForwardDirection()>0)
		{
			if(MY_STATUS == DemonStatus.Idle || 
			   (MY_STATUS == DemonStatus.Trace && MY_ANIMATION.IsPlaying(IdleAnim.name)) ||
			   (MY_STATUS == DemonStatus.Trace && MY_ANIMATION.IsPlaying(WalkAnim.name) && damage > 40.0f))
			{			
				_lastTimeWasHit = Time.time;
				MY_ANIMATION.CrossFade(BlockAnim.name);
				MY_STATUS = DemonStatus.Block;
			}
		}
	}
	
	/// <summary>
	/// Returns early if Start never assigned MY_TRANSFORM. Otherwise it rebuilds the Start state,
	/// makes a new loop Job because DisableDemon killed the old one, and schedules the flee timer
	/// again.
	/// </summary>
	public override void ResetDemon ()
	{
		if(!MY_TRANSFORM)
			return;
		
		base.ResetDemon();
		
		foreach(Renderer renderer in _otherRenderers)
			renderer.material.mainTexture = MY_TEXTURE;
		
		MagicCircle.gameObject.SetActiveRecursively(false);
		
		ENABLED = true;
		IS_FRESH = true;
		IS_CHANGING_DIRECTION = false;
		
		_attackType = AttackType.None;
		NEW_ROTATION = MY_TRANSFORM.rotation;
		MY_BODY.rotation = MY_TRANSFORM.rotation;
		
		FORWARD_FORCE = 0.0f;
		CURRENT_FLY_FORCE = 0.0f;
		HORIZONTAL_FORCE = 0.0f;
		_lastTimeWasHit = 0.0f;
		_delayedTime_FlashTransportation = 0.0f;
		_delayedTime_MakeMeFlee = 0.0f;
		
		SetDemonPropierties();
		
		MY_STATUS = DemonStatus.Idle;
		MY_ANIMATION.CrossFade(IdleAnim.name);
		_audioSource.clip = DemonicSFX[1];
		_audioSource.loop = false;
		_audioSource.Play();
		
		_actionPickerJob = Job.make(ActionPicker(),true);
		_actionPickerJob.jobComplete+= (wasKilled) =>
		{
		};
		
		_objectsAround = null;
		_door = null;
		_wall = null;
		_upperWall = null;
		Invoke("MakeMeFlee",UnityEngine.Random.Range(50.0f,55.0f));
	}
	
	/// <summary>
	/// Must run before recycling, so that no timer or loop step acts on a recycled object.
	/// </summary>
	public override void DisableDemon ()
	{
		CancelInvoke();
		_actionPickerJob.kill();
	}
	
	public override void ShowAllRenderers(bool val)
	{
		MY_RENDERER.enabled = val;
		
		foreach(Renderer renderer in _otherRenderers)
			renderer.enabled = val;
	}
}
