using UnityEngine;

/// <summary>
/// The talk with a character. Its input is the object named "ipTalk" that Player.setTextBarSR
/// fills with the recognised speech.
/// </summary>
public class TalkPopup : Popup
{
	[SerializeField]
	private UILabel lblName;
	[SerializeField]
	private UILabel lblContent;
	[SerializeField]
	private UIInput ipTalk;

	public override void Show()
	{
		lblContent.text = string.Empty;
		ipTalk.value = string.Empty;

		base.Show();
	}

	public void SetName(string name)
	{
		lblName.text = name;
	}

	public void SetContent(string text)
	{
		lblContent.text = text;
	}
}
