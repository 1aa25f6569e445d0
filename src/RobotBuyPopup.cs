/// <summary>
/// Offers a robot from the seller; its button runs Player.btnRobotBuy.
/// </summary>
public class RobotBuyPopup : Popup
{
}
