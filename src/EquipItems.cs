using UnityEngine;

/// <summary>
/// Addition to the inventory example that spawns and equips a bunch of items, then deletes itself.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		// With no IDs nothing is equipped, but the component still removes itself.
		if (itemIDs != null && itemIDs.Length > 0)
		{
			InvEquipment eq = GetComponent<InvEquipment>();
			if (eq == null) eq = gameObject.AddComponent<InvEquipment>();

			// This is the exclusive upper bound, so quality values run from 0 to 11.
			int itemLevelRange = 12;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int id = itemIDs[i];

				// Find the item by its ID
				InvBaseItem iBase = InvDatabase.FindByID(id);

				if (iBase != null)
				{
                    InvGameItem item = new InvGameItem(id, iBase);
                    item.quality = (InvGameItem.Quality)Random.Range(0, itemLevelRange);
                    item.itemLevel = NGUITools.RandomRange(iBase.minItemLevel, iBase.maxItemLevel);
                    eq.Equip(item);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + id);
			}
		}
		// Only this component is removed, not its GameObject, so the equipped items stay.
		Destroy(this);
	}
}
