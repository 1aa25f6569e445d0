/*
 * Base for popups. Init finds the "Popup" and "BlackMask" children and must run before Show or
 * Close. Show pushes the popup onto the scene's list and fades the mask to half opacity in 0.2 s.
 * Close pops the scene's last entry and reverses both animations.
 */
using UnityEngine;

public class Popup : MonoBehaviour {
	protected GameObject G;
	
	protected PopupAnimation popupAnimation;

	protected GameManager gameManager;

	[System.NonSerialized] public SceneClass currentScene;

	protected GameObject blackMask;
	private TweenAlpha twAlphaBlackMask;

	public virtual void Init() {
		G = gameObject;

		popupAnimation = transform.FindChild("Popup").GetComponent<PopupAnimation>();
		popupAnimation.Init();

		gameManager = Singleton<GameManager>.Instance;

		currentScene = Singleton<SceneManager>.Instance.currentScene;

		blackMask = transform.FindChild("BlackMask").gameObject;
		twAlphaBlackMask = blackMask.AddComponent<TweenAlpha>();
		twAlphaBlackMask.enabled = false;
		twAlphaBlackMask.from = 0f;
		twAlphaBlackMask.to = 0.5f;
		twAlphaBlackMask.duration = 0.2f;
	}

	public virtual void Show() {
		currentScene.ShowPopup(this);
		
		popupAnimation.Show();

		twAlphaBlackMask.PlayForward();
	}

	public virtual void Close() {
		// This removes the scene's last list entry, which is this popup when it is the topmost
		// one.
		currentScene.ClosePopup();
		
		popupAnimation.Close();
		
		twAlphaBlackMask.PlayReverse();
	}
}
