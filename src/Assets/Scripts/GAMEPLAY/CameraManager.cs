/*
 * Drives the gameplay camera: it shakes the camera around a fixed home transform, switches between
 * a skybox view and an instantiated outside city-and-space scene, and runs timed
 * screen-overlay-plus-twirl effects. LoadTextures must run after Start, because it ends in
 * EnableOutsideCamera, which needs both the camera found in Start and the scene LoadTextures
 * creates. Effect timers are self-rescheduling Invoke calls; pausing adds delay to their fields,
 * which each callback spends by re-invoking itself once before doing its work.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
	/// <summary>
	/// Scales both the shake countdown and the twirl easing rate; at 1 a shake lasts as many
	/// seconds as its amount.
	/// </summary>
	private const float DECREASE_FACTOR = 1f;

	public static CameraManager Instance;

	public Transform CameraHome, CameraTransform;
	public GameObject CityCamera;

	private GameObject _outsideScene;
	private Transform _city,
					  _cityCameraTransform;
	private SU_SpaceSceneCamera _spaceSceneCameraScript;
	private CityManager _cityManager;
	private Camera _myCamera;

	private float _shakingDuration,
				  _shakeAmount,
				  _minXShaking, _maxXShaking,
				  _minYShaking, _maxYShaking,
				  _minZShaking, _maxZShaking;
	private bool _startShaking;

	GrayscaleEffect _grayscaleEffect;
	ScreenOverlay _screenOverlay;
	TwirlEffect _twirlEffect;
	/// <summary>
	/// Target the twirl angle eases toward; it starts as the effect's own angle and only its sign
	/// is flipped afterwards.
	/// </summary>
	private float _twirlEffectAngle;
	private bool _enableTwirlEffect;

	public bool ENABLED { get; set; }
	private bool IS_OUTSIDE_CAMERA_ENABLED { get; set; }

	private Texture2D _brigadierEffectTexture,
					  _greenGasEffectTexture;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		_myCamera = CameraTransform.camera;
		_myCamera.clearFlags = CameraClearFlags.Skybox;

		_grayscaleEffect = CameraTransform.GetComponent<GrayscaleEffect>();
		_screenOverlay = CameraTransform.GetComponent<ScreenOverlay>();
		_twirlEffect = CameraTransform.GetComponent<TwirlEffect>();
		_twirlEffectAngle = _twirlEffect.angle;

		ENABLED = true;
	}

	/// <summary>
	/// Fills the outside scene's materials by child index: City children 0 and 1 get the city
	/// textures, and scene children 1 to 8 get the nebula textures. The scene is then switched off.
	/// Each call instantiates another copy of the scene.
	/// </summary>
	public void LoadTextures()
	{
		_brigadierEffectTexture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("CE0") as Texture2D;
		_greenGasEffectTexture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("CE1") as Texture2D;

		Texture2D _citySRTexture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("scifi_texture_day") as Texture2D,
				  _cityIllumTexture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("illumMap") as Texture2D,
				  _nebula1 = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Nebula001") as Texture2D,
				  _nebula2 = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Nebula003") as Texture2D,
				  _nebula3 = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Nebula010") as Texture2D;

		_outsideScene = Instantiate(Resources.Load("_Stages/OutSideScene") as GameObject) as GameObject;
		_spaceSceneCameraScript = _outsideScene.GetComponentInChildren<SU_SpaceSceneCamera>();
		_city = _outsideScene.transform.FindChild("City");
		_cityManager = _city.GetComponent<CityManager>();
		_cityCameraTransform = CityCamera.transform;
		
		_city.GetChild(0).renderer.material.SetTexture("_MainTex", _citySRTexture);
		_city.GetChild(0).renderer.material.SetTexture("_Illum", _cityIllumTexture);

		_city.GetChild(1).renderer.material.SetTexture("_MainTex", _citySRTexture);
		_city.GetChild(1).renderer.material.SetTexture("_Illum", _cityIllumTexture);

		_outsideScene.transform.GetChild(1).renderer.material.SetTexture("_MainTex", _nebula3);
		_outsideScene.transform.GetChild(2).renderer.material.SetTexture("_MainTex", _nebula1);
		_outsideScene.transform.GetChild(3).renderer.material.SetTexture("_MainTex", _nebula2);
		_outsideScene.transform.GetChild(4).renderer.material.SetTexture("_MainTex", _nebula3);
		_outsideScene.transform.GetChild(5).renderer.material.SetTexture("_MainTex", _nebula2);
		_outsideScene.transform.GetChild(6).renderer.material.SetTexture("_MainTex", _nebula3);
		_outsideScene.transform.GetChild(7).renderer.material.SetTexture("_MainTex", _nebula2);
		_outsideScene.transform.GetChild(8).renderer.material.SetTexture("_MainTex", _nebula1);

		EnableOutsideCamera(false);
	}

	void OnEnable()
	{
		GameplayManager.Instance.onPauseGameChanged += HandleOnPauseGameChanged;
	}

	void OnDisable()
	{
		GameplayManager.Instance.onPauseGameChanged -= HandleOnPauseGameChanged;
	}

	/// <summary>
	/// Pausing ends any shake and freezes Update. Each pending effect timer gets 3 more seconds per
	/// pause, whatever the pause's length.
	/// </summary>
	void HandleOnPauseGameChanged(bool val)
	{
		ENABLED = !val;
		ResetCamera();

		if (val)
		{
			if (IsInvoking("DisableShockWaveEffect"))
			{
				_delayedTime_DisableShockWaveEffect += 3;
			}
			if (IsInvoking("DisableGreenGasEffect"))
			{
				_delayedTime_DisableGreenGasEffect += 3;
			}
			if (IsInvoking("SwitchTwirlAngle"))
			{
				_delayedTime_SwitchTwirlAngle += 3;
			}
		}
	}

	void Update()
	{
		if (!ENABLED)
		{
			return;
		}

		if (_enableTwirlEffect)
		{
			_twirlEffect.angle = Mathf.Lerp(_twirlEffect.angle, _twirlEffectAngle, DECREASE_FACTOR * Time.deltaTime);
		}

		if (!_startShaking)
		{
			return;
		}

		if (_shakingDuration > 0)
		{
			// A new random offset inside a sphere of radius _shakeAmount each frame, clamped to
			// the box set in ShakeCamera.
			CameraTransform.localPosition = Random.insideUnitSphere * _shakeAmount;

			float x = Mathf.Clamp(CameraTransform.localPosition.x, _minXShaking, _maxXShaking),
				  y = Mathf.Clamp(CameraTransform.localPosition.y, _minYShaking, _maxYShaking),
				  z = Mathf.Clamp(CameraTransform.localPosition.z, _minZShaking, _maxZShaking);

			CameraTransform.localPosition = new Vector3(x, y, z);

			// Both values fall by deltaTime. So ShakeCamera(2) shakes for about 2 seconds while
			// the radius shrinks from 2 toward 0.
			_shakingDuration -= Time.deltaTime * DECREASE_FACTOR;
			_shakeAmount -= Time.deltaTime;
		}
		else
		{
			ResetCamera();
		}
	}

	/// <summary>
	/// Parenting the camera to a home placed on it puts its local position near zero. That makes
	/// the clamp box x in [-3, 3], y in [0, 4] and z in [-4, 0]. The player is given the still
	/// CameraHome until ResetCamera hands back CameraTransform.
	/// </summary>
	public void ShakeCamera(float shakeAmount)
	{
		CameraHome.position = CameraTransform.position;
		CameraHome.rotation = CameraTransform.rotation;
		CameraTransform.parent = CameraHome;
		_minXShaking = CameraTransform.localPosition.x - 3;
		_maxXShaking = CameraTransform.localPosition.x + 3;
		_minYShaking = (CameraTransform.localPosition.y);
		_maxYShaking = CameraTransform.localPosition.y + 4;
		_minZShaking = CameraTransform.localPosition.z - 4;
		_maxZShaking = (CameraTransform.localPosition.z);

		_shakingDuration = shakeAmount;
		_shakeAmount = shakeAmount;
		Player.Instance.SetCameraTransform(CameraHome);
		_startShaking = true;
	}

	void ResetCamera()
	{
		CameraTransform.parent = null;
		_shakingDuration = 0;
		_startShaking = false;
		Player.Instance.SetCameraTransform(CameraTransform);
	}

	/// <summary>
	/// Unlike ResetCamera, it also tears down effects, hides the outside scene and re-enables
	/// Update.
	/// </summary>
	public void ResetDefaultConfiguration()
	{
		ENABLED = true;
		IS_OUTSIDE_CAMERA_ENABLED = false;
		CameraTransform.parent = null;
		_shakingDuration = 0;
		_startShaking = false;
		_delayedTime_DisableShockWaveEffect = 0;
		DisableAllEffects();
		EnableOutsideCamera(false);
		Player.Instance.SetCameraTransform(CameraTransform);
	}

	/// <summary>
	/// When on, the main camera clears only depth instead of drawing the skybox, and its far plane
	/// grows from 130 to 1000. The city camera is parented to follow the camera. The city is turned
	/// to the camera's yaw plus 90 degrees only at the moment of switching.
	/// </summary>
	public void EnableOutsideCamera(bool val)
	{
		IS_OUTSIDE_CAMERA_ENABLED = val;

		_outsideScene.SetActiveRecursively(val);
		CityCamera.SetActiveRecursively(val);

		if (val)
		{
			_myCamera.clearFlags = CameraClearFlags.Depth;
			_myCamera.farClipPlane = 1000;

			_cityCameraTransform.position = CameraTransform.position;
			_cityCameraTransform.rotation = CameraTransform.rotation;
			_cityCameraTransform.parent = CameraTransform;
			_city.rotation = Quaternion.Euler(0, CameraTransform.eulerAngles.y + 90, 0);
		}
		else
		{
			_myCamera.clearFlags = CameraClearFlags.Skybox;
			_myCamera.farClipPlane = 130;
			_cityCameraTransform.parent = null;
		}
	}

	public bool IsOutsideCameraEnabled()
	{
		return IS_OUTSIDE_CAMERA_ENABLED;
	}

	/// <summary>
	/// Ids other than these two do nothing.
	/// </summary>
	public void SetDemonicEffect(string id)
	{
		switch (id)
		{
			case "bri001":
				SetBrigadierShockWaveEffect();
				break;
			case "greenGas001":
				SetGreenGasEffect();
				break;
		}
	}

	/// <summary>
	/// A repeat trigger while this effect's timer is pending is ignored rather than extending it.
	/// Any other running effect is torn down first. The first SwitchTwirlAngle call flips the
	/// target at once, and the overlay ends after 5 seconds plus any pause delay.
	/// </summary>
	void SetBrigadierShockWaveEffect()
	{
		if (IsInvoking("DisableShockWaveEffect"))
		{
			return;
		}

		DisableAllEffects();

		_screenOverlay.texture = _brigadierEffectTexture;
		_screenOverlay.enabled = true;
		_twirlEffect.enabled = true;
		SwitchTwirlAngle();
		_enableTwirlEffect = true;

		Invoke("DisableShockWaveEffect", 5);
	}

	private float _delayedTime_DisableShockWaveEffect,
				  _delayedTime_DisableGreenGasEffect,
				  _delayedTime_SwitchTwirlAngle;
	/// <summary>
	/// With a pause delay pending, it re-arms itself once for that delay. Otherwise it stops the
	/// flip cycle and clears the overlay, whichever texture it shows.
	/// </summary>
	void DisableShockWaveEffect()
	{
		if (_delayedTime_DisableShockWaveEffect > 0)
		{
			Invoke("DisableShockWaveEffect", _delayedTime_DisableShockWaveEffect);
			_delayedTime_DisableShockWaveEffect = 0;
			return;
		}

		CancelInvoke("SwitchTwirlAngle");
		_delayedTime_SwitchTwirlAngle = 0;
		_twirlEffect.enabled = false;
		_enableTwirlEffect = false;
		_screenOverlay.texture = null;
		_screenOverlay.enabled = false;
	}

	void SetGreenGasEffect()
	{
		if (IsInvoking("DisableGreenGasEffect"))
		{
			return;
		}
		DisableAllEffects();

		_screenOverlay.texture = _greenGasEffectTexture;
		_screenOverlay.enabled = true;
		_twirlEffect.enabled = true;
		SwitchTwirlAngle();
		_enableTwirlEffect = true;

		Invoke("DisableGreenGasEffect", 5);
	}

	void DisableGreenGasEffect()
	{
		if(_delayedTime_DisableGreenGasEffect > 0)
		{
			Invoke("DisableGreenGasEffect", _delayedTime_DisableGreenGasEffect);
			_delayedTime_DisableGreenGasEffect = 0;
			return;
		}
		CancelInvoke("SwitchTwirlAngle");
		_delayedTime_SwitchTwirlAngle = 0;
		_twirlEffect.enabled = false;
		_enableTwirlEffect = false;
		_screenOverlay.texture = null;
		_screenOverlay.enabled = false;
	}

	/// <summary>
	/// Example: with a starting angle of 30, the target becomes -30, then 30 again three seconds
	/// later.
	/// </summary>
	void SwitchTwirlAngle()
	{
		if(_delayedTime_SwitchTwirlAngle > 0)
		{
			Invoke("SwitchTwirlAngle", _delayedTime_SwitchTwirlAngle);
			_delayedTime_SwitchTwirlAngle = 0;
			return;
		}
		_twirlEffectAngle *= -1;
		Invoke("SwitchTwirlAngle", 3);
	}

	/// <summary>
	/// The delays are zeroed before the direct calls so both callbacks take the teardown path
	/// instead of rescheduling.
	/// </summary>
	void DisableAllEffects()
	{
		CancelInvoke("DisableShockWaveEffect");
		CancelInvoke("DisableGreenGasEffect");
		_delayedTime_DisableShockWaveEffect = 0;
		_delayedTime_DisableGreenGasEffect = 0;
		DisableShockWaveEffect();
		DisableGreenGasEffect();
	}

	public void EnableCamera(bool val)
	{
		_myCamera.enabled = val;
	}
}
