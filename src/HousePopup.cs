/// <summary>
/// The house items on sale; each button runs Player.ChangeHouseItem with the item's name.
/// </summary>
public class HousePopup : Popup
{
}
