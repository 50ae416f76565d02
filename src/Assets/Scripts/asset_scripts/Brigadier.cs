/*
 * Runs the behaviour of one flying enemy. It chases a target, strafes sideways, fires two weapons,
 * and can teleport behind the target or flee. Start reads scene children, sets up the animation
 * clips and both weapons, then starts a coroutine job (ActionPicker) that calls one movement
 * routine per frame based on MY_STATUS. Timed actions use Unity Invoke by method name. Each
 * delayed callback has a _delayedTime_ counter that the pause handler raises, so callbacks still
 * pending when the game is paused fire later. Demon and the manager singletons supply the shared
 * state and the recycling into a pool.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Brigadier : Demon {
	
	public AudioClip[] DemonicSFX;
	private AudioSource _audioSource;
	private AnimationState IdleAnim;
	private AnimationState TraceAnim;
	private AnimationState AttackAnim;
	private AnimationState Attack2Anim;
	/// <summary>
	/// Minimum seconds between attack decisions in Trace. ResetDemon sets it to 5, so only a
	/// freshly started demon uses 2.5.
	/// </summary>
	private float _attackRate = 2.5f; //frecuencia de ataques
	private bool _isSteppingAside = false;
	/// <summary>
	/// Seconds between re-rolls of _SwapBackwardForwardValue. That value multiplies the player's
	/// forward velocity when the chase speed is computed.
	/// </summary>
	private float _SwapBackwardForwardRate = 3f;
	private float _SwapBackwardForwardValue = 1f;
	private bool _isLaunchingAttack = false;
	private bool _isFiringShockWave = false;
	
	private AnimationState _attackAnim;

	private int _attackCounter = 0;
	private float _lastAttackTime;
	private float _lastSwapBackwardForwardTime;
	
	/// <summary>
	/// Sign of the last sideways push. UpdateSideOffset uses it to push the opposite way next time,
	/// so the side steps alternate.
	/// </summary>
	private float _lastSideDirection = 0;
	
	/// <summary>
	/// Extra seconds to postpone the matching Invoke callback. Each pause adds 3, and the callback
	/// spends and clears the total by rescheduling itself once.
	/// </summary>
	private float _delayedTime_MakeMeFlee = 0f;
	private float _delayedTime_ResetBackwardForward = 0f;
	private float _delayedTime_ResetStepAside = 0f;
	private float _delayedTime_Fire = 0f;
	private float _delayedTime_ShockWave = 0f;
	
	/// <summary>
	/// Coroutine job that drives ActionPicker. It is paused and resumed with the game, and killed
	/// in DisableDemon.
	/// </summary>
	private Job _actionPickerJob;
	
	private Weapon _mainWeapon;
	private Weapon _secondaryWeapon;
	
	private int _soldierId;
	
	private void OnEnable () {
		GameplayManager.Instance.onPauseGameChanged += HandleOnPauseGameChanged;
	}
	
	private void OnDisable () {
		GameplayManager.Instance.onPauseGameChanged -= HandleOnPauseGameChanged;
	}	
	
	/// <summary>
	/// Called when the game is paused (val true) or resumed. On pause it freezes the job and the
	/// four animations, and pushes pending callbacks back 3 s each. The repeating shock-wave fire
	/// cannot be delayed that way, so it is cancelled and remembered in _isFiringShockWave.
	/// </summary>
	private void HandleOnPauseGameChanged (bool val) {
	
		ENABLED = !val;
		
		if (val) {
			if (_actionPickerJob != null && _actionPickerJob.running) {
				_actionPickerJob.pause();
			}
			
			if (MY_ANIMATION) {
				MY_ANIMATION[IdleAnim.name].speed = 0;
				MY_ANIMATION[TraceAnim.name].speed = 0;
				MY_ANIMATION[AttackAnim.name].speed = 0;
				MY_ANIMATION[Attack2Anim.name].speed = 0;	
			}
			
			if (IsInvoking("MakeMeFlee")) {
				_delayedTime_MakeMeFlee += 3;
			}
			
			if (IsInvoking("ResetBackwardForward")) {
				_delayedTime_ResetBackwardForward += 3;
			}
			
			if (IsInvoking("ResetStepAside")) {
				_delayedTime_ResetStepAside += 3;
			}			
			
			if (IsInvoking("Fire")) {
				_delayedTime_Fire += 3;
			}
			
			if (IsInvoking("ShockWave")) {
				_delayedTime_ShockWave += 3;
			}
			
			_isFiringShockWave = IsInvoking("FireShockWave");
			if (IsInvoking("FireShockWave")) {
				CancelInvoke("FireShockWave");
			}
			
		} else {
			
			// ENABLED is already true at this point, so the resumed coroutine's while loop keeps
			// running.
			if (_actionPickerJob != null && _actionPickerJob.paused) {
				_actionPickerJob.unPause();
			}
			
			if (MY_ANIMATION) {
				MY_ANIMATION[IdleAnim.name].speed = 1;
				MY_ANIMATION[TraceAnim.name].speed = 1;
				MY_ANIMATION[AttackAnim.name].speed = 1;
				MY_ANIMATION[Attack2Anim.name].speed = 1;
			}	
			
			// Restarts the shock-wave stream only if it was running at pause time and an attack
			// clip is still playing. Otherwise FinishAttack would never get a stream to cancel.
			if (_isFiringShockWave && _attackAnim != null && MY_ANIMATION.IsPlaying(_attackAnim.name)) {
				InvokeRepeating("FireShockWave", 0, _secondaryWeapon.FIRE_RATE);
				_lastAttackTime = Time.time;
			}
		}
	}
	
	/// <summary>
	/// Gathers child transforms and components, then configures the clips and weapons. It ends in
	/// Idle with the looping ambience playing and the ActionPicker job running. ResetDemon depends
	/// on MY_TRANSFORM being set here.
	/// </summary>
	private void Start () {

		MY_ID = 1;
		ENABLED = true;
		IS_FRESH = true;
		
		MY_TRANSFORM = transform;
		MY_BODY = MY_TRANSFORM.FindChild("Body");
		MY_MESH_BODY = MY_BODY.FindChild("MeshBody");
		MY_RENDERER = MY_MESH_BODY.FindChild("root").renderer;
		MY_CONTROLLER = GetComponent<CharacterController>();
		MY_ANIMATION = MY_BODY.GetComponentInChildren<Animation>();
		
		_audioSource = audio;

		IdleAnim = MY_ANIMATION["Idle"];
		IdleAnim.blendMode = AnimationBlendMode.Blend;
		IdleAnim.wrapMode = WrapMode.Loop;
		TraceAnim = MY_ANIMATION["Trace"];
		TraceAnim.blendMode = AnimationBlendMode.Blend;
		TraceAnim.wrapMode = WrapMode.Loop;
		AttackAnim = MY_ANIMATION["Attack"];
		AttackAnim.blendMode = AnimationBlendMode.Blend;
		// Attack plays once, so Attack() sees it stop and returns to Trace on its own.
		AttackAnim.wrapMode = WrapMode.Once;
		Attack2Anim = MY_ANIMATION["Attack2"];
		Attack2Anim.blendMode = AnimationBlendMode.Blend;
		// Attack2 loops, so it never stops by itself. It is ended by the FinishAttack event added
		// below.
		Attack2Anim.wrapMode = WrapMode.Loop;
		
		// Clip events call LaunchAttack at 0.7 s and FinishAttack at 1.09 s, so the shock-wave
		// stream lasts about 0.39 s of each Attack2 play.
		AnimationEvent launchAttack = new AnimationEvent();
		launchAttack.time = 0.7f;
		launchAttack.functionName = "LaunchAttack";
		MY_ANIMATION[Attack2Anim.name].clip.AddEvent(launchAttack);

		AnimationEvent finishAttack = new AnimationEvent();
		finishAttack.time = 1.09f;
		finishAttack.functionName = "FinishAttack";
		MY_ANIMATION[Attack2Anim.name].clip.AddEvent(finishAttack);
		
		MY_RENDERER.material.mainTexture = MY_TEXTURE;
		
		FillJointList(MY_MESH_BODY.FindChild("root"));
		
		MAX_FLY_FORCE = 10;
		GRAVITY_FORCE = -11;
		
		//main weapon
		_mainWeapon = MY_BODY.FindChild("MainWeapon").GetComponent<Weapon>();
		_mainWeapon.WEAPON_CATEGORY = Weapon.WeaponCategory.Main;
		_mainWeapon.WEAPON_ID = "w1";
		_mainWeapon.FIRE_RATE = 0.1f;
		_mainWeapon.BULLET_SPEED = 100;
		_mainWeapon.IMPACT = 2f;
		
		// Both weapons take a prefab from Resources and apply a texture from the asset bundle plus
		// an additive particle shader before building their bullet recyclers.
		var blastAB = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("MuzzleFlash") as Texture2D;
		
		var bulletBlastGO = Resources.Load("_Weapons/BrigadierBlast") as GameObject;
		bulletBlastGO.transform.GetChild(0).renderer.material.shader = Shader.Find("Mobile/Particles/Additive");				
		bulletBlastGO.transform.GetChild(0).renderer.material.SetTexture("_MainTex", blastAB);
		_mainWeapon.BULLET_PREFAB = bulletBlastGO;
		_mainWeapon.SetupBulletRecycler();
		
		//secondary weapon
		_secondaryWeapon = MY_BODY.FindChild("SecondaryWeapon").GetComponent<Weapon>();
		_secondaryWeapon.WEAPON_CATEGORY = Weapon.WeaponCategory.Demonic;
		_secondaryWeapon.WEAPON_ID = "bri001";
		_secondaryWeapon.FIRE_RATE = 0.2f;
		_secondaryWeapon.BULLET_SPEED = 50;
		_secondaryWeapon.IMPACT = 1f;
		
		var SuperBlast = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("SuperBlast") as Texture2D;
		
		var shockWaveGO = Resources.Load("_Weapons/BrigadierShockWave") as GameObject;
		shockWaveGO.transform.GetChild(0).renderer.material.shader = Shader.Find("Mobile/Particles/Additive");				
		shockWaveGO.transform.GetChild(0).renderer.material.SetTexture("_MainTex", SuperBlast);
		_secondaryWeapon.BULLET_PREFAB = shockWaveGO;
		_secondaryWeapon.SetupBulletRecycler();
		
		// Runs after the weapon setup because it overwrites the weapon values just assigned.
		SetDemonPropierties();
		
		MY_STATUS = DemonStatus.Idle;
		MY_ANIMATION.CrossFade(IdleAnim.name);
		_audioSource.volume = 1.0f;
		_audioSource.clip = DemonicSFX[0];
		_audioSource.loop = true;
		_audioSource.Play();
		
		_actionPickerJob = Job.make(ActionPicker(), true);
		_actionPickerJob.jobComplete += delegate(bool wasKilled) {
			
		};
	}
	
	/// <summary>
	/// Takes the last character of the texture name as the soldier variant. Convert.ToInt32 throws
	/// if that character is not a digit. Only variants 0 and 1 set stats. Any other digit leaves
	/// them unchanged and schedules no flee.
	/// </summary>
	private void SetDemonPropierties () {
		
		var soldierId = Convert.ToInt32(MY_TEXTURE.name.Substring(MY_TEXTURE.name.Length - 1));
		_soldierId = soldierId;
		
		switch (soldierId) {
			
		case 0:
			STRENGTH = 60; //resistencia
			IDLE_DISTANCE = 40; //distanccia de visión y detección
			TRACE_DISTANCE = 41;
			OUT_OF_RANGE_DISTANCE = 200;
			BODY_ROTAION_SPEED = 5;
			
			_mainWeapon.FIRE_RATE = 0.15f;
			_mainWeapon.BULLET_SPEED = 100;
			_mainWeapon.IMPACT = 2f;
			
			_secondaryWeapon.FIRE_RATE = 0.2f;
			_secondaryWeapon.BULLET_SPEED = 50;
			_secondaryWeapon.IMPACT = 1f;
			
			// Variant 0 leaves of its own accord after a random 30–50 s. Variant 1 waits 40–50 s.
			Invoke("MakeMeFlee", UnityEngine.Random.Range (30f, 50f));
		break;
			
		case 1:
			STRENGTH = 100; //resistencia
			IDLE_DISTANCE = 45; //distanccia de visión y detección
			TRACE_DISTANCE = 50;
			OUT_OF_RANGE_DISTANCE = 200;
			BODY_ROTAION_SPEED = 7;
			
			_mainWeapon.FIRE_RATE = 0.15f;
			_mainWeapon.BULLET_SPEED = 100;
			_mainWeapon.IMPACT = 3f;
			
			_secondaryWeapon.FIRE_RATE = 0.2f;
			_secondaryWeapon.BULLET_SPEED = 60;
			_secondaryWeapon.IMPACT = 2f;
			
			
			Invoke("MakeMeFlee", UnityEngine.Random.Range (40f, 50f));
		break;
		}
	}
	
	/// <summary>
	/// Runs once per frame while ENABLED. When a direction change is in progress, it spends one
	/// extra frame on ChangeDirectionUpdate before handling the status.
	/// </summary>
	private IEnumerator ActionPicker () {
		
		while (ENABLED) {	
			
			if (IS_CHANGING_DIRECTION) {
				ChangeDirectionUpdate();
				yield return null;
			}
			
			switch (MY_STATUS) {
					
				case DemonStatus.Idle:
					Idle();
					break;
					
				case DemonStatus.Wait:
					Wait ();
					break;
					
				case DemonStatus.Trace:
					Trace();
					break;
					
				case DemonStatus.Attack:
					Attack();
					break;
				
				case DemonStatus.Flee:
					Flee ();
					break;
					
				case DemonStatus.Sleep:				
					Sleep ();
					break;
					
				case DemonStatus.Dead:
				break;
				
			}
			
			yield return null;
		}
		
	}
	
	/// <summary>
	/// Applies only gravity until the target comes within IDLE_DISTANCE. Then it switches to Trace
	/// with 3 or 4 main-weapon attacks queued, because the integer Random.Range excludes the upper
	/// bound 5.
	/// </summary>
	private void Idle () {
		
		var deltaMove = new Vector3(0, GRAVITY_FORCE, 0);
		deltaMove = MY_TRANSFORM.TransformDirection(deltaMove);
		
		MY_CONTROLLER.Move(deltaMove * Time.deltaTime);
		
		if (!TARGET_TRANSFORM) return;
		
		if (Vector3.Distance (MY_TRANSFORM.position, TARGET_TRANSFORM.position) < IDLE_DISTANCE) {
			
			SFXBGMManager.Instance.PlayPlayerPositiveSFX("SeeDemon");
			
			_attackCounter = UnityEngine.Random.Range(3, 5);
			
			MY_ANIMATION.CrossFade(TraceAnim.name);
			MY_STATUS = DemonStatus.Trace;
			
			
			_audioSource.volume = 1.0f;
			_audioSource.clip = DemonicSFX[0];
			_audioSource.loop = true;
			_audioSource.Play();

			
		}
		
	}	
	
	
	/// <summary>
	/// Main chase step. It recycles the demon when it is beyond OUT_OF_RANGE_DISTANCE, and goes
	/// into Wait when the target faces away more than 15 units off. Otherwise it faces the target,
	/// moves, and decides whether to attack.
	/// </summary>
	private void Trace () {
		
		var distance = Vector3.Distance (MY_TRANSFORM.position, TARGET_TRANSFORM.position);
		
		if (distance > OUT_OF_RANGE_DISTANCE) {
			//se aleja
			DisableDemon();
			DemonManager.Instance.RecycleDemon(gameObject, MY_ID);
			return;
		}
		
		if (GetTargetForwardDirection() < 0.0f && distance > 15f && TARGET_TRANSFORM) {
			StopForAMoment();
			return;
		}
		
		MakeBodyFaceTarget(TARGET_TRANSFORM.position - TARGET_TRANSFORM.up);
		
		UpdateSideOffset();
		
		if (distance < TRACE_DISTANCE) {
			// Within TRACE_DISTANCE it eases toward the player's forward velocity scaled by the
			// swap value. At 60 fps the lerp factor is 2/60 ≈ 0.033 per frame.
			FORWARD_FORCE = Mathf.Lerp(FORWARD_FORCE, Player.Instance.F_VELOCITY * _SwapBackwardForwardValue, 2.0f * Time.deltaTime);
		} else {
			// Outside TRACE_DISTANCE the force is set to -40. The z term below negates it, so the
			// demon moves +40 along its local z.
			FORWARD_FORCE = -40;
		}
		
		var deltaMove = new Vector3(HORIZONTAL_FORCE, CURRENT_FLY_FORCE + GRAVITY_FORCE, FORWARD_FORCE * -1);
		deltaMove = MY_TRANSFORM.TransformDirection(deltaMove);
		
		MY_CONTROLLER.Move(deltaMove * Time.deltaTime);
		
		if (Time.time > _lastSwapBackwardForwardTime + _SwapBackwardForwardRate) {
			
			_lastSwapBackwardForwardTime = Time.time;
			
			//RESETAMOS EL VALOR DE LA POSICION RELATIVA CADA "CADENCIA" SEGUNDOS
			SwapBackwardForward(distance);
			
		}
		
		// The attack timer resets even when the demon is not facing the target, so the next try
		// waits another full _attackRate.
		if (Time.time > _lastAttackTime + _attackRate && !_isLaunchingAttack) {
			
			if (GetForwardDirection() > 0.2f) {
				// Main-weapon attacks use up the counter. Once it reaches 0, every later attack is
				// Attack2 until Idle refills the counter.
				if (_attackCounter > 0) {
					
					_attackCounter--;					
					_attackAnim = AttackAnim;
					
					MY_ANIMATION.CrossFade(_attackAnim.name);							
					MY_STATUS = DemonStatus.Attack;
					
					// The main weapon fires 0.3 s into the Attack clip, and only if the status is
					// still Attack by then.
					Invoke ("Fire", 0.3f);
					
				} else {
					
					_attackAnim = Attack2Anim;
					
					MY_ANIMATION.CrossFade(_attackAnim.name);							
					MY_STATUS = DemonStatus.Attack;
				}
				
				_lastAttackTime = Time.time;
				
			} else {
				
				_lastAttackTime = Time.time;				
				
			}
		}
	}
	
	/// <summary>
	/// Re-rolls the speed multiplier for 2 s. A target behind gets 2–2.5 and a close target gets
	/// 1.5–2. A far target gets 0.3–0.5. For example, with TRACE_DISTANCE 50 and distance 30, the
	/// distance is above 25, so the value is 0.3–0.5.
	/// </summary>
	private void SwapBackwardForward (float distance) {
		
		Vector3 dir = (TARGET_TRANSFORM.position - MY_TRANSFORM.position).normalized;
		float forwardDirection = Vector3.Dot(dir, MY_TRANSFORM.forward);
		
		if (forwardDirection < 0.0f) {
			_SwapBackwardForwardValue = UnityEngine.Random.Range(2f, 2.5f);
		} else {
			if (distance <= TRACE_DISTANCE * 0.5f){
				_SwapBackwardForwardValue = UnityEngine.Random.Range(1.5f, 2f);
			} else if (distance > TRACE_DISTANCE * 0.5f){
				_SwapBackwardForwardValue = UnityEngine.Random.Range(0.3f, 0.5f);
			}
		}
		
		Invoke("ResetBackwardForward", 2);
	}
	
	/// <summary>
	/// Restores the neutral multiplier of 1, unless a pause added delay. In that case it
	/// reschedules itself once for that delay.
	/// </summary>
	private void ResetBackwardForward () {
		
		if (_delayedTime_ResetBackwardForward > 0) {
			Invoke("ResetBackwardForward", _delayedTime_ResetBackwardForward);
			_delayedTime_ResetBackwardForward = 0;
			return;
		}
		
		_SwapBackwardForwardValue = 1f;
	}
	
	/// <summary>
	/// Starts a 0.6 s sideways push only when the target is almost centred on the side axis
	/// (between -0.1 and 0.1). The push runs opposite to _lastSideDirection, with a random strength
	/// of 20–25.
	/// </summary>
	private void UpdateSideOffset () {
		
		if (_isSteppingAside) return;
		
		float sideDirection = GetSideDirection();
		
		
		if (sideDirection < 0.1f && sideDirection > -0.1f) {
			
			if (IS_FRESH) {
				
				// On the first step the direction is seeded opposite to the sign of sideDirection.
				_lastSideDirection = UnityEngine.Random.Range(20f, 25f);
				_lastSideDirection *= -(sideDirection / Mathf.Abs(sideDirection));
				IS_FRESH = false;
			}
			
			if (_lastSideDirection < 0) {
				HORIZONTAL_FORCE = UnityEngine.Random.Range(20f, 25f);
			} else if (_lastSideDirection > 0) {
				HORIZONTAL_FORCE = UnityEngine.Random.Range(-25f, -20f);
			} else {
				return;
			}
			
			_isSteppingAside = true;
			Invoke("ResetStepAside", 0.6f);
		}
	}
	
	/// <summary>
	/// Stores the force just used as the new _lastSideDirection, so the next step goes the other
	/// way. For example, a push of -23 is stored, and the next push is +20 to +25.
	/// </summary>
	private void ResetStepAside () {

		if (_delayedTime_ResetStepAside > 0) {
			Invoke("ResetStepAside", _delayedTime_ResetStepAside);
			_delayedTime_ResetStepAside = 0;
			return;
		}
		
		_lastSideDirection = HORIZONTAL_FORCE;
		HORIZONTAL_FORCE = 0f;
		_isSteppingAside = false;
	}
	
	/// <summary>
	/// Keeps the demon moving and facing the target while an attack clip plays. It does not scale
	/// speed by the swap multiplier. When the clip stops, it returns to Trace.
	/// </summary>
	private void Attack ()	{
		
		if (!_audioSource.isPlaying) {
			_audioSource.volume = 1.0f;
			_audioSource.clip = DemonicSFX[0];
			_audioSource.loop = true;
			_audioSource.Play();
		}
		
		if (!MY_ANIMATION.IsPlaying(_attackAnim.name)) {
			MY_STATUS = DemonStatus.Trace;
			MY_ANIMATION.CrossFade(TraceAnim.name);
			return;
		}
		
		var distance = Vector3.Distance(MY_TRANSFORM.position, TARGET_TRANSFORM.position);
		
		if (GetTargetForwardDirection() < 0.0f && distance > 15f && TARGET_TRANSFORM) {
			StopForAMoment();
			return;
		}
		
		UpdateSideOffset();
		
		if (distance < TRACE_DISTANCE) {
			FORWARD_FORCE = Mathf.Lerp(FORWARD_FORCE, Player.Instance.F_VELOCITY, 2.0f * Time.deltaTime);

		} else {
			FORWARD_FORCE = -40;
		}
		
		var deltaMove = new Vector3(HORIZONTAL_FORCE, CURRENT_FLY_FORCE + GRAVITY_FORCE, FORWARD_FORCE*-1);
		deltaMove = MY_TRANSFORM.TransformDirection(deltaMove);
		
		MY_CONTROLLER.Move(deltaMove * Time.deltaTime);
		
		MakeBodyFaceTarget(TARGET_TRANSFORM.position - TARGET_TRANSFORM.up);
	}
	
	/// <summary>
	/// Main-weapon shot scheduled from Trace. It is dropped if the demon left Attack during the 0.3
	/// s delay.
	/// </summary>
	private void Fire () {
		
		if (_delayedTime_Fire > 0) {
			Invoke("Fire", _delayedTime_Fire);
			_delayedTime_Fire = 0;
			return;
		}
		
		if (MY_STATUS != DemonStatus.Attack) {
			CancelInvoke("Fire");
			return;
		}

		_mainWeapon.Launch();

	}
	
	private void FireShockWave () {
		_secondaryWeapon.Launch();
	}
	
	/// <summary>
	/// Switches to Flee, then cancels every pending Invoke, including its own rescheduling and any
	/// fades. It leaves the flee running for 5 s before the demon is recycled.
	/// </summary>
	private void MakeMeFlee () {
		
		if (_delayedTime_MakeMeFlee > 0) {
			Invoke("MakeMeFlee", _delayedTime_MakeMeFlee);
			_delayedTime_MakeMeFlee = 0;
			return;
		}
		
		MY_STATUS = DemonStatus.Flee;
		MY_ANIMATION.CrossFade(TraceAnim.name);
		
		CancelInvoke();
		
		Invoke("AfterFlee", 5);
	}
	
	private void AfterFlee () {
		
		DisableDemon();
		DemonManager.Instance.RecycleDemon(gameObject, MY_ID);
	}
	
	/// <summary>
	/// Eases toward twice the player's forward velocity. The z term is negated, so the demon moves
	/// along its local +z at that speed, with no gravity or strafing.
	/// </summary>
	private void Flee () {
		
		FORWARD_FORCE = Mathf.Lerp (FORWARD_FORCE, Player.Instance.F_VELOCITY*-2f, 2.0f*Time.deltaTime);
		
		var deltaMove = new Vector3(0, 0, FORWARD_FORCE*-1);
		deltaMove = MY_TRANSFORM.TransformDirection(deltaMove);
		
		MY_CONTROLLER.Move(deltaMove * Time.deltaTime);
	}
	
	/// <summary>
	/// Used after the player dies. It applies gravity and eases the body rotation back to the
	/// root's rotation.
	/// </summary>
	private void Sleep () {
		
		var deltaMove = new Vector3(0, GRAVITY_FORCE, 0);
		deltaMove = MY_TRANSFORM.TransformDirection(deltaMove);
		
		MY_CONTROLLER.Move(deltaMove * Time.deltaTime);
		
		MY_BODY.rotation = Quaternion.Slerp(MY_BODY.rotation, MY_TRANSFORM.rotation, 3.0f*Time.deltaTime);
	}
	
	private void Wait () {
	}
	
	/// <summary>
	/// Goes quiet while the target looks away. It fades the sound out, cancels the pending movement
	/// and fire callbacks and their stored delays, and idles in Wait. StepFlash then brings it back
	/// after 1.5–2 s.
	/// </summary>
	private void StopForAMoment () {
		
		CancelInvoke("FadeOutSound");
		CancelInvoke("FadeInSound");
		
		FadeOutSound();
		
		CancelInvoke("ResetBackwardForward");
		CancelInvoke("ResetStepAside");
		CancelInvoke("Fire");
		CancelInvoke("ShockWave");
		CancelInvoke("FireShockWave");
		
		_delayedTime_ResetBackwardForward = 0;
		_delayedTime_ResetStepAside = 0;
		_delayedTime_Fire = 0;
		_delayedTime_ShockWave = 0;
		
		MY_STATUS = DemonStatus.Wait;
		MY_ANIMATION.CrossFade(IdleAnim.name);
		
		Invoke("StepFlash", UnityEngine.Random.Range(1.5f, 2f));
	}
	
	/// <summary>
	/// Raises the volume by 0.1 every 0.1 s, so going from 0 to 1 takes about a second.
	/// FadeOutSound mirrors it.
	/// </summary>
	private void FadeInSound () {
		if (_audioSource.volume < 1.0f) {
			_audioSource.volume += 0.1f;
			Invoke ("FadeInSound", 0.1f);
		} else {
			CancelInvoke("FadeInSound");
		}
	}

	private void FadeOutSound () {
		if (_audioSource.volume > 0) {
			_audioSource.volume -= 0.1f;
			Invoke ("FadeOutSound", 0.1f);
		} else {
			CancelInvoke("FadeOutSound");
		}
	}
	
	/// <summary>
	/// Places the demon 7 units behind the target along the target's forward axis and 2 units up,
	/// with a yaw 180° from the target's. It clears the swap timer so the speed multiplier is
	/// re-rolled on the next Trace frame. It does nothing when there is no target.
	/// </summary>
	private void StepFlash () {
		
		if (TARGET_TRANSFORM) {
			
			CancelInvoke("FadeOutSound");
			CancelInvoke("FadeInSound");
			FadeInSound ();
			
			_lastSwapBackwardForwardTime = 0;

			MY_TRANSFORM.rotation = Quaternion.Euler(0, TARGET_TRANSFORM.eulerAngles.y + 180, 0);
			MY_TRANSFORM.position = TARGET_TRANSFORM.position + TARGET_TRANSFORM.forward * (-7) + TARGET_TRANSFORM.up * 2;
			
			MY_ANIMATION.CrossFade(TraceAnim.name);
			MY_STATUS = DemonStatus.Trace;
		}
		
	}
	
	/// <summary>
	/// Flips the remembered side and clears the stepping flag so that UpdateSideOffset can start a
	/// new push at once. It pushes only if the target is near the centre.
	/// </summary>
	private void AvoidPlayer () {
		
		_isSteppingAside = false;
		_lastSideDirection *= -1;
		UpdateSideOffset();
	}
	
	/// <summary>
	/// Puts the demon to sleep, with the idle loop starting at a random point. The final
	/// CancelInvoke also drops the pending flee, so a sleeping demon stays in place.
	/// </summary>
	public void PlayerIsDead(){
		
		_actionPickerJob.pause();
		
		MY_STATUS = DemonStatus.Sleep;
		MY_ANIMATION[IdleAnim.name].time = UnityEngine.Random.Range(0, MY_ANIMATION[IdleAnim.name].length);
		MY_ANIMATION.CrossFade(IdleAnim.name);
		_audioSource.volume = 1.0f;
		_audioSource.clip = DemonicSFX[0];
		_audioSource.loop = true;
		_audioSource.Play ();
		
		_actionPickerJob.unPause();
		
		CancelInvoke();
	}
	
	#region Damage
	/// <summary>
	/// Fired by the Attack2 clip event. It plays the attack sound and streams shock waves at the
	/// secondary weapon's fire rate until FinishAttack.
	/// </summary>
	public override void LaunchAttack () {
		_audioSource.volume = 1.0f;
		_audioSource.PlayOneShot(DemonicSFX[1]);
		
		InvokeRepeating("FireShockWave", 0, _secondaryWeapon.FIRE_RATE);
	}
	
	public override void FinishAttack () {
		CancelInvoke("FireShockWave");
		
		MY_STATUS = DemonStatus.Trace;
		MY_ANIMATION.CrossFade(TraceAnim.name);
	}
	
	/// <summary>
	/// Any hit wakes an Idle demon into Trace without changing the animation or the attack counter.
	/// Once strength reaches zero or below, it spawns a ragdoll, returns the demon to the pool, and
	/// reports the kill with its variant.
	/// </summary>
	public override void HitBYBullet (float damage) {
		
		if (MY_STATUS == DemonStatus.Idle) {
			MY_STATUS = DemonStatus.Trace;
		}
		
		STRENGTH -= damage;
		
		if (STRENGTH <= 0) {
			
			SFXBGMManager.Instance.PlayDeadDemonSFX(DemonicSFX[2], MY_TRANSFORM.position);
			
			DisableDemon();
			
			DemonManager.Instance.FetchDemonRagdoll (MY_ID, MY_TRANSFORM, JOINT_LIST, MY_TEXTURE);
			DemonManager.Instance.RecycleDemon(gameObject, MY_ID);
			
			GameplayManager.Instance.ReportHuntedBrigadier(_soldierId);
			
			SFXBGMManager.Instance.PlayPlayerPositiveSFX("HuntDemon");
		}
	}
	
	public override void FlageTrigger (string str) {
		switch (str) {
			
			// The player is directly ahead. After 1 s the demon flips its strafe side through
			// AvoidPlayer.
			case "P_B":
				Debug.Log ("Player is in front of ME!!!!! - Flash Transportation");
				Invoke("AvoidPlayer", 1);
			break;
			
		}
	}
	#endregion
	
	/// <summary>
	/// Reinitialises a pooled demon for reuse and does nothing before Start has run. It clears
	/// movement and strafing state, re-applies the variant stats (which also reschedules the flee),
	/// and starts a new ActionPicker job.
	/// </summary>
	public override void ResetDemon () {
		
		if (!MY_TRANSFORM) return;
		
		base.ResetDemon();
		
		ENABLED = true;
		IS_FRESH = true;
		
		_isLaunchingAttack = false;
		
		_isSteppingAside = false;
		
		IS_CHANGING_DIRECTION = false;
		NEW_ROTATION = MY_TRANSFORM.rotation;
		MY_BODY.rotation = MY_TRANSFORM.rotation;
		
		_lastAttackTime = 0;
		_attackRate = 5f;
		_lastSideDirection = 0;
		
		_SwapBackwardForwardRate = 3f;
		_SwapBackwardForwardValue = 1f;
		
		FORWARD_FORCE = 0f;
		CURRENT_FLY_FORCE = 0f;
		HORIZONTAL_FORCE = 0f;
		
		SetDemonPropierties();

		MY_STATUS = DemonStatus.Idle;
		MY_ANIMATION.CrossFade(IdleAnim.name);
		_audioSource.volume = 1.0f;
		_audioSource.clip = DemonicSFX[0];
		_audioSource.loop = true;
		_audioSource.Play();
		
		_actionPickerJob = Job.make(ActionPicker(), true);
		_actionPickerJob.jobComplete += delegate(bool wasKilled) {
			
		};
	}
	
	/// <summary>
	/// CancelInvoke stops every scheduled callback, including flee and fades. kill ends the
	/// coroutine job, so the demon stops acting until ResetDemon.
	/// </summary>
	public override void DisableDemon () {
		
		CancelInvoke();
		_actionPickerJob.kill();
	}
	
	public override void ShowAllRenderers (bool val) {
		MY_RENDERER.enabled = val;
	}
}
