/*
 * Sets up app-wide services once. Init starts a coroutine that creates the Plugin_Agent,
 * SoundManager and BDCommon objects as persistent children of this object, fills in the device and
 * OS fields, and then reports success through the caller's callback. _Init never yields before its
 * end, so the whole setup and the callback run inside the Init call itself. The class also saves
 * preferences, quits the application and loads audio clips from persistent storage or Resources.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using System;

using SimpleJSON;

public class BDFramework : DefineClass
{
	[System.NonSerialized]
	public int deviceScreenWidth;
	[System.NonSerialized]
	public int deviceScreenHeight;
	
	[System.NonSerialized]
	public Plugin_Agent plugin_Agent;
	
	[System.NonSerialized]
	public SoundManager soundManager;
	
	[System.NonSerialized]
	public string osVersion = string.Empty;
	[System.NonSerialized]
	public string osType = string.Empty;
	[System.NonSerialized]
	public string market = string.Empty;
	[System.NonSerialized]
	public string bundleVersion = string.Empty;
	[System.NonSerialized]
	public string deviceId = string.Empty;
	[System.NonSerialized]
	public string lang = string.Empty;
	[System.NonSerialized]
	public string resVersion = "1";
	
	[System.NonSerialized]
	public bool isInit = false;
	[System.NonSerialized]
	public bool isPurchaseProgress = false;

	[System.NonSerialized]
	public int musicTrack = 0;
	
	private System.Action<bool> m_Callback;
	private bool isWorkingExitGame = false;

	/// <summary>
	/// A call made after setup has finished returns at once, and its callback is never invoked.
	/// </summary>
	public void Init(System.Action<bool> callback = null)
	{
		if (isInit)
		{
			return;
		}
		
		// Kept in a field so _Init can call it once and then drop it.
		m_Callback = callback;
		StartCoroutine(_Init());
	}
	
	IEnumerator _Init()
	{
		Transform T = transform;
		
		plugin_Agent 				= (new GameObject("Plugin_Agent")).AddComponent<Plugin_Agent>();
		plugin_Agent.Init();
		plugin_Agent.transform.parent = T;
		DontDestroyOnLoad(plugin_Agent);
		
		// The random 0–9999 suffix gives names such as "SoundManager4821".
		soundManager 				= (new GameObject("SoundManager" + UnityEngine.Random.Range(0, 10000))).AddComponent<SoundManager>();
		soundManager.Init();
		soundManager.transform.parent = T;
		DontDestroyOnLoad(soundManager);
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		osType = "Android";
		market = "google";
		
		deviceId = SystemInfo.deviceUniqueIdentifier;
		LoadUserSetting();
		
		BDCommon bdCommon 		= (new GameObject("BDCommon")).AddComponent<BDCommon>();
		bdCommon.transform.parent = T;
		DontDestroyOnLoad(bdCommon);
		
		bundleVersion 			= BUNDLE_VERSION;
		bdCommon.GetOSVersion((bool success) =>
		{
			if (success)
			{
				osVersion = bdCommon.result;
			}
			else
			{
				osVersion = "Unknown";
			}
		});
		
		bdCommon.GetLanguageCode((bool success) =>
		{
			if (success)
			{
				lang = bdCommon.result;
			}
		});
		
		// Unity's reported size is the default. The BDCommon value below replaces it only if
		// deviceScreenSize already holds a result when the check below runs.
		deviceScreenWidth = Screen.width;
		deviceScreenHeight = Screen.height;
		
		string deviceScreenSize = string.Empty;
		bdCommon.GetDeviceScreenSize((bool success) =>
		{
			if (success)
			{
				deviceScreenSize = bdCommon.result;
			}
		});
		
		if (deviceScreenSize != string.Empty)
		{
			// A result such as "1080,1920" gives width 1080 and height 1920. Fields after the
			// second are ignored, and int.Parse throws on a non-numeric part.
			string[] splitData = deviceScreenSize.Split(',');
			if (splitData.Length >= 2)
			{
				deviceScreenWidth = int.Parse(splitData[0]);
				deviceScreenHeight = int.Parse(splitData[1]);
			}
		}
		
		// Set before the callback, so code run from the callback sees the framework as
		// initialised.
		isInit = true;
		if (m_Callback != null)
		{
			m_Callback(true);
			m_Callback = null;
		}
		yield break;
	}
	
	public void LoadUserSetting()
	{
		
	}
	
	public void SaveUserSetting()
	{
		PlayerPrefs.Save();
	}
	
	public void ExitGame()
	{
		Application.Quit();
	}
	
	public AudioClip LoadSound(string soundName)
	{
		AudioClip clip;
		string localPath		= Application.persistentDataPath + "/";
		string loadPath 		= string.Empty;
		
		// Extensions are tried in the order wav, mp3, ogg, then the bare name, so "bgm" with both
		// bgm.wav and bgm.ogg present loads the wav.
		if (File.Exists(localPath + soundName + ".wav"))
		{
			loadPath = localPath + soundName + ".wav";
		}
		else if (File.Exists(localPath + soundName + ".mp3"))
		{
			loadPath = localPath + soundName + ".mp3";
		}
		else if (File.Exists(localPath + soundName + ".ogg"))
		{
			loadPath = localPath + soundName + ".ogg";
		}
		else if (File.Exists(localPath + soundName))
		{
			loadPath = localPath + soundName;
		}
		
		if (loadPath != string.Empty)
		{
			// The clip is taken once the WWW load has finished.
			WWW www = new WWW("file://" + loadPath);
			while (!www.isDone) { }
			clip = www.GetAudioClip(false);
		}
		else
		{
			// With no local file the clip comes from Resources, and it is null if no AudioClip has
			// that name.
			clip = Resources.Load(soundName, typeof(AudioClip)) as AudioClip;
		}
		
		return clip;
	}
}
