using UnityEngine;

/// <summary>
/// Up to three choices; the buttons run Player.btnNpcAction1 to 3.
/// </summary>
public class NpcPopup : Popup
{
	[SerializeField]
	private GameObject[] buttons = new GameObject[3];
	[SerializeField]
	private UILabel[] lblButtons = new UILabel[3];

	/// <summary>
	/// An empty text hides its button.
	/// </summary>
	public void Show(string text1, string text2, string text3)
	{
		string[] texts = { text1, text2, text3 };
		for (int i = 0; i < buttons.Length; i++)
		{
			lblButtons[i].text = texts[i];
			buttons[i].SetActive(texts[i] != string.Empty);
		}

		base.Show();
	}
}
