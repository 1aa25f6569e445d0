/*
 * Logs each incoming string with a "temp" prefix; the method names match callback members declared
 * on GartelixObject, and the class holds no state.
 */
using UnityEngine;
using SimpleJSON;

public class GartelixTemp : MonoBehaviour
{	
	public void SetUserName(string name)
	{
		Debug.Log("temp SetUserName : " + name);
	}
	
	public void TalkBack(string str)
	{
		Debug.Log("temp TalkBack : " + str);
	}
	
	public void firstSentence(string str)
	{
		Debug.Log("temp firstSentence : " + str);
	}
	
	public void receiveAction(string str)
	{
		Debug.Log("temp receiveAction : " + str);
	}
	
	public void receiveLog(string str)
	{
		Debug.Log("temp receiveLog : " + str);
	}
}
