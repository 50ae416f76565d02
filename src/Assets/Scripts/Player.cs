/*
 * Runs the player's ship as a singleton component. InitializePlayer wires up child objects,
 * materials, UI, animations and weapons, and after that FixedUpdate drives the ship each physics
 * step through its special-state branches, while UpdateMovement and Jump handle normal control and
 * a damped chase camera follows. Power-ups swap the current weapon and the body material. Flags
 * and break counters decide which power-ups survive a collision, and a timed invincible mode parks
 * the others and restores them when it ends. Damage removes dots from a health bar and may cause
 * knock-back or death. Pausing freezes animations, pauses Job coroutines and stretches pending
 * Invoke timers. ResetPlayer and DisablePlayer bracket each run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Extends Spaceship and relies on its members (MY_TRANSFORM, MY_CONTROLLER, SPACESHIP_BODY,
/// CURRENT_F_VELOCITY, the velocity bounds, RotateSSB, MoveWithForcePort3d). Most of them stay
/// unassigned until InitializePlayer has run.
/// </summary>
public class Player : Spaceship
{
    /// <summary>
    /// Set in Awake, so the last Player to awake is the one every other script reaches through this
    /// field.
    /// </summary>
    public static Player    Instance;

    /// <summary>
    /// Sprite sheet used for the health bar border, the health dots and the tutorial arrow.
    /// </summary>
    public UIToolkit Gameplay_SheetManager;
    /// <summary>
    /// Replaced in InitializePlayer by the sheet held by GameplayManager. The tutorial OK button is
    /// built from it.
    /// </summary>
    public UIToolkit Menus_SheetManager;
    /// <summary>
    /// Text sheet used for the power-up countdown label and the tutorial texts.
    /// </summary>
    public UIToolkit TextSheetManager;

    /// <summary>
    /// Set true by InitializePlayer and ResetPlayer, and false by PlayerIsDead and at the end of
    /// PlayerIsFalling. HitBYBullet ignores hits while it is false.
    /// </summary>
    public bool IS_ALIVE { get; set; }
    /// <summary>
    /// Master switch checked first by FixedUpdate, LateUpdate, UpdateMovement and Jump. The pause
    /// handler clears it while the game is paused, and DisablePlayer clears it when the run ends.
    /// </summary>
    public bool ENABLED { get; set; }
    /// <summary>
    /// Cleared while a knock-back, a turn or an out-of-range push owns the motion, so
    /// UpdateMovement and Jump return at once. Each of those states sets it back to true when it
    /// finishes.
    /// </summary>
    public bool CONTROLABLE_MOVE { get; set; }
    /// <summary>
    /// When true, UpdateMovement zeroes horizontal input and Jump is refused. On death or a wall
    /// revive a "DetachPlayer" message is broadcast to the hierarchy.
    /// </summary>
    public bool LOCKED_CONTROLABLE_MOVEMENT { get; set; }

    /// <summary>
    /// FixedUpdate updates the chase camera only while this is true. OutOfRange and PlayerIsFalling
    /// clear it so the camera stops following.
    /// </summary>
    public bool CAMERA_FOLLOW { get; set; }
    
    /// <summary>
    /// RideJump makes the next UpdateMovement with no horizontal input switch back to Ride and
    /// cross-fade to RideAnim, instead of choosing an animation by speed.
    /// </summary>
    enum PlayerStatus { Ride, RideJump };
    PlayerStatus            MY_STATUS;

    /// <summary>
    /// Prefabs spawned by PlayerIsDead: the ragdoll, plus one explosion chosen by the power-up
    /// active at the moment of death.
    /// </summary>
    public GameObject       Ragdoll, RagdollExplosion_Normal, RagdollExplosion_DeathGun, RagdollExplosion_PlazmaBurst, RagdollExplosion_DemonWings;
    /// <summary>
    /// Created from Resources in InitializePlayer. Break(MY_TRANSFORM) is called when the giant-gun
    /// or plasma power-up is lost to a hit.
    /// </summary>
    PowerUpBreakOrganizer   DeathGun_Break_Parts, PlazmaBurst_Break_Parts;

    /// <summary>
    /// The transparent materials are used by MakeMeTransparent. The two visual-effect materials are
    /// tinted and applied by SetVisualEffect for the revive and hurt flashes.
    /// </summary>
    public Material MotorshipTransparantMaterial, Motorship_VisualEffect_Material, JettTransparantMaterial, Jett_VisualEffect_Material;
    /// <summary>
    /// References to child objects found by name in InitializePlayer. The large flame is shown only
    /// for the half second after a jump.
    /// </summary>
    GameObject      _jetEngFlame, _jetEngLargeFlame, _jettGO, _rocketLauncherGO, _rocketLauncherBaseGO, _demonWings;
    /// <summary>
    /// The two regular cannons, right then left. Every material swap also repaints both of them.
    /// </summary>
    Transform[]     _cannons;
    GameObject[]    _giantCannons;
    GameObject[]    _plazmaBurstCannons;
    /// <summary>
    /// Per-renderer material instances taken in InitializePlayer. They are restored after
    /// transparency or a flash, according to the active power-up.
    /// </summary>
    Material        _demonWingsMaterial, _motorshipMaterial, _giantGunMaterial, _plazmaBurstMaterial, _jettMaterial;
    /// <summary>
    /// The rider's body renderer and both eye renderers, swapped together whenever the rider's
    /// material changes.
    /// </summary>
    Renderer[]      _jettRenderers;
    /// <summary>
    /// Camera moved by UpdateCamera. Set to Camera.main in InitializePlayer, so a
    /// SetCameraTransform call made before that is overwritten.
    /// </summary>
    Transform       _camera;
    /// <summary>
    /// Motor, jet-engine and collision sounds. All three are muted while the game is paused.
    /// </summary>
    AudioSource     _motorshipAudioSource, _jetEngineAudioSource, _collisionAudioSource;
    /// <summary>
    /// Last value compared by CalculateDistance. Distance is reported only when the current value
    /// exceeds it.
    /// </summary>
    float           _lastZ;

    #region Player Velocity Management Variables

    /// <summary>
    /// Public copy of CURRENT_F_VELOCITY, refreshed at the end of each UpdateMovement call.
    /// </summary>
    public float F_VELOCITY { get; set; }

    /// <summary>
    /// Vertical term that UpdateMovement adds to the one-shot jump force, also passed as the
    /// vertical force during turns. Every stage branch resets it to -11.
    /// </summary>
    float                   gravityForce = -11f;

    #endregion
    #region Weapons

    /// <summary>
    /// MainWeaponFire always fires _currentWeapon. The giant-gun, plasma and rocket weapons fire on
    /// top of it according to their flags.
    /// </summary>
    Weapon                  _mainWeapon, _superBlastWeapon, _demonWingsWeapon, _doubleGiantGunsWeapon, _plazmaBurstGunsWeapon, _rocketLauncher01Weapon, _currentWeapon;

    #endregion
    #region Health Sphere Management

    UIButton                _healthBarBorder;
    /// <summary>
    /// Health dots, removed from the end as damage is taken. After AdjustPlayerHealth their count
    /// equals _maxLifePulses.
    /// </summary>
    List<UIButton>          _playerHealthBar;
    /// <summary>
    /// Starts at 25 and is reduced by twice each damage value. It holds the number of dots still
    /// showing.
    /// </summary>
    int                     _maxLifePulses;

    #endregion
    #region Power Up Management

    MagnetTrigger           _myMagnet;
    /// <summary>
    /// Seconds added while paused. When the matching Invoke fires, it reschedules itself by that
    /// amount and zeroes it, so a pending timer runs roughly 3 s longer for each pause.
    /// </summary>
    float                   _delayedTime_ChangeVelocityOverTime = 0, _delayedTime_CoolDownJetFlame = 0, _delayedTime_TurnOffMagnet = 0, _delayedTime_ChangeControllerLean = 0;
    /// <summary>
    /// Countdown label shown while the invincible power-up is active.
    /// </summary>
    UITextInstance          text1;
    /// <summary>
    /// Handles of the Job coroutines. They are paused and resumed with the game and killed by
    /// DisablePlayer.
    /// </summary>
    Job                     _demonWingsJob, _autoChangeDirectionJob, _changeControllerLeanJob;

    #endregion
    #region Stage Management

    enum StageDirection { Straightforward, UpStair, DownStair };
    /// <summary>
    /// Decides whether LateUpdate may make the ship transparent and which minimum forward velocity
    /// DeactivateDemonWings restores.
    /// </summary>
    StageDirection          _currentStageDir;
    /// <summary>
    /// Last stage id handled. Starts at 0, so the first HandleStageDirectionChanged(0) returns
    /// without doing anything.
    /// </summary>
    int                     _stagePieceID = 0;
    /// <summary>
    /// The camera sits cameraDistance units behind the look-at target and height units above it.
    /// </summary>
    float                   cameraDistance = 4f, height = 0.5f;
    /// <summary>
    /// heightDamping is overwritten per stage (2 straight, 6 up, 5 down) and multiplied while
    /// invincible. rotationDamping stays at 3.
    /// </summary>
    float                   heightDamping = 2.0f, rotationDamping = 3.0f;

    #endregion
    #region Animation Management

    Animation                   MY_ANIMATION;
    /// <summary>
    /// Looked up by clip name in InitializePlayer. Every one uses Blend mode and Loop wrap mode.
    /// </summary>
    AnimationState              RideAnim, RideSlowAnim, RideSuperSpeedAnim;
    AnimationState              RideLeanRightSlowAnim, RideLeanRightAnim, RideLeanRightSuperSpeedAnim;
    AnimationState              RideLeanLeftSlowAnim, RideLeanLeftAnim, RideLeanLeftSuperSpeedAnim;
    AnimationState              RideTurnLeftAnim, RideTurnRightAnim;
    AnimationState              JumpAnim;

    #endregion

    void Awake()
    {
        // Taken in Awake so other scripts can use Instance before InitializePlayer runs.
        Instance = this;
    }

    /// <summary>
    /// Needs GameplayManager.Instance to exist when this component is enabled. DisablePlayer
    /// deactivates the object, which unsubscribes here, and ResetPlayer reactivates it, which
    /// subscribes again.
    /// </summary>
    void OnEnable()
    {
        GameplayManager.Instance.onPauseGameChanged += HandleOnPauseGameChanged;
    }

    void OnDisable()
    {
        GameplayManager.Instance.onPauseGameChanged -= HandleOnPauseGameChanged;
    }

    /// <summary>
    /// val is true when the game pauses. Everything that runs on its own clock (animations, Jobs,
    /// Invoke timers, the knock-back cooldown) is frozen or shifted here, so it neither advances
    /// nor expires during the pause.
    /// </summary>
    void HandleOnPauseGameChanged (bool val)
    {
        ENABLED = !val;
        _motorshipAudioSource.mute = val;
        _jetEngineAudioSource.mute = val;
        _collisionAudioSource.mute = val;

        if (val)
        {
            // MY_ANIMATION is null until InitializePlayer has run, so animation speeds are touched
            // only after that.
            if(MY_ANIMATION)
            {
                MY_ANIMATION [RideAnim.name].speed = 0;
                MY_ANIMATION [RideLeanLeftAnim.name].speed = 0;
                MY_ANIMATION [RideLeanLeftSlowAnim.name].speed = 0;
                MY_ANIMATION [RideLeanRightAnim.name].speed = 0;
                MY_ANIMATION [RideLeanRightSlowAnim.name].speed = 0;
                MY_ANIMATION [JumpAnim.name].speed = 0;
                MY_ANIMATION [RideSuperSpeedAnim.name].speed = 0;
                MY_ANIMATION [RideTurnLeftAnim.name].speed = 0;
                MY_ANIMATION [RideTurnRightAnim.name].speed = 0;
                MY_ANIMATION [RideLeanRightSuperSpeedAnim.name].speed = 0;
                MY_ANIMATION [RideLeanLeftSuperSpeedAnim.name].speed = 0;
                MY_ANIMATION [RideSlowAnim.name].speed = 0;
            }
            
            // The countdown label is hidden even when its job has already finished, and shown
            // again on resume.
            if(_demonWingsJob != null)
            {
                if(_demonWingsJob.running)
                {
                    _demonWingsJob.pause();
                }
                text1.hidden = true;
            }

            if(_autoChangeDirectionJob != null && _autoChangeDirectionJob.running)
            {
                _autoChangeDirectionJob.pause();
            }

            if(_changeControllerLeanJob != null && _changeControllerLeanJob.running)
            {
                _changeControllerLeanJob.pause();
            }

            if(_gettingHurtEffectJob != null && _gettingHurtEffectJob.running)
            {
                _gettingHurtEffectJob.pause();
            }
            if(_revivePlayerEffectJob != null && _revivePlayerEffectJob.running)
            {
                _revivePlayerEffectJob.pause();
            }

            // Invoke timers cannot be paused. Instead, a fixed 3 s per pause is added to the delay
            // each timer applies to itself when it fires, whatever the pause actually lasted.
            if(IsInvoking("ChangeVelocityOverTime"))
            {
                _delayedTime_ChangeVelocityOverTime += 3;
            }
            if(IsInvoking("CoolDownJetFlame"))
            {
                _delayedTime_CoolDownJetFlame += 3;
            }
            if(IsInvoking("TurnOffMagnet"))
            {
                _delayedTime_TurnOffMagnet += 3;
            }

            // Pushes the 5 s knock-back cooldown window forward so a pause does not use it up.
            lastMoveBackTime += 3;
            
            DispalyPlayerHealthBar(false);
        }
        else
        {
            if(MY_ANIMATION)
            {
                // Resume speeds match the ones set in InitializePlayer: 2 for RideSlow and Jump, 1
                // for the rest.
                MY_ANIMATION [RideAnim.name].speed = 1;
                MY_ANIMATION [RideSlowAnim.name].speed = 2;
                MY_ANIMATION [RideLeanLeftAnim.name].speed = 1;
                MY_ANIMATION [RideLeanLeftSlowAnim.name].speed = 1;
                MY_ANIMATION [RideLeanRightSlowAnim.name].speed = 1;
                MY_ANIMATION [RideLeanRightAnim.name].speed = 1;
                MY_ANIMATION [JumpAnim.name].speed = 2;
                MY_ANIMATION [RideSuperSpeedAnim.name].speed = 1;
                MY_ANIMATION [RideTurnLeftAnim.name].speed = 1;
                MY_ANIMATION [RideTurnRightAnim.name].speed = 1;
                MY_ANIMATION [RideLeanRightSuperSpeedAnim.name].speed = 1;
                MY_ANIMATION [RideLeanLeftSuperSpeedAnim.name].speed = 1;
            }
            
            // Jobs are resumed only when paused, so a job that finished during the pause stays
            // finished.
            if(_demonWingsJob != null)
            {
                if(_demonWingsJob.paused)
                {
                    _demonWingsJob.unPause();
                }
                text1.hidden = false;
            }

            if(_autoChangeDirectionJob != null && _autoChangeDirectionJob.paused)
            {
                _autoChangeDirectionJob.unPause();
            }
            
            if(_changeControllerLeanJob != null && _changeControllerLeanJob.paused)
            {
                _changeControllerLeanJob.unPause();
            }
            
            
            if(_gettingHurtEffectJob != null && _gettingHurtEffectJob.paused)
            {
                _gettingHurtEffectJob.unPause();
            }
            if(_revivePlayerEffectJob != null && _revivePlayerEffectJob.paused)
            {
                _revivePlayerEffectJob.unPause();
            }
            
            DispalyPlayerHealthBar(true);
        }
    }

    float                   jumpForce, jumpRotationForce;
    float                   jumpTimer, jumpTimerFactor;

    #region Controll Variables

    Transform               _lookAtTarget;

    bool                    wasSuperBlast = false;
    int                     superBlastBreakCounter = 0;
    bool                    wasDoubleGiantGuns = false;
    int                     doubleGiantBreakCounter = 0;
    bool                    wasPlazmaBurstGuns = false;
    int                     plazmaBurstBreakCounter = 0;
    bool                    moveBack = false, wasRocketLauncher01 = false;
    float                   collisionForce, lastMoveBackTime = 0, moveBackRate = 5;
    Job                     _revivePlayerEffectJob, _gettingHurtEffectJob;

    #endregion
    #region Movement Variables

    float                   forwardVelocity = 35f, upVelocity = 30f, downVelocity = 45f;
    float                   jumpForceFactor = 1f;

    Quaternion              newLeanRotation;
    bool                    changingControllerLean = false;
    float                   tempHeightDamping;
    public bool             changingDirection;
    public bool             _changingDirectionAfterHit;
    Quaternion              newRotation;
    Quaternion              rotationBeforeRChangingDir;
    float                   rotationForce, rotationSpeed = 3.0f;
    bool                    outOfrange = false;
    float                   pushUpForce;
    bool                    _isOnGround;

    #endregion

    /// <summary>
    /// The special states run in a fixed order each physics step: out-of-range push, knock-back,
    /// turn, turn after a hit, lean correction. Then come the camera and the fall. More than one
    /// state can move the ship in the same step.
    /// </summary>
    void FixedUpdate()
    {
        if(!ENABLED) { return; }

        #region Evaluate Special States

        // Pushes along the ship's up axis, so a negative start value moves it down. Adding 7 per
        // step ends the push near zero. Starting at -50, it takes 7 steps (-50 + 49 = -1) before
        // control and the camera return.
        if(outOfrange)
        {
            MY_CONTROLLER.Move(MY_TRANSFORM.up * pushUpForce * Time.deltaTime);
            pushUpForce += 7f;
            if(pushUpForce >= -1)
            {
                outOfrange = false;
                CONTROLABLE_MOVE = true;
                CAMERA_FOLLOW = true;
            }
        }

        // Knock-back: moves along forward scaled by a negative collisionForce, so the ship slides
        // backwards, then adds 7 per step. From -100 it ends after 15 steps (-100 + 105 = 5), when
        // rotation speed and lean limits go back to their normal 2 and 30.
        if(moveBack)
        {
            RotateSSB(200, 0, 0);
            MY_CONTROLLER.Move(MY_TRANSFORM.forward * collisionForce * Time.deltaTime);
            collisionForce += 7f;
            if(collisionForce >= -1)
            {
                SPACESHIP_BODY_ROTATION_SPEED = 2f;
                MAX_X_LEAN_ANGLE = 30;
                CONTROLABLE_MOVE = true;
                moveBack = false;
            }
        }

        // Turn started by ChangeDirection or AutoChangeDirection. The ship slerps toward
        // newRotation and snaps to it within 5 degrees. Engine pulses keep charging at 0.1 per
        // step while below 14.
        if(changingDirection)
        {
            RotateSSB(0, 0, rotationForce);
            MoveWithForcePort3d(0, gravityForce, AUTO_ENGINE_FORCE);
            
            if(ControlManager.Instance.ENGINE_PULSES < 14)
            {
                ControlManager.Instance.ChargeEnginePuls(0.1f);
            }
            
            MY_TRANSFORM.rotation = Quaternion.Slerp (MY_TRANSFORM.rotation, newRotation, rotationSpeed * Time.deltaTime);
            if(Quaternion.Angle(MY_TRANSFORM.rotation, newRotation) <= 5)
            {
                MY_TRANSFORM.rotation = newRotation;
                changingDirection = false;
                CONTROLABLE_MOVE = true;
            }
        }

        // Unlike the normal turn, there is no snap here. ChangeDirectionAfterHitCoroutine watches
        // the angle, then sets the final rotation and clears the flag.
        if(_changingDirectionAfterHit)
        {
            RotateSSB(0, 0, rotationForce);
            MoveWithForcePort3d(0, gravityForce, AUTO_ENGINE_FORCE * 100);
            
            if(ControlManager.Instance.ENGINE_PULSES < 14)
            {
                ControlManager.Instance.ChargeEnginePuls(0.1f);
            }
            
            MY_TRANSFORM.rotation = Quaternion.Slerp (MY_TRANSFORM.rotation, newRotation, rotationSpeed * Time.deltaTime);
        }

        // Stair lean correction. It is dropped when a turn is running, because both write
        // MY_TRANSFORM.rotation. It snaps once within 1 degree.
        if(changingControllerLean)
        {
            if(!changingDirection)
            {
                MY_TRANSFORM.rotation = Quaternion.Slerp (MY_TRANSFORM.rotation, newLeanRotation, 3f * Time.deltaTime);
                if(Quaternion.Angle(MY_TRANSFORM.rotation, newLeanRotation) <= 1)
                {
                    MY_TRANSFORM.rotation = newLeanRotation;
                    changingControllerLean = false;
                }
            }
            else
            {
                changingControllerLean = false;
            }
        }

        #endregion
        #region Basic Controll

        if(CAMERA_FOLLOW)
        {
            UpdateCamera();
        }

        // Set only inside PlayerIsFalling. The call passes no horizontal input and zeroes forward
        // velocity each step. UpdateMovement itself still returns early if CONTROLABLE_MOVE is
        // false.
        if(IS_APPLY_GRAVITY) 
        {
            UpdateMovement(0);
            CURRENT_F_VELOCITY = 0f;
        }
        
        #endregion
    }

    /// <summary>
    /// Runs after all movement for the frame, so the transparency test uses final positions.
    /// </summary>
    void LateUpdate()
    {
        if(!ENABLED){ return; }

        // Only on straight stages: when the look-at target rises more than 0.5 above the camera,
        // the ship is drawn transparent so it does not block the view.
        if(_currentStageDir == StageDirection.Straightforward)
        {
            if(_lookAtTarget.position.y > _camera.position.y + 0.5f)
            {
                MakeMeTransparent(true);
            } 
            else 
            {
                MakeMeTransparent(false);
            }
        }
    }
    
    #region Basic Controll Functions

    /// <summary>
    /// Skipped while the revive or hurt flash runs, so the flash materials set by SetVisualEffect
    /// are not overwritten.
    /// </summary>
    void MakeMeTransparent(bool val)
    {
        if(IS_REVIVINING || IS_GETTING_HURT) { return; }

        if(val)
        {
            SPACESHIP_BODY.renderer.material = MotorshipTransparantMaterial;
            _cannons[0].renderer.material = MotorshipTransparantMaterial;
            _cannons[1].renderer.material = MotorshipTransparantMaterial;
            _rocketLauncherGO.renderer.material = MotorshipTransparantMaterial;
            _rocketLauncherBaseGO.renderer.material = MotorshipTransparantMaterial;
            _giantCannons[0].renderer.material = MotorshipTransparantMaterial;
            _giantCannons[1].renderer.material = MotorshipTransparantMaterial;
            _plazmaBurstCannons[0].renderer.material = MotorshipTransparantMaterial;
            _plazmaBurstCannons[1].renderer.material = MotorshipTransparantMaterial;
            _demonWings.renderer.material = MotorshipTransparantMaterial;
            foreach (Renderer rend in _jettRenderers) {
                rend.material = JettTransparantMaterial;
            }
        } 
        else
        {
            // Later checks override earlier ones, so the priority is giant guns, then plasma, then
            // invincible, then the plain ship. The dedicated cannons and wings always get their
            // own material.
            Material MAT = _motorshipMaterial;
            if(IS_INVINCIBLE) { MAT = _demonWingsMaterial; }
            if(IS_PLAZMA_BURST_GUNS) { MAT = _plazmaBurstMaterial; }
            if(IS_DOUBLE_GIANT_GUNS) { MAT = _giantGunMaterial; }

            SPACESHIP_BODY.renderer.material = MAT;
            _cannons[0].renderer.material = MAT;
            _cannons[1].renderer.material = MAT;
            _rocketLauncherGO.renderer.material = MAT;
            _rocketLauncherBaseGO.renderer.material = MAT;
            _giantCannons[0].renderer.material = _giantGunMaterial;
            _giantCannons[1].renderer.material = _giantGunMaterial;
            _plazmaBurstCannons[0].renderer.material = _plazmaBurstMaterial;
            _plazmaBurstCannons[1].renderer.material = _plazmaBurstMaterial;
            _demonWings.renderer.material = _demonWingsMaterial;
            foreach (Renderer rend in _jettRenderers) {
                rend.material = _jettMaterial;
            }
        }
    }
    
    #endregion
    
    #region Port Functions

    /// <summary>
    /// Movement for one physics step. Input is scaled to a horizontal force, the jump impulse is
    /// added to gravity, and the body is tilted. An animation band is chosen, then the ship is
    /// moved through the base class. The jump impulse is then consumed, engine pulses are
    /// recharged, and travelled distance is reported.
    /// </summary>
    public void UpdateMovement (float movement)
    {
        if(!ENABLED) { return; }
        if(!CONTROLABLE_MOVE) { return; }
        
        // Zero input returns 0 and applies horizontal damping. Otherwise the input is multiplied
        // by 20, and multiplied by 6 again in the move call below: 0.5 becomes 10, then 60.
        float hMovement = CalculateHorizontalForce2d(movement);
        float vMovement = jumpForce + gravityForce;

        RotateSSB(jumpRotationForce, 0, hMovement);

        float angularFactor = 1f;
        // Below the minimum forward speed, the engine force passed to the move is multiplied by
        // 100 so the ship climbs back to the minimum.
        if(CURRENT_F_VELOCITY < MIN_FORWARD_VELOCITY)
        {
            angularFactor = 100;
        }

        if(LOCKED_CONTROLABLE_MOVEMENT)
        {
            hMovement = 0;
        }


        // Speed bands: under 20 plays the slow clip, 20–50 the normal clip, over 50 the
        // super-speed clip. Negative horizontal force plays the lean-right clips and positive
        // force the lean-left clips.
        if(hMovement < 0) 
        {
            if(CURRENT_F_VELOCITY < 20)
            {
                MY_ANIMATION.CrossFade(RideLeanRightSlowAnim.name);
            }
            if(CURRENT_F_VELOCITY > 20 && CURRENT_F_VELOCITY < 50)
            {
                MY_ANIMATION.CrossFade(RideLeanRightAnim.name);
            }
            else if(CURRENT_F_VELOCITY > 50)
            {
                MY_ANIMATION.CrossFade(RideLeanRightSuperSpeedAnim.name);
            }
        }
        else if(hMovement > 0) 
        {
            if(CURRENT_F_VELOCITY < 20)
            {
                MY_ANIMATION.CrossFade(RideLeanLeftSlowAnim.name);
            }
            if(CURRENT_F_VELOCITY > 20 && CURRENT_F_VELOCITY < 50)
            {
                MY_ANIMATION.CrossFade(RideLeanLeftAnim.name);
            }
            else if(CURRENT_F_VELOCITY > 50)
            {
                MY_ANIMATION.CrossFade(RideLeanLeftSuperSpeedAnim.name);
            }
        } 
        else
        {
            if(MY_STATUS == PlayerStatus.RideJump)
            {
                MY_STATUS = PlayerStatus.Ride;
                MY_ANIMATION.CrossFade(RideAnim.name);
            }
            else
            {
                if(CURRENT_F_VELOCITY < 20)
                {
                    MY_ANIMATION.CrossFade(RideSlowAnim.name);
                }
                if(CURRENT_F_VELOCITY > 20 && CURRENT_F_VELOCITY < 50)
                {
                    MY_ANIMATION.CrossFade(RideAnim.name);
                }
                else if(CURRENT_F_VELOCITY > 50)
                {
                    MY_ANIMATION.CrossFade(RideSuperSpeedAnim.name);
                }
            }
        }

        MoveWithForcePort3d(hMovement * 6f, vMovement, AUTO_ENGINE_FORCE * angularFactor);
        // The jump impulse set by Jump applies to this single step only.
        jumpForce = 0;
        
        // The backflip-style body rotation lasts jumpTimerFactor seconds after the jump. A
        // 14-pulse jump keeps it for about 0.92 s.
        if(Time.time > jumpTimer + jumpTimerFactor) 
        {
            jumpRotationForce = 0f;
        }
        
        // 0.15 pulses per step while below 14. The tutorial also fills the bar to 14, so 14 works
        // as the charging limit.
        if(ControlManager.Instance.ENGINE_PULSES < 14)
        {
            ControlManager.Instance.ChargeEnginePuls(0.15f);
        }

        F_VELOCITY = CURRENT_F_VELOCITY;
        
        CalculateDistance();
    }
    
    /// <summary>
    /// The z component of the position seen in the ship's own axes is compared with the last value.
    /// Only an increase reports distance, computed as fixed step times forward speed. For example,
    /// 0.02 s at 35 reports 0.7.
    /// </summary>
    void CalculateDistance()
    {
        float thisZ = MY_TRANSFORM.InverseTransformDirection(MY_TRANSFORM.position).z;
        if (thisZ > _lastZ) 
        {
            _lastZ = thisZ;

            float distance = Time.fixedDeltaTime * CURRENT_F_VELOCITY;
            GameplayManager.Instance.ReportDistanceProgress(distance);
        } 
        else 
        {
            _lastZ = MY_TRANSFORM.InverseTransformDirection(MY_TRANSFORM.position).z;
        }
    }

    /// <summary>
    /// Returns the scaled horizontal force. For zero input it returns 0 after calling
    /// ApplyHorizontalDampingForce, so sideways drift decays when the player lets go.
    /// </summary>
    float CalculateHorizontalForce2d(float hForce)
    {
        if(hForce != 0)
        {
            hForce = hForce * 20f;
        }
        else
        {
            ApplyHorizontalDampingForce();
        }

        return hForce;
    }
    
    #endregion

    #region Move Functions

    /// <summary>
    /// Subtracts only while forward speed is positive. The last subtraction can take it below zero:
    /// 3 minus 5 gives -2.
    /// </summary>
    public void SlowDownSpeed(float val)
    {
        if (CURRENT_F_VELOCITY > 0) 
        {
            CURRENT_F_VELOCITY -= val;
        }
    }

    /// <summary>
    /// A jump needs at least 1 s since the previous one and the ship to be falling (vertical
    /// velocity below -1). The stored engine pulses set both the impulse and how long the jump
    /// rotation lasts.
    /// </summary>
    public void Jump ()
    {
        if(!ENABLED) { return; }
        if(!CONTROLABLE_MOVE) { return; }
        if(LOCKED_CONTROLABLE_MOVEMENT) { return; }
        
        if(Time.time > jumpTimer + 1.0f && CURRENT_V_VELOCITY < -1)
        {
            _jetEngineAudioSource.PlayOneShot(_jetEngineAudioSource.clip);
            
            float enginePuls = ControlManager.Instance.ENGINE_PULSES;

            _jetEngFlame.SetActiveRecursively(false);
            _jetEngLargeFlame.SetActiveRecursively(true);
            
            Invoke("CoolDownJetFlame", 0.5f);
            
            jumpTimer = Time.time;
            
            // Zeroing vertical velocity first means the impulse is not weakened by the speed of
            // the current fall.
            CURRENT_V_VELOCITY = 0f;
            
            // For example, 14 pulses give 14 × 33 = 462 of upward force and 14 × 0.066 ≈ 0.92 s of
            // jump rotation.
            jumpForce = enginePuls * 33f * jumpForceFactor;
            jumpTimerFactor = enginePuls * 0.066f;
            jumpRotationForce = 30f;
            _isOnGround = false;

            // Started by name on ControlManager, so that coroutine runs on the ControlManager
            // object and not on this one.
            ControlManager.Instance.StartCoroutine("UseEnginePuls");
        }
    }

    /// <summary>
    /// If a pause added delay, it reschedules itself once for that many seconds. Otherwise it swaps
    /// the large flame back for the normal one. ResetPlayer also calls it directly to restore the
    /// normal flame.
    /// </summary>
    void CoolDownJetFlame()
    {
        if(_delayedTime_CoolDownJetFlame > 0)
        {
            Invoke("CoolDownJetFlame", _delayedTime_CoolDownJetFlame);
            _delayedTime_CoolDownJetFlame = 0;
            return;
        }

        _jetEngLargeFlame.SetActiveRecursively(false);
        _jetEngFlame.SetActiveRecursively(true);
    }
    
    #endregion
    #region Camera Functions

    /// <summary>
    /// Damped chase camera. Each call moves yaw and height a fraction of the way toward the target.
    /// With heightDamping 2 and a 0.02 s step, that is 4% of the gap per call. The camera is placed
    /// cameraDistance behind along the damped yaw and always looks at the target.
    /// </summary>
    void UpdateCamera ()
    {
        float wantedRotationAngle = _lookAtTarget.eulerAngles.y;
        float wantedHeight = _lookAtTarget.position.y + height;
        
        float currentRotationAngle = _camera.eulerAngles.y;
        float currentHeight = _camera.position.y;
        
        // Damp the rotation around the y-axis
        currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
        
        
        // Damp the height
        currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
        
        // Convert the angle into a rotation
        Quaternion currentRotation = Quaternion.Euler (0f, currentRotationAngle, 0f);
        
        // Set the position of the camera on the x-z plane to:
        // distance meters behind the target
        Vector3 tempPos = _lookAtTarget.position - (currentRotation * Vector3.forward * cameraDistance);
        tempPos.y = currentHeight;
        _camera.position = tempPos;
        
        // Always look at the target
        _camera.LookAt (_lookAtTarget);
    }

    /// <summary>
    /// Snaps the camera to a fixed start pose. Following then pulls it in behind the ship through
    /// the damping.
    /// </summary>
    void SetActiveCameraPort()
    {
        _camera.rotation = Quaternion.Euler(0, 0, 0);
        _camera.position = new Vector3(0, 5, 0);

        CAMERA_FOLLOW = true;
    }

    public void SetCameraTransform(Transform cam)
    {
        _camera = cam;
    }
    
    #endregion
    
    #region Basic Player

    /// <summary>
    /// One-time setup. It must run before any other method here uses the child references,
    /// materials, UI or weapons. The order matters: UI first, then components and materials,
    /// animations, engine pulses, base tuning, weapons, break parts, then camera, stage and timers.
    /// </summary>
    public void InitializePlayer()
    {
        IS_ALIVE = true;
        ENABLED = true;
        CONTROLABLE_MOVE = true;
        LOCKED_CONTROLABLE_MOVEMENT = false;
        
        _healthBarBorder = UIButton.create(Gameplay_SheetManager, UIDictionary.Instance._healthEngineBarsStr, UIDictionary.Instance._healthEngineBarsStr, 0, 0);
        _healthBarBorder.positionFromTopLeft(0.02f, 0.01f);
        ControlManager.Instance._healthBarBorder = _healthBarBorder;
        
        #region Power Notification Label

        float fontScale = 1.2f;
        
        // Screens of 2048 or more on either side get 2.4, over 1280 get 1.8, and the rest keep
        // 1.2. For example, 1920×1080 gets 1.8.
        if(Screen.width >= 2048 || Screen.height >= 2048)
        {
            fontScale = 2.4f;
        }
        else if(Screen.width > 1280 || Screen.height > 1280)
        {
            fontScale = 1.8f;
        }
        else if(Screen.width > 1024 || Screen.height > 1024)
        {
            fontScale = 1.2f;
        }

        UIText _txtPlayerPower = new UIText(TextSheetManager, "prototype", "prototype.png");
        text1 = _txtPlayerPower.addTextInstance(string.Empty, 0, 0, fontScale);
        text1.positionFromCenter(-0.2f, 0);

        #endregion
        
        #region Health UI

        _playerHealthBar = new List<UIButton>();
        _maxLifePulses = 25;
        // Screen.width is an int, so this is integer division: 1080 gives 10. These first dots are
        // rebuilt with different spacing by ResetPlayer.
        float x = Screen.width/100;

        for(int i = 0; i < _maxLifePulses; i++)
        {
            UIButton _pulse = UIButton.create(Gameplay_SheetManager, UIDictionary.Instance._healthDotStr, UIDictionary.Instance._healthDotStr, 0, 0);
            _pulse.positionFromTopLeft(GameplayManager.Instance.HEALTH_Y_OFFSET, x);
            _pulse.highlightedTouchOffsets = new UIEdgeOffsets(30);
            // Dots are disabled so they do not react to touches.
            _pulse.disabled = true;
            _playerHealthBar.Add(_pulse);
            x += GameplayManager.Instance.HEALTH_X_INCREMENT;
        }

        #endregion

        Menus_SheetManager = GameplayManager.Instance.Menus_SheetManager;

        #region Assign ComponentsRef

        _camera = Camera.main.transform;
        MY_TRANSFORM = transform;
        SPACESHIP_BODY = MY_TRANSFORM.FindChild("Body");
        
        // Accessing renderer.material gives each renderer its own material instance. The ship
        // texture is set on that instance and is shared with the giant-gun and plasma materials
        // below.
        _motorshipMaterial = SPACESHIP_BODY.renderer.material;
        Texture2D _motorshipTexture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Player_Fighter") as Texture2D;
        _motorshipMaterial.SetTexture("_MainTex", _motorshipTexture);
        
        _jettGO = SPACESHIP_BODY.FindChild("Jett").FindChild("root").gameObject;
        _jettMaterial = _jettGO.renderer.material;
        _jettMaterial.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Jett_PNG") as Texture2D);
        _jettMaterial.SetTexture("_BumpMap", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Jett_NORMAL") as Texture2D);

        _jettRenderers = new Renderer[3];
        _jettRenderers[0] = _jettGO.renderer;
        // A fixed bone path down to the skull. Renaming any bone in the model breaks this lookup.
        Transform _neckTrans = _jettGO.transform.FindChild("Spine_base").FindChild("Back_A").FindChild("Back_B").FindChild("Back_C").FindChild("shoulder_root").FindChild("Neck").FindChild("skull");
        _jettRenderers[1] = _neckTrans.FindChild("R_eye").renderer;
        _jettRenderers[2] = _neckTrans.FindChild("L_eye").renderer;

        _cannons = new Transform[2];
        _cannons[0] = SPACESHIP_BODY.FindChild("C_R");
        _cannons[1] = SPACESHIP_BODY.FindChild("C_L");
        
        _rocketLauncherGO = SPACESHIP_BODY.FindChild("RocketLauncher").gameObject;
        _rocketLauncherBaseGO = _rocketLauncherGO.transform.GetChild(0).gameObject;
        // The rocket launcher, giant guns, plasma guns, large flame and wings start hidden.
        // Power-ups show them later.
        _rocketLauncherGO.SetActiveRecursively(false);
        
        _giantCannons = new GameObject[2];
        _giantCannons[0] = SPACESHIP_BODY.FindChild("GiantGun_R").gameObject;
        _giantCannons[1] = SPACESHIP_BODY.FindChild("GiantGun_L").gameObject;
        _giantGunMaterial = _giantCannons[0].renderer.material;
        _giantGunMaterial.SetTexture("_MainTex", _motorshipTexture);
        _giantCannons[0].SetActiveRecursively(false);
        _giantCannons[1].SetActiveRecursively(false);
        
        _plazmaBurstCannons = new GameObject[2];
        _plazmaBurstCannons[0] = SPACESHIP_BODY.FindChild("PlazmaBurstGun_R").gameObject;
        _plazmaBurstCannons[1] = SPACESHIP_BODY.FindChild("PlazmaBurstGun_L").gameObject;
        _plazmaBurstMaterial = _plazmaBurstCannons[0].renderer.material;
        _plazmaBurstMaterial.SetTexture("_MainTex", _motorshipTexture);
        _plazmaBurstCannons[0].SetActiveRecursively(false);
        _plazmaBurstCannons[1].SetActiveRecursively(false);
        
        MY_CONTROLLER = GetComponent<CharacterController>();
        MY_ANIMATION = SPACESHIP_BODY.FindChild("Jett").GetComponentInChildren<Animation>();
        
        _lookAtTarget = MY_TRANSFORM.Find("LookAtTarget");
        _myMagnet = GetComponentInChildren<MagnetTrigger>();
        
        _jetEngFlame = SPACESHIP_BODY.FindChild("JetEngFlame").gameObject;
        _jetEngLargeFlame = SPACESHIP_BODY.FindChild("JetEngLargeFlame").gameObject;
        _jetEngLargeFlame.SetActiveRecursively(false);
        
        _demonWings = SPACESHIP_BODY.FindChild("DemonWings").gameObject;
        _demonWingsMaterial = _demonWings.renderer.material;
        _demonWings.SetActiveRecursively(false);
        _demonWingsMaterial.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("237-v6") as Texture2D);
        
        #endregion
        #region Set Weapon & Power Up Textures

        Texture2D _weaponFireBlastTexture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("FireBlast") as Texture2D;
        Texture2D _weaponSuperBlastTexture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("SuperBlastMuzzleFlash") as Texture2D;
        Texture2D _weaponMainWeaponTexture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("MuzzleFlash") as Texture2D;
        Texture2D _weaponPlazmaTexture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Plast_Texture") as Texture2D;

        _jetEngLargeFlame.renderer.material.SetTexture("_MainTex", _weaponFireBlastTexture);
        _jetEngFlame.renderer.material.SetTexture("_MainTex", _weaponFireBlastTexture);
        _demonWings.transform.GetChild(0).renderer.material.SetTexture("_MainTex", _weaponFireBlastTexture);
        SPACESHIP_BODY.FindChild("EngineFlame").renderer.material.SetTexture("_MainTex", _weaponFireBlastTexture);
        SPACESHIP_BODY.FindChild("DemonWingsWeapon_L_MuzzleFlash").renderer.material.SetTexture("_MainTex", _weaponSuperBlastTexture);
        SPACESHIP_BODY.FindChild("DemonWingsWeapon_R_MuzzleFlash").renderer.material.SetTexture("_MainTex", _weaponSuperBlastTexture);
        SPACESHIP_BODY.FindChild("DoubleGiantGunsWeapon_L_MuzzleFlash").renderer.material.SetTexture("_MainTex", _weaponSuperBlastTexture);
        SPACESHIP_BODY.FindChild("DoubleGiantGunsWeapon_R_MuzzleFlash").renderer.material.SetTexture("_MainTex", _weaponSuperBlastTexture);
        SPACESHIP_BODY.FindChild("SuperBlastWeapon_L_MuzzleFlash").renderer.material.SetTexture("_MainTex", _weaponSuperBlastTexture);
        SPACESHIP_BODY.FindChild("SuperBlastWeapon_R_MuzzleFlash").renderer.material.SetTexture("_MainTex", _weaponSuperBlastTexture);
        SPACESHIP_BODY.FindChild("MainWeapon_L_MuzzleFlash").renderer.material.SetTexture("_MainTex", _weaponMainWeaponTexture);
        SPACESHIP_BODY.FindChild("MainWeapon_R_MuzzleFlash").renderer.material.SetTexture("_MainTex", _weaponMainWeaponTexture);
        SPACESHIP_BODY.FindChild("PlazmaBurstGunsWeapon_L_MuzzleFlash").renderer.material.SetTexture("_MainTex", _weaponPlazmaTexture);
        SPACESHIP_BODY.FindChild("PlazmaBurstGunsWeapon_R_MuzzleFlash").renderer.material.SetTexture("_MainTex", _weaponPlazmaTexture);

        #endregion
        #region Sound Setup

        _motorshipAudioSource = audio;
        _jetEngineAudioSource = MY_TRANSFORM.FindChild("JetEngineSFX").audio;
        _collisionAudioSource = MY_TRANSFORM.FindChild("CollisionSFX").audio;

        #endregion
        #region Setup Animation

        // Every clip is set to blend and loop. RideSlow and Jump run at double speed, matching the
        // values the pause handler restores.
        RideAnim = MY_ANIMATION["Ride"];
        RideAnim.blendMode = AnimationBlendMode.Blend;
        RideAnim.wrapMode = WrapMode.Loop;
        
        RideSlowAnim = MY_ANIMATION["RideSlow"];
        RideSlowAnim.blendMode = AnimationBlendMode.Blend;
        RideSlowAnim.wrapMode = WrapMode.Loop;
        RideSlowAnim.speed = 2;
        
        RideLeanRightSlowAnim = MY_ANIMATION["RideLeanRightSlow"];
        RideLeanRightSlowAnim.blendMode = AnimationBlendMode.Blend;
        RideLeanRightSlowAnim.wrapMode = WrapMode.Loop;
        
        RideLeanRightAnim = MY_ANIMATION["RideLeanRight"];
        RideLeanRightAnim.blendMode = AnimationBlendMode.Blend;
        RideLeanRightAnim.wrapMode = WrapMode.Loop;
        
        RideLeanLeftSlowAnim = MY_ANIMATION["RideLeanLeftSlow"];
        RideLeanLeftSlowAnim.blendMode = AnimationBlendMode.Blend;
        RideLeanLeftSlowAnim.wrapMode = WrapMode.Loop;
        
        RideLeanLeftAnim = MY_ANIMATION["RideLeanLeft"];
        RideLeanLeftAnim.blendMode = AnimationBlendMode.Blend;
        RideLeanLeftAnim.wrapMode = WrapMode.Loop;
        
        JumpAnim = MY_ANIMATION["Jump"];
        JumpAnim.blendMode = AnimationBlendMode.Blend;
        JumpAnim.wrapMode = WrapMode.Loop;
        JumpAnim.speed = 2;
        
        RideSuperSpeedAnim = MY_ANIMATION["RideSuperSpeed"];
        RideSuperSpeedAnim.blendMode = AnimationBlendMode.Blend;
        RideSuperSpeedAnim.wrapMode = WrapMode.Loop;

        RideTurnLeftAnim = MY_ANIMATION["RideTurnLeft"];
        RideTurnLeftAnim.blendMode = AnimationBlendMode.Blend;
        RideTurnLeftAnim.wrapMode = WrapMode.Loop;

        RideTurnRightAnim = MY_ANIMATION["RideTurnRight"];
        RideTurnRightAnim.blendMode = AnimationBlendMode.Blend;
        RideTurnRightAnim.wrapMode = WrapMode.Loop;
        
        RideLeanLeftSuperSpeedAnim = MY_ANIMATION["RideLeanLeftSuperSpeed"];
        RideLeanLeftSuperSpeedAnim.blendMode = AnimationBlendMode.Blend;
        RideLeanLeftSuperSpeedAnim.wrapMode = WrapMode.Loop;
        
        RideLeanRightSuperSpeedAnim = MY_ANIMATION["RideLeanRightSuperSpeed"];
        RideLeanRightSuperSpeedAnim.blendMode = AnimationBlendMode.Blend;
        RideLeanRightSuperSpeedAnim.wrapMode = WrapMode.Loop;

        MY_STATUS = PlayerStatus.Ride;
        MY_ANIMATION.CrossFade(RideSlowAnim.name);
        
        #endregion
        #region Initialize Player

        // Engine pulses are prepared before SetPlayer applies the base movement tuning.
        ControlManager.Instance.InitialaizeEnginePuls();
        SetPlayer();

        #endregion
        #region Create Weapon

        CreateMainWeapon();
        CreateSuperBlastWeapon();
        CreateDemonWingsWeapon();
        CreateDoubleGiantGunsWeapon();
        CreatePlazmaBurstGunsWeapon();
        CreateRocketLauncher01Weapon();
        // Every weapon is created up front. Power-ups only switch _currentWeapon or set firing
        // flags.
        _currentWeapon = _mainWeapon;

        #endregion
        #region Create PowerUp Parts

        // The break-part sets are instantiated once, textured like the ship, set up and hidden,
        // ready for a Break call.
        GameObject _deathGunPiece = Instantiate(Resources.Load("_Player/PowerUp_Break_Parts/DeathGun_Break") as GameObject) as GameObject;
        for (int i = 0; i < _deathGunPiece.transform.childCount; i++)
        {
            _deathGunPiece.transform.GetChild(i).renderer.material.SetTexture("_MainTex", _motorshipTexture);
        }
        DeathGun_Break_Parts = _deathGunPiece.GetComponent<PowerUpBreakOrganizer>();
        DeathGun_Break_Parts.Setup();
        _deathGunPiece.SetActiveRecursively(false);
        
        GameObject _plazmaBurstPiece = Instantiate(Resources.Load("_Player/PowerUp_Break_Parts/PlazmaBurst_Break") as GameObject) as GameObject;
        for (int i = 0; i < _plazmaBurstPiece.transform.childCount; i++)
        {
            _plazmaBurstPiece.transform.GetChild(i).renderer.material.SetTexture("_MainTex", _motorshipTexture);
        }
        PlazmaBurst_Break_Parts = _plazmaBurstPiece.GetComponent<PowerUpBreakOrganizer>();
        PlazmaBurst_Break_Parts.Setup();
        _plazmaBurstPiece.SetActiveRecursively(false);

        #endregion
        #region Other Initializations

        SetActiveCameraPort();
        // _stagePieceID is still 0 here, so this call returns at its first check. The
        // straight-stage bounds are applied only on later changes away from stage 0.
        HandleStageDirectionChanged(0);
        STRENGTH = 100f;
        // First speed increase after 5–6 s. After that ChangeVelocityOverTime reschedules itself.
        Invoke("ChangeVelocityOverTime", Random.Range(5f, 6f));

        // A stored 0 means the tutorial has not been confirmed, so ResetPlayer will start it.
        if(PlayerPrefsManager.Instance.GetInt("DisplayJetEngineBarNotification") == 0)
        {
            ShowJetEngineBarNotification = true;
        }

        #endregion
    }
    
    
    /// <summary>
    /// Prepares a new run after InitializePlayer. It reactivates the object, rebuilds the health
    /// bar and clears power-ups, velocities and motion states. It puts the ship at (0,-6,0),
    /// restores straight-stage values and base speeds, and starts the 2 s revive flash.
    /// </summary>
    public void ResetPlayer()
    {
        gameObject.SetActiveRecursively(true);
        _myMagnet.ResetObject();
        
        IS_ALIVE = true;
        ENABLED = true;
        CONTROLABLE_MOVE = true;
        LOCKED_CONTROLABLE_MOVEMENT = false;
        IS_REVIVINING = false;
        IS_GETTING_HURT = false;
        IS_APPLY_GRAVITY = false;
        
        DispalyPlayerHealthBar(false);
        
        foreach(UIButton _pulse in _playerHealthBar)
        {
            _pulse.destroy();
        }
        _playerHealthBar.RemoveRange(0, _playerHealthBar.Count);
        _maxLifePulses = 25;
        // Dot spacing is measured from a temporary engine-dot button and the border width, then
        // chosen by resolution. The first matching branch wins. If none matches, the factors above
        // stay.
        float x = _healthBarBorder.width * 0.00053f;
        UIButton temp = UIButton.create(Gameplay_SheetManager, UIDictionary.Instance._engineDotStr, UIDictionary.Instance._engineDotStr, 0, 0);
        float distance = temp.width * 0.003f;
        temp.destroy();
        if(Screen.width >= 1920 || Screen.height >= 1920)
        {
            x = _healthBarBorder.width * 0.00032f;
            distance = temp.width * 0.0016f;
        }
        else if(Screen.width >= 1280 || Screen.height > 1280)
        {
            x = _healthBarBorder.width * 0.00042f;
            distance = temp.width * 0.0025f;
        }
        else if(Screen.width >= 1024 || Screen.height >= 1024)
        {
            x = _healthBarBorder.width * 0.00053f;
            distance = temp.width * 0.0033f;
        }

        for(int i = 0; i < _maxLifePulses; i++)
        {
            UIButton _pulse = UIButton.create(Gameplay_SheetManager, UIDictionary.Instance._healthDotStr, UIDictionary.Instance._healthDotStr, 0, 0);
            // These dots are parented to the border, so they are positioned relative to it, unlike
            // the dots made in InitializePlayer.
            _pulse.parentUIObject = _healthBarBorder;
            _pulse.positionFromTopLeft(0.23f, x);
            _pulse.highlightedTouchOffsets = new UIEdgeOffsets(30);
            _pulse.disabled = true;
            _playerHealthBar.Add(_pulse);
            x += distance;
        }
                
        DispalyPlayerHealthBar(true);

        
        ControlManager.Instance.ENGINE_PULSES = 0;
        ControlManager.Instance.ShowEnginePlus(false);
        
        CURRENT_F_VELOCITY = 0;
        CURRENT_H_VELOCITY = 0;
        CURRENT_V_VELOCITY = 0;

        superBlastBreakCounter = 0;
        doubleGiantBreakCounter = 0;
        plazmaBurstBreakCounter = 0;
        
        // SetPlayer restores the rotation speed and lean limits that knock-backs raise to 5 and
        // 70.
        SetPlayer();
        
        ResetDefaultWeapon();
        
        SetActiveCameraPort();
        
        moveBack = false;
        changingDirection = false;
        _changingDirectionAfterHit = false;
        outOfrange = false;
        
        MY_TRANSFORM.position = new Vector3(0, -6, 0);
        MY_TRANSFORM.rotation = Quaternion.identity;
        SPACESHIP_BODY.rotation = Quaternion.identity;
        newLeanRotation = Quaternion.identity;
        
        // After a run, this puts the straight-stage bounds back unless the last stage id was
        // already 0.
        HandleStageDirectionChanged(0);
        
        forwardVelocity = 35f;
        upVelocity = 30f;
        downVelocity = 45f;
        // Called directly to put the normal flame back in case a jump left the large one showing.
        CoolDownJetFlame();
        Invoke("ChangeVelocityOverTime", Random.Range(5f, 6f));

        StopReviveEffect();
        StopGettingHurtEffect();
        // The ship starts each run flashing and immune to damage for 2 s.
        ReviveEffect();

        _motorshipAudioSource.loop = true;
        _motorshipAudioSource.Play();

        if(ShowJetEngineBarNotification)
        {
            StartCoroutine("JetEngineBarNotification");
        }
    }
    
    
    /// <summary>
    /// Stops the run. It kills every Job, cancels all pending Invoke calls (velocity, flame and
    /// magnet timers) and deactivates the whole object, which also unsubscribes from pause events.
    /// </summary>
    public void DisablePlayer()
    {
        ENABLED = false;
        CONTROLABLE_MOVE = false;
        moveBack = false;
        changingDirection = false;
        outOfrange = false;

        DispalyPlayerHealthBar(false);

        ControlManager.Instance.DisplayControlUI(false);
        ControlManager.Instance.ShowEnginePlus(false);
        ControlManager.Instance.EnableController(false);
        _myMagnet.ResetObject();
        
        text1.hidden = true;
        if(_demonWingsJob != null)
        {
            _demonWingsJob.kill();
        }

        if(_autoChangeDirectionJob != null)
        {
            _autoChangeDirectionJob.kill();
        }

        if(_changeControllerLeanJob != null)
        {
            _changeControllerLeanJob.kill();
        }

        if(_gettingHurtEffectJob != null)
        {
            _gettingHurtEffectJob.kill();
        }
        if(_revivePlayerEffectJob != null)
        {
            _revivePlayerEffectJob.kill();
        }
        
        // CancelInvoke with no name cancels every Invoke on this component. That is why
        // ResetPlayer starts ChangeVelocityOverTime again.
        CancelInvoke();
        gameObject.SetActiveRecursively(false);
    }
    #endregion

    #region Power Notification
    public bool ShowJetEngineBarNotification { get; set; }
    /// <summary>
    /// First-run tutorial coroutine. It pauses gameplay, points an arrow at the engine bar while
    /// the caption grows, runs a demo jump drain and refill, then shows an OK button. The OK
    /// handler stores the flag so the tutorial is not shown again, removes the UI and unpauses.
    /// </summary>
    IEnumerator JetEngineBarNotification()
    {
        GameplayManager.Instance.MAIN_GAME_STATE = GameplayManager.MainGameState.InitialHelp;
        yield return new WaitForSeconds(0);
        
        GameplayManager.Instance.PauseToPlayAnimation(true);
        GameplayManager.Instance.DisplayDarkUIBackLayer(true);
        // Cleared at once, so a reset during the tutorial does not start it a second time.
        ShowJetEngineBarNotification = false;

        #region Power Notification Label
        
        float fontScale = 1.2f;
        
        if(Screen.width >= 2048 || Screen.height >= 2048)
        {
            fontScale = 2.4f;
        }
        else if(Screen.width > 1280 || Screen.height > 1280)
        {
            fontScale = 1.8f;
        }
        else if(Screen.width > 1024 || Screen.height > 1024)
        {
            fontScale = 1.2f;
        }
        
        UIText _txt = new UIText(TextSheetManager, "prototype", "prototype.png");
        float screenOffset = Screen.width * 0.03f;
        
        UITextInstance JetEngineBarNotificationTxt = _txt.addTextInstance("Engine Power", 0,0, fontScale * 0.3f);
        JetEngineBarNotificationTxt.positionFromTopLeft(0.35f, 0.2f);
        
        UIButton JetEngineBarNotificationArrow = UIButton.create(Gameplay_SheetManager, UIDictionary.Instance._offerArrowStr, UIDictionary.Instance._offerArrowStr, 0, 0);
        JetEngineBarNotificationArrow.positionFromTopLeft(0.27f, 0.3f);
        JetEngineBarNotificationArrow.scale = new Vector3(-1, -1, 1);
        JetEngineBarNotificationArrow.disabled = true;
        
        UITextInstance OkTxt = _txt.addTextInstance("OK", 0,0, fontScale * 0.3f);
        OkTxt.positionFromCenter(0.3f, 0);
        OkTxt.alignMode = UITextAlignMode.Center;
        OkTxt.hidden = true;
        UIButton OKBtn = UIButton.create(Menus_SheetManager, UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0);
        OKBtn.scale = new Vector3(0.7f, 0.9f, 1f);
        OKBtn.positionFromCenter(0.3f ,0);
        OKBtn.highlightedTouchOffsets = new UIEdgeOffsets(30);
        // Confirming returns the game to RunGame, saves 1 so InitializePlayer skips the tutorial
        // next time, destroys every tutorial element and lifts the pause.
        OKBtn.onTouchUpInside += (sender) => 
        { 
            GameplayManager.Instance.MAIN_GAME_STATE = GameplayManager.MainGameState.RunGame;
            PlayerPrefsManager.Instance.SetValue("DisplayJetEngineBarNotification", 1);

            _txt = null;
            JetEngineBarNotificationTxt.destroy();
            JetEngineBarNotificationArrow.destroy();
            OkTxt.destroy();
            OKBtn.destroy();

            GameplayManager.Instance.DisplayDarkUIBackLayer(false);
            GameplayManager.Instance.PauseToPlayAnimation(false); 
        };
        // The OK label grows to 1.1 while pressed and goes back to 1 on release.
        OKBtn.onTouchDown += (UIButton obj) => { 
            GameplayManager.Instance.TouchDownText(OkTxt, 1.1f, fontScale * 0.3f);
        };
        OKBtn.onTouchUp += (UIButton obj) => { 
            GameplayManager.Instance.TouchUpText(OkTxt, 1f, fontScale * 0.3f);
        };
        OKBtn.hidden = true;
        #endregion
        
        yield return new WaitForSeconds(.1f);
        Vector3 fromVec = new Vector3(JetEngineBarNotificationArrow.position.x + screenOffset, JetEngineBarNotificationArrow.position.y - screenOffset, 0);
        // The arrow bounces in from a point offset by 3% of the screen width, to the right and up.
        JetEngineBarNotificationArrow.@from(2, UIAnimationProperty.Position, fromVec, Easing.Bounce.easeIn);

        _healthBarBorder.hidden = false;
        ControlManager.Instance.ShowEnginePlus(true);

        JetEngineBarNotificationTxt.text += "\n___________________";
        
        yield return new WaitForSeconds(2);
        fromVec = JetEngineBarNotificationArrow.position;
        JetEngineBarNotificationArrow.positionFromTopLeft(0.26f, 0.2f);
        JetEngineBarNotificationArrow.@from(1, UIAnimationProperty.Position, fromVec, Easing.Linear.easeOut);

        JetEngineBarNotificationTxt.text += "\n\nThe more power the higher the jump will be.";
        
        ControlManager.Instance.StartCoroutine("UseEnginePuls");
        
        yield return new WaitForSeconds(2);
        JetEngineBarNotificationTxt.text += "\n\nThe engine recharges itself immediately after\neach jump.";
        fromVec = JetEngineBarNotificationArrow.position;
        JetEngineBarNotificationArrow.positionFromTopLeft(0.26f, 0.35f);
        JetEngineBarNotificationArrow.@from(0.5f, UIAnimationProperty.Position, fromVec, Easing.Linear.easeOut);
        
        int count = 0;
        // Fills the engine bar with 14 charges of one pulse, one per frame, so the refill is
        // visible.
        while(count < 14)
        {
            count ++;
            ControlManager.Instance.ChargeEnginePuls(1f);
            yield return new WaitForSeconds(0);
        }
        
        yield return new WaitForSeconds(2);
        OkTxt.hidden = false;
        OKBtn.hidden = false;
    }
    #endregion
    
    /// <summary>
    /// Base tuning, applied on initialization and on every reset. Knock-backs temporarily raise
    /// rotation speed and lean, and this restores 2 and 30.
    /// </summary>
    void SetPlayer()
    {
        ENGINE_FORCE_HORIZONTAL = 2.5f;
        ENGINE_FORCE_VERTICAL = 5f;
        SPACESHIP_BODY_ROTATION_SPEED = 2f;
        MAX_X_LEAN_ANGLE = 30;
        MAX_Z_LEAN_ANGLE = 30;
        SetupVelocityBoundsPort3D(15f, 0f);
    }

    #region Weapon & Power Ups

    /// <summary>
    /// Each Create method finds its weapon under a named child and sets category, ID, fire rate,
    /// bullet speed and impact. It then puts the additive particle shader and a texture on the
    /// bullet prefab's first child before SetupBulletRecycler is called.
    /// </summary>
    void CreateMainWeapon()
    {
        _mainWeapon = MY_TRANSFORM.FindChild("MainWeapon").GetComponent<Weapon>();
        _mainWeapon.WEAPON_CATEGORY = Weapon.WeaponCategory.Main;
        _mainWeapon.WEAPON_ID = "w1";

        _mainWeapon.FIRE_RATE = 0.13f;
        _mainWeapon.BULLET_SPEED = 100;
        _mainWeapon.IMPACT = 20;

        Texture2D _mainWeaponTexture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Plast_Texture") as Texture2D;
        GameObject go = Resources.Load("_Weapons/PlayerLaser") as GameObject;
        go.transform.GetChild(0).renderer.material.shader = Shader.Find("Mobile/Particles/Additive");
        go.transform.GetChild(0).renderer.material.SetTexture("_MainTex", _mainWeaponTexture);
        _mainWeapon.BULLET_PREFAB = go;

        _mainWeapon.SetupBulletRecycler();
    }

    void CreateSuperBlastWeapon()
    {
        _superBlastWeapon = MY_TRANSFORM.FindChild("SuperBlastWeapon").GetComponent<Weapon>();
        _superBlastWeapon.WEAPON_CATEGORY = Weapon.WeaponCategory.Secondary;
        _superBlastWeapon.WEAPON_ID = "w2";

        _superBlastWeapon.FIRE_RATE = 0.11f;
        _superBlastWeapon.BULLET_SPEED = 110;
        _superBlastWeapon.IMPACT = 40;
        
        Texture2D _superBlastTexture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("SuperBlast") as Texture2D;
        GameObject go = Resources.Load("_Weapons/SuperBlast") as GameObject;
        go.transform.GetChild(0).renderer.material.shader = Shader.Find("Mobile/Particles/Additive");
        go.transform.GetChild(0).renderer.material.SetTexture("_MainTex", _superBlastTexture);
        _superBlastWeapon.BULLET_PREFAB = go;
        
        _superBlastWeapon.SetupBulletRecycler();
    }

    void CreateDemonWingsWeapon()
    {
        _demonWingsWeapon = MY_TRANSFORM.FindChild("DemonWingsWeapon").GetComponent<Weapon>();
        _demonWingsWeapon.WEAPON_CATEGORY = Weapon.WeaponCategory.Secondary;
        _demonWingsWeapon.WEAPON_ID = "w3";

        _demonWingsWeapon.FIRE_RATE = 0.13f;
        _demonWingsWeapon.BULLET_SPEED = 100;
        _demonWingsWeapon.IMPACT = 200;
        
        Texture2D _demonWingsTexture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("FireBlast") as Texture2D;
        GameObject go = Resources.Load("_Weapons/DemonWingsBlast") as GameObject;
        go.transform.GetChild(0).renderer.material.shader = Shader.Find("Mobile/Particles/Additive");
        go.transform.GetChild(0).renderer.material.SetTexture("_MainTex", _demonWingsTexture);
        _demonWingsWeapon.BULLET_PREFAB = go;
        
        _demonWingsWeapon.SetupBulletRecycler();
    }

    void CreateDoubleGiantGunsWeapon()
    {
        _doubleGiantGunsWeapon = MY_TRANSFORM.FindChild("DoubleGiantGunsWeapon").GetComponent<Weapon>();
        _doubleGiantGunsWeapon.WEAPON_CATEGORY = Weapon.WeaponCategory.Secondary;
        _doubleGiantGunsWeapon.WEAPON_ID = "w4";

        _doubleGiantGunsWeapon.FIRE_RATE = 0.15f;
        _doubleGiantGunsWeapon.BULLET_SPEED = 100;
        _doubleGiantGunsWeapon.IMPACT = 80;
        
        Texture2D _deathGunTexture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("FireBlast") as Texture2D;
        GameObject go = Resources.Load("_Weapons/GiantGunBlast") as GameObject;
        go.transform.GetChild(0).renderer.material.shader = Shader.Find("Mobile/Particles/Additive");
        go.transform.GetChild(0).renderer.material.SetTexture("_MainTex", _deathGunTexture);
        _doubleGiantGunsWeapon.BULLET_PREFAB = go;
        
        _doubleGiantGunsWeapon.SetupBulletRecycler();
    }

    void CreatePlazmaBurstGunsWeapon()
    {
        _plazmaBurstGunsWeapon = MY_TRANSFORM.FindChild("PlazmaBurstGunsWeapon").GetComponent<Weapon>();
        _plazmaBurstGunsWeapon.WEAPON_CATEGORY = Weapon.WeaponCategory.Secondary;
        _plazmaBurstGunsWeapon.WEAPON_ID = "w5";

        _plazmaBurstGunsWeapon.FIRE_RATE = 0.14f;
        _plazmaBurstGunsWeapon.BULLET_SPEED = 120;
        _plazmaBurstGunsWeapon.IMPACT = 150;
        
        Texture2D _plazmaBurstTexture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("PlazmaBurst") as Texture2D;
        GameObject go = Resources.Load("_Weapons/PlazmaBurst") as GameObject;
        go.transform.GetChild(0).renderer.material.shader = Shader.Find("Mobile/Particles/Additive");
        go.transform.GetChild(0).renderer.material.SetTexture("_MainTex", _plazmaBurstTexture);
        _plazmaBurstGunsWeapon.BULLET_PREFAB = go;
        
        _plazmaBurstGunsWeapon.SetupBulletRecycler();
    }

    /// <summary>
    /// The only weapon with a starting AMOUNT and a rotation speed. Its ID "w11" is the one
    /// WeaponOutOfAmmo reacts to.
    /// </summary>
    void CreateRocketLauncher01Weapon()
    {
        _rocketLauncher01Weapon = MY_TRANSFORM.FindChild("Rocket01Weapon").GetComponent<Weapon>();
        _rocketLauncher01Weapon.WEAPON_CATEGORY = Weapon.WeaponCategory.Secondary;
        _rocketLauncher01Weapon.WEAPON_ID = "w11";

        _rocketLauncher01Weapon.AMOUNT = 20;
        _rocketLauncher01Weapon.FIRE_RATE = 0.5f;
        _rocketLauncher01Weapon.BULLET_SPEED = 25;
        _rocketLauncher01Weapon.BULLET_ROTATION_SPEED = 5;
        _rocketLauncher01Weapon.IMPACT = 1000;
        
        Texture2D _rocketLauncher01Texture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Player_Fighter") as Texture2D;
        GameObject go = Resources.Load("_Weapons/Rocket01") as GameObject;
        go.transform.GetChild(0).renderer.material.shader = Shader.Find("Mobile/Particles/Additive");
        go.transform.GetChild(0).renderer.material.SetTexture("_MainTex", _rocketLauncher01Texture);
        _rocketLauncher01Weapon.BULLET_PREFAB = go;
        
        _rocketLauncher01Weapon.SetupBulletRecycler();
    }
    
    /// <summary>
    /// Each Deactivate call plays its break sound. The power-up sound loop is stopped afterwards,
    /// and the main weapon becomes current.
    /// </summary>
    void ResetDefaultWeapon()
    {
        DeactivateSuperBlastPowerUp();
        DeactivateDoubleGiantGunsPowerUp();
        DeactivatePlazmaBurstGunsPowerUp();
        DeactivateDemonWings();
        DeactivateRocketLauncher01PowerUp();

        SFXBGMManager.Instance.StopPowerUpSFX();
        _currentWeapon = _mainWeapon;
    }

    /// <summary>
    /// The current weapon always fires. Giant guns take precedence over plasma guns, and the rocket
    /// launcher fires independently of both. While invincible, all these flags are cleared, so only
    /// the wings weapon fires.
    /// </summary>
    public void MainWeaponFire()
    {
        _currentWeapon.LaunchDoubleGun();
        
        if(IS_DOUBLE_GIANT_GUNS)
        {
            _doubleGiantGunsWeapon.LaunchDoubleGun();
        }
        else if(IS_PLAZMA_BURST_GUNS)
        {
            _plazmaBurstGunsWeapon.LaunchDoubleGun();
        }

        if(IS_ROCKET_LAUNCHER_01)
        {
            _rocketLauncher01Weapon.LaunchRocket01();
        }
    }

    /// <summary>
    /// Only the rocket launcher ID is handled. Any other ID is ignored.
    /// </summary>
    public void WeaponOutOfAmmo(string id)
    {
        switch(id)
        {
        case "w11":
            DeactivateRocketLauncher01PowerUp();
            break;
        }
    }
    
    #region Magnet

    public void MagnetPowerUp()
    {
        SFXBGMManager.Instance.PlayPickupPowerUpSFX(0);
        // Cancelling first makes a second pickup restart the full 10 s instead of stacking another
        // timer.
        CancelInvoke("TurnOffMagnet");
        
        _myMagnet.ActivateMagnet(true);
        
        Invoke ("TurnOffMagnet", 10f);
    }

    /// <summary>
    /// Follows the same pause-extension pattern as CoolDownJetFlame: it reschedules once by the
    /// added delay, then turns the magnet off.
    /// </summary>
    void TurnOffMagnet()
    {
        if(_delayedTime_TurnOffMagnet > 0)
        {
            Invoke("TurnOffMagnet", _delayedTime_TurnOffMagnet);
            _delayedTime_TurnOffMagnet = 0;
            return;
        }

        _myMagnet.ActivateMagnet (false);
    }
    
    #endregion
    #region Super Blast

    public bool IS_SUPER_BLAST { get; set; }

    public void PaidSuperBlastPowerUp()
    {
        SuperBlastPowerUp(3);
    }

    /// <summary>
    /// credit is how many solid collisions the power-up lets through before one removes it. The
    /// credit is added even while invincible. In that case the power-up is only parked in
    /// wasSuperBlast, and the wings weapon stays current.
    /// </summary>
    public void SuperBlastPowerUp(int credit)
    {
        IS_SUPER_BLAST = !IS_INVINCIBLE;
        superBlastBreakCounter += credit;

        if(IS_INVINCIBLE)
        {
            wasSuperBlast = true;
            return;
        }

        SFXBGMManager.Instance.PlayPickupPowerUpSFX(1);
        
        _currentWeapon = _superBlastWeapon;
    }

    void DeactivateSuperBlastPowerUp()
    {
        SFXBGMManager.Instance.PlayBreakPowerUpSFX(1);
        
        _currentWeapon = _mainWeapon;

        IS_SUPER_BLAST = false;
        wasSuperBlast = false;
    }
    
    #endregion
    #region Double Giant Guns

    public bool IS_DOUBLE_GIANT_GUNS { get; set; }

    public void PaidDoubleGiantGunsPowerUp()
    {
        DoubleGiantGunsPowerUp(3);
    }

    /// <summary>
    /// While invincible, the power-up is only parked and no credit is added. Active plasma guns
    /// block it entirely. When it is already active, only the credit grows.
    /// </summary>
    public void DoubleGiantGunsPowerUp(int credit)
    {
        if(IS_INVINCIBLE)
        {
            wasDoubleGiantGuns = true;
            return;
        }
        if(IS_PLAZMA_BURST_GUNS)
        {
            return;
        }
        
        doubleGiantBreakCounter += credit;
        
        if(IS_DOUBLE_GIANT_GUNS)
        {
            return;
        }
        SFXBGMManager.Instance.PlayPickupPowerUpSFX(2);
        
        IS_DOUBLE_GIANT_GUNS = true;
        // The body, regular cannons and rocket launcher share the giant-gun material while the
        // power-up lasts.
        SPACESHIP_BODY.renderer.material = _giantGunMaterial;
        _cannons[0].renderer.material = _giantGunMaterial;
        _cannons[1].renderer.material = _giantGunMaterial;
        _rocketLauncherGO.renderer.material = _giantGunMaterial;
        _rocketLauncherBaseGO.renderer.material = _giantGunMaterial;
        
        _giantCannons[0].SetActiveRecursively(true);
        _giantCannons[1].SetActiveRecursively(true);
    }
    
    /// <summary>
    /// Restores the plain ship material on all five parts, whatever other power-up is active, and
    /// clears both the live and the parked flag.
    /// </summary>
    void DeactivateDoubleGiantGunsPowerUp()
    {
        SFXBGMManager.Instance.PlayBreakPowerUpSFX(2);
        
        SPACESHIP_BODY.renderer.material = _motorshipMaterial;
        _cannons[0].renderer.material = _motorshipMaterial;
        _cannons[1].renderer.material = _motorshipMaterial;
        _rocketLauncherGO.renderer.material = _motorshipMaterial;
        _rocketLauncherBaseGO.renderer.material = _motorshipMaterial;
        
        _giantCannons[0].SetActiveRecursively(false);
        _giantCannons[1].SetActiveRecursively(false);

        IS_DOUBLE_GIANT_GUNS = false;
        wasDoubleGiantGuns = false;
    }
    
    #endregion
    #region Demon Wings

    public bool IS_INVINCIBLE { get; set; }

    /// <summary>
    /// Timed invincibility. Each active power-up is parked in its was* flag and its parts are
    /// hidden, and a countdown job ends it. A new pickup kills the running countdown, so the timer
    /// restarts rather than adding up.
    /// </summary>
    public void DemonWingsPowerUp(int timer)
    {
        if(IS_SUPER_BLAST)
        {
            IS_SUPER_BLAST = false;
            wasSuperBlast = true;
        }
        if(IS_DOUBLE_GIANT_GUNS)
        {
            IS_DOUBLE_GIANT_GUNS = false;
            wasDoubleGiantGuns = true;

            _giantCannons[0].SetActiveRecursively(false);
            _giantCannons[1].SetActiveRecursively(false);
        }
        if(IS_PLAZMA_BURST_GUNS)
        {
            IS_PLAZMA_BURST_GUNS = false;
            wasPlazmaBurstGuns = true;

            _plazmaBurstCannons[0].SetActiveRecursively(false);
            _plazmaBurstCannons[1].SetActiveRecursively(false);
        }
        if(IS_ROCKET_LAUNCHER_01)
        {
            IS_ROCKET_LAUNCHER_01 = false;
            wasRocketLauncher01 = true;
            
            _rocketLauncherGO.SetActiveRecursively(false);
            _rocketLauncherBaseGO.SetActiveRecursively(false);
        }
        SFXBGMManager.Instance.PlayPickupPowerUpSFX(3);
        
        if(_demonWingsJob != null)
        {
            _demonWingsJob.kill();
        }

        _demonWings.SetActiveRecursively(true);

        SPACESHIP_BODY.renderer.material = _demonWingsMaterial;
        _cannons[0].renderer.material = _demonWingsMaterial;
        _cannons[1].renderer.material = _demonWingsMaterial;
        _rocketLauncherGO.renderer.material = _demonWingsMaterial;
        _rocketLauncherBaseGO.renderer.material = _demonWingsMaterial;
        
        _currentWeapon = _demonWingsWeapon;
        // Forces near-top speed. On a straight stage at base speed the maximum is 70, so the
        // minimum becomes 65.
        MIN_FORWARD_VELOCITY = MAX_FORWARD_VELOCITY - 5;
        
        // When already invincible, the saved damping is restored before it is saved again, so the
        // boost does not compound. A damping of 2 becomes 3.8 on every pickup, not 7.22 on the
        // second.
        if(IS_INVINCIBLE)
        {
            heightDamping = tempHeightDamping;
        }
        tempHeightDamping = heightDamping;
        heightDamping *= 1.9f;

        IS_INVINCIBLE = true;

        text1.hidden = false;
        _demonWingsJob = Job.make(DemonWingsCoroutineTimer(timer), true);
        _demonWingsJob.jobComplete += (bool wasKilled) => { };

        MY_ANIMATION.CrossFade(RideSuperSpeedAnim.name);
    }

    public void DemonWingsPowerUpLast15Sec()
    {
        DemonWingsPowerUp(15);
    }

    public void DemonWingsPowerUpLast20Sec()
    {
        DemonWingsPowerUp(20);
    }
    
    /// <summary>
    /// Shows the remaining whole seconds, in green above 5 and red from 5 down to 1. For example,
    /// 15 shows 15 to 1 over 15 s before DeactivateDemonWings runs.
    /// </summary>
    IEnumerator DemonWingsCoroutineTimer(int timer)
    {
        while (timer > 0)
        {
            text1.text = timer + string.Empty;
            if(timer > 5)
            {
                text1.color = Color.green;
            }
            else
            {
                text1.color = Color.red;
            }
            timer--;
            yield return new WaitForSeconds(1);
        }
        DeactivateDemonWings();
    }

    /// <summary>
    /// Ends invincibility. Parts and materials are restored, and the minimum speed goes back to the
    /// current stage's base. The parked power-ups are then re-applied with zero extra credit, so
    /// their counters carry over.
    /// </summary>
    void DeactivateDemonWings()
    {
        SFXBGMManager.Instance.PlayBreakPowerUpSFX(3);

        if(_demonWingsJob != null)
        {
            _demonWingsJob.kill();
        }
        text1.text = string.Empty;
        text1.hidden = true;
        _demonWings.SetActiveRecursively(false);

        SPACESHIP_BODY.renderer.material = _motorshipMaterial;
        _cannons[0].renderer.material = _motorshipMaterial;
        _cannons[1].renderer.material = _motorshipMaterial;
        _rocketLauncherGO.renderer.material = _motorshipMaterial;
        _rocketLauncherBaseGO.renderer.material = _motorshipMaterial;
        
        switch(_currentStageDir)
        {
        case StageDirection.Straightforward:
            MIN_FORWARD_VELOCITY = forwardVelocity;
            break;
        case StageDirection.DownStair:
            MIN_FORWARD_VELOCITY = downVelocity;
            break;
        case StageDirection.UpStair:
            MIN_FORWARD_VELOCITY = upVelocity;
            break;
        }
        
        // Damping is restored only if invincible. When ResetDefaultWeapon calls this outside
        // invincibility, heightDamping is left alone.
        if(IS_INVINCIBLE)
        {
            heightDamping = tempHeightDamping;
        }
        IS_INVINCIBLE = false;
        _currentWeapon = _mainWeapon;
        
        // Re-applied after IS_INVINCIBLE is cleared, so each power-up call takes its normal path,
        // and super blast makes its weapon current again.
        if(wasSuperBlast)
        {
            SuperBlastPowerUp(0);
        }
        if(wasDoubleGiantGuns)
        {
            DoubleGiantGunsPowerUp(0);
        }
        if(wasPlazmaBurstGuns)
        {
            PlazmaBurstGunsPowerUp(0);
        }
        if(wasRocketLauncher01)
        {
            RocketLauncher01PowerUp(0);
        }

        MY_STATUS = PlayerStatus.Ride;
        MY_ANIMATION.CrossFade(RideAnim.name);
    }
    
    
    #endregion
    #region PlazmaBurstGunsPowerUp

    public bool IS_PLAZMA_BURST_GUNS { get; set; }

    public void PaidPlazmaBurstGunsPowerUp()
    {
        PlazmaBurstGunsPowerUp(4);
    }

    /// <summary>
    /// Plasma guns replace active giant guns, while giant guns refuse to replace plasma guns. While
    /// invincible, the power-up is only parked and no credit is added.
    /// </summary>
    public void PlazmaBurstGunsPowerUp(int credit)
    {
        if(IS_INVINCIBLE)
        {
            wasPlazmaBurstGuns = true;
            return;
        }

        plazmaBurstBreakCounter += credit;
        
        if(IS_PLAZMA_BURST_GUNS)
        {
            return;
        }
        if(IS_DOUBLE_GIANT_GUNS)
        {
            DeactivateDoubleGiantGunsPowerUp();
        }
        SFXBGMManager.Instance.PlayPickupPowerUpSFX(4);
        
        IS_PLAZMA_BURST_GUNS = true;
        SPACESHIP_BODY.renderer.material = _plazmaBurstMaterial;
        _cannons[0].renderer.material = _plazmaBurstMaterial;
        _cannons[1].renderer.material = _plazmaBurstMaterial;
        _rocketLauncherGO.renderer.material = _plazmaBurstMaterial;
        _rocketLauncherBaseGO.renderer.material = _plazmaBurstMaterial;
        
        _plazmaBurstCannons[0].SetActiveRecursively(true);
        _plazmaBurstCannons[1].SetActiveRecursively(true);
    }
    
    void DeactivatePlazmaBurstGunsPowerUp()
    {
        SFXBGMManager.Instance.PlayBreakPowerUpSFX(4);
        
        SPACESHIP_BODY.renderer.material = _motorshipMaterial;
        _cannons[0].renderer.material = _motorshipMaterial;
        _cannons[1].renderer.material = _motorshipMaterial;
        _rocketLauncherGO.renderer.material = _motorshipMaterial;
        _rocketLauncherBaseGO.renderer.material = _motorshipMaterial;
        
        _plazmaBurstCannons[0].SetActiveRecursively(false);
        _plazmaBurstCannons[1].SetActiveRecursively(false);

        IS_PLAZMA_BURST_GUNS = false;
        wasPlazmaBurstGuns = false;
    }

    #endregion
    #region RocketLauncher01PowerUp

    public bool IS_ROCKET_LAUNCHER_01 { get; set; }

    public void RocketLauncher01PowerUp10()
    {
        RocketLauncher01PowerUp(10);
    }

    public void RocketLauncher01PowerUp20()
    {
        RocketLauncher01PowerUp(20);
    }

    /// <summary>
    /// The ammo is added even while invincible, where the launcher is only parked. Later pickups
    /// keep adding to what is left.
    /// </summary>
    public void RocketLauncher01PowerUp(int amount)
    {
        IS_ROCKET_LAUNCHER_01 = !IS_INVINCIBLE;
        _rocketLauncher01Weapon.AMOUNT += amount;

        if(IS_INVINCIBLE)
        {
            wasRocketLauncher01 = true;
            return;
        }
        SFXBGMManager.Instance.PlayPickupPowerUpSFX(5);

        _rocketLauncherGO.SetActiveRecursively(true);
        _rocketLauncherBaseGO.SetActiveRecursively(true);
    }
    
    /// <summary>
    /// Hides the launcher without a sound and without touching AMOUNT.
    /// </summary>
    void DeactivateRocketLauncher01PowerUp()
    {
        IS_ROCKET_LAUNCHER_01 = false;
        wasRocketLauncher01 = false;
        
        _rocketLauncherGO.SetActiveRecursively(false);
        _rocketLauncherBaseGO.SetActiveRecursively(false);
    }

    #endregion
    
    #endregion

    #region Health

    /// <summary>
    /// Each damage point costs two dots. At 25 dots, damage 3 removes 6 and leaves 19. If the dots
    /// left do not exceed twice the damage (for example 4 dots and damage 2), the player dies
    /// instead. Damage 0 only plays the hurt flash.
    /// </summary>
    public void AdjustPlayerHealth(int val)
    {
        int _lifeCount = val * 2;

        if(_maxLifePulses > _lifeCount)
        {
            GettingHurtEffect();

            _maxLifePulses -= _lifeCount;
            DispalyPlayerHealthBar(false);
            for (int i = 0; i < _lifeCount; i++)
            {
                // Dots are destroyed from the end of the list, so the bar shrinks from the right.
                _playerHealthBar[_playerHealthBar.Count-1].destroy();
                _playerHealthBar.RemoveAt(_playerHealthBar.Count-1);
            }
            DispalyPlayerHealthBar(true);
        }
        else
        {
            PlayerIsDead();
        }
    }

    /// <summary>
    /// Hides or shows the border and every remaining dot together.
    /// </summary>
    public void DispalyPlayerHealthBar(bool val)
    {
        _healthBarBorder.hidden = !val;
        
        foreach(UIButton _pulse in _playerHealthBar)
        {
            _pulse.hidden = !val;
        }
    }
    
    #endregion
    
    /// <summary>
    /// Death with a ragdoll. Other managers are told, the player is detached if locked and then
    /// disabled, a textured ragdoll is spawned for 1 s, and an explosion is picked by power-up
    /// (giant guns, then plasma, then invincible, then normal). The ship is moved 1000 units behind
    /// itself before GameplayManager takes over.
    /// </summary>
    public void PlayerIsDead()
    {
        IS_ALIVE = false;
        SFXBGMManager.Instance.PlayPlayerDieSFX();

        DemonManager.Instance.PlayerIsDead();
        ShopManager.Instance.PlayerIsDead();

        if(LOCKED_CONTROLABLE_MOVEMENT)
        {
            BroadcastMessage("DetachPlayer", SendMessageOptions.DontRequireReceiver);
        }
        DisablePlayer();
        
        GameObject r = Instantiate(Ragdoll, MY_TRANSFORM.position, MY_TRANSFORM.rotation) as GameObject;
        Transform membersTransform = r.transform;
        
        // The ragdoll pieces get the ship's current main texture so they look like the ship.
        Texture2D _playerTexture = (Texture2D)_motorshipMaterial.GetTexture("_MainTex");
        for (int i = 0; i < membersTransform.childCount; i++)
        {
            membersTransform.GetChild(i).renderer.material.SetTexture("_MainTex", _playerTexture);
        }
        Destroy(r, 1.0f);
        
        if(IS_DOUBLE_GIANT_GUNS)
        {
            Instantiate(RagdollExplosion_DeathGun, MY_TRANSFORM.position, MY_TRANSFORM.rotation);
        }
        else if(IS_PLAZMA_BURST_GUNS)
        {
            Instantiate(RagdollExplosion_PlazmaBurst, MY_TRANSFORM.position, MY_TRANSFORM.rotation);
        }
        else if(IS_INVINCIBLE)
        {
            Instantiate(RagdollExplosion_DemonWings, MY_TRANSFORM.position, MY_TRANSFORM.rotation);
        }
        else
        {
            Instantiate(RagdollExplosion_Normal, MY_TRANSFORM.position, MY_TRANSFORM.rotation);
        }
        
        MY_TRANSFORM.position = MY_TRANSFORM.position - MY_TRANSFORM.forward * 1000;
        
        GameplayManager.Instance.StartCoroutine("PlayerIsDead");
    }

    bool IS_APPLY_GRAVITY { get; set; }

    /// <summary>
    /// Must be started as a coroutine. It lets gravity run through FixedUpdate, stops the camera
    /// after 0.1 s so it watches the drop, and after 3 s does the same bookkeeping as PlayerIsDead
    /// without a ragdoll or explosion.
    /// </summary>
    public IEnumerator PlayerIsFalling()
    {
        SFXBGMManager.Instance.PlayPlayerFallingSFX();

        ControlManager.Instance.EnableController(false);
        IS_APPLY_GRAVITY = true;
        yield return new WaitForSeconds(0.1f);
        CAMERA_FOLLOW = false;
        yield return new WaitForSeconds(3f);
        IS_ALIVE = false;
        DemonManager.Instance.PlayerIsDead();
        ShopManager.Instance.PlayerIsDead();
        if(LOCKED_CONTROLABLE_MOVEMENT)
        {
            BroadcastMessage("DetachPlayer", SendMessageOptions.DontRequireReceiver);
        }
        DisablePlayer();
        
        GameplayManager.Instance.StartCoroutine("PlayerIsDead");
        IS_APPLY_GRAVITY = false;
    }

    /// <summary>
    /// Plain damage with no knock-back and no effect on power-ups. It is ignored while dead,
    /// reviving or invincible.
    /// </summary>
    public void HitBYBullet(int damage)
    {
        if(!IS_ALIVE || IS_REVIVINING || IS_INVINCIBLE) { return; }
        
        AdjustPlayerHealth(damage);
        SFXBGMManager.Instance.PlayPlayerNegativeSFX("EnemyLaser");
    }

    /// <summary>
    /// Any of plasma, giant guns or super blast absorbs the hit whatever its counter, in that
    /// priority. Without them, a hit during a turn or within 5 s of the last knock-back only deals
    /// damage. Otherwise it starts a new knock-back and a new cooldown window.
    /// </summary>
    public void ToughHit(int damage)
    {
        if(IS_REVIVINING) { return; }
        if(IS_INVINCIBLE) { return; }
        
        if(IS_PLAZMA_BURST_GUNS)
        {
            DeactivatePlazmaBurstGunsPowerUp();
            PlazmaBurst_Break_Parts.Break(MY_TRANSFORM);
            return;
        }
        else if(IS_DOUBLE_GIANT_GUNS)
        {
            DeactivateDoubleGiantGunsPowerUp();
            DeathGun_Break_Parts.Break(MY_TRANSFORM);
            return;
        }
        else if(IS_SUPER_BLAST)
        {
            DeactivateSuperBlastPowerUp();
            return;
        }
        
        SFXBGMManager.Instance.PlayPlayerNegativeSFX("Solide");
        
        if(changingDirection || Time.time < lastMoveBackTime + moveBackRate)
        {
            AdjustPlayerHealth(damage);
            return;
        }

        CONTROLABLE_MOVE = false;
        CURRENT_F_VELOCITY = 0;
        collisionForce = -100f;
        AdjustPlayerHealth(damage);
        SPACESHIP_BODY_ROTATION_SPEED = 5f;
        MAX_X_LEAN_ANGLE = 70;
        moveBack = true;
        lastMoveBackTime = Time.time;
    }

    /// <summary>
    /// A hit within the 5 s knock-back window on a Wall or DoorWall first repositions and revives
    /// the ship, and the revive check below then drops it. Otherwise the power-up counters decide:
    /// a counter at 0 removes its power-up and absorbs the hit, while a positive one is decremented
    /// and the hit continues.
    /// </summary>
    public void CollidedWithSolide(int damage, ObstacleCollision obstacle)
    {
        _collisionAudioSource.PlayOneShot(_collisionAudioSource.clip);

        if(Time.time < lastMoveBackTime + moveBackRate)
        {
            ReviveAfterCollideWithWall(obstacle);
        }

        if(IS_REVIVINING) 
        { 
            if(obstacle.tag == "Wall" || obstacle.tag == "DoorWall")
            {
                return; 
            }
        } 

        // While invincible, walls still cause a zero-damage knock-back. Every other obstacle is
        // ignored.
        if(IS_INVINCIBLE)
        {
            if(obstacle.tag == "Wall" || obstacle.tag == "DoorWall")
            {
                DoSolideImpact(0);
            }
            return;
        }

        if(IS_PLAZMA_BURST_GUNS && plazmaBurstBreakCounter == 0)
        {
            DeactivatePlazmaBurstGunsPowerUp();
            PlazmaBurst_Break_Parts.Break(MY_TRANSFORM);
            return;
        }
        else if(IS_PLAZMA_BURST_GUNS)
        {
            plazmaBurstBreakCounter --;
        }
        if(IS_DOUBLE_GIANT_GUNS && doubleGiantBreakCounter == 0)
        {
            DeactivateDoubleGiantGunsPowerUp();
            DeathGun_Break_Parts.Break(MY_TRANSFORM);
            return;
        }
        else if(IS_DOUBLE_GIANT_GUNS)
        {
            doubleGiantBreakCounter --;
        }
        if(IS_SUPER_BLAST && superBlastBreakCounter == 0)
        {
            DeactivateSuperBlastPowerUp();
            return;
        }
        else if(IS_SUPER_BLAST)
        {
            superBlastBreakCounter --;
        }
        
        SFXBGMManager.Instance.PlayPlayerNegativeSFX("Solide");
        
        // A repeated hit within the window turns off collisions between layers 14 and 16 and deals
        // half damage, truncated to an int, so damage 5 becomes 2. DoSolideImpact turns those
        // collisions back on.
        if(changingDirection || Time.time < lastMoveBackTime + moveBackRate)
        {
            Physics.IgnoreLayerCollision (14, 16, true);
            AdjustPlayerHealth((int)(damage * 0.5f));
            CameraManager.Instance.ShakeCamera(0.5f);
            return;
        }

        DoSolideImpact(damage);
    }

    /// <summary>
    /// The standard knock-back: control off, speed zeroed, collisionForce -100 for a 15-step slide
    /// in FixedUpdate, and raised rotation and lean limits. It also starts the 5 s window that
    /// softens the next hits.
    /// </summary>
    void DoSolideImpact(int damage)
    {
        Physics.IgnoreLayerCollision (14, 16, false);
        
        CONTROLABLE_MOVE = false;
        CURRENT_F_VELOCITY = 0;
        collisionForce = -100f;
        AdjustPlayerHealth(damage);
        SPACESHIP_BODY_ROTATION_SPEED = 5f;
        MAX_X_LEAN_ANGLE = 70;
        moveBack = true;
        lastMoveBackTime = Time.time;
        CameraManager.Instance.ShakeCamera(0.5f);
    }

    /// <summary>
    /// Puts the ship next to the wall's root object and starts the revive flash. A Wall puts it 5
    /// along the root's down axis. A DoorWall also moves it 4 back along the root's forward. A
    /// DoorWall whose root is not tagged DoorCorridor gets a plain zero-damage knock-back instead.
    /// </summary>
    void ReviveAfterCollideWithWall(ObstacleCollision obstacle)
    {
        if(LOCKED_CONTROLABLE_MOVEMENT)
        {
            BroadcastMessage("DetachPlayer", SendMessageOptions.DontRequireReceiver);
        }
        
        int z = 0, y = 0, x = 0;
        
        if(obstacle.tag == "Wall")
        {
            z = -5; y = 0;
        }
        else if(obstacle.tag == "DoorWall")
        {
            z = -5; y = -4;
        }
        else 
        {
            return;
        }

        Transform t = obstacle.transform.root;
        if(obstacle.tag == "DoorWall" && t.tag != "DoorCorridor")
        {
            DoSolideImpact(0);
            return;
        }
        
        // For a Wall whose root sits at (0,0,100) with no rotation, the ship lands at (0,-5,100).
        // A DoorWall gives (0,-5,96).
        MY_TRANSFORM.position = t.position + t.up * z + t.forward * y + t.right * x;

        ReviveEffect();
    }

    /// <summary>
    /// Same structure as ToughHit, with its own sound and a camera shake added to both damage
    /// paths.
    /// </summary>
    public void CollidedWithFragileSolide (int damage)
    {
        if(IS_REVIVINING) { return; }
        if(IS_INVINCIBLE) { return; }
        
        if(IS_PLAZMA_BURST_GUNS)
        {
            DeactivatePlazmaBurstGunsPowerUp();
            PlazmaBurst_Break_Parts.Break(MY_TRANSFORM);
            return;
        }
        else if(IS_DOUBLE_GIANT_GUNS)
        {
            DeactivateDoubleGiantGunsPowerUp();
            DeathGun_Break_Parts.Break(MY_TRANSFORM);
            return;
        }
        else if(IS_SUPER_BLAST)
        {
            DeactivateSuperBlastPowerUp();
            return;
        }

        SFXBGMManager.Instance.PlayPlayerNegativeSFX("FragileSolide");
        
        if(changingDirection || Time.time < lastMoveBackTime + moveBackRate)
        {
            AdjustPlayerHealth(damage);
            CameraManager.Instance.ShakeCamera(0.5f);
            return;
        }

        CONTROLABLE_MOVE = false;
        CURRENT_F_VELOCITY = 0;
        collisionForce = -100f;
        MY_CONTROLLER.Move(Vector3.zero);
        AdjustPlayerHealth(damage);
        SPACESHIP_BODY_ROTATION_SPEED = 5f;
        MAX_X_LEAN_ANGLE = 70;
        moveBack = true;
        lastMoveBackTime = Time.time;
        CameraManager.Instance.ShakeCamera(0.5f);
    }

    /// <summary>
    /// Power-ups are not consulted and there is no cooldown window. The sound name is built from
    /// the damage, so damage 3 plays "Scattered_3". Only damage above 2 causes a knock-back: the
    /// lighter -50 slide, which ends after 7 steps and does not start a cooldown window.
    /// </summary>
    public void CollidedWithScattered (int damage)
    {
        if(IS_REVIVINING) { return; }
        if(IS_INVINCIBLE) { return; }
        
        SFXBGMManager.Instance.PlayPlayerNegativeSFX("Scattered_" + damage);
        
        if(changingDirection)
        {
            AdjustPlayerHealth(damage);
            CameraManager.Instance.ShakeCamera(0.5f);
            return;
        }

        AdjustPlayerHealth(damage);
        if(damage > 2)
        {
            CONTROLABLE_MOVE = false;
            CURRENT_F_VELOCITY = 0;
            collisionForce = -50f;
            SPACESHIP_BODY_ROTATION_SPEED = 5f;
            MAX_X_LEAN_ANGLE = 70;
            moveBack = true;
            CameraManager.Instance.ShakeCamera(0.5f);
        }
        else
        {
            CameraManager.Instance.ShakeCamera(0.2f);
        }
    }

    /// <summary>
    /// A knock-back with no damage and no cooldown update.
    /// </summary>
    public void JustMoveMeBack()
    {
        CONTROLABLE_MOVE = false;
        CURRENT_F_VELOCITY = 0;
        collisionForce = -100f;
        SPACESHIP_BODY_ROTATION_SPEED = 5f;
        MAX_X_LEAN_ANGLE = 70;
        moveBack = true;
        CameraManager.Instance.ShakeCamera(0.5f);
    }

    /// <summary>
    /// Pushes speed down only while it is above -10. The last push can overshoot: -8 with force 5
    /// gives -13.
    /// </summary>
    public void ApplyReverseForce(float force)
    {
        if (CURRENT_F_VELOCITY > -10) 
        {
            CURRENT_F_VELOCITY -= force;
        }
    }

    #region Revive
    public bool IS_REVIVINING { get; set; }

    /// <summary>
    /// Restarts the 2 s revive flash. While it runs, the revive flag blocks most damage routes and
    /// transparency changes.
    /// </summary>
    public void ReviveEffect()
    {
        IS_REVIVINING = true;
        if(_revivePlayerEffectJob != null)
        {
            _revivePlayerEffectJob.kill();
        }
        _revivePlayerEffectJob = Job.make(StartReviveEffect(), true);
        _revivePlayerEffectJob.jobComplete += (bool wasKilled) => 
        { 
             
        };
    }
    
    /// <summary>
    /// Ten toggles 0.2 s apart: the teal tint switches on and off, then the normal materials come
    /// back and the flag is cleared.
    /// </summary>
    IEnumerator StartReviveEffect()
    {
        int count = 0;
        bool effected = false;
        while(count < 10)
        {
            effected = !effected;
            SetVisualEffect(effected, new Color(.1f, .5f, .5f));
            yield return new WaitForSeconds(0.2f);
            count++;
        }
        SetVisualEffect(false, Color.white);
        IS_REVIVINING = false;
        _revivePlayerEffectJob.kill();
    }
    
    public void StopReviveEffect()
    {
        if(_revivePlayerEffectJob != null)
        {
            _revivePlayerEffectJob.kill();
        }

        SetVisualEffect(false, Color.white);
        IS_REVIVINING = false;
    }
    #endregion
    #region Getting Hurt

    public bool IS_GETTING_HURT { get; set; }
    
    /// <summary>
    /// Restarts the 1 s red hurt flash. While it runs, transparency changes are blocked.
    /// </summary>
    public void GettingHurtEffect()
    {
        IS_GETTING_HURT = true;
        if(_gettingHurtEffectJob != null)
        {
            _gettingHurtEffectJob.kill();
        }
        _gettingHurtEffectJob = Job.make(StartGettingHurtEffect(), true);
        _gettingHurtEffectJob.jobComplete += (bool wasKilled) => 
        { 
             
        };
    }
    
    /// <summary>
    /// Five toggles 0.2 s apart, ending on the tint, then the normal materials come back and the
    /// flag is cleared.
    /// </summary>
    IEnumerator StartGettingHurtEffect()
    {
        int count = 0;
        bool effected = false;
        while(count < 5)
        {
            effected = !effected;
            SetVisualEffect(effected, Color.red);
            yield return new WaitForSeconds(0.2f);
            count++;
        }
        SetVisualEffect(false, Color.white);
        IS_GETTING_HURT = false;
        _gettingHurtEffectJob.kill();
    }
    
    public void StopGettingHurtEffect()
    {
        if(_gettingHurtEffectJob != null)
        {
            _gettingHurtEffectJob.kill();
        }
        
        SetVisualEffect(false, Color.white);
        IS_GETTING_HURT = false;
    }
    #endregion
    
    /// <summary>
    /// The tint is written into the two effect materials themselves, so every renderer using them
    /// shows the same color. Turning the effect off picks materials with the same priority as
    /// MakeMeTransparent.
    /// </summary>
    void SetVisualEffect(bool val, Color color)
    {
        if(val)
        {
            Motorship_VisualEffect_Material.color = color;
            Jett_VisualEffect_Material.color = color;
            SPACESHIP_BODY.renderer.material = Motorship_VisualEffect_Material;
            _cannons[0].renderer.material = Motorship_VisualEffect_Material;
            _cannons[1].renderer.material = Motorship_VisualEffect_Material;
            _rocketLauncherGO.renderer.material = Motorship_VisualEffect_Material;
            _rocketLauncherBaseGO.renderer.material = Motorship_VisualEffect_Material;
            _giantCannons[0].renderer.material = Motorship_VisualEffect_Material;
            _giantCannons[1].renderer.material = Motorship_VisualEffect_Material;
            _plazmaBurstCannons[0].renderer.material = Motorship_VisualEffect_Material;
            _plazmaBurstCannons[1].renderer.material = Motorship_VisualEffect_Material;
            _demonWings.renderer.material = MotorshipTransparantMaterial;
            foreach (Renderer rend in _jettRenderers) {
                rend.material = Jett_VisualEffect_Material;
            }
        }
        else
        {
            Material MAT = _motorshipMaterial;
            if(IS_INVINCIBLE) { MAT = _demonWingsMaterial; }
            if(IS_PLAZMA_BURST_GUNS) { MAT = _plazmaBurstMaterial; }
            if(IS_DOUBLE_GIANT_GUNS) { MAT = _giantGunMaterial; }
            
            SPACESHIP_BODY.renderer.material = MAT;
            _cannons[0].renderer.material = MAT;
            _cannons[1].renderer.material = MAT;
            _rocketLauncherGO.renderer.material = MAT;
            _rocketLauncherBaseGO.renderer.material = MAT;
            _giantCannons[0].renderer.material = _giantGunMaterial;
            _giantCannons[1].renderer.material = _giantGunMaterial;
            _plazmaBurstCannons[0].renderer.material = _plazmaBurstMaterial;
            _plazmaBurstCannons[1].renderer.material = _plazmaBurstMaterial;
            _demonWings.renderer.material = _demonWingsMaterial;
            foreach (Renderer rend in _jettRenderers) {
                rend.material = _jettMaterial;
            }
        }
    }

    /// <summary>
    /// Applies stage-specific tuning once per stage id: 6 for stairs up, 7 for stairs down,
    /// anything else for straight. It sets the speed bounds to the base speed and twice the base
    /// (30 and 60 going up), the vertical limit, camera height damping, and a pitch target for the
    /// lean correction.
    /// </summary>
    public void HandleStageDirectionChanged(int stageId)
    {
        if(_stagePieceID == stageId) { return; }
        _stagePieceID = stageId;
        
        switch(stageId)
        {
        case 6:_currentStageDir = StageDirection.UpStair;
            
            MAX_FORWARD_VELOCITY = upVelocity * 2f;
            MIN_FORWARD_VELOCITY = upVelocity;
            MAX_VERTICAL_VELOCITY = 15;
            jumpForceFactor = 1f;
            heightDamping = 6;
            gravityForce = -11f;
            newLeanRotation = Quaternion.Euler(-21, MY_TRANSFORM.eulerAngles.y, MY_TRANSFORM.eulerAngles.z);
            MakeMeTransparent(false);
            changingControllerLean = true;
            break;
            
        case 7: _currentStageDir = StageDirection.DownStair;
            
            MAX_FORWARD_VELOCITY = downVelocity * 2f;
            MIN_FORWARD_VELOCITY = downVelocity;
            MAX_VERTICAL_VELOCITY = 30;
            jumpForceFactor = 1f;
            heightDamping = 5f;
            gravityForce = -11f;
            newLeanRotation = Quaternion.Euler(20, MY_TRANSFORM.eulerAngles.y, MY_TRANSFORM.eulerAngles.z);
            MakeMeTransparent(false);
            // Going down, the lean correction waits CURRENT_F_VELOCITY × 0.01 s (0.45 s at 45)
            // through ChangeControllerLean before starting.
            if(_changeControllerLeanJob != null)
            {
                _changeControllerLeanJob.kill();
            }
            _changeControllerLeanJob = Job.make(ChangeControllerLean(), true);
            _changeControllerLeanJob.jobComplete += (bool wasKilled) => { };
            break;
            
        default:  _currentStageDir = StageDirection.Straightforward;
            
            MAX_FORWARD_VELOCITY = forwardVelocity * 2f;
            MIN_FORWARD_VELOCITY = forwardVelocity;
            MAX_VERTICAL_VELOCITY = 15;
            jumpForceFactor = 1f;
            heightDamping = 2;
            gravityForce = -11f;
            newLeanRotation = Quaternion.Euler(0, MY_TRANSFORM.eulerAngles.y, MY_TRANSFORM.eulerAngles.z);

            // eulerAngles.x reports pitch in 0–360, so the -21 set for stairs up reads as 339.
            // Coming off stairs up, the lean correction is delayed like the downward case.
            // Otherwise it starts at once.
            int _stairXDegree = (int)MY_TRANSFORM.eulerAngles.x;
            if(_stairXDegree == 339 || _stairXDegree == -21)
            {
                if(_changeControllerLeanJob != null)
                {
                    _changeControllerLeanJob.kill();
                }
                _changeControllerLeanJob = Job.make(ChangeControllerLean(), true);
                _changeControllerLeanJob.jobComplete += (bool wasKilled) => { };
            }
            else
            {
                changingControllerLean = true;
            }
            break;
        }

        // Invincibility keeps its near-top speed and camera boost across stage changes. A straight
        // stage at base speed gives a minimum of 65 and height damping of 3.8.
        if(IS_INVINCIBLE)
        {
            MIN_FORWARD_VELOCITY = MAX_FORWARD_VELOCITY - 5;
            
            tempHeightDamping = heightDamping;
            heightDamping *= 1.9f;
        }
    }

    /// <summary>
    /// Delays the start of the lean correction in proportion to the current forward speed.
    /// </summary>
    IEnumerator ChangeControllerLean()
    {
        yield return new WaitForSeconds(CURRENT_F_VELOCITY * 0.01f);
        changingControllerLean = true;
    }

    /// <summary>
    /// Raises all three base speeds by 0.1 every 5–6 s until forward speed passes 50, which takes
    /// about 151 steps from 35. The new values reach the speed bounds only the next time
    /// HandleStageDirectionChanged or DeactivateDemonWings copies them.
    /// </summary>
    void ChangeVelocityOverTime()
    {
        if(_delayedTime_ChangeVelocityOverTime > 0)
        {
            Invoke("ChangeVelocityOverTime", _delayedTime_ChangeVelocityOverTime);
            _delayedTime_ChangeVelocityOverTime = 0;
            return;
        }

        if(forwardVelocity > 50)
        {
            CancelInvoke("ChangeVelocityOverTime");
        }
        else
        {
            forwardVelocity += 0.1f;
            upVelocity += 0.1f;
            downVelocity +=0.1f;
            
            Invoke("ChangeVelocityOverTime", Random.Range(5f, 6f));
        }
    }

    /// <summary>
    /// Starts a turn that FixedUpdate finishes. Speed is cut to 40% above 50 and to 80% otherwise,
    /// so 60 becomes 24 and 40 becomes 32. Pitch and roll come from direction as absolute values,
    /// and yaw is added to the current heading.
    /// </summary>
    public void ChangeDirection(Vector3 direction)
    {
        if(changingDirection) { return; }

        if(CURRENT_F_VELOCITY > 50)
        {
            CURRENT_F_VELOCITY *= 0.4f;
        }
        else
        {
            CURRENT_F_VELOCITY *= 0.8f;
        }
        CURRENT_H_VELOCITY = 0;
        CONTROLABLE_MOVE = false;
        rotationBeforeRChangingDir = MY_TRANSFORM.rotation;
        newRotation = Quaternion.Euler(direction.x, MY_TRANSFORM.eulerAngles.y + direction.y, direction.z);
        // A 90 degree turn rolls the body by 9 per step while turning.
        rotationForce = direction.y * 0.1f;
        rotationSpeed = 3.0f;
        
        if(direction.y > 0)
        {
            MY_ANIMATION.CrossFade(RideTurnRightAnim.name);
        }
        else if(direction.y < 0)
        {
            MY_ANIMATION.CrossFade(RideTurnLeftAnim.name);
        }
        
        changingDirection = true;
    }

    /// <summary>
    /// A forced turn that speeds the ship up 1.8 times (30 becomes 54), levels pitch and roll, and
    /// turns faster, with a rotation speed of 5 and roll of val × 0.3.
    /// </summary>
    public void AutoChangeDirection(float val)
    {
        if(changingDirection) { return; }
        
        CURRENT_F_VELOCITY *= 1.8f;
        CURRENT_H_VELOCITY = 0;
        CONTROLABLE_MOVE = false;
        rotationBeforeRChangingDir = MY_TRANSFORM.rotation;
        newRotation = Quaternion.Euler(0, MY_TRANSFORM.eulerAngles.y + val, 0);
        rotationForce = val * 0.3f;
        rotationSpeed = 5.0f;
        
        if(val > 0)
        {
            MY_ANIMATION.CrossFade(RideTurnRightAnim.name);
        }
        else if(val < 0)
        {
            MY_ANIMATION.CrossFade(RideTurnLeftAnim.name);
        }

        changingDirection = true;
    }

    /// <summary>
    /// Each call starts a new job and stores it, so pause handling and DisablePlayer reach the most
    /// recently started one.
    /// </summary>
    public void AutoChangeDirectionAfterHit(float val)
    {
        _autoChangeDirectionJob = Job.make(ChangeDirectionAfterHitCoroutine(val), true);
        _autoChangeDirectionJob.jobComplete += (bool wasKilled) => { };
    }

    /// <summary>
    /// A 0.1 s knock-back first. Then, unless some turn is already running, it turns at a fixed
    /// speed of 20, waits until within 5 degrees, stops the roll, settles for 0.5 s, snaps to the
    /// target and returns control. The normal rotation speed and lean limits are restored in both
    /// cases.
    /// </summary>
    IEnumerator ChangeDirectionAfterHitCoroutine(float val)
    {
        CONTROLABLE_MOVE = false;
        
        CURRENT_F_VELOCITY = 0;
        CURRENT_H_VELOCITY = 0;
        collisionForce = -50f;
        SPACESHIP_BODY_ROTATION_SPEED = 5f;
        MAX_X_LEAN_ANGLE = 70;
        moveBack = true;
        CameraManager.Instance.ShakeCamera(0.5f);

        yield return new WaitForSeconds(0.1f);
        moveBack = false;

        if(!changingDirection && !_changingDirectionAfterHit)
        {
            CURRENT_F_VELOCITY = 0;
            CURRENT_H_VELOCITY = 0;
            CONTROLABLE_MOVE = false;
            rotationBeforeRChangingDir = MY_TRANSFORM.rotation;
            newRotation = Quaternion.Euler(0, MY_TRANSFORM.eulerAngles.y + val, 0);
            rotationForce = val * 0.3f;
            rotationSpeed = 5.0f;
            
            if(val > 0)
            {
                MY_ANIMATION.CrossFade(RideTurnRightAnim.name);
            }
            else if(val < 0)
            {
                MY_ANIMATION.CrossFade(RideTurnLeftAnim.name);
            }
            
            _changingDirectionAfterHit = true;
            CURRENT_F_VELOCITY = 20;
            while(Quaternion.Angle(MY_TRANSFORM.rotation, newRotation) > 5)
            {
                yield return new WaitForSeconds(0.01f);
            }
            rotationForce = 0;
            yield return new WaitForSeconds(0.5f);
            
            MY_TRANSFORM.rotation = newRotation;
            _changingDirectionAfterHit = false;
            CONTROLABLE_MOVE = true;
        }
        SPACESHIP_BODY_ROTATION_SPEED = 2f;
        MAX_X_LEAN_ANGLE = 30;
    }

    /// <summary>
    /// Starts the push handled at the top of FixedUpdate. The push lasts until val, raised by 7
    /// each step, reaches -1, and only then do control and camera following come back.
    /// </summary>
    public void OutOfRange(float val)
    {
        CAMERA_FOLLOW = false;
        CONTROLABLE_MOVE = false;
        pushUpForce = val;
        outOfrange = true;
    }

    /// <summary>
    /// Records ground contact reported by another script. Jump clears it when it fires.
    /// </summary>
    public void TouchTheGround(bool val)
    {
        _isOnGround = val;
    }
}
