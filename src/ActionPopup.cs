using UnityEngine;

/// <summary>
/// Opens on one of its button grids; grid 1 holds the box actions.
/// </summary>
public class ActionPopup : Popup
{
	[SerializeField]
	private GameObject[] grids;

	public void Show(int grid)
	{
		for (int i = 0; i < grids.Length; i++)
		{
			grids[i].SetActive(i == grid);
		}

		base.Show();
	}

	public bool GetGrid(int grid)
	{
		return G.activeSelf && grids[grid].activeSelf;
	}
}
