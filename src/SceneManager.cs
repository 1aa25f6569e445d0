/*
 * Loads scenes one at a time and keeps a back-navigation history. LoadLevel records the target and
 * starts ReplaceScene, which can show a loading bar and a faded loading screen, loads the scene
 * asynchronously with activation held back, then activates it and updates the history. isWorking
 * stays set for the whole load, and LoadLevel and GoBack ignore calls while it is set.
 * prevSceneList and prevParam are parallel lists whose last entry is the scene now shown.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class SceneManager : Singleton<SceneManager> {
	public enum Transition {
		FadeInOutBlack,
	}

	[NonSerialized] public string levelName = string.Empty;
	[NonSerialized] public JSONNode levelParam;
	[NonSerialized] public JSONNode resultData;
	[NonSerialized] public string levelResult = string.Empty;
	private int resultCode = -1;
	private int loadLevelTimeOut = 5000;

	
	private bool isGoBack, isError;
	[NonSerialized] public bool isStartFade;
	private List<string> prevSceneList = new List<string>();
	private List<JSONNode> prevParam = new List<JSONNode>();
	[NonSerialized] public string currentSceneName = string.Empty;
	[NonSerialized] public SceneClass currentScene;
	private Transition transition;

	private bool isWorking = false;
	
	private string m_LoadingScreenPrefab = string.Empty;
	private string m_LoadingBarPrefab = string.Empty;
	private float m_LoadingScreenMinTime;
	
	// Helper Functions //////////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////////////////////////////////
	public string MakeParam(Dictionary<string,string> paramData) {
		// Pairs are joined as key=value with "&" between them, without encoding: {a:1, b:2} gives
		// "a=1&b=2", and an empty dictionary gives an empty string.
		string param = string.Empty;
		foreach (KeyValuePair<string, string> data in paramData) {
			if (param != string.Empty) param += "&";

			param+= data.Key + "=" + data.Value;
		}
		
		return param;
	}

	public Dictionary<string, string> ParseParam(string param) {
		Dictionary<string,string> paramData = new Dictionary<string,string>();
		string[] words = (param+"&").Split('&');				
		
		for (int i=0; i<words.Length; i++) {	
			string[] keyValue = words[i].Split('=');
			// Pieces with no "=" are skipped, a repeated key keeps its last value, and "k=a=b"
			// keeps only "a".
			if (keyValue.Length < 2) continue;
			paramData[keyValue[0]] = keyValue[1];
		}
		
		return paramData;
	}

	public void SetPrevParam(JSONNode param) {
		// This replaces the stored parameter of the current history entry, which is used when
		// going back to it; it throws when the history is empty.
		prevParam[prevParam.Count-1] = param;
	}

	////////////////////////////////////////////////////////////////////////////////////////////
	//백버튼 처리///////////////////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////////////////////////////////
	public void GoBack() {
		// A back press while a load runs is dropped, as LoadLevel drops it, and keeps the history.
		if (isWorking) return;

		// With no history, a back press goes to MainScene unless MainScene is already shown.
		if (prevSceneList.Count == 0)
		{
			if (currentSceneName != "MainScene") {
				LoadLevel ("MainScene", null, Transition.FadeInOutBlack);
			}

			return;
		}
		
		isGoBack = true;
		
		// With one entry, MainScene is loaded, and that load clears the history.
		if (prevSceneList.Count < 2){
			LoadLevel ("MainScene", null, Transition.FadeInOutBlack);
		}
		else
		{
			// For a history of [A, B, C] with C shown, this loads B with its saved parameter and
			// trims both lists to [A, B]; isGoBack then stops B from being added again. prevParam
			// is trimmed first, while prevSceneList still gives the old count.
			LoadLevel(prevSceneList[prevSceneList.Count-2], prevParam[prevSceneList.Count-2], Transition.FadeInOutBlack);
			prevParam.RemoveAt(prevSceneList.Count-1);
			prevSceneList.RemoveAt(prevSceneList.Count-1);
		}
	}

	public void GoBackStep() {
	}
	
	private IEnumerator ReplaceScene() {
		isError = false;
		
		GameObject panelLoadingBar = null;
		
		if (m_LoadingBarPrefab != string.Empty && currentScene != null) {
			panelLoadingBar = Instantiate(Resources.Load("Prefabs/" + m_LoadingBarPrefab), Vector3.zero, Quaternion.identity) as GameObject;
			panelLoadingBar.transform.parent = currentScene.transform;
			panelLoadingBar.transform.localScale = new Vector3(1f, 1f, 1f);
			panelLoadingBar.transform.localPosition = new Vector3(0f, 0f, 0f);
		}

		if (m_LoadingScreenPrefab != string.Empty && currentScene != null) {
			// The fade-out, the loading screen and the fade-in run in order because the fade
			// coroutines are yielded directly.
			if(transition == Transition.FadeInOutBlack) yield return currentScene._FadeOut(0f, 0.3f);

			GameObject panelLoading = Instantiate(Resources.Load("Prefabs/" + m_LoadingScreenPrefab), Vector3.zero, Quaternion.identity) as GameObject;
			panelLoading.transform.parent = currentScene.transform;
			panelLoading.transform.localScale = new Vector3(1f, 1f, 1f);
			panelLoading.transform.localPosition = new Vector3(0f, 0f, 0f);

			if(transition == Transition.FadeInOutBlack) yield return currentScene._FadeIn(0f, 0.3f);
			
			yield return new WaitForEndOfFrame();
		}
		
		int prevTickCount = Environment.TickCount;

		string sceneName = levelName;
		AsyncOperation asyncOp = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
		// While activation is held, Unity stops progress at 0.9, so this wait ends once everything
		// but activation is done.
		asyncOp.allowSceneActivation = false;
		
		while (asyncOp.progress <= 0.8f) {
			yield return null;
		}

		yield return new WaitForSeconds(0.3f);
		
		if(transition == Transition.FadeInOutBlack) isStartFade = true;

		if (m_LoadingScreenPrefab != string.Empty && currentScene != null) {
			// m_LoadingScreenMinTime is in milliseconds, like TickCount, so a minimum of 2000 with
			// 1200 ms elapsed adds a 0.8 s wait.
			float loadingScreenLeftTime = (m_LoadingScreenMinTime - (Environment.TickCount - prevTickCount)) / 1000f;
			
			if (loadingScreenLeftTime > 0) {
				yield return new WaitForSeconds(loadingScreenLeftTime);
			}
		}

		asyncOp.allowSceneActivation = true;
		while (!asyncOp.isDone) {
			yield return null;
		}

		if (panelLoadingBar != null) {
			Destroy(panelLoadingBar);
		}
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0.2f);
		
		bool isPrevScene = false;
		// MainScene resets the history, StartScene is never recorded, and a scene equal to the
		// last entry is not added twice; back loads were already trimmed in GoBack and add
		// nothing.
		if(levelName == "MainScene") {
			prevSceneList.Clear();
			prevParam.Clear();
		}
		else if(isGoBack == false) {
			if(prevSceneList.Count > 0 && prevSceneList[prevSceneList.Count-1] == levelName) {
				isPrevScene = true;
			}
			if(levelName != "StartScene" && !isPrevScene) { // 예외 씬 처리
				prevSceneList.Add(levelName);
				prevParam.Add(levelParam);
			}
		}
		
		currentSceneName = levelName;
		isGoBack = false;
		// isWorking is cleared only after the history is updated, so a new load cannot start
		// against half-updated lists.
		isWorking = false;
	}
	
	/// <summary>
	/// An empty name is rejected. The transition defaults to 0, which is FadeInOutBlack.
	/// </summary>
	public void LoadLevel(string _levelName, JSONNode param=null, Transition transition=0) {
		if (_levelName == string.Empty) {
			if(DefineClass.debugMode) UnityEngine.Debug.Log("levelName is empty");
			return;
		}

		if (isWorking) return;
		
		if(DefineClass.debugMode) UnityEngine.Debug.Log("LoadLevel: " + _levelName);
		
		levelName = _levelName;
		levelParam = param;
		this.transition = transition;

		isWorking = true;

		StartCoroutine(ReplaceScene());
	}
	
	public void SetLoadingScreen(string loadingScreenPrefab, float minTime = 0f) {
		m_LoadingScreenPrefab = loadingScreenPrefab;
		m_LoadingScreenMinTime = minTime;
	}
	
	public void SetLoadingBar(string loadingBarPrefab) {
		m_LoadingBarPrefab = loadingBarPrefab;
	}

	protected void SetCurrentScene(SceneClass currentScene, string currentSceneName = "") {
		this.currentScene = currentScene;
		this.currentSceneName = currentSceneName;
	}
}
