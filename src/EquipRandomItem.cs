using UnityEngine;

/// <summary>
/// Simple example that equips a random item each time you click on the button it's attached to.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	/// <summary>
	/// When this is unassigned, clicking does nothing.
	/// </summary>
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;

		// Always refer to the first database. This way if (for example) quest rewards are set to only
		// use items from database 0, adding a new item database won't alter quest behaviour as it's not
		// referenced in quests.
		var list = InvDatabase.list[0].items;

		// An empty database makes clicking do nothing.
		if (list.Count == 0) return;
		// This is the exclusive upper bound, so quality values run from 0 to 11.
		int itemLevelRange = 12;


		// Random number between 0 and the number of items
		int random = Random.Range(0, list.Count);

		// Grab the random item
		InvBaseItem item = list[random];

        // The list index is passed as the item's id, so the id is the item's position in database
        // 0.
        InvGameItem iGameItem = new InvGameItem(random, item);
        iGameItem.quality = (InvGameItem.Quality)Random.Range(0, itemLevelRange);
        iGameItem.itemLevel = NGUITools.RandomRange(item.minItemLevel, item.maxItemLevel);

        // Equip the post-processed item
        equipment.Equip(iGameItem);
	}
}
