/*
 * Shows a message with zero, one or two button groups and passes the string "success" to the
 * stored callback when a button is pressed. Popup.Init must have run first, because base.Show uses
 * the scene and animation it sets up.
 */
using UnityEngine;
using System;

public class AlterPopup : Popup {
	[SerializeField] private UILabel lblMessage;
	
	[SerializeField] private GameObject oneButton;
	[SerializeField] private GameObject twoButton;

	private Action<string> ok_Callback;
	private Action<string> cancel_Callback;

	public void Show(string message, int buttonCount, Action<string> _ok_callback = null, Action<string> _cancel_callback = null) {
		ok_Callback = _ok_callback;
		cancel_Callback = _cancel_callback;

		lblMessage.text = message;

		// Counts other than 0, 1 or 2 leave both button groups as they were.
		if(buttonCount == 0) {
			oneButton.SetActive(false);
			twoButton.SetActive(false);
		}
		else if(buttonCount == 1) {
			oneButton.SetActive(true);
			twoButton.SetActive(false);
		}
		else if(buttonCount == 2) {
			oneButton.SetActive(false);
			twoButton.SetActive(true);
		}

		base.Show();
	}

	public void btn_Ok() {
		Close();

		// Each callback is cleared after one call, so a second press runs nothing.
		if(ok_Callback != null) {
			ok_Callback("success");
			ok_Callback = null;
		}
	}

	public void btn_Cancel() {
		if(cancel_Callback != null) {
			cancel_Callback("success");
			cancel_Callback = null;
		}
		
		Close();
	}
}
