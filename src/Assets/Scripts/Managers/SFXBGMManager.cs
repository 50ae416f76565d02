/*
 * Plays music and sound effects through named child AudioSources and stores three toggles through
 * PlayerPrefsManager as 1 or 0: master audio, music, and player voice. The Get*Status methods read
 * the stored value, apply it and return it. The Switch* methods flip the cached flag and return
 * "On" or "Off" for the new state. One player source is shared by negative, positive, falling and
 * death clips, and _positive lets a negative line cut into a positive one. Demon and atmosphere
 * sounds repeat through self-rescheduling Invoke loops.
 */
using UnityEngine;
using System.Collections;

public class SFXBGMManager : MonoBehaviour 
{
	public static SFXBGMManager Instance;
	
	public AudioClip[] MusicClips;
	public AudioClip[] PositivePlayerSFX;
	public AudioClip[] NegativePlayerSFX;
	public AudioClip[] FallingSFX;
	public AudioClip[] JettDieSFX;
	public AudioClip[] DemonicSFX;
	public AudioClip[] CreepyAtmosphereSFX;
	
	public AudioClip[] PickUpPowerUpSFX;
	public AudioClip[] BreakPowerUpSFX;
	
	private AudioSource BGM_Source, SFX_Player_Source, SFX_HeartBeat_Source, SFX_Demon_Source, SFX_CreepyAtmosphere_Source;
	private AudioSource SFX_Celest_Source, SFX_Meed_Source, SFX_PowerUp_Source;
	
	private Transform _myTransform;
	
	/// <summary>
	/// Cached flags. They reflect the stored settings only after a Get*Status or Enable* call, and
	/// the Switch* methods read them.
	/// </summary>
	private bool _enableAudio, _enableBGM, _enableVoiceOver;
	
	/// <summary>
	/// True while the player source holds a positive clip, so a negative clip may replace it.
	/// </summary>
	private bool _positive = false;
	
	void Awake()
	{
		Instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		_myTransform = transform;
		
		// Each named child must exist and carry an AudioSource; otherwise later calls hit null.
		// Both Play*BGM methods overwrite this loop setting.
		BGM_Source = _myTransform.FindChild("BGM").audio;
		BGM_Source.loop = true;
		
		SFX_Player_Source = _myTransform.FindChild("SFX_Player").audio;
		
		SFX_HeartBeat_Source = _myTransform.FindChild("SFX_Heartbeat").audio;
		
		SFX_Demon_Source = _myTransform.FindChild("SFX_Demon").audio;
		SFX_CreepyAtmosphere_Source = _myTransform.FindChild("SFX_CreepyAtmosphere").audio;
		
		SFX_Celest_Source = _myTransform.FindChild("SFX_Celest").audio;
		SFX_Meed_Source = _myTransform.FindChild("SFX_Meed").audio;
		SFX_PowerUp_Source = _myTransform.FindChild("SFX_PowerUp").audio;
	}
	
	
	public bool GetEnableAudioStatus()
	{
		// Any stored value other than 1 counts as off.
		if(PlayerPrefsManager.Instance.GetInt("EnableAudio") == 1)
		{
			_enableAudio = true;
		}
		else
		{
			_enableAudio = false;
		}
		
		// Applying the value also writes it back to the stored settings.
		EnableAudio(_enableAudio);
		
		return _enableAudio;
	}
	public void EnableAudio(bool val)
	{
		if(val)
		{
			// Master audio uses the global listener volume, which silences every source. Music and
			// voice mute only their own source.
			AudioListener.volume = 1.0f;
			_enableAudio = true;
			PlayerPrefsManager.Instance.SetValue("EnableAudio", 1);
		}
		else
		{
			AudioListener.volume = 0.0f;
			_enableAudio = false;
			PlayerPrefsManager.Instance.SetValue("EnableAudio", 0);
		}
	}
	
	public string SwitchEnableAudio()
	{
		string theReturn = string.Empty;
		
		if(!_enableAudio)
		{
			// The label names the new state, so switching from off returns "On".
			theReturn = "On";
			EnableAudio(true);
		}
		else
		{
			theReturn = "Off";
			EnableAudio(false);
		}
		
		return theReturn;
	}
	
	public bool GetEnableBGMStatus()
	{
		if(PlayerPrefsManager.Instance.GetInt("EnableBGM") == 1)
		{
			_enableBGM = true;
		}
		else
		{
			_enableBGM = false;
		}
		
		EnableBGM(_enableBGM);
		
		return _enableBGM;
	}
	public void EnableBGM(bool val)
	{
		// Mute silences the source without stopping it, so playback keeps its place.
		BGM_Source.mute = !val;
		
		_enableBGM = val;
		if(val)
		{
			PlayerPrefsManager.Instance.SetValue("EnableBGM", 1);
		}
		else
		{
			PlayerPrefsManager.Instance.SetValue("EnableBGM", 0);
		}
	}
	
	public string SwitchEnableBGM()
	{
		string theReturn = string.Empty;
		
		if(!_enableBGM)
		{
			theReturn = "On";
			EnableBGM(true);
		}
		else
		{
			theReturn = "Off";
			EnableBGM(false);
		}
		
		return theReturn;
	}
	
	public bool GetEnableVoiceOverStatus()
	{
		if(PlayerPrefsManager.Instance.GetInt("EnableVoiceOver") == 1)
		{
			_enableVoiceOver = true;
		}
		else
		{
			_enableVoiceOver = false;
		}
		
		EnableVoiceOver(_enableVoiceOver);
		
		return _enableVoiceOver;
	}
	public void EnableVoiceOver(bool val)
	{
		// Voice-over mutes the shared player source, which also carries the falling and death
		// clips.
		SFX_Player_Source.mute = !val;
		
		_enableVoiceOver = val;
		if(val)
		{
			PlayerPrefsManager.Instance.SetValue("EnableVoiceOver", 1);
		}
		else
		{
			PlayerPrefsManager.Instance.SetValue("EnableVoiceOver", 0);
		}		
	}
	
	public string SwitchEnableVoiceOver()
	{
		string theReturn = string.Empty;
		
		if(!_enableVoiceOver)
		{
			theReturn = "On";
			EnableVoiceOver(true);
		}
		else
		{
			theReturn = "Off";
			EnableVoiceOver(false);
		}
		
		return theReturn;
	}
	
	public void PlayMainMenuBGM(bool val)
	{
		// The menu track is MusicClips[0], played once at 0.8 volume. The isPlaying check keeps a
		// call with true from restarting a track that is already running.
		BGM_Source.clip = MusicClips[0];
		BGM_Source.loop = false;
		BGM_Source.volume = 0.8f;
		
		if(val)
		{
			if(!BGM_Source.isPlaying)
				BGM_Source.Play();
		}
		else
		{
			BGM_Source.Stop();
		}
		
	}
	public void PlayGameplayBGM(bool val)
	{
		// The gameplay track is MusicClips[1], looped at 0.4 volume.
		BGM_Source.clip = MusicClips[1];
		BGM_Source.loop = true;
		BGM_Source.volume = 0.4f;
		
		if(val)
		{
			if(!BGM_Source.isPlaying)
				BGM_Source.Play();
		}
		else
		{
			BGM_Source.Stop();
		}
		
	}
	
	public IEnumerator FadeOutBGM()
	{
		// Stopping by name only affects a coroutine started by name, so callers must use
		// StartCoroutine("FadeInBGM"). The loop lowers volume by 0.01 per step until it is at most
		// 0.1, so from 0.4 that takes about 30 steps.
		StopCoroutine("FadeInBGM");
		while(BGM_Source.volume > 0.1f)
		{
			BGM_Source.volume -= 0.01f;
			yield return new WaitForSeconds(0.01f);
		}
	}
	public IEnumerator FadeInBGM()
	{
		StopCoroutine("FadeOutBGM");
		// Raises volume until it reaches 0.4, matching the gameplay track's level.
		while(BGM_Source.volume < 0.4f)
		{
			BGM_Source.volume += 0.01f;
			yield return new WaitForSeconds(0.01f);
		}
	}
	
	public void PlayPlayerNegativeSFX(string str)
	{
		// A negative clip waits only for another negative one. Integer Random.Range excludes its
		// maximum, so EnemyLaser picks 9–19, Solide picks 0–8, FragileSolide and Scattered_1 pick
		// 26–31, and Scattered_3 picks 23–25. The array needs at least 32 clips. An unknown key
		// replays the previous clip.
		if(SFX_Player_Source.isPlaying && !_positive)
			return;
		
		_positive = false;
		
		switch (str)
		{
		case "EnemyLaser":
			SFX_Player_Source.clip = NegativePlayerSFX[Random.Range(9, 20)];
			break;
		case "Solide":
			SFX_Player_Source.clip = NegativePlayerSFX[Random.Range(0, 9)];
			break;
		case "FragileSolide":
			SFX_Player_Source.clip = NegativePlayerSFX[Random.Range(26, 32)];
			break;
		case "Scattered_1":
			SFX_Player_Source.clip = NegativePlayerSFX[Random.Range(26, 32)];
			break;
		case "Scattered_3":
			SFX_Player_Source.clip = NegativePlayerSFX[Random.Range(23, 26)];
			break;
		}
		
		SFX_Player_Source.Play();
	}
	public void PlayPlayerPositiveSFX(string str)
	{
		// A positive clip never interrupts anything. HuntDemon picks 0–27, PowerUp 28–33, SeeDemon
		// 34–46 and SurviveGhul 47–48, so at least 49 clips are needed.
		if(SFX_Player_Source.isPlaying)
			return;
		
		_positive = true;
		
		switch (str)
		{
		case "HuntDemon":
			SFX_Player_Source.clip = PositivePlayerSFX[Random.Range(0, 28)];
			break;
		case "PowerUp":
			SFX_Player_Source.clip = PositivePlayerSFX[Random.Range(28, 34)];
			break;
		case "SeeDemon":
			SFX_Player_Source.clip = PositivePlayerSFX[Random.Range(34, 47)];
			break;
		case "SurviveGhul":
			SFX_Player_Source.clip = PositivePlayerSFX[Random.Range(47, 49)];
			break;
			
		}
		
		SFX_Player_Source.Play();
	}
	
	public void PlayHeartBeatSFX()
	{		
		if(SFX_HeartBeat_Source.isPlaying) return;	
		SFX_HeartBeat_Source.Play();
	}
	public void PlayToughHeartBeatSFX()
	{		
		// PlayOneShot overlaps with a beat already playing, unlike PlayHeartBeatSFX, which skips
		// while one is playing.
		SFX_HeartBeat_Source.PlayOneShot(SFX_HeartBeat_Source.clip);
	}
	
	public void PlayPlayerWeapon()
	{
	}
	
	/// <summary>
	/// Plays now, then reschedules itself every 40–50 s until Stop_PickupRandomDemonicSFX cancels
	/// it.
	/// </summary>
	public void PickupRandomDemonicSFX()
	{
		PlayRandomDemonSFX();
		float randomFloat = Random.Range(40.0f, 50.0f);
		Invoke("PickupRandomDemonicSFX", randomFloat);
	}
	private void PlayRandomDemonSFX()
	{
		// Picks any element, because the maximum is exclusive. An empty array makes the indexing
		// throw.
		SFX_Demon_Source.clip = DemonicSFX[Random.Range(0, DemonicSFX.Length)];
		SFX_Demon_Source.Play();
	}
	public void Stop_PickupRandomDemonicSFX()
	{
		CancelInvoke("PickupRandomDemonicSFX");
		SFX_Demon_Source.Stop();
	}
	
	/// <summary>
	/// Same self-rescheduling loop as the demon sounds, with a 15–25 s gap.
	/// </summary>
	public void PickupRandomCreepyAtmosphereSFX()
	{
		PlayCreepyAtmosphereSFX();
		float randomFloat = Random.Range(15.0f, 25.0f);
		Invoke("PickupRandomCreepyAtmosphereSFX", randomFloat);
	}
	private void PlayCreepyAtmosphereSFX()
	{
		SFX_CreepyAtmosphere_Source.clip = CreepyAtmosphereSFX[Random.Range(0, CreepyAtmosphereSFX.Length)];
		SFX_CreepyAtmosphere_Source.Play();
	}
	public void Stop_PickupRandomCreepyAtmosphereSFX()
	{
		CancelInvoke("PickupRandomCreepyAtmosphereSFX");
		SFX_CreepyAtmosphere_Source.Stop();
	}
	
	public void PlayDeadDemonSFX(AudioClip clip, Vector3 pos)
	{
		// Plays the clip at a world position on a temporary source, independent of the named
		// sources.
		AudioSource.PlayClipAtPoint(clip, pos);
	}
	
	public void ResetToDefault()
	{
		// Clears the flag so the next negative clip waits for whatever is playing.
		_positive = false;
	}
	
	public void PlayPlayerFallingSFX()
	{
		SFX_Player_Source.clip = FallingSFX[Random.Range(0, FallingSFX.Length)];
		SFX_Player_Source.Play();
		// Started by name, so it can also be stopped by name.
		StartCoroutine("FallingFadeOut");
	}
	private IEnumerator FallingFadeOut()
	{
		// Lowers volume by 0.01 every 0.1 s, so 0.8 fades out over about 8 s. It then resets to
		// 0.8, and any player clip played meanwhile is quieter.
		while(SFX_Player_Source.volume > 0.0f)
		{
			SFX_Player_Source.volume -= 0.01f;
			yield return new WaitForSeconds(0.1f);
		}
		SFX_Player_Source.volume = 0.8f;
	}
	
	public void PlayPlayerDieSFX()
	{
		// Stops the current clip first, so the death clip always plays whatever _positive says.
		SFX_Player_Source.Stop();
		SFX_Player_Source.clip = JettDieSFX[Random.Range(0, JettDieSFX.Length)];
		SFX_Player_Source.Play();
	}
	
	public void PlayPickupCelestSFX()
	{
		// PlayOneShot lets pickups overlap, whereas Meed's Play restarts its clip.
		SFX_Celest_Source.PlayOneShot(SFX_Celest_Source.clip);
	}
	
	public void PlayPickupMeedSFX()
	{
		SFX_Meed_Source.Play();
	}
	
	public void StopPowerUpSFX()
	{
		SFX_PowerUp_Source.Stop();
	}
	
	public void PlayPickupPowerUpSFX(int id)
	{
		// Ids 0–2 and 4–6 share clip 0 and id 3 uses clip 1. Any other id replays the previous
		// clip.
		switch (id) {
		case 0:
		case 1:
		case 2:
		case 4:
		case 5:
		case 6:
			SFX_PowerUp_Source.clip = PickUpPowerUpSFX[0];
			break;
		case 3:
			SFX_PowerUp_Source.clip = PickUpPowerUpSFX[1];
			break;
		}
		SFX_PowerUp_Source.Play();
	}
	
	public void PlayBreakPowerUpSFX(int id)
	{
		switch (id) {
		case 0:
		case 1:
		case 2:
		case 4:
		case 5:
		case 6:
			SFX_PowerUp_Source.clip = BreakPowerUpSFX[0];
			break;
		case 3:
			SFX_PowerUp_Source.clip = BreakPowerUpSFX[1];
			break;
		}
		SFX_PowerUp_Source.Play();
	}

	
}
