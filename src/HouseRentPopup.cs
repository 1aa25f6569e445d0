/// <summary>
/// Offers the house after the talk with Charles; its button runs Player.btnRentHouse.
/// </summary>
public class HouseRentPopup : Popup
{
}
