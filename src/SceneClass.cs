/*
 * Base for every scene. On Awake it registers itself as SceneManager's current scene and caches
 * the manager, framework and sound manager. It keeps a stack of open popups that the Escape key
 * closes from the top, and it pauses and resumes music with the application. It also drives a
 * full-screen fade overlay, where the coroutines change only fadeAlpha and Update copies it to the
 * panel while isFade is set. SetFadeColor, activeWidth and activeHeight must be set before
 * InitFade, and InitFade must run before any fade.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class SceneClass : DefineClass {
	protected GameManager gameManager;
	protected BDFramework bdFramework;
	protected JSONNode resultData;
	public bool useAndroidBackButton = true;
	protected string resultCode = string.Empty;
	protected SoundManager soundManager;
	public List<Popup> popupList = new List<Popup>();

	[NonSerialized] public Transform transform;
	[NonSerialized] public float aspectRatio;
	[NonSerialized] public float activeWidth;
	[NonSerialized] public float activeHeight;
	[NonSerialized] public bool isWorking;
	[NonSerialized] public bool isPurchase;
	[NonSerialized] public bool useManualFade;

	private UIPanel panelFade;
	private float fadeAlpha;
	private Texture2D fadeTexture;
	private bool isFade;
	
	public virtual void Awake () {
		gameManager = Singleton<GameManager>.Instance;
		bdFramework = Singleton<GameManager>.Instance.bdFramework;
		soundManager = Singleton<GameManager>.Instance.bdFramework.soundManager;

		// Each newly loaded scene replaces the previous one here, so Popup.Init and SceneManager's
		// loading UI use this scene.
		Singleton<SceneManager>.Instance.currentScene = this;
		transform = GetComponent<Transform>();
	}

	public virtual void Update() {
		if(isFade) panelFade.alpha = fadeAlpha;

		// The back key is ignored while isWorking is set or useAndroidBackButton is off; otherwise
		// it closes the top popup.
		if(Input.GetKeyUp(KeyCode.Escape) && !isWorking && useAndroidBackButton) {
			if(popupList.Count > 0) ClosePopup(true);
			else if(Singleton<SceneManager>.Instance.currentSceneName == string.Empty) return;
		}
	}

	private void OnApplicationPause(bool pauseStatus) {
		if(!pauseStatus) {

			// Resuming clears isWorking, so a flag left set during the pause cannot block the back
			// key.
			isWorking = false;
			Debug.Log("OnResume");

			if(soundManager != null) soundManager.ResumeBGM();
		}
		else {
			Debug.Log("OnPause");
			if(soundManager != null) soundManager.PauseBGM();
		}
	}

	public void ManualFade() {
		// This runs at most once per request: the flag is cleared, then the overlay fades from
		// opaque to clear after 0.5 s, over 0.3 s.
		if(!useManualFade) return;
		useManualFade = false;
		Singleton<SceneManager>.Instance.isStartFade = false;
		FadeIn(0.5f, 0.3f);
	}

	IEnumerator isWorkingTurnOff() {
		yield return new WaitForSeconds(1.2f);
		isWorking = false;
	}

	public void ShowPopup(Popup popup) {
		popupList.Add(popup);
	}

	/// <summary>
	/// With isBackkey, the top popup's Close is called, and that Close calls back here without the
	/// flag to remove the entry. Without isBackkey, the last entry is removed directly. An empty
	/// list does nothing.
	/// </summary>
	public void ClosePopup(bool isBackkey = false) {
		int popupCount = popupList.Count - 1;
		if(popupCount < 0) return;
		else if(isBackkey) {
			popupList[popupCount].Close();
		}
		else {
			popupList.RemoveAt(popupCount);
		}
	}
	
	public void AlterPopup(string message, int buttonCount, Action<string> ok_callback = null, Action<string> cancel_callback = null) {
		// currentSceneName stays empty until a SceneManager load has finished, so no alert is
		// shown before then.
		if(Singleton<SceneManager>.Instance.currentSceneName == string.Empty) return;
		// The scene's own AlterPopup lives under the scene object, and is inactive while closed.
		GetComponentInChildren<AlterPopup>(true).Show(message, buttonCount, ok_callback, cancel_callback);
	}

	
	////////////////////////////////////////////////////////////////////////////////////////////
	//Base64Encode/////////////////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////////////////////////////////
	public string Base64Encode(string inputText) {
		var inputBytes = System.Text.Encoding.UTF8.GetBytes(inputText);
		// UTF-8 bytes are converted to Base64, so "hi" gives "aGk=".
		var outPutText = System.Convert.ToBase64String(inputBytes);
		return outPutText;
	}

	////////////////////////////////////////////////////////////////////////////////////////////
	//Base64Decode/////////////////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////////////////////////////////
	public string Base64Decode(string encodedText) {
		// Throws FormatException when the text is not valid Base64.
		var decodedBytes = System.Convert.FromBase64String(encodedText);
		var outPutText = System.Text.Encoding.UTF8.GetString(decodedBytes);
		return outPutText;
	}

	////////////////////////////////////////////////////////////////////////////////////////////
	//Fade Functions////////////////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////////////////////////////////
	public void SetFadeColor(Color newFadeColor) {
		// Only a texture made before InitFade reaches the overlay; a later call does not update
		// it.
		fadeTexture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
		fadeTexture.SetPixel(1, 1, newFadeColor);
		fadeTexture.Apply();
	}

	public void InitFade() {
		panelFade = new GameObject("panelFade").AddComponent<UIPanel>();
		panelFade.transform.parent = transform;
		panelFade.transform.localScale = new Vector3(1f, 1f, 1f);
		panelFade.depth = 10;
		panelFade.sortingOrder = 10000;
		panelFade.gameObject.layer = LayerMask.NameToLayer("UI");

		UITexture imgFade = new GameObject("imgFade").AddComponent<UITexture>();
		imgFade.transform.parent = panelFade.transform;
		imgFade.transform.localScale = new Vector3(1f, 1f, 1f);
		imgFade.mainTexture = fadeTexture;
		imgFade.type = UIBasicSprite.Type.Sliced;
		// The overlay is 20 units larger than the active area in each direction, so 1280 x 720
		// gives 1300 x 740.
		imgFade.width = (int) activeWidth + 20;
		imgFade.height = (int) activeHeight + 20;

		// A collider of the same size lets the overlay catch UI input while it is active.
		BoxCollider2D imgFadeCollider = imgFade.gameObject.AddComponent<BoxCollider2D>();
		imgFadeCollider.size = new Vector2(imgFade.width, imgFade.height);

		panelFade.gameObject.SetActive(false);
	}

	public void FadeIn(float fadeInDelay = 0f, float fadeInTime = 0.3f) {
		panelFade.gameObject.SetActive(true);
		StartCoroutine(_FadeIn(fadeInDelay, fadeInTime));
	}

	public IEnumerator _FadeIn(float fadeInDelay = 0f, float fadeInTime = 0.3f) {
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(fadeInDelay);
		isFade = true;
		fadeAlpha = 1f;

		// Each frame subtracts deltaTime/fadeInTime, clamped to 1. At 60 fps and 0.3 s that is
		// about 0.056 per frame, or roughly 18 frames, and a fadeInTime of 0 finishes in one step.
		while(fadeAlpha > 0f) {
			yield return null;
			fadeAlpha -= Mathf.Clamp01(Time.deltaTime / fadeInTime);
		}
		// The loop can overshoot below zero, so the final value is set and written directly before
		// the panel is hidden.
		fadeAlpha = 0f;
		panelFade.alpha = fadeAlpha;
		panelFade.gameObject.SetActive(false);
		yield return new WaitForEndOfFrame();
		isFade = false;
	}

	public void FadeOut(float fadeOutDelay = 0f, float fadeOutTime = 0.3f) {
		StartCoroutine(_FadeOut(fadeOutDelay, fadeOutTime));
	}

	public IEnumerator _FadeOut(float fadeOutDelay = 0f, float fadeOutTime = 0.3f) {
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(fadeOutDelay);
		isFade = true;
		// Unlike _FadeIn, the overlay stays active and opaque at the end, covering the screen
		// until a later fade-in.
		panelFade.gameObject.SetActive(true);
		fadeAlpha = 0f;
		
		while(fadeAlpha < 1f) {
			yield return null;
			fadeAlpha += Mathf.Clamp01(Time.deltaTime / fadeOutTime);
		}
		fadeAlpha = 1f;
		panelFade.alpha = fadeAlpha;
		yield return new WaitForEndOfFrame();
		isFade = false;
	}
}
