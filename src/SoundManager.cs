/*
 * Plays sound effects through a pool of 50 AudioSources and music through a single source, loading
 * clips by name through the framework and caching them in lists. PlaySFX returns the pool slot it
 * used, which StopSFX takes. Music runs either as a single clip (mode "BGM") or as a playlist
 * (mode "TRACK"), where a check every 5 s starts the next track once one ends. PauseBGM and
 * ResumeBGM save and restore the playback position.
 */
using UnityEngine;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System;

public class SoundManager : MonoBehaviour {
	class AudioClipCache {
		public AudioClip audioClip;
		public string audioName;
	};

	private const int SFX_BUFFER_COUNT = 50;
	private AudioSource bgmSource;
	private AudioSource[] sfxSource = new AudioSource[SFX_BUFFER_COUNT];
	private AudioListener audioListener;
	
	private List<AudioClipCache> bgmList = new List<AudioClipCache>();
	[SerializeField] private List<AudioClipCache> sfxList = new List<AudioClipCache>();
	private List<string> trackList = new List<string>();

	private string lastMode = "BGM";
	private string lastBGMName = string.Empty;

	private float bgmTime;

	public bool useSound = true;
	public bool useBGM = true;
	public bool isBGMPlaying;
	public bool isPaused;
	
	private int sfxIndex;
	private bool isInit;

	private System.Random rng = new System.Random();
	private int trackNo;

	void Awake () {
		Init();
	}

	public void Init() {
		// The guard stops a second call, such as Awake after an explicit Init, from creating a
		// second set of sources.
		if(isInit) return;
		
		audioListener = new GameObject("audioLisenter").AddComponent<AudioListener>();
		audioListener.transform.parent = transform;
		audioListener.name = "audioListener";

		bgmSource = new GameObject("bgmSource").AddComponent<AudioSource>();
		bgmSource.transform.parent = transform;
		bgmSource.name = "bgmSource";
		bgmSource.volume = 0.3f;

		for(int i = 0; i < SFX_BUFFER_COUNT; i++) {
			sfxSource[i] = new GameObject("sfxSource" + (i + 1)).AddComponent<AudioSource>();
			sfxSource[i].transform.parent = transform;
			sfxSource[i].volume = 1f;
		}

		isInit = true;
	}


	////////////////////////////////////////////////////////////////////////////////////////////
	// 사운드 선호딩 ///////////////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////////////////////////////////
	public int PreloadSFX(string soundName) {
		// There is no duplicate check, so preloading the same name twice adds two entries, and
		// lookups find the first.
		AudioClipCache acc = new AudioClipCache();
		acc.audioClip = Singleton<GameManager>.Instance.bdFramework.LoadSound(soundName);
		acc.audioName = soundName;
		sfxList.Add(acc);
		return sfxList.Count - 1;
	}
	
	public int PreloadBGM(string soundName) {
		AudioClipCache acc = new AudioClipCache();
		acc.audioClip = Singleton<GameManager>.Instance.bdFramework.LoadSound(soundName);
		acc.audioName = soundName;
		bgmList.Add(acc);
		return bgmList.Count - 1;
	}

	////////////////////////////////////////////////////////////////////////////////////////////
	// 사운드 재생 /////////////////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////////////////////////////////
	public void PlaySFXDelay(string soundName, float delay) {
		StartCoroutine(_PlaySFXDelay(soundName, delay));
	}

	private IEnumerator _PlaySFXDelay(string soundName, float delay) {
		yield return new WaitForSeconds(delay);
		PlaySFX(soundName);
	}

	public int PlaySFX(string soundName, bool loop = false) {
		int index = -1;

		for(int i = 0; i < sfxList.Count; i++) {
			if(sfxList[i].audioName == soundName) {
				index = i;
				break;
			}
		}

		// A name not yet cached is loaded and cached on first play.
		if(index == -1) index = PreloadSFX(soundName);

		// Scans forward from the last slot used for a source that is idle, wrapping to 0 after the
		// last one. When every source is busy, the slot the scan started from is taken.
		for(int n = 0; n < SFX_BUFFER_COUNT && sfxSource[sfxIndex].GetComponent<AudioSource>().isPlaying; n++) {
			sfxIndex++;
			
			if(sfxIndex >= SFX_BUFFER_COUNT) {
				sfxIndex = 0;
			}
		}
		
		sfxSource[sfxIndex].GetComponent<AudioSource>().loop = loop;
		sfxSource[sfxIndex].GetComponent<AudioSource>().clip = sfxList[index].audioClip;
		// With useSound off, the clip is assigned but not played, and the slot is still returned
		// and stepped past.
		if(this.useSound == true) {
			sfxSource[sfxIndex].Play();
		}
		
		int sendIndex = sfxIndex;
		
		// Stepping past the used slot makes the next scan start at a fresh one. For example, if
		// sfxIndex is 49 and that source is idle, slot 49 is used, sfxIndex wraps to 0 and 49 is
		// returned.
		sfxIndex++;
		if(sfxIndex >= SFX_BUFFER_COUNT) {
			sfxIndex = 0;
		}
		
		// The slot can later go to another sound, so StopSFX with an old index stops whatever that
		// source holds at that time.
		return sendIndex;
	}
	
	public void StopSFX(int _sfxIndex) {
		sfxSource[_sfxIndex].Stop();
		// Clearing the clip and the loop flag leaves the source idle for the next scan.
		sfxSource[_sfxIndex].GetComponent<AudioSource>().clip = null;
		sfxSource[_sfxIndex].GetComponent<AudioSource>().loop = false;
	}
	
	////////////////////////////////////////////////////////////////////////////////////////////
	// 배경음악 트랙 재생 //////////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////////////////////////////////	
	public void PauseBGM() {
		// Repeated calls are ignored, and the position is saved even when nothing is playing.
		if(isPaused) return;
		isPaused = true;
		bgmTime = bgmSource.time;
		if(isBGMPlaying) bgmSource.Pause();
		isBGMPlaying = false;
	}
	
	public void ResumeBGM() {
		if(!isPaused) return;
		isPaused = false;
		
		// With music turned off, the paused state is cleared but nothing starts.
		if(useBGM == false) return;
		
		bgmSource.time = bgmTime;
		if(!isBGMPlaying) bgmSource.Play();
		isBGMPlaying = true;
	}
	
	public void SetUseBGM(bool _useBGM) {
		useBGM = _useBGM;
		// Turning music on only resumes what PauseBGM stopped; it does not start a new clip.
		if(_useBGM) ResumeBGM();
		else PauseBGM();
	}

	public void SetUseSound(bool _useSound) {
		useSound = _useSound;
	}

	////////////////////////////////////////////////////////////////////////////////////////////
	// 배경음악 트랙 재생 //////////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////////////////////////////////	
	private void Shuffle<T>(IList<T> list) {  
		int n = list.Count;  
		// This is a Fisher–Yates shuffle: for 3 items, index 2 swaps with a random index from 0 to
		// 2, then index 1 with one from 0 to 1.
		while(n > 1) {  
			n--;
			int k = rng.Next(n + 1);
			T value = list[k];  
			list[k] = list[n];  
			list[n] = value;  
		}  
	}
	
	public void ShuffleBGMTrack() {
		Shuffle(trackList);
	}

	public void AddBGMTrack(string newTrack) {
		trackList.Add(newTrack);
	}

	public void PlayBGMTrack(int newTrackNo = -1) {
		if(trackList.Count == 0) return;
		if(lastMode == "TRACK" && isBGMPlaying) return;
		
		// -1 continues from trackNo, and any other value jumps to that track and must be inside
		// trackList. Tracks play without looping so that their end can be detected.
		if(newTrackNo == -1) PlayBGM(trackList[trackNo++], false);
		else { trackNo = newTrackNo; PlayBGM(trackList[trackNo++], false); }

		// With 3 tracks and trackNo 2, track 2 plays and trackNo wraps from 3 to 0.
		if(trackNo >= trackList.Count) trackNo = 0;
		
		lastMode = "TRACK";

		// Cancelling first keeps only one repeating check, which first runs after 5 s and then
		// every 5 s.
		CancelInvoke("CheckBGMFinished");
		InvokeRepeating("CheckBGMFinished", 5.0f, 5.0f);
	}

	private void CheckBGMFinished() {
		if(!bgmSource.isPlaying && !isPaused) {
			// Clearing isBGMPlaying lets PlayBGMTrack pass its guard and start the next track.
			isBGMPlaying = false;
			PlayBGMTrack();
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////
	// 배경음악 재생 ///////////////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////////////////////////////////
	public int PlayBGM(string soundName, bool loop = true) {
		// Asking again for the clip that is already playing returns -1 without restarting it.
		if(soundName == lastBGMName && isBGMPlaying) return -1;
		lastMode = "BGM";
		int index = -1;

		for(int i = 0; i < bgmList.Count; i++) {
			if(bgmList[i].audioName == soundName) {
				index = i;
				break;
			}
		}
		
		if(index == -1) index = PreloadBGM(soundName);
		
		bgmSource.loop = loop;
		bgmSource.GetComponent<AudioSource>().clip = bgmList[index].audioClip;
		// While paused or with music off, the clip is assigned and its name recorded, but playback
		// is not started.
		if(!isPaused && useBGM) {
			bgmSource.time = 0f;
			bgmTime = 0f;
			isBGMPlaying = true;
			bgmSource.Play();
		}
		lastBGMName = bgmList[index].audioName;

		return index;
	}

	public void StopBGM() {
		bgmSource.Stop();
		isBGMPlaying = false;
		bgmSource.GetComponent<AudioSource>().clip = null;
		// Clearing the name lets the next PlayBGM of the same clip start it.
		lastBGMName = string.Empty;
	}

	////////////////////////////////////////////////////////////////////////////////////////////
	// 볼륨 조절	///////////////////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////////////////////////////////
	public void SetBGMVolume(float volume = 1f) {
		UnityEngine.Debug.Log("SetBGMVolume : " + volume);
		bgmSource.volume = volume;
	}
	
	public void SetSFXVolume(float volume = 1f) {
		for(int i = 0; i < sfxSource.Length; i++) {
			sfxSource[i].volume = volume;
		}
	}

	void OnApplicationPause(bool pause) {
		if(pause) {
			// In playlist mode, the check stops during a pause and restarts 5 s after resume.
			if(lastMode == "TRACK") CancelInvoke("CheckBGMFinished");
		}
		else {
			if(lastMode == "TRACK") InvokeRepeating("CheckBGMFinished", 5.0f, 5.0f);
		}
	}
}
