/*
 * Plays sound effects and background music through three AudioSources that Start adds to this
 * GameObject: one for effects, one for music and one for the circle-jump effect, each with its own
 * volume. The sound and music switches are stored in PlayerPrefs under "sound" and "music". The
 * play and start calls reread them through GetOn. OnOffSound and OnOffMusic write them and raise
 * the change events. Start has to run before any other call, because the sources stay null until
 * then.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class AudioController: Singleton<AudioController>
{
	public event Action OnSounsStateChanged;
	public event Action OnMusicStateChanged;
	
	[Range (0,1)]
	public float soundPower = 1f;
	[Range (0,1)]
	public float musicPower = 0.3f;
	[Range (0,1)]
	public float circleJumpPower = 0.1f;

    public AudioClip[]	sounds;
	public AudioClip[]	music;
	public AudioClip	circle_music;
    
    private AudioSource musicSource;
    private AudioSource soundSource;
	private AudioSource circleJumpSource;

	//Add objects to audio controller and init it
    void Start()
	{
        soundSource = 		gameObject.AddComponent<AudioSource>();
        musicSource = 		gameObject.AddComponent<AudioSource>();
		circleJumpSource = 	gameObject.AddComponent<AudioSource>();
		soundSource.volume = soundPower;
		musicSource.volume = musicPower;
		circleJumpSource.volume = circleJumpPower;

		if (GetOn("music"))
        	StartMusic();
    }

	//Play any kind of music and sounds if need
	//If forced = true - play sound even if we turn off the sound
	public void PlaySound(SoundType sound)
	{
		PlaySound(sound, false);
	}

	public void PlaySound(SoundType sound, bool forced)
	{
		if (!GetOn("sound")&& !forced)
			return;
		// The clip is chosen by the enum's integer value, so the sounds array must be ordered like
		// SoundType. A null slot is logged instead of played.
		AudioClip clip = sounds[(int)sound];
		if(clip) 
		{
			if (sound == SoundType.CircleJump)
				circleJumpSource.PlayOneShot(clip);
			else
				soundSource.PlayOneShot(clip);

		}else
			Debug.LogError("HEXUS, Audio clip not found " + sound);
	}

    public void StartMusic()
	{
        if (!GetOn("music"))
			return;
		// Picks one of the first two music clips with equal odds, so the music array needs at
		// least two entries.
		musicSource.clip = UnityEngine.Random.value < 0.5f? music[0] : music[1];
		musicSource.loop = true;
		musicSource.Play();
    }

	public void StartCircleMusic()
	{
		if (!GetOn("sound"))
			return;
		musicSource.clip = circle_music;
		musicSource.loop = true;
		musicSource.Play ();
	}

	public void StopMusic()
	{
		if(musicSource.isPlaying)
	       	musicSource.Stop();
	}
    
	public void ResumeMusic()
	{
        if (!GetOn("music"))
			return;
		musicSource.UnPause ();
	}

	public void PauseMusic()
	{
		if(musicSource.isPlaying)
			musicSource.Pause();
	}

	public bool GetOn(string musicOrSound)
	{
		// A missing key counts as off, so both switches read as off until OnOffSound or OnOffMusic
		// stores a 1.
		return ((PlayerPrefs.HasKey(musicOrSound) && PlayerPrefs.GetInt(musicOrSound) == 1) ? true : false);
	}

	
	public void OnOffSound(bool on)
	{
		if (GetOn("sound") != on)
		{
			PlayerPrefs.SetInt("sound", on? 1:0);
			if (OnSounsStateChanged != null) OnSounsStateChanged();
		}
	}

	public void OnOffMusic(bool on)
	{
		// Nothing happens unless the state actually changes, so listeners fire only on a real
		// change. Music is then started or stopped to match the new setting.
		if (GetOn("music") != on)
		{
			PlayerPrefs.SetInt("music", on? 1:0);
			if (OnMusicStateChanged != null) OnMusicStateChanged();
			if (on)
				StartMusic();
			else
				StopMusic();
		}
	}
}
