/*
 * Drives one flying enemy in Unity: Start wires components, animation clips, a weapon and
 * per-variant stats, then a Job runs ActionPicker, which dispatches on MY_STATUS to the Idle,
 * Trace, Attack, Flee and Sleep movement routines. Timed behaviour uses MonoBehaviour Invoke calls
 * for sidesteps, forward/back swaps, fleeing, firing and sound fades. Each delayed call first
 * checks a _delayedTime_ counter, so game pauses can push it later. Attacks run on two events
 * added to the Attack clip: LaunchAttack starts repeated Fire calls and FinishAttack returns to
 * Trace. The demon leaves play through DisableDemon and DemonManager recycling, and ResetDemon
 * restores the spawn state for reuse.
 */
using UnityEngine;
using System.Collections;

public class Soldier : Demon
{
    public AudioClip[] DemonicSFX; // =>[0]:HearPlayer/[1]:Sleep/[2]:Attack/[3]:Die
    
    // COMPONENTS
    AudioSource _audioSource;
    AnimationState IdleAnim;
    AnimationState FlyAnim;
    AnimationState AttackAnim;

    // COUNTER AND SWITCHES
    float _attackRate = 5f; // This is sum'ed with last attack time ( = 5 + 0 )
    /// <summary>
    /// Time of the last attack decision; starting at 0 means the first attack can begin only once
    /// Time.time passes _attackRate.
    /// </summary>
    float _lastAttackTime;
    /// <summary>
    /// Seconds between left/right sidesteps; SwapLeftRight re-rolls it to 2.5–3 each time.
    /// </summary>
    float _SwapLeftRightRate = 3f;
    /// <summary>
    /// Sidestep strength; its sign flips on every swap, so HORIZONTAL_FORCE alternates between +5
    /// and -5.
    /// </summary>
    float _SwapLeftRightValue = 5f;
    float _lastSwapLeftRightTime;
    float _SwapBackwardForwardRate = 6f;
    /// <summary>
    /// Multiplier on the player's F_VELOCITY for the forward force; 1 is the resting value that
    /// ResetBackwardForward restores.
    /// </summary>
    float _SwapBackwardForwardValue = 1f; 
    float _lastSwapBackwardForwardTime;
    /// <summary>
    /// Extra seconds added by pauses; the next scheduled call of the matching method reschedules
    /// itself after this delay once, then clears it.
    /// </summary>
    float _delayedTime_Fire;
    float _delayedTime_MakeMeFlee;
    float _delayedTime_ResetLeftRigth;
    float _delayedTime_ResetBackwardForward;
    /// <summary>
    /// Variant digit taken from the texture name, reported to GameplayManager on death.
    /// </summary>
    int _soldierId;
    /// <summary>
    /// True from LaunchAttack until FinishAttack or StopForAMoment; it blocks a new attack and
    /// tells the pause handler that Fire is repeating.
    /// </summary>
    bool _isLaunchingAttack;

    Job _actionPickerJob;

    // WEAPON
    Weapon _mainWeapon;

    /// <summary>
    /// Subscribes to pause changes; OnDisable removes the same handler, so enable/disable cycles
    /// stay balanced.
    /// </summary>
    void OnEnable()
    {
        GameplayManager.Instance.onPauseGameChanged += HandleOnPauseGameChanged;
    }

    void OnDisable()
    {
        GameplayManager.Instance.onPauseGameChanged -= HandleOnPauseGameChanged;
    }

    void HandleOnPauseGameChanged (bool val)
    {
        // ENABLED is restored before the job is unpaused, so ActionPicker's while check still
        // passes on resume.
        ENABLED = !val;
        if(val){ // Is pausing
            if(_actionPickerJob != null && _actionPickerJob.running){
                _actionPickerJob.pause();
            }
            if(MY_ANIMATION){
                MY_ANIMATION[IdleAnim.name].speed = 0;
                MY_ANIMATION[FlyAnim.name].speed = 0;
                MY_ANIMATION[AttackAnim.name].speed = 0;
                if(MY_ANIMATION.IsPlaying(AttackAnim.name)){
                    MY_ANIMATION[AttackAnim.name].speed = 0;
                    if(_isLaunchingAttack){ // |true, isFiring
                        // Fire is cancelled outright here and restarted by InvokeRepeating on
                        // resume, so the IsInvoking check below finds nothing to delay for it.
                        CancelInvoke("Fire");
                    }
                }
            }
            // Each pause adds a flat 3 seconds, whatever its length: a pending ResetLeftRigth that
            // comes due sees 3, reschedules itself 3 s later and only then clears
            // HORIZONTAL_FORCE.
            if(IsInvoking("Fire")){ 
                _delayedTime_Fire += 3f;
            }
            if(IsInvoking("MakeMeFlee")){
                _delayedTime_MakeMeFlee += 3f;
            }
            if(IsInvoking("ResetLeftRigth")){
                _delayedTime_ResetLeftRigth += 3f;
            }
            if(IsInvoking("ResetBackwardForward")){
                _delayedTime_ResetBackwardForward += 3f;
            }
        }else{ // Is releasing
            if(_actionPickerJob != null && _actionPickerJob.paused){
                _actionPickerJob.unPause();
            }
            if(MY_ANIMATION){
                MY_ANIMATION[IdleAnim.name].speed = 1;
                MY_ANIMATION[FlyAnim.name].speed = 1;
                MY_ANIMATION[AttackAnim.name].speed = 1;
                if(MY_ANIMATION.IsPlaying(AttackAnim.name)){ // Resing fire & attack rate
                    MY_ANIMATION[AttackAnim.name].speed = 1;
                    if(_isLaunchingAttack){ // |true, isFiring
                        // Restarts firing at once at the weapon's rate because the pause branch
                        // cancelled it.
                        InvokeRepeating("Fire", 0f, _mainWeapon.FIRE_RATE);
                    }
                    // Pushes the next attack decision a full _attackRate past the moment of
                    // resuming.
                    _lastAttackTime = Time.time;
                }
            }
        }
    }

    void Start()
    {
        // MY_ID is 0 for every Soldier, and that is the id DemonManager receives when recycling.
        MY_ID = 0;
        IS_FRESH = true;

        ENABLED = true;
        // ASSIGN MY COMPONENTS
        MY_TRANSFORM = transform;
        MY_BODY = MY_TRANSFORM.FindChild("Body");
        MY_MESH_BODY = MY_BODY.FindChild("MeshBody");

        // This single renderer under root is the one ShowAllRenderers toggles and the one that
        // gets MY_TEXTURE.
        MY_RENDERER = MY_MESH_BODY.FindChild("root").renderer;

        MY_CONTROLLER = GetComponent<CharacterController>();
        MY_ANIMATION = MY_BODY.GetComponentInChildren<Animation>();

        // CHARACTER COMPONENT
        _audioSource = audio;

        // ASSIGN DEFAULT ANIMATION
        IdleAnim = MY_ANIMATION["Idle"];
        IdleAnim.blendMode = AnimationBlendMode.Blend;
        IdleAnim.wrapMode = WrapMode.Loop;
        FlyAnim = MY_ANIMATION["Fly"];
        FlyAnim.blendMode = AnimationBlendMode.Blend;
        FlyAnim.wrapMode = WrapMode.Loop;
        AttackAnim = MY_ANIMATION["Attack"];
        AttackAnim.blendMode = AnimationBlendMode.Blend;
        AttackAnim.wrapMode = WrapMode.Loop;

        // SETTING ANIMATION EVENTS
        AnimationEvent eventOnAttack = new AnimationEvent();
        // LaunchAttack fires at the Attack clip's midpoint and FinishAttack at its end.
        eventOnAttack.time = MY_ANIMATION[AttackAnim.name].length * 0.5f;
        eventOnAttack.functionName = "LaunchAttack";
        MY_ANIMATION[AttackAnim.name].clip.AddEvent(eventOnAttack);

        AnimationEvent afterAttack = new AnimationEvent();
        afterAttack.time = MY_ANIMATION[AttackAnim.name].length;
        afterAttack.functionName = "FinishAttack";
        MY_ANIMATION[AttackAnim.name].clip.AddEvent(afterAttack);

        // INIT JOINT LIST
        // JOINT LIST ---> Soldier Demon body are created from 1 skinned mesh renderer model
        MY_RENDERER.material.mainTexture = MY_TEXTURE;
        // Fills JOINT_LIST from the root hierarchy; HitBYBullet hands that list to
        // FetchDemonRagdoll.
        FillJointList(MY_MESH_BODY.FindChild("root"));

        // INIT MAIN WEAPON
        _mainWeapon = MY_BODY.FindChild("MainWeapon").GetComponent<Weapon>();
        // These weapon values are defaults; SetDemonPropierties overwrites fire rate, bullet speed
        // and impact for variants 0 to 5.
        _mainWeapon.WEAPON_CATEGORY = Weapon.WeaponCategory.Main;
        _mainWeapon.WEAPON_ID = "w1";
        _mainWeapon.FIRE_RATE = 0.15f;
        _mainWeapon.BULLET_SPEED = 90f;
        _mainWeapon.IMPACT = 1f;
        Texture2D t = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("FireBlast") as Texture2D;
        GameObject prefab = Resources.Load("_Weapons/SoldierBlast") as GameObject;
        prefab.transform.GetChild(0).renderer.material.shader = Shader.Find("Mobile/Particles/Additive");
        prefab.transform.GetChild(0).renderer.material.SetTexture("_MainTex", t);
        _mainWeapon.BULLET_PREFAB = prefab;
        _mainWeapon.SetupBulletRecycler();
		
        GRAVITY_FORCE = -11f;

        // SET THIS DEMON PROPIERTIES
        SetDemonPropierties();
        
        MY_STATUS = DemonStatus.Idle;
        MY_ANIMATION.CrossFade(IdleAnim.name);
        
        // Creates the job that runs ActionPicker; its completion handler is empty, so nothing
        // reacts when the job ends or is killed.
        _actionPickerJob = Job.make(ActionPicker(), true);
        _actionPickerJob.jobComplete += delegate (bool wasKilled) {
        };
    }

    void SetDemonPropierties()
    {
        // Reads the last character of the texture name as the variant, so a name ending in '3'
        // gives id 3. A non-digit last character makes Convert.ToInt32 throw, and a digit above 5
        // matches no branch, which leaves stats unchanged and schedules no flee.
        int _id = System.Convert.ToInt32(MY_TEXTURE.name.Substring(MY_TEXTURE.name.Length-1));
        _soldierId = _id;
        if(_id == 0){
            // STRENGTH is the health pool that HitBYBullet subtracts from; it runs from 30 for id
            // 0 to 70 for id 5.
            STRENGTH = 3.0f * 10f;
            MAX_FLY_FORCE = 10f;
			IDLE_DISTANCE = 35f;
			TRACE_DISTANCE = 40f;
            OUT_OF_RANGE_DISTANCE = 200f;
            BODY_ROTAION_SPEED = 4f;
            _mainWeapon.FIRE_RATE = 0.2f;
			_mainWeapon.BULLET_SPEED = 80f;
			_mainWeapon.IMPACT = 1f;
            // Every variant schedules its own departure; here the demon flees after 30–35 s,
            // whatever it is doing.
            Invoke("MakeMeFlee", Random.Range(30f, 35f));
        }else if(_id == 1){
            STRENGTH = 4.0f * 10f;
            MAX_FLY_FORCE = 10f;
			IDLE_DISTANCE = 37f;
			TRACE_DISTANCE = 45f;
            OUT_OF_RANGE_DISTANCE = 200f;
			BODY_ROTAION_SPEED = 4.5f;
            _mainWeapon.FIRE_RATE = 0.2f;
			_mainWeapon.BULLET_SPEED = 80f;
			_mainWeapon.IMPACT = 1f;
            Invoke("MakeMeFlee", Random.Range(30f, 40f));
        }else if(_id == 2){
            STRENGTH = 4.0f * 10f;
            MAX_FLY_FORCE = 10f;
			IDLE_DISTANCE = 40f;
			TRACE_DISTANCE = 45f;
            OUT_OF_RANGE_DISTANCE = 200f;
			BODY_ROTAION_SPEED = 5f;
            _mainWeapon.FIRE_RATE = 0.15f;
			_mainWeapon.BULLET_SPEED = 85f;
			_mainWeapon.IMPACT = 1f;
            Invoke("MakeMeFlee", Random.Range(35f, 40f));
        }else if(_id == 3){
            STRENGTH = 5.0f * 10f;
            MAX_FLY_FORCE = 10f;
			IDLE_DISTANCE = 45f;
			TRACE_DISTANCE = 50f;
            OUT_OF_RANGE_DISTANCE = 200f;
			BODY_ROTAION_SPEED = 5.5f;
            _mainWeapon.FIRE_RATE = 0.15f;
            _mainWeapon.BULLET_SPEED = 90f;
			_mainWeapon.IMPACT = 1f;
            Invoke("MakeMeFlee", Random.Range(40f, 45f));
        }else if(_id == 4){
            STRENGTH = 6.0f * 10f;
            MAX_FLY_FORCE = 12f;
			IDLE_DISTANCE = 50f;
			TRACE_DISTANCE = 55f;
            OUT_OF_RANGE_DISTANCE = 200f;
			BODY_ROTAION_SPEED = 6f;
            _mainWeapon.FIRE_RATE = 0.15f;
			_mainWeapon.BULLET_SPEED = 90f;
			_mainWeapon.IMPACT = 2f;
            Invoke("MakeMeFlee", Random.Range(40f, 45f));
        }else if(_id == 5){
            STRENGTH = 7.0f * 10f;
            MAX_FLY_FORCE = 15f;
			IDLE_DISTANCE = 55f;
			TRACE_DISTANCE = 60f;
            OUT_OF_RANGE_DISTANCE = 200f;
			BODY_ROTAION_SPEED = 7f;
            _mainWeapon.FIRE_RATE = 0.1f;
            _mainWeapon.BULLET_SPEED = 100f;
			_mainWeapon.IMPACT = 3f;
            Invoke("MakeMeFlee", Random.Range(45f, 50f));
        }
    }

    #region ACTION RELATE
    /// <summary>
    /// Runs once per frame until ENABLED is false at the loop check. While IS_CHANGING_DIRECTION is
    /// set, one frame goes to ChangeDirectionUpdate and the state routine still runs on the next
    /// frame, so such an iteration takes two frames.
    /// </summary>
    IEnumerator ActionPicker()
    {
        while(ENABLED){
            if(IS_CHANGING_DIRECTION){
                ChangeDirectionUpdate();
                yield return null;
            }

            switch(MY_STATUS){
                case DemonStatus.Idle:
                    Idle();
                    break;
                case DemonStatus.Wait:
                    Wait();
                    break;
                case DemonStatus.Trace:
                    Trace();
                    break;
                case DemonStatus.Attack:
                    Attack();
                    break;
                case DemonStatus.Flee:
                    Flee();
                    break;
                case DemonStatus.Sleep:
                    Sleep();
                    break;
                case DemonStatus.Dead:
                    // Dead does nothing; the loop keeps ticking until the job is killed or ENABLED
                    // clears.
                    break;
            }
            yield return null;
        }
    }

    void Sleep()
    { 
        // Outside Building stages the sleeping demon drops under GRAVITY_FORCE (-11), and its body
        // eases back to the root's rotation at a rate of 3 per second.
        if(StageManager.Instance.CURRENT_CATEGORY != StageManager.StageCategories.Building){
            Vector3 _Force = new Vector3(0, GRAVITY_FORCE, 0);
            _Force = MY_TRANSFORM.TransformDirection(_Force);
            MY_CONTROLLER.Move(_Force * Time.deltaTime);
            MY_BODY.rotation = Quaternion.Slerp(MY_BODY.rotation, MY_TRANSFORM.rotation, 3 * Time.deltaTime);
        }
    }

    void Idle() // Stige-Idle-Action
    {
        // Gravity is applied in local space, so down follows the demon's own orientation.
        Vector3 _Force = new Vector3(0, GRAVITY_FORCE, 0);
        _Force = MY_TRANSFORM.TransformDirection(_Force); 
        MY_CONTROLLER.Move(_Force * Time.deltaTime);

        if(!TARGET_TRANSFORM)
            return;

        // Coming within range switches to Trace and starts the looping hear-player sound; for
        // variant 0 this happens within 35 units.
        if(Vector3.Distance(MY_TRANSFORM.position, TARGET_TRANSFORM.position) < IDLE_DISTANCE){ // the player position close to this demon
            SFXBGMManager.Instance.PlayPlayerPositiveSFX("SeeDemon");
            MY_ANIMATION.CrossFade(FlyAnim.name);
            MY_STATUS = DemonStatus.Trace;

            _audioSource.volume = 1f;
            _audioSource.clip = DemonicSFX[0];
            _audioSource.loop = true;
            _audioSource.Play();
        }
    }

    void Trace()  // Stige-Trace-Action
    {
        float _distance = Vector3.Distance(MY_TRANSFORM.position, TARGET_TRANSFORM.position);
        // Past OUT_OF_RANGE_DISTANCE (200 for every variant) the demon is disabled and handed back
        // to DemonManager, and the return skips the rest of this frame's work.
        if(_distance > OUT_OF_RANGE_DISTANCE){
            DisableDemon();
            DemonManager.Instance.RecycleDemon(gameObject, MY_ID);
            return;
        }
        // A negative GetTargetForwardDirection with more than 15 units between them sends the
        // demon into Wait through StopForAMoment, which later teleports it near the target.
        if(GetTargetForwardDirection() < 0f && _distance > 15f && TARGET_TRANSFORM){
            StopForAMoment();
            return;
        }

        // Keeps height in a band 4–5 units above the target. With the target at y=10, a demon at
        // 12 lerps toward +MAX_FLY_FORCE, at 14.5 the vertical force is zero, and at 16 it lerps
        // toward -MAX_FLY_FORCE.
        if(MY_TRANSFORM.position.y < TARGET_TRANSFORM.position.y+4.0f){
            CURRENT_FLY_FORCE = Mathf.Lerp(CURRENT_FLY_FORCE, MAX_FLY_FORCE, 2f * Time.deltaTime);
        }else if(MY_TRANSFORM.position.y > TARGET_TRANSFORM.position.y+5.0f){
            CURRENT_FLY_FORCE = Mathf.Lerp(CURRENT_FLY_FORCE, MAX_FLY_FORCE * -1f, 2f * Time.deltaTime);
        }else{
            CURRENT_FLY_FORCE = 0;
        }

        // Forward speed tracks the player's F_VELOCITY scaled by the swap multiplier; z is
        // negated, so a positive FORWARD_FORCE moves along local -z.
        FORWARD_FORCE = Mathf.Lerp(FORWARD_FORCE, Player.Instance.F_VELOCITY * _SwapBackwardForwardValue, 2f * Time.deltaTime);
        Vector3 _Force = new Vector3(HORIZONTAL_FORCE, CURRENT_FLY_FORCE, FORWARD_FORCE * -1);
        _Force = MY_TRANSFORM.TransformDirection(_Force);

        MY_CONTROLLER.Move(_Force * Time.deltaTime);

        // Aims one unit below the target's origin along the target's up axis.
        MakeBodyFaceTarget(TARGET_TRANSFORM.position - TARGET_TRANSFORM.up);

        bool canSwapLeftRight = Time.time > _lastSwapLeftRightTime + _SwapLeftRightRate;
        if(canSwapLeftRight){
            _lastSwapLeftRightTime = Time.time;
            SwapLeftRight();
        }

        // While beyond TRACE_DISTANCE the forward/back timer resets every frame, so
        // SwapBackwardForward runs only after the demon has been in range for
        // _SwapBackwardForwardRate seconds. A forward direction above 0.2 gives a negative
        // multiplier, which reverses the forward force.
        if(_distance > TRACE_DISTANCE){
            _lastSwapBackwardForwardTime = Time.time;
            CancelInvoke("ResetBackwardForward");
            if(GetForwardDirection() > 0.2f){ // Front player face
                _SwapBackwardForwardValue = Random.Range(-0.5f, -0.1f);
            }else{
                _SwapBackwardForwardValue = Random.Range(1.5f, 2f);
            }
        }
        bool canSwapBackwardForward = Time.time > _lastSwapBackwardForwardTime + _SwapBackwardForwardRate;
        if(canSwapBackwardForward){
            _lastSwapBackwardForwardTime = Time.time;
            SwapBackwardForward();
        }

        // The attack chance is spent every _attackRate seconds: with GetForwardDirection above 0.2
        // the Attack clip starts; otherwise the timer still resets and the next try comes 5 s
        // later.
        bool canAttack = (Time.time > _lastAttackTime + _attackRate);
        if(canAttack && !_isLaunchingAttack){
            if(GetForwardDirection() > 0.2f){
                _lastAttackTime = Time.time;
                MY_ANIMATION.CrossFade(AttackAnim.name);
                MY_STATUS = DemonStatus.Attack;
            }else{
                _lastAttackTime = Time.time;
            }
        }
    }

    void SwapLeftRight()
    {
        // The reset comes after 1–2.5 s and the next swap after 2.5–3 s, so each sidestep lasts
        // 1–2.5 s and may be followed by a short gap with no sideways force.
        _SwapLeftRightValue *= -1;
        HORIZONTAL_FORCE = _SwapLeftRightValue;
        _SwapLeftRightRate = Random.Range(2.5f, 3f);
        Invoke("ResetLeftRigth", Random.Range(1f, 2.5f));
    }

    void ResetLeftRigth()
    {
        // A pause delay is used once: the call reschedules itself after it and clears it, so the
        // reset still happens, only later.
        if(_delayedTime_ResetLeftRigth > 0f){
            Invoke("ResetLeftRigth", _delayedTime_ResetLeftRigth);
            _delayedTime_ResetLeftRigth = 0f;
            return;
        }
        HORIZONTAL_FORCE = 0;
    }

    void SwapBackwardForward()
    {
        // Picks 0.5–0.7 when the forward direction exceeds 0.2, otherwise 1.5–2; a freshly spawned
        // demon adds up to 0.6 on its first swap only.
        if(GetForwardDirection() > 0.2f){ // Front player face
            _SwapBackwardForwardValue = Random.Range(0.5f, 0.7f);
        }else{
            _SwapBackwardForwardValue = Random.Range(1.5f, 2f);
        }
        if(IS_FRESH){
            _SwapBackwardForwardValue += Random.Range(0f, 0.6f);
            IS_FRESH = false;
        }
        // The multiplier reverts to 1 after 3 s, half of the 6 s swap period.
        Invoke("ResetBackwardForward", 3f);
    }

    void ResetBackwardForward()
    {
        if(_delayedTime_ResetBackwardForward > 0f){
            Invoke("ResetBackwardForward", _delayedTime_ResetBackwardForward);
            _delayedTime_ResetBackwardForward = 0f;
            return;
        }
        _SwapBackwardForwardValue = 1f; // Beside player, if it < 0 demon fly above player.
    }

    void Attack()
    {
        // Restarts the looping hear-player sound once the non-looping firing sound from
        // LaunchAttack has ended.
        if(!_audioSource.isPlaying){
            _audioSource.volume = 1f;
            _audioSource.clip = DemonicSFX[0];
            _audioSource.loop = true;
            _audioSource.Play();
        }

        // Movement mirrors Trace, but there is no attack timer and no out-of-range check; Attack
        // ends through FinishAttack, StopForAMoment, fleeing or death.
        if(MY_TRANSFORM.position.y < TARGET_TRANSFORM.position.y+4.0f){
            CURRENT_FLY_FORCE = Mathf.Lerp(CURRENT_FLY_FORCE, MAX_FLY_FORCE, 2f * Time.deltaTime);
        }else if(MY_TRANSFORM.position.y > TARGET_TRANSFORM.position.y+5.0f){
            CURRENT_FLY_FORCE = Mathf.Lerp(CURRENT_FLY_FORCE, MAX_FLY_FORCE * -1f, 2f * Time.deltaTime);
        }else{
            CURRENT_FLY_FORCE = 0;
        }

        FORWARD_FORCE = Mathf.Lerp(FORWARD_FORCE, Player.Instance.F_VELOCITY * _SwapBackwardForwardValue, 2f * Time.deltaTime);
        Vector3 _Force = new Vector3(HORIZONTAL_FORCE, CURRENT_FLY_FORCE, FORWARD_FORCE * -1);
        _Force = MY_TRANSFORM.TransformDirection(_Force);

        MY_CONTROLLER.Move(_Force * Time.deltaTime);

        MakeBodyFaceTarget(TARGET_TRANSFORM.position - TARGET_TRANSFORM.up);

        bool canSwapLeftRight = Time.time > _lastSwapLeftRightTime + _SwapLeftRightRate;
        if(canSwapLeftRight){
            _lastSwapLeftRightTime = Time.time;
            SwapLeftRight();
        }

        float _distance = Vector3.Distance(MY_TRANSFORM.position, TARGET_TRANSFORM.position);
        if(GetTargetForwardDirection() < 0f && _distance > 15f && TARGET_TRANSFORM){
            StopForAMoment();
            return;
        }
        
        if(_distance > TRACE_DISTANCE){
            _lastSwapBackwardForwardTime = Time.time;
            CancelInvoke("ResetBackwardForward");
            if(GetForwardDirection() > 0.2f){ // Front player face
                _SwapBackwardForwardValue = Random.Range(-0.5f, -0.1f);
            }else{
                _SwapBackwardForwardValue = Random.Range(1.5f, 2f);
            }
        }
    }

    void Fire()
    {
        // The pause delay is used once, as in ResetLeftRigth.
        if(_delayedTime_Fire > 0f){
            Invoke("Fire", _delayedTime_Fire);
            _delayedTime_Fire = 0f;
            return;
        }
        // A repeating Fire stops itself once the status has moved on from Attack.
        if(MY_STATUS != DemonStatus.Attack){
            CancelInvoke("Fire");
            return;
        }
		_mainWeapon.Launch();
    }

    void MakeMeFlee()
    {
        if(_delayedTime_MakeMeFlee > 0f){
            Invoke("MakeMeFlee", _delayedTime_MakeMeFlee);
            _delayedTime_MakeMeFlee = 0f;
            return;
        }

        MY_STATUS = DemonStatus.Flee;
        MY_ANIMATION.CrossFade(FlyAnim.name);
        // CancelInvoke with no name stops every pending invoke on this component, including Fire
        // and the swap resets; AfterFlee is scheduled afterwards so that it survives.
        CancelInvoke();
        Invoke("AfterFlee", 5f);
    }

    void AfterFlee()
    {
        // DisableDemon kills the job, so Flee movement stops 5 s after fleeing began.
        DisableDemon();
        DemonManager.Instance.RecycleDemon(gameObject, MY_ID);
    }

    void Flee()
    {
        // The target is twice the player's velocity with the sign opposite to Trace's usual
        // multiplier: F_VELOCITY 10 gives -20, and the negated z turns that into +20 along local
        // z; sideways and vertical forces are dropped.
        FORWARD_FORCE = Mathf.Lerp(FORWARD_FORCE, Player.Instance.F_VELOCITY * -2, 2f * Time.deltaTime);
        Vector3 _Force = new Vector3(0, 0, FORWARD_FORCE * -1);
        _Force = MY_TRANSFORM.TransformDirection(_Force);
        MY_CONTROLLER.Move(_Force * Time.deltaTime);
    }

    /// <summary>
    /// Wait makes no movement; the demon holds still until StepFlash, scheduled by StopForAMoment,
    /// puts it back into Trace.
    /// </summary>
    void Wait()
    {
    }

    void StopForAMoment()
    {
        CancelInvoke("FadeOutSound");
        CancelInvoke("FadeInSound");
        // Cancelling both fades first leaves only the fade-out chain running.
        FadeOutSound();

        CancelInvoke("Fire");
        CancelInvoke("ResetLeftRigth");
        CancelInvoke("ResetBackwardForward");
        _delayedTime_Fire = 0f;
        _delayedTime_ResetLeftRigth = 0f;
        _delayedTime_ResetBackwardForward = 0f;

        // Backdating by 1–2 s makes the next attack possible 3–4 s from now instead of 5.
        _lastAttackTime = Time.time; // Change provided of from behide target...
        _lastAttackTime -= Random.Range(1f, 2f);

        _isLaunchingAttack = false;
        MY_STATUS = DemonStatus.Wait;
        MY_ANIMATION.CrossFade(IdleAnim.name);
        Invoke("StepFlash", Random.Range(1.5f, 2f));
    }
    
    void FadeInSound()
    {
        // Steps of 0.1 every 0.1 s take about ten steps, roughly one second, to go from silent to
        // full volume; FadeOutSound mirrors this downward.
        if(_audioSource.volume < 1f){
            _audioSource.volume += 0.1f;
            Invoke("FadeInSound", 0.1f);
        }else{
            CancelInvoke("FadeInSound");
        }
    }
    
    void FadeOutSound()
    {
        if(_audioSource.volume > 0f){
            _audioSource.volume -= 0.1f;
            Invoke("FadeOutSound", 0.1f);
        }else{
            CancelInvoke("FadeOutSound");
        }
    }
    #endregion

    #region PUBLIC METHODS

    #region ANIMATION EVENT DEFINITION
    void StepFlash()
    {
        // Without a target the demon stays in Wait.
        if(TARGET_TRANSFORM){
            CancelInvoke("FadeOutSound");
            CancelInvoke("FadeInSound");
            FadeInSound();

            // Zeroing the timer lets SwapBackwardForward run on the next Trace frame once
            // Time.time exceeds 6.
            _lastSwapBackwardForwardTime = 0f;

            // Teleports to 7 units back along the target's forward axis and 2 up, with the demon's
            // yaw set to the reverse of the target's yaw.
            MY_TRANSFORM.rotation = Quaternion.Euler(0f, TARGET_TRANSFORM.eulerAngles.y+180, 0f);
            MY_TRANSFORM.position = TARGET_TRANSFORM.position + TARGET_TRANSFORM.forward * -7f + TARGET_TRANSFORM.up*2;

            MY_ANIMATION.CrossFade(FlyAnim.name);
            MY_STATUS = DemonStatus.Trace;
        }
    }
    #endregion

    public void PlayerIsDead()
    {
        // The job is paused while status and sound switch and then unpaused, so the loop resumes
        // directly in Sleep.
        _actionPickerJob.pause();

        MY_STATUS = DemonStatus.Sleep;
        if(StageManager.Instance.CURRENT_CATEGORY != StageManager.StageCategories.Building){
            // Starting the idle loop at a random point staggers several sleeping demons.
            MY_ANIMATION[IdleAnim.name].time = Random.Range(0, MY_ANIMATION[IdleAnim.name].length);
            MY_ANIMATION.CrossFade(IdleAnim.name);
        }

        _audioSource.volume = 1f;
        _audioSource.clip = DemonicSFX[1]; // Sleep
        _audioSource.loop = false;
        _audioSource.Play();

        _actionPickerJob.unPause();

        // Cancels every pending invoke, including the scheduled MakeMeFlee, so a sleeping demon
        // stays where it is.
        CancelInvoke();
    }
    
    // ANIMATION EVENT
    public override void LaunchAttack()
    {
		// The first shot is immediate; at FIRE_RATE 0.15 further shots follow about every 0.15 s
		// until FinishAttack, or Fire itself, cancels them.
		InvokeRepeating("Fire", 0f, _mainWeapon.FIRE_RATE); // Star from 0 second, then fire per seconds
        _isLaunchingAttack = true;
        _audioSource.volume = 1f;
        _audioSource.clip = DemonicSFX[2]; // Firing
        _audioSource.loop = false;
        _audioSource.Play();
    }
    
    // ANIMATION EVENT
    public override void FinishAttack()
    {
        CancelInvoke("Fire");
        _isLaunchingAttack = false;
        // Back in Trace, the attack timer there decides the next attack.
        MY_STATUS = DemonStatus.Trace;
        MY_ANIMATION.CrossFade(FlyAnim.name);

        _audioSource.volume = 1f;
        _audioSource.clip = DemonicSFX[0]; // Hear player sound is done
        _audioSource.loop = true;
        _audioSource.Play();
    }

    public override void FlageTrigger(string str)
    {
        // Other strings are ignored; the push lasts until SwapLeftRight or ResetLeftRigth next
        // writes HORIZONTAL_FORCE.
        if(str == "R"){
            HORIZONTAL_FORCE = Random.Range(-10f, -7f);
        }else if(str == "L"){
            HORIZONTAL_FORCE = Random.Range(7f, 10f);
        }
    }

    public override void HitBYBullet(float damage)
    {
        // A hit wakes an idle demon into Trace, but without the fly animation or sound that Idle
        // would start.
        if(MY_STATUS == DemonStatus.Idle)
            MY_STATUS = DemonStatus.Trace;
        STRENGTH -= damage;
        // Death comes at zero or below: variant 0 with STRENGTH 30 dies on the third hit of 10.
        // DisableDemon runs before the ragdoll is fetched and the object recycled, and the
        // reported id is _soldierId, not MY_ID.
        if(STRENGTH <= 0){
            SFXBGMManager.Instance.PlayDeadDemonSFX(DemonicSFX[3], MY_TRANSFORM.position);

            DisableDemon();
            DemonManager.Instance.FetchDemonRagdoll(MY_ID, MY_TRANSFORM, JOINT_LIST, MY_TEXTURE); 
            DemonManager.Instance.RecycleDemon(gameObject, MY_ID);

            GameplayManager.Instance.ReportHuntedSoldier(_soldierId);

            SFXBGMManager.Instance.PlayPlayerPositiveSFX("HuntDemon");
        }
    }
    
    public override void ResetDemon() // RESET AUTOMATICALLY WHEN IT IS BEING RE-SPAWN (Upper resetting recall from here)
    {
        // Before Start has run, MY_TRANSFORM is unset, so a reset then does nothing and Start does
        // the setup instead.
        if(!MY_TRANSFORM){
            return;
        }
        base.ResetDemon();
        IS_FRESH = true;

        ENABLED = true;
        _isLaunchingAttack = false;
        IS_CHANGING_DIRECTION = false;
        NEW_ROTATION = MY_TRANSFORM.rotation;
        MY_BODY.rotation = MY_TRANSFORM.rotation; // Using in early.
        FORWARD_FORCE = 0f;
        CURRENT_FLY_FORCE = 0f;
        HORIZONTAL_FORCE = 0f;

        CancelInvoke("ResetLeftRigth");
        CancelInvoke("ResetBackwardForward");
        // These restore the field initializer values, so a reused demon behaves like a new one.
        _lastAttackTime = 0f;
        _attackRate = 5f;
        _lastSwapLeftRightTime = 0f;
        _SwapLeftRightRate = 3f;
        _SwapLeftRightValue = 5f;
        _lastSwapBackwardForwardTime = 0f;
        _SwapBackwardForwardRate = 6f;
        _SwapBackwardForwardValue = 1f;

        // Also schedules a fresh MakeMeFlee for the variant.
        SetDemonPropierties();

        MY_STATUS = DemonStatus.Idle;
        MY_ANIMATION.CrossFade(IdleAnim.name);
        // A new job is created because DisableDemon killed the previous one.
        _actionPickerJob = Job.make(ActionPicker(), true);
        _actionPickerJob.jobComplete += delegate (bool wasKilled) {
        };
    }

    public override void DisableDemon()
    {
        CancelInvoke();
        // Requires that Start or ResetDemon has already created the job.
        _actionPickerJob.kill();
    }
    #endregion

    public override void ShowAllRenderers(bool val)
    {
        MY_RENDERER.enabled = val;
    }
    
    public override void PenetrateObstacle(Transform obsTrans)
    {
        // It reacts only when GetTargetForwardDirection is positive, and then it only logs a
        // direction based on the sign of the obstacle's local x.
        if(GetTargetForwardDirection() > 0){ // Front player face
            float iX = obsTrans.localPosition.x;
            if(iX > 0){
                Debug.Log("Move Left!");
            }
            else if(iX < 0){
                Debug.Log("Move Right!");
            }
            else if(iX == 0){
                Debug.Log("Move Left Or Right!");
            }
            return;
        }
    }
}
