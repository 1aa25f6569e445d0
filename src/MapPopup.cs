using UnityEngine;

public class MapPopup : Popup
{
	[SerializeField]
	private GameObject homePoint;

	/// <summary>
	/// The home point shows once the house is rented.
	/// </summary>
	public void ShowHomePoint()
	{
		homePoint.SetActive(true);
	}
}
