/*
 * Shows a container's corn level and offers one tool action: moving a tool between the container
 * and the player. SetTool stores both tools and sets the label and whether the button works.
 * btnTool swaps them, redraws through SetTool and reports the new pair to the player.
 */
using UnityEngine;

public class ContainerStatusPopup : Popup
{
    GameScene gameScene;
    [SerializeField]
    UILabel lblTool;
    [SerializeField]
    UILabel lblCorn;
    [SerializeField]
    BoxCollider bcToolBtn;

    GartelixTool boxTool;
    GartelixTool playerTool;

    public ContainerStatusPopup() : base() { }

    public void Init(GameScene _gameScene)
    {
        base.Init();
        gameScene = _gameScene;
    }
    
    public void SetCorn(float corn)
    {
        // The cast truncates, so corn 4.56 gives 45 and the label reads "corn : 45%".
        lblCorn.text = "corn : " + (int)(corn * 10) + "%";
    }

    public void SetTool(GartelixTool _boxTool, GartelixTool _playerTool)
    {
        boxTool = _boxTool;
        playerTool = _playerTool;

        // The button is enabled only when exactly one side holds a tool.
        if(boxTool == null && playerTool == null)
        {
            lblTool.text = "not work";
            bcToolBtn.enabled = false;
        }
        else if (boxTool == null && playerTool != null)
        {
            lblTool.text = "put " + playerTool.object_name;
            bcToolBtn.enabled = true;
        }
        else if (boxTool != null && playerTool == null)
        {
            lblTool.text = "pick up " + boxTool.object_name;
            bcToolBtn.enabled = true;
        }
        else
        {
            lblTool.text = "not work";
            bcToolBtn.enabled = false;
        }
    }

    public void btnTool()
    {
        GartelixTool tmpTool = boxTool;
        boxTool = playerTool;
        playerTool = tmpTool;

        SetTool(boxTool, playerTool);
        gameScene.player.btnTool(boxTool, playerTool);
     }

}
