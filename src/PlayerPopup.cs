/// <summary>
/// Opens while the camera is zoomed in on the player.
/// </summary>
public class PlayerPopup : Popup
{
}
