/*
 * Keeps one persistent audio object that owns every music and effect source. The first Instance
 * access creates it and starts loading clips. PlayMusic and SwitchMusic fade between looping
 * tracks, one source per track, while PlayEffect draws from a small pool of sources per effect
 * type, capped by _effectsMaxCount. _musicAllowed and _effectsAllowed gate playback, and
 * _pausedMusicTime carries the play position from StopMusicFade to the fade-in methods so disabled
 * music resumes where it stopped. All timing runs in coroutines on this object, so it must be
 * active for them to start; PlayMusic queues tracks for OnEnable instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundEffectsController : MonoBehaviour
{
	/// <summary>
	/// Used as the step count of the music fade-ins, so at 0.1 per step the track settles at
	/// volume 0.5.
	/// </summary>
	private const int MUSIC_VOLUME = 5;
	private const int SOUNDS_VOLUME = 10;
	
	/// <summary>
	/// Clips loaded from Resources by type; music clips fill at once, effect clips one frame later.
	/// </summary>
	private Dictionary<SoundEffectsTypes, AudioClip> soundEffects = new Dictionary<SoundEffectsTypes, AudioClip>();
	private Dictionary<MusicTypes, AudioClip> audioClips = new Dictionary<MusicTypes, AudioClip>();
	
	/// <summary>
	/// Upper bound on simultaneous sources per effect type; PlayEffect plays nothing for a type
	/// without a record.
	/// </summary>
	private Dictionary<SoundEffectsTypes, int> _effectsMaxCount = new Dictionary<SoundEffectsTypes, int>();
	private Dictionary<SoundEffectsTypes, float> _effectsVolume = new Dictionary<SoundEffectsTypes, float>();
	
	/// <summary>
	/// Pool of AudioSource objects per effect type, created lazily and never removed; StopEffect,
	/// PauseEffect and PauseAllEffects act only on index 0.
	/// </summary>
	private Dictionary<SoundEffectsTypes, ArrayList> _effectsInstantiated = new Dictionary<SoundEffectsTypes, ArrayList>();
	/// <summary>
	/// One looping source per track, created the first time SwitchMusic plays that track.
	/// </summary>
	private Dictionary<MusicTypes, AudioSource> _musicInstantiated = new Dictionary<MusicTypes, AudioSource>();
	
	/// <summary>
	/// Tracks requested while the object was inactive, drained in OnEnable.
	/// </summary>
	private Queue<MusicTypes> _toStartMusic = new Queue<MusicTypes>();
	
	/// <summary>
	/// Track that fades are applied to; SwitchMusic sets it even when music is not allowed, so a
	/// later EnableMusic starts that track.
	/// </summary>
	private MusicTypes _currentMusic;
	/// <summary>
	/// Stays null until PauseAllEffects runs, and UnPauseAllEffects iterates it, so a pause must
	/// come before an unpause.
	/// </summary>
	private List<SoundEffectsTypes> _pausedEffects;
	
	private float _pausedMusicTime = 0;
	
	private bool _effectsAllowed = true;
	private bool _musicAllowed = true;

    /// <summary>
    /// Music starts only when both this and _musicAllowed are true; no method here changes this
    /// flag.
    /// </summary>
    public bool isMusic = true;

	//Singleton
	private static SoundEffectsController _instance;
	private SoundEffectsController()
    {
    }
    /// <summary>
    /// Awake runs inside AddComponent, so DontDestroyOnLoad is already applied before LoadSounds
    /// starts any coroutine.
    /// </summary>
    public static SoundEffectsController Instance
	{
		get {
			if (_instance == null)
			{
				var obj = new GameObject();
				_instance = obj.AddComponent<SoundEffectsController>();
                obj.name = "SoundEffectsContainer";
                _instance.LoadSounds();
			}
			return _instance;
		}
	}

    void Awake()
    {
        Debug.Log("SoundEffectsController :: Awake");
		// Keeps the container and its child AudioSources across scene loads.
		DontDestroyOnLoad(gameObject);
    }

    void LoadSounds() 
    {
        audioClips.Add(MusicTypes.MENU, Resources.Load("Sounds/main_theme") as AudioClip);
        audioClips.Add(MusicTypes.PLAY_IN_GAME, Resources.Load("Sounds/ingame_music") as AudioClip);

        StartCoroutine(LoadSoundsCoroutine());
    }
	public IEnumerator LoadSoundsCoroutine()
	{
        // Effect clips and max counts exist only after the end of the current frame, so PlayEffect
        // plays nothing before this coroutine has run.
        yield return new WaitForEndOfFrame();

        soundEffects.Add(SoundEffectsTypes.CHIP_LOCATE, Resources.Load("Sounds/chip_tap") as AudioClip);
        soundEffects.Add(SoundEffectsTypes.CLICK, Resources.Load("Sounds/Button_click_sound") as AudioClip);
        soundEffects.Add(SoundEffectsTypes.ERROR, Resources.Load("Sounds/error") as AudioClip);
        soundEffects.Add(SoundEffectsTypes.HORN, Resources.Load("Sounds/horn") as AudioClip);
        soundEffects.Add(SoundEffectsTypes.OPEN_CHEST, Resources.Load("Sounds/open_chest") as AudioClip);
        soundEffects.Add(SoundEffectsTypes.SHIP_BELL, Resources.Load("Sounds/Ship_Bell") as AudioClip);
        soundEffects.Add(SoundEffectsTypes.WIN, Resources.Load("Sounds/win_sound") as AudioClip);
        soundEffects.Add(SoundEffectsTypes.WIND, Resources.Load("Sounds/wind3") as AudioClip);
		
		// With a cap of 0, PlayEffect(None) never creates a source and plays nothing.
		_instance._effectsMaxCount[SoundEffectsTypes.None] = 0;
		_instance._effectsMaxCount[SoundEffectsTypes.CHIP_LOCATE] = 1;
		_instance._effectsMaxCount[SoundEffectsTypes.CLICK] = 1;
		_instance._effectsMaxCount[SoundEffectsTypes.ERROR] = 1;
		// HORN and WIND may overlap up to five at once; the others have one source, so a new
		// request while it plays is dropped.
		_instance._effectsMaxCount[SoundEffectsTypes.HORN] = 5;
		_instance._effectsMaxCount[SoundEffectsTypes.OPEN_CHEST] = 1;
		_instance._effectsMaxCount[SoundEffectsTypes.SHIP_BELL] = 1;
		_instance._effectsMaxCount[SoundEffectsTypes.WIN] = 1;
		_instance._effectsMaxCount[SoundEffectsTypes.WIND] = 5;
	}
	
	
	void OnEnable()
	{
        Debug.Log("SoundEffectsController :: OnEnable");
        if (isMusic)
        {
            // Each queued track starts its own SwitchMusic coroutine at the same moment, so
            // several queued tracks switch concurrently.
            if (_toStartMusic.Count > 0)
            {
                do
                {
                    MusicTypes mus = _toStartMusic.Dequeue();
                    Debug.Log("Start music from queue [" + name + "]");
                    StartCoroutine(SwitchMusic(mus));
                }
                while (_toStartMusic.Count > 0);
            }
        }
	}
	
	
	public void EnableMusic()
	{
        Debug.Log("SoundEffectsController :: EnableMusic");
        // Set before the fade starts so a StopMusicFade already running sees it after its next
        // step and ends.
        _musicAllowed = true;
        if (isMusic)
            StartCoroutine(EnableMusicFadeIn());
	}
	public void EnableMusic(AudioSource source)
	{
        Debug.Log("SoundEffectsController :: EnableMusic");
        _musicAllowed = true;
        if (isMusic)
            StartCoroutine(EnableMusicFadeIn(source));
	}
	
	public void EnableEffects()
	{
		_effectsAllowed = true;
	}

	private IEnumerator EnableMusicFadeIn()
	{
        Debug.Log("SoundEffectsController :: EnableMusicFadeIn");
		if (_musicInstantiated.ContainsKey(_currentMusic))
		{
			// Resumes from the position saved by StopMusicFade, then raises volume 0.1 to 0.5 over
			// 0.5 seconds.
			_musicInstantiated[_currentMusic].time = _pausedMusicTime;
			_musicInstantiated[_currentMusic].Play();
			_musicInstantiated[_currentMusic].mute = false;
			
			// fadein
			for (int i = 1; i <= MUSIC_VOLUME; ++i)
			{
				_musicInstantiated[_currentMusic].volume = i * 0.1f;
				yield return new WaitForSeconds(0.1f);
			}
		}
	}
	private IEnumerator EnableMusicFadeIn(AudioSource source)
	{
        Debug.Log("SoundEffectsController :: EnableMusicFadeIn - source");
        source.time = _pausedMusicTime;
        source.Play();
		source.mute = false;
		
		// fadein
		for (int i = 1; i <= MUSIC_VOLUME; ++i)
		{
            source.volume = i * 0.1f;
			yield return new WaitForSeconds(0.1f);
			// Stops raising the volume as soon as DisableMusic clears _musicAllowed.
			if (!_musicAllowed)
				break;
		}
	}
	
	public void DisableEffects()
	{
		_effectsAllowed = false;
	}
    public void DisableMusic()
    {
        // Cleared before StopMusic, because StopMusicFade ends early whenever _musicAllowed is
        // true.
        _musicAllowed = false;
        StopMusic();
    }

    public void ChangeMusicVolume(float volumeLevel)
    {
        StartCoroutine(SmoothlyChangeVolume(volumeLevel));
    }

    /// <summary>
    /// Sources are adjusted one after another, each by 0.1 every 0.2 seconds, and can pass the
    /// target: from 0.5 toward 0.35 it goes 0.4, then 0.3, and stops there.
    /// </summary>
    private IEnumerator SmoothlyChangeVolume(float volumLevel)
    {
        foreach (var entry in new List<KeyValuePair<MusicTypes, AudioSource>>(_musicInstantiated))
        {
            if (entry.Value.volume >= volumLevel)
            {
                while (entry.Value.volume > volumLevel)
                {
                    entry.Value.volume -= 0.1f;
                    yield return new WaitForSeconds(0.2f);
                }
            }
            else 
            {
                while (entry.Value.volume < volumLevel)
                {
                    entry.Value.volume += 0.1f;
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }
    }


	public void StopMusic()
	{
        Debug.Log("SoundEffectsController :: StopMusic");
		StartCoroutine(StopMusicFade());
	}
	public void StopMusic(AudioSource source)
	{
        Debug.Log("SoundEffectsController :: StopMusic");
		StartCoroutine(StopMusicFade(source));
	}
	
	private IEnumerator StopMusicFade()
	{
        Debug.Log("SoundEffectsController :: StopMusicFade");
		if (_musicInstantiated.ContainsKey(_currentMusic))
		{
			// Saves the current track's position so EnableMusicFadeIn can resume from it.
			_pausedMusicTime = _musicInstantiated[_currentMusic].time;
		}
		
		foreach (var entry in new List<KeyValuePair<MusicTypes, AudioSource>>(_musicInstantiated))
		{
            Debug.Log("SoundEffectsController :: Stop [" + entry.Key + "]");
            if (entry.Value.volume > 0)
            {
                // Fades 0.4 down to 0.1 in 0.1 second steps, whatever the starting volume.
                for (int i = 4; i > 0; --i)
                {
                    entry.Value.volume = i * 0.1f;
                    yield return new WaitForSeconds(0.1f);
                    // Checked after every step: if music is allowed, the whole coroutine ends,
                    // leaving this and later sources playing; when StopMusic is called without
                    // DisableMusic, this happens after the first step at 0.4.
                    if (_musicAllowed)
                        yield break;
                }
			}
			
			// Sources already at volume 0 skip the fade and stop here at once; muting keeps them
			// silent until SwitchMusic unmutes them.
			entry.Value.Stop();
			entry.Value.volume = 0;
			entry.Value.mute = true;
		}
	}
	private IEnumerator StopMusicFade(AudioSource source)
	{
        Debug.Log("SoundEffectsController :: StopMusicFade - source");

        if (source.volume > 0)
        {
            int i = 4;
            while (i > 0)
            {
                source.volume = i * 0.1f;
                yield return new WaitForSeconds(0.1f);
                --i;
            }
        }

		source.Stop();
        // Reset to full volume so the next Play on this caller-owned source is audible.
        source.volume = 1;
	}
	
	public void PlayMusic(MusicTypes music)
	{
        Debug.Log("SoundEffectsController :: PlayMusic [music=" + music + "] GVars.isMusic = " + isMusic);
		if (audioClips.ContainsKey(music))
		{
			// Coroutines cannot start on an inactive object, so the track waits in the queue for
			// OnEnable.
			if (gameObject.activeInHierarchy)
			{
        		StartCoroutine(SwitchMusic(music));
			}
			else
			{
				Debug.Log ("Add to queue [" + music + "]");
				_toStartMusic.Enqueue(music);
			}
		}
		else 
			Debug.LogWarning ("Audio clip [" + music + "] not found");
	}

	public void PlayEffectDelay(SoundEffectsTypes effect, float time)
	{
		StartCoroutine(WaitForEffect(effect, time));
	}
	private IEnumerator WaitForEffect(SoundEffectsTypes effect, float time)
	{
		// When the delay ends, PlayEffect still checks _effectsAllowed, so disabling effects
		// during the wait cancels the sound.
		yield return new WaitForSeconds(time);
		
		PlayEffect(effect);
	}

	public void PlayEffect(SoundEffectsTypes effect)
	{
		PlayEffect(effect, false);
	}

	public AudioClip GetAudioClip(SoundEffectsTypes effect)
	{
		// Throws KeyNotFoundException for a type without a loaded clip, including None and any
		// type before the load coroutine has run.
		return soundEffects[effect];
	}
	
	/// <summary>
	/// Plays through the first idle pooled source, otherwise a new one if under the cap; with HORN
	/// capped at 5 and five horns playing, a sixth call does nothing. time is the start offset in
	/// seconds.
	/// </summary>
	public void PlayEffect(SoundEffectsTypes effect, bool loop, float time = 0, float volume = 1)
	{
		if (!_effectsInstantiated.ContainsKey(effect))
		{
			_effectsInstantiated[effect] = new ArrayList();
		}
		
		int index = -1;
		for (int i = 0; i < _effectsInstantiated[effect].Count; ++i)
		{
			if (_effectsInstantiated[effect][i] != null)
			{
				AudioSource source = (AudioSource)(_effectsInstantiated[effect][i]);
				
				// A paused source reports isPlaying false, so it counts as idle and is restarted
				// here.
				if (!source.isPlaying)
				{
					index = i;
					break;
				}
			}
		}
		
		if (!_effectsMaxCount.ContainsKey(effect))
		{
			Debug.LogWarning("SoundEffectsController :: effectsMaxCount need record [" + effect.ToString() + "]");
			return;
		}
		
		if (index == -1 && _effectsInstantiated[effect].Count < _effectsMaxCount[effect])
		{
			index = CreateNewAudioSourceEffect(effect);
		}
		
		if (index != -1)
		{
			AudioSource source = (AudioSource)(_effectsInstantiated[effect][index]);
			
			// With effects disabled a source may still be created, but nothing plays.
			if (_effectsAllowed)
			{
				source.loop = loop;
					
				source.time = time;
				source.volume = volume;
				source.Play();
			}
		}
	}
	
	public void StopEffect(SoundEffectsTypes effect)
	{
		// Only the first source of the type is stopped; others in the pool keep playing.
		if (_effectsInstantiated.ContainsKey(effect) && _effectsInstantiated[effect].Count > 0 && _effectsInstantiated[effect][0] != null)
		{
			AudioSource source = (AudioSource)(_effectsInstantiated[effect][0]);
			
			if (source.isPlaying)
			{
				source.Stop();
			}
		}
		else 
			Debug.LogWarning("Effect [" + effect.ToString() + "] not found in Instantiated for STOPPING");
	}
	
	public void PauseAllEffects()
	{
		// Each call replaces the earlier record, so only effects paused by the latest call are
		// resumed.
		_pausedEffects = new List<SoundEffectsTypes>();
		
		foreach(KeyValuePair<SoundEffectsTypes, ArrayList> entry in _effectsInstantiated)
		{
			if(entry.Value.Count > 0 && entry.Value[0] != null)
			{
				AudioSource source = (AudioSource)(entry.Value[0]);
				
				if (source.isPlaying)
				{
					source.Pause();
					_pausedEffects.Add(entry.Key);
				}
			}
		}
	}
	
	public void UnPauseAllEffects()
	{
		foreach(SoundEffectsTypes item in _pausedEffects)
		{
			AudioSource source = (AudioSource)(_effectsInstantiated[item][0]);
			
			// Play on a paused source continues from the pause point.
			source.Play();
		}
	}
	
	public void PauseEffect(SoundEffectsTypes effect)
	{
		if (_effectsInstantiated.ContainsKey(effect) && _effectsInstantiated[effect].Count > 0 && _effectsInstantiated[effect][0] != null)
		{
			AudioSource source = (AudioSource)(_effectsInstantiated[effect][0]);
			
			if (source.isPlaying)
			{
				source.Pause();
			}
		}
		else 
			Debug.LogWarning("Effect [" + effect.ToString() + "] not found in Instantiated for STOPPING");
	}
	
	
	private IEnumerator SwitchMusic(MusicTypes music)
	{
        Debug.Log("SoundEffectsController :: SwitchMusic [music=" + music + "]");
		_pausedMusicTime = 0;
		
        // Если на данный момент музыка где-то играет
		if (_currentMusic != MusicTypes.NONE && _musicInstantiated[_currentMusic].volume > 0 && _musicInstantiated[_currentMusic].mute == false)
		{
            Debug.Log("Disable (fadeout) [" + _currentMusic + "] volume = " + _musicInstantiated[_currentMusic].volume + " mute = " + _musicInstantiated[_currentMusic].mute);
			// fadeout
            for (int i = 9; i > 0; --i)
            {
                _musicInstantiated[_currentMusic].volume = i * 0.1f;
                yield return new WaitForSeconds(0.1f);
            }
		}
		
        // Выключаем вообще все музыки
		foreach (var entry in _musicInstantiated) 
		{
			entry.Value.Stop();
			entry.Value.mute = true;
		}
		
        // Если музыки ещё не было добавлено в литерал - добавляем
		if (!_musicInstantiated.ContainsKey(music) && audioClips.ContainsKey(music))
		{
			CreateNewAudioSourceMusic(music);
		}
		
		if (_musicInstantiated.ContainsKey(music))
		{
			// Starts from silence for the fade-in; when music is not allowed the source is set up
			// but not played, so EnableMusic can start it later.
			_musicInstantiated[music].volume = 0;
			_musicInstantiated[music].mute = false;
			_musicInstantiated[music].loop = true;
			_musicInstantiated[music].playOnAwake = false;

            // если музыка разрешена в игре и isMusic = включён флаг музыки
            if (_musicAllowed && isMusic)
			{
				_musicInstantiated[music].Play();

                // fadein
                for (int i = 1; i <= MUSIC_VOLUME; ++i)
                {
                    _musicInstantiated[music].volume = i * 0.1f;
                    yield return new WaitForSeconds(0.1f);
                }
			}
			
			// Set only after the fade-in ends, so during a switch _currentMusic still names the
			// previous track.
			_currentMusic = music;
		}
	
	}
	
	private int CreateNewAudioSourceEffect(SoundEffectsTypes effect)
	{
		// Returns -1 at the cap, the same limit PlayEffect checks before calling.
		if (_effectsInstantiated[effect].Count >= _effectsMaxCount[effect])
			return -1;
			
		var sourceObject = new GameObject();
		sourceObject.name = effect.ToString();
		// Parented to the controller so the source survives scene loads with it.
		sourceObject.transform.parent = this.transform;
		
		var audiosource = sourceObject.AddComponent<AudioSource>();
		audiosource.clip = soundEffects[effect];

		if (_effectsVolume.ContainsKey(effect))
		{
			audiosource.volume = _effectsVolume[effect];
		}
		
		_effectsInstantiated[effect].Add(audiosource);
		
		// Index of the new source, which PlayEffect plays at once.
		return (_effectsInstantiated[effect].Count - 1);
	}
	
	private void CreateNewAudioSourceMusic(MusicTypes music)
	{
		var sourceObject = new GameObject();
        sourceObject.name = music.ToString();
		sourceObject.transform.parent = this.transform;
		
		var audiosource = sourceObject.AddComponent<AudioSource>();
		audiosource.clip = audioClips[music];
		
		_musicInstantiated[music] = audiosource;
	}
}
