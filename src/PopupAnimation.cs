/*
 * Plays the open and close tweens for a popup's "Popup" child. Opening scales from 0 to 1 and
 * fades from 0 to 1 in 0.2 s, while closing reverses only the fade. When the fade ends, OnFinished
 * clears the scene's isWorking flag and, when closing, hides the popup.
 */
using UnityEngine;

public class PopupAnimation : MonoBehaviour {
	private GameObject G;
	
	private Popup popup;

	private UISprite spPopup;

	private TweenScale twScale;
	private TweenAlpha twAlpha;

	private bool isClose;

	public void Init() {
		G = gameObject;

		popup = transform.parent.GetComponent<Popup>();

		spPopup = GetComponent<UISprite>();

		twScale = G.AddComponent<TweenScale>();
		twScale.enabled = false;
		twScale.from = new Vector3(0f, 0f, 0f);
		twScale.to = new Vector3(1f, 1f, 1f);
		twScale.duration = 0.2f;

		twAlpha = G.AddComponent<TweenAlpha>();
		twAlpha.enabled = false;
		twAlpha.from = 0f;
		twAlpha.to = 1f;
		twAlpha.duration = 0.2f;
		twAlpha.AddOnFinished(OnFinished);
	}

	public void Show() {
		isClose = false;
		
		twScale.ResetToBeginning();
		twAlpha.ResetToBeginning();

		spPopup.alpha = 0f;
		
		popup.gameObject.SetActive(true);
		G.SetActive(true);

		twScale.PlayForward();
		twAlpha.PlayForward();
	}

	public void Close() {
		isClose = true;
		// The scale is not reversed, so the panel fades out at full size; the next Show resets it
		// to 0.
		twAlpha.PlayReverse();
	}

	public void OnFinished() {
		popup.currentScene.isWorking = false;
		
		if(isClose) {
			popup.gameObject.SetActive(false);
			G.SetActive(false);
		}
	}
}
