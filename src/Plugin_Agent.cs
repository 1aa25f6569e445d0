/*
 * Forwards game requests to the current Android activity over JNI. Init must run first, because
 * every other method calls through the activity object it fetches.
 */
using UnityEngine;
using SimpleJSON;

public class Plugin_Agent : MonoBehaviour
{
	private AndroidJavaClass ajc;
	private AndroidJavaObject plugin;
	
	public void Init()
	{
		AndroidJNI.AttachCurrentThread();
		ajc 	= new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		plugin 	= ajc.GetStatic<AndroidJavaObject>("currentActivity");
	}

	public void GetSurrounding(string gameObjectName, string surroundings)
	{
		plugin.Call("getSurrounding", gameObjectName, surroundings);
	}

	public void GetAction(string gameObjectName,
		int hour,
		string loc,
		int pq,
		int iq,
		int sq,
		int hunger)
	{
		// The last argument is always the fixed string "summer".
		plugin.Call("getAction", gameObjectName, hour, loc, pq, iq, sq, hunger, "summer");
	}

	public void AddPercept(string gameObjectName, string jsonData)
	{
		// Logs the payload for one fixed object name only; every call is still forwarded.
		if(gameObjectName == "John")
			Debug.Log("name : " + gameObjectName + ", json : " + jsonData);
		plugin.Call("addPercept", gameObjectName, jsonData);
	}

	public void RequestFirstSentence(string objname, string calledname, int type)
	{
		plugin.Call("requestFirstSentence", objname, calledname, type);
	}

	public void TalkToNPC(string objname, string charname, string str, int type)
	{
		plugin.Call("talkToNPC", objname, charname, str, type);
	}

	public void RequestSR(string objname)
	{
		plugin.Call("requestSR", objname);
	}
}
