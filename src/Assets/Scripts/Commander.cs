/*
 * Drives one commander enemy as a per-frame state machine: a coroutine wrapped in a Job reads
 * MY_STATUS each frame and runs the matching behaviour method, and those methods move the
 * CharacterController and change MY_STATUS to pass control on. Timed steps (fleeing, the teleport
 * strike, unlocking movement) run through Invoke. The `_delayedTime_*` fields carry extra delay,
 * added during game pause, into those invokes. Start, or ResetDemon when the object is reused,
 * must run before the job ticks, because they cache the transforms, animation states and stats it
 * reads. DisableDemon ends the job and pending invokes, and also releases any lock this commander
 * put on the player.
 */
using System;
using UnityEngine;
using System.Collections;

public class Commander : Demon
{
	public AudioClip[] DemonicSFX;
	AudioSource _audioSource;
	public GameObject SwordSwingEffect;
	public GameObject SuperSpeedEffect;
	public GameObject DustEffect;
	/// <summary>
	/// Range at which Trace starts a sword swing. It is 25 until a swing starts, then 5, so
	/// follow-up swings need the player much closer. Entering Wait or calling ResetDemon puts it
	/// back to 25.
	/// </summary>
	float _swingSwordDistance = 25f;

	AnimationState IdleAnim;
	AnimationState WalkAnim;
	AnimationState LandAnim;
	AnimationState SwingSwordAnim;
	AnimationState BlockAnim;
	AnimationState JumpAnim;

	/// <summary>
	/// Seconds of pause time to add when the matching invoke next fires. The invoked method
	/// re-invokes itself with this delay and clears it.
	/// </summary>
	float _delayedTime_MakeMeFlee;
	float _delayedTime_EnableMoveAgain;
	float _delayedTime_SuperSpeed;
	float slowDownVal = 0f;
	float _waitingTime = 0f;
	bool _lockMove = false;
	/// <summary>
	/// True only while this commander holds the player's LOCKED_CONTROLABLE_MOVEMENT. DisableDemon
	/// uses it to release a lock taken by a catch.
	/// </summary>
	bool _ilockedPlayerMovement = false;

	Renderer[] _otherRenderers;
	/// <summary>
	/// Target rotation that Flee, Sleep, Wait and FireStep turn toward.
	/// </summary>
	Quaternion sleepRotation;
	Job _actionPickerJob;
	/// <summary>
	/// Last digit of the texture name, set by SetDemonPropierties and reported to GameplayManager
	/// when this commander dies.
	/// </summary>
	int _soldierId;
	
		
	void OnEnable()
	{
		GameplayManager.Instance.onPauseGameChanged += HandleOnPauseGameChanged;
	}

	void OnDisable()
	{
		GameplayManager.Instance.onPauseGameChanged -= HandleOnPauseGameChanged;
	}

	/// <summary>
	/// On pause it pauses the job and freezes the six animations. It also pushes back each pending
	/// invoke and the Wait timeout by 3 seconds per pause event. Unpausing restores the speeds set
	/// in Start, which are 2 for Land and SwingSword and 1 for the rest.
	/// </summary>
	void HandleOnPauseGameChanged (bool val)
	{
		ENABLED = !val;
		if (val) {

			if(_actionPickerJob!=null && _actionPickerJob.running){
				_actionPickerJob.pause();
			}
			if (MY_ANIMATION) {			
				MY_ANIMATION [IdleAnim.name].speed = 0f;
				MY_ANIMATION [WalkAnim.name].speed = 0f;
				MY_ANIMATION [JumpAnim.name].speed = 0f;
				MY_ANIMATION [LandAnim.name].speed = 0f;
				MY_ANIMATION [SwingSwordAnim.name].speed = 0f;
				MY_ANIMATION [BlockAnim.name].speed = 0f;
			}
			if(IsInvoking("MakeMeFlee"))
				_delayedTime_MakeMeFlee += 3f;
			if(IsInvoking("EnableMoveAgain"))
				_delayedTime_EnableMoveAgain += 3f;
			if(IsInvoking("SuperSpeed"))
				_delayedTime_SuperSpeed += 3f;
			if(MY_STATUS == DemonStatus.Wait)
				_waitingTime += 3f;
			
		}else{
			if(_actionPickerJob!=null && _actionPickerJob.paused){
				_actionPickerJob.unPause();
			}
			if (MY_ANIMATION) {			
				MY_ANIMATION [IdleAnim.name].speed = 1f;
				MY_ANIMATION [WalkAnim.name].speed = 1f;
				MY_ANIMATION [JumpAnim.name].speed = 1f;
				MY_ANIMATION [LandAnim.name].speed = 2f;
				MY_ANIMATION [SwingSwordAnim.name].speed = 2f;
				MY_ANIMATION [BlockAnim.name].speed = 1f;
			}
		}
	}
	// Use this for initialization
	void Start ()
	{
		MY_ID = 2;
		ENABLED = true;
		IS_FRESH = true;
		MY_TRANSFORM = transform;
		MY_BODY = MY_TRANSFORM.FindChild ("Body");
		MY_MESH_BODY = MY_BODY.FindChild ("MeshBody");
		MY_RENDERER = MY_MESH_BODY.FindChild ("commander_plus_rig:root").renderer;
		MY_CONTROLLER = GetComponent <CharacterController> ();
		MY_ANIMATION = MY_BODY.GetComponentInChildren <Animation> ();
		_audioSource = audio;

		// Filled with every Renderer under the nick_ctrl node. These renderers get the same
		// texture and visibility as MY_RENDERER.
		_otherRenderers = new Renderer[5];
		_otherRenderers = MY_MESH_BODY.FindChild ("commander_plus_rig:nick_ctrl").GetComponentsInChildren <Renderer> ();
		
		
		IdleAnim = MY_ANIMATION ["Idle"];
		IdleAnim.blendMode = AnimationBlendMode.Blend;
		IdleAnim.wrapMode = WrapMode.Loop;
		WalkAnim = MY_ANIMATION ["Walk"];
		WalkAnim.blendMode = AnimationBlendMode.Blend;
		WalkAnim.wrapMode = WrapMode.Loop;
		LandAnim = MY_ANIMATION ["Land"];
		LandAnim.blendMode = AnimationBlendMode.Blend;
		LandAnim.wrapMode = WrapMode.Once;
		LandAnim.speed = 2f;
		JumpAnim = MY_ANIMATION ["Jump"];
		JumpAnim.blendMode = AnimationBlendMode.Blend;
		JumpAnim.wrapMode = WrapMode.Once;
		SwingSwordAnim = MY_ANIMATION ["SwingSword"];
		SwingSwordAnim.blendMode = AnimationBlendMode.Blend;
		SwingSwordAnim.wrapMode = WrapMode.Once;
		SwingSwordAnim.speed = 2f;
		BlockAnim = MY_ANIMATION ["Block"];
		BlockAnim.blendMode = AnimationBlendMode.Blend;
		BlockAnim.wrapMode = WrapMode.Loop;

		// Calls LaunchAttack 0.9 s into the SwingSword clip, so damage happens mid-swing rather
		// than when the attack starts.
		AnimationEvent evt = new AnimationEvent ();
		evt.time = 0.9f;
		evt.functionName = "LaunchAttack";
		MY_ANIMATION [SwingSwordAnim.name].clip.AddEvent (evt);

		MY_RENDERER.material.mainTexture = MY_TEXTURE;
		foreach (Renderer ren in _otherRenderers) {
			ren.material.mainTexture = MY_TEXTURE;
		}

		FillJointList (MY_MESH_BODY.FindChild ("commander_plus_rig:root"));

		Texture2D fireBlast = GhulResourcesManager.Instance.ASSET_BUNDLE.Load ("FireBlast") as Texture2D;
		SuperSpeedEffect.renderer.material.shader = Shader.Find ("Mobile/Particles/Additive");
		SuperSpeedEffect.renderer.material.SetTexture ("_MainTex", fireBlast);

		Texture2D swordFlare = GhulResourcesManager.Instance.ASSET_BUNDLE.Load ("237-v6") as Texture2D;
		SwordSwingEffect.renderer.material.shader = Shader.Find ("Mobile/Particles/Additive");
		SwordSwingEffect.renderer.material.SetTexture ("_MainTex", swordFlare);
		SwordSwingEffect.SetActiveRecursively (false);
		SuperSpeedEffect.SetActiveRecursively (false);
		DustEffect.SetActiveRecursively (false);
		MAX_FLY_FORCE = 10f;
		GRAVITY_FORCE = -11f;
		// Must run after MY_TEXTURE is assigned, because the stats are chosen by the last
		// character of its name.
		SetDemonPropierties ();

		MY_STATUS = DemonStatus.Idle;
		MY_ANIMATION.CrossFade (IdleAnim.name);

		_audioSource.clip = DemonicSFX [0];
		_audioSource.loop = false;
		_audioSource.Play ();

		// Starts the state loop. ResetDemon makes a new job the same way after DisableDemon has
		// killed the old one.
		_actionPickerJob = Job.make (ActionPicker (), true);
		_actionPickerJob.jobComplete += delegate(bool wasKilled) {
		};
	}

	void SetDemonPropierties ()
	{
		// The last character of the texture name must be a digit, or Convert.ToInt32 throws. A
		// name ending in "1" gives 3500 strength and a flee 50–60 s later. Digits other than 0 or
		// 1 leave the stats as they were and schedule no flee.
		int _val = Convert.ToInt32 ((MY_TEXTURE.name).Substring ((MY_TEXTURE.name).Length - 1));
		_soldierId = _val;
		switch (_val) {
		case 0: 
			STRENGTH = 2000f;
			IDLE_DISTANCE = 60f;
			TRACE_DISTANCE = 65f;
			OUT_OF_RANGE_DISTANCE = 200f;
			ROTATION_SPEED = 7f;
			Invoke ("MakeMeFlee", UnityEngine.Random.Range (50f, 55f));
			break;
		case 1: 
			STRENGTH = 3500f;
			IDLE_DISTANCE = 65f;
			TRACE_DISTANCE = 70f;
			OUT_OF_RANGE_DISTANCE = 200f;
			ROTATION_SPEED = 8f;
			Invoke ("MakeMeFlee", UnityEngine.Random.Range (50f, 60f));
			break;
		}
	}

	/// <summary>
	/// Runs one state method per frame while ENABLED is true. When a direction change is in
	/// progress, ChangeDirectionUpdate runs and the loop yields once before the state method runs.
	/// </summary>
	IEnumerator ActionPicker()
	{
		while (ENABLED) {
			if (IS_CHANGING_DIRECTION) {
				ChangeDirectionUpdate ();
				yield return null;
			}
			switch (MY_STATUS) {
			case DemonStatus.Idle:
				Idle ();
				break;
			case DemonStatus.Trace:
				Trace ();
				break;
			case DemonStatus.Attack:
				Attack ();
				break;
			case DemonStatus.Catch:
				Catch ();
				break;
			case DemonStatus.Jump:
				Jump ();
				break;
			case DemonStatus.SpecialMove:
				FireStep ();
				break;
			case DemonStatus.Flee:
				Flee ();
				break;
			case DemonStatus.Wait:
				Wait ();
				break;
			case DemonStatus.Sleep:
				Sleep ();
				break;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Stands still under gravity until a target comes within IDLE_DISTANCE. Then it plays the
	/// sighting sound and starts walking in Trace.
	/// </summary>
	void Idle ()
	{
		Vector3 finalSpeed = new Vector3 (0, GRAVITY_FORCE, 0f);
		finalSpeed = MY_TRANSFORM.TransformDirection (finalSpeed);
		MY_CONTROLLER.Move (finalSpeed * Time.deltaTime);
		if (!TARGET_TRANSFORM)
			return;

		if (Vector3.Distance (MY_TRANSFORM.position, TARGET_TRANSFORM.position) < IDLE_DISTANCE) {
			SFXBGMManager.Instance.PlayPlayerPositiveSFX("SeeDemon");
			MY_ANIMATION.CrossFade (WalkAnim.name);
			MY_STATUS = DemonStatus.Trace;
		}
	}
	
	/// <summary>
	/// The chase state. It has four exits: recycle when out of range, wait then teleport when the
	/// target is facing away, swing or catch when close, and otherwise move.
	/// </summary>
	void Trace()
	{
		if (!_audioSource.isPlaying) {
			// The integer Random.Range leaves out its upper bound, so this picks clip 0 or 1.
			_audioSource.clip = DemonicSFX[UnityEngine.Random.Range(0,2)];
			_audioSource.loop = false;
			_audioSource.Play();
		}
			float distance = Vector3.Distance(MY_TRANSFORM.position,TARGET_TRANSFORM.position);
			if(distance> OUT_OF_RANGE_DISTANCE)
			{
				DisableDemon();
				DemonManager.Instance.RecycleDemon(gameObject,MY_ID);
				return;
			}
			float temp = GetTargetForwardDirection();
			// A negative value with the player more than 15 units away sends the commander to
			// Wait. SuperSpeed is scheduled 0.5–0.8 s later to teleport it above the player.
			if(temp<0f && distance > 15f){
				_swingSwordDistance = 25f;
				MY_ANIMATION.CrossFade(IdleAnim.name,0.1f);
				MY_STATUS = DemonStatus.Wait;
				_waitingTime = Time.time;
				Invoke("SuperSpeed",UnityEngine.Random.Range(0.5f,0.8f));
				return;
			}

		
		FaceTarget(TARGET_TRANSFORM.position+TARGET_TRANSFORM.up);	
		// An attack needs three things: the player within swing range, the player moving faster
		// than 10, and a positive forward direction toward the target.
		if(distance< _swingSwordDistance && Player.Instance.F_VELOCITY >10f && temp>0f)
		{
			if(distance< 10f){
				float temp2 = GetTargetSideDirection();
				// A catch needs the commander facing forward, lateral offset within ±0.2, and the
				// commander more than 1.5 units above the target. Example: target y 0 and
				// commander y 2 passes. It locks the player's controls and switches to Catch.
				if(GetForwardDirection()>0f && temp2 <0.2f && temp2 >-0.2f){
					if(MY_TRANSFORM.position.y > TARGET_TRANSFORM.position.y +1.5f){
						slowDownVal = 0f;
						Player.Instance.LOCKED_CONTROLABLE_MOVEMENT = true;
						_ilockedPlayerMovement = true;
						MY_ANIMATION.CrossFade(BlockAnim.name);
						MY_STATUS = DemonStatus.Catch;
						DustEffect.SetActiveRecursively(true);
						return;
					}
				}
			}
			_audioSource.loop = false;
			// The clip index is 0, 1 or 2. Index 3 is the SuperSpeed sound and index 4 is the
			// death sound.
			_audioSource.PlayOneShot (DemonicSFX[UnityEngine.Random.Range(0,3)]);
			MY_ANIMATION.CrossFade(SwingSwordAnim.name);
			MY_STATUS = DemonStatus.Attack;
			SwordSwingEffect.SetActiveRecursively(true);
			_swingSwordDistance = 5f;
			return;
		}

		if (!_lockMove) {
			// Eases forward speed toward a quarter of the player's forward velocity. Example:
			// player at 40 gives a target of 10.
			FORWARD_FORCE = Mathf.Lerp (FORWARD_FORCE, Player.Instance.F_VELOCITY* 0.25f,2f*Time.deltaTime);
			Vector3 finalSpeed = new Vector3 (HORIZONTAL_FORCE, CURRENT_FLY_FORCE+ GRAVITY_FORCE, FORWARD_FORCE);
			finalSpeed = MY_TRANSFORM.TransformDirection (finalSpeed);
			MY_CONTROLLER.Move (finalSpeed * Time.deltaTime);
		} else {
			Vector3 finalSpeed = new Vector3 (0, GRAVITY_FORCE, 0f);
			finalSpeed = MY_TRANSFORM.TransformDirection (finalSpeed);
			MY_CONTROLLER.Move (finalSpeed * Time.deltaTime);
		}
	}

	/// <summary>
	/// Clears the post-teleport movement lock, unless pause time has piled up. In that case it
	/// waits that long first.
	/// </summary>
	void EnableMoveAgain(){
		if (_delayedTime_EnableMoveAgain > 0) {
			Invoke ("EnableMoveAgain", _delayedTime_EnableMoveAgain);
			_delayedTime_EnableMoveAgain = 0;
		} else {
			_lockMove = false;
		}
	}

	/// <summary>
	/// Runs while the Land animation plays after a teleport. It pushes forward toward twice the
	/// player's velocity and rights the tilted body. When Land ends it returns to Trace with
	/// movement frozen for 0.5 s.
	/// </summary>
	void FireStep(){
		if(!MY_ANIMATION.IsPlaying(LandAnim.name))
		{
			SuperSpeedEffect.SetActiveRecursively(false);
			MY_BODY.rotation = sleepRotation;
			MY_STATUS = DemonStatus.Trace;
			MY_ANIMATION.CrossFade (WalkAnim.name);
			_lockMove =true;
			Invoke("EnableMoveAgain",0.5f);
		}else{
			MY_BODY.rotation = Quaternion.Slerp( MY_BODY.rotation, sleepRotation ,0.6f*Time.deltaTime);
			FORWARD_FORCE = Mathf.Lerp (FORWARD_FORCE,Player.Instance.F_VELOCITY*2f, 2f*Time.deltaTime);
			Vector3 finalSpeed = new Vector3(HORIZONTAL_FORCE,CURRENT_FLY_FORCE+GRAVITY_FORCE,FORWARD_FORCE);
			finalSpeed = MY_TRANSFORM.TransformDirection(finalSpeed);
			MY_CONTROLLER.Move (finalSpeed*Time.deltaTime);
		}
	}

	/// <summary>
	/// Teleports 10 units above the target along the target's up vector and copies the target's
	/// rotation. It tips the body 90° on X and saves the upright yaw in sleepRotation for FireStep
	/// to restore.
	/// </summary>
	void SuperSpeed(){
		if (_delayedTime_SuperSpeed > 0) {
			Invoke ("SuperSpeed", _delayedTime_SuperSpeed);
			_delayedTime_SuperSpeed = 0f;
		} else {
			_audioSource.clip = DemonicSFX[3];
			_audioSource.loop = false;
			_audioSource.Play();
			SuperSpeedEffect.SetActiveRecursively(true);
			MY_TRANSFORM.rotation = TARGET_TRANSFORM.rotation;
			MY_BODY.rotation = Quaternion.Euler (90, MY_BODY.eulerAngles.y, 0);
			sleepRotation = Quaternion.Euler (0, MY_TRANSFORM.eulerAngles.y, 0);
			MY_TRANSFORM.position = TARGET_TRANSFORM.position + TARGET_TRANSFORM.up * 10f;
			MY_ANIMATION.CrossFade (LandAnim.name, 0.1f);
			MY_STATUS = DemonStatus.SpecialMove;
		}

	}
	
	/// <summary>
	/// Keeps facing the target while the swing plays. When it ends, it returns to Trace and hides
	/// the swing effect.
	/// </summary>
	void Attack ()
	{
		if (!MY_ANIMATION.IsPlaying (SwingSwordAnim.name)) {
			MY_STATUS = DemonStatus.Trace;
			MY_ANIMATION.CrossFade (WalkAnim.name);
			SwordSwingEffect.SetActiveRecursively(false);
		} else {
			FaceTarget(TARGET_TRANSFORM.position+TARGET_TRANSFORM.up);
		}
	}
	
	/// <summary>
	/// Rides the player as a child with collision ignored. It raises the slowdown by 0.05 each tick
	/// until the player's velocity reaches 0, then lets go and swings.
	/// </summary>
	void Catch ()
	{
		MY_TRANSFORM.parent = TARGET_TRANSFORM;
		Physics.IgnoreCollision (MY_CONTROLLER, TARGET_TRANSFORM.GetComponent <CharacterController> (), true);
		slowDownVal += 0.05f;
		Player.Instance.SlowDownSpeed (slowDownVal);
		if (Player.Instance.F_VELOCITY <= 0f) {
			DustEffect.SetActiveRecursively(false);
			MY_TRANSFORM.parent = null;
			Physics.IgnoreCollision (MY_CONTROLLER, TARGET_TRANSFORM.GetComponent <CharacterController> (), false);
			Player.Instance.LOCKED_CONTROLABLE_MOVEMENT = false;
			_ilockedPlayerMovement = false;
			MY_ANIMATION.CrossFade (SwingSwordAnim.name);
			MY_STATUS = DemonStatus.Attack;
			SwordSwingEffect.SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// Turns to face opposite the target's yaw and walks off at speed 5. CancelInvoke drops any
	/// pending SuperSpeed or EnableMoveAgain so they cannot interrupt the flight. The commander is
	/// recycled 5 s later.
	/// </summary>
	void MakeMeFlee ()
	{
		if (_delayedTime_MakeMeFlee > 0) {
			Invoke ("MakeMeFlee", _delayedTime_MakeMeFlee);
			_delayedTime_MakeMeFlee = 0;
		} else {
			sleepRotation = Quaternion.Euler (0, TARGET_TRANSFORM.eulerAngles.y+180, 0);

			FORWARD_FORCE = 5f;
			MY_STATUS = DemonStatus.Flee;
			MY_ANIMATION.CrossFade (WalkAnim.name);
			CancelInvoke ();
			Invoke ("AfterFlee", 5f);
		}
	}
	
	void AfterFlee ()
	{
		DisableDemon ();
		DemonManager.Instance.RecycleDemon (gameObject, MY_ID);
	}
	
	/// <summary>
	/// FORWARD_FORCE stays at the 5 set by MakeMeFlee. The root turns toward sleepRotation and the
	/// body follows the root.
	/// </summary>
	void Flee ()
	{
		Vector3 finalSpeed = new Vector3 (0, GRAVITY_FORCE, FORWARD_FORCE);
		finalSpeed = MY_TRANSFORM.TransformDirection (finalSpeed);
		MY_CONTROLLER.Move (finalSpeed * Time.deltaTime);
		MY_TRANSFORM.rotation = Quaternion.Slerp( MY_TRANSFORM.rotation, sleepRotation ,3f*Time.deltaTime);

		MY_BODY.rotation = Quaternion.Slerp( MY_BODY.rotation, MY_TRANSFORM.rotation ,3f *Time.deltaTime);
	}

	void Sleep ()
	{
		Vector3 finalSpeed = new Vector3 (0, GRAVITY_FORCE, 0f);
		finalSpeed = MY_TRANSFORM.TransformDirection (finalSpeed);
		MY_CONTROLLER.Move (finalSpeed * Time.deltaTime);
		MY_TRANSFORM.rotation = Quaternion.Slerp( MY_TRANSFORM.rotation, sleepRotation ,3f*Time.deltaTime);
		MY_BODY.rotation = Quaternion.Slerp( MY_BODY.rotation, MY_TRANSFORM.rotation ,3f *Time.deltaTime);

	}
	
	void Jump ()
	{

	}

	/// <summary>
	/// Leaves via SuperSpeed once 2 s have passed since _waitingTime, but only while the player is
	/// alive. Until then it stands under gravity and turns toward sleepRotation.
	/// </summary>
	void Wait(){	
		if (Player.Instance.IS_ALIVE && Time.time > _waitingTime + 2f) {
			Debug.Log("I've been waiting so LONG! Muhahahha");
			SuperSpeed();
		} else {
			Vector3 finalSpeed = new Vector3 (0, GRAVITY_FORCE, 0f);
			finalSpeed = MY_TRANSFORM.TransformDirection (finalSpeed);
			MY_CONTROLLER.Move (finalSpeed * Time.deltaTime);
			MY_TRANSFORM.rotation = Quaternion.Slerp( MY_TRANSFORM.rotation, sleepRotation ,3f*Time.deltaTime);
			MY_BODY.rotation = Quaternion.Slerp( MY_BODY.rotation, MY_TRANSFORM.rotation ,3f *Time.deltaTime);
		}
	}

	
	/// <summary>
	/// Releases a catch from outside this class. It does nothing unless the commander is parented.
	/// If it is, collision and player control are restored and the commander goes back to Trace
	/// instead of attacking.
	/// </summary>
	public void DetachPlayer(){
		if (MY_TRANSFORM.parent) {
			DustEffect.SetActiveRecursively(false);
			MY_TRANSFORM.parent = null;
			Physics.IgnoreCollision (MY_CONTROLLER, TARGET_TRANSFORM.GetComponent <CharacterController> (), false);
			Player.Instance.LOCKED_CONTROLABLE_MOVEMENT = false;
			_ilockedPlayerMovement = false;
			MY_ANIMATION.CrossFade (WalkAnim.name);
			MY_STATUS = DemonStatus.Trace;
		}
	}

	/// <summary>
	/// Switches to Sleep, with pending invokes cancelled and effects hidden. The Idle clip starts
	/// at a random time.
	/// </summary>
	public void PlayerIsDead ()
	{
		sleepRotation = Quaternion.Euler (0, MY_TRANSFORM.eulerAngles.y, 0);
		CancelInvoke ();
		_actionPickerJob.pause();
		MY_STATUS = DemonStatus.Sleep;
		SwordSwingEffect.SetActiveRecursively(false);
		MY_ANIMATION [IdleAnim.name].time = UnityEngine.Random.Range (0f, MY_ANIMATION [IdleAnim.name].length);
		MY_ANIMATION.CrossFade (IdleAnim.name);
		SuperSpeedEffect.SetActiveRecursively(false);
		_actionPickerJob.unPause();
	} 

	public void DoJump ()
	{

	}

	/// <summary>
	/// Fired by the animation event added in Start. It only hurts within 7 units. The sign of
	/// GetTargetForwardDirection chooses between ToughHit and HitBYBullet, both with 4 damage.
	/// </summary>
	public override void LaunchAttack ()
	{
		float DISTANCE = Vector3.Distance (MY_TRANSFORM.position, TARGET_TRANSFORM.position);
		if (DISTANCE < 7f) {
			CameraManager.Instance.ShakeCamera(0.5f);
			if (GetTargetForwardDirection () > 0f) {
				Player.Instance.ToughHit (4);
			} else {
				Player.Instance.HitBYBullet (4);
			}
		}
	}

	public override void HitBYBullet (float damage)
	{
		// A hit while Idle goes straight to Trace without changing the animation.
		if (MY_STATUS == DemonStatus.Idle) {
			MY_STATUS = DemonStatus.Trace;
		}
		STRENGTH -= damage;
		// At zero strength it plays the death sound and stops the job. It then spawns a ragdoll
		// from JOINT_LIST, recycles this object and reports the kill by its soldier id.
		if (STRENGTH <= 0f) {
			SFXBGMManager.Instance.PlayDeadDemonSFX(DemonicSFX[4],MY_TRANSFORM.position);
			DisableDemon ();
			DemonManager.Instance.FetchDemonRagdoll (MY_ID, MY_TRANSFORM, JOINT_LIST, MY_TEXTURE);
			DemonManager.Instance.RecycleDemon (gameObject, MY_ID);
			GameplayManager.Instance.ReportHuntedCommander (_soldierId);
			SFXBGMManager.Instance.PlayPlayerPositiveSFX("HuntDemon");
		}
	}

	public override void ResetDemon ()
	{
		
		// Returns early if Start has not run yet and MY_TRANSFORM is still unset.
		if (!MY_TRANSFORM)
			return;

		base.ResetDemon ();
		foreach (Renderer ren in _otherRenderers) {
			ren.material.mainTexture = MY_TEXTURE;
		}
		SwordSwingEffect.SetActiveRecursively(false);
		SuperSpeedEffect.SetActiveRecursively(false);
		DustEffect.SetActiveRecursively(false);

		ENABLED = true;
		IS_FRESH = true;
		_lockMove = false;
		IS_CHANGING_DIRECTION = false;
		_swingSwordDistance = 25f;

		NEW_ROTATION = MY_TRANSFORM.rotation;
		MY_BODY.rotation = MY_TRANSFORM.rotation;
		FORWARD_FORCE = 0f;
		CURRENT_FLY_FORCE = 0f;
		HORIZONTAL_FORCE = 0f;
		// Stats and the flee timer are chosen again from the texture's last digit, so this runs
		// after base.ResetDemon.
		SetDemonPropierties ();

		MY_STATUS = DemonStatus.Idle;
		MY_ANIMATION.CrossFade (IdleAnim.name);

		_audioSource.clip = DemonicSFX [0];
		_audioSource.loop = false;
		_audioSource.Play ();

		_actionPickerJob = Job.make (ActionPicker (), true);
		_actionPickerJob.jobComplete += delegate(bool wasKilled) {
		};
	}

	public override void DisableDemon ()
	{
		// Only releases the player's control lock if this commander set it.
		if (_ilockedPlayerMovement && Player.Instance.LOCKED_CONTROLABLE_MOVEMENT) {
			_ilockedPlayerMovement = false;
			Player.Instance.LOCKED_CONTROLABLE_MOVEMENT = false;
		}
		CancelInvoke ();
		_actionPickerJob.kill ();
	}

	public override void ShowAllRenderers (bool val)
	{
		MY_RENDERER.enabled = val;
		foreach (Renderer ren in _otherRenderers) {
			ren.enabled = val;
		}
	}
}
