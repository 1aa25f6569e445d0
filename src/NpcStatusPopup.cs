using UnityEngine;

/// <summary>
/// The figures of the worker that the player observes.
/// </summary>
public class NpcStatusPopup : Popup
{
	[SerializeField]
	private UILabel lblName;
	[SerializeField]
	private UILabel lblStatus;

	public void Show(GartelixNPC npc)
	{
		lblName.text = npc.object_name;
		lblStatus.text = "HP " + (int)npc.HEALTH + "\nIQ " + (int)npc.IQ + "\nMoney " + (int)npc.MONEY
			+ "\nHungry " + (int)npc.HUNGRY + "\nTired " + (int)npc.TIRED;

		base.Show();
	}
}
