/*
 * Shows a grid of selectable rows, one for each collider that carries a GartelixContainer, and
 * hands the chosen container to the scene's player. Init must run before Show, because it stores
 * the scene and loads the row prefab that SetBox instantiates. Close destroys the rows, so the
 * next Show starts from an empty grid.
 */
using UnityEngine;

public class BoxPopup : Popup
{
    GameScene gameScene;
    [SerializeField]
    GameObject grid;
    GameObject boxPrefab;

    public BoxPopup() : base() { }
    
    public void Init(GameScene _gameScene)
    {
        base.Init();
        gameScene = _gameScene;
        boxPrefab = Resources.Load("Prefabs/List_Item_Box") as GameObject;
    }

    /// <summary>
    /// Lists only the colliders that carry an GartelixContainer and skips the rest, so an empty or
    /// all-skipped array shows an empty grid.
    /// </summary>
    public void Show(Collider[] boxes)
    {
        base.Show();
        SetBox(boxes);
        grid.GetComponent<UIGrid>().enabled = true;
    }

    public override void Close()
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed while the loop
        // runs.
        for(int i = 0; i < grid.transform.childCount; ++i)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }
        base.Close();
    }

    public void SetBox(Collider[] boxes)
    {
        GameObject obj = null;
        for (int i = 0; i < boxes.Length; ++i)
        {
            GartelixContainer box = boxes[i].GetComponent<GartelixContainer>();
            if (box == null)
                continue;
            obj = NGUITools.AddChild(grid, boxPrefab);
            obj.transform.FindChild("lblName").GetComponent<UILabel>().text = box.object_name;
            SubEventTrigger subEvent = obj.transform.FindChild("btnSelect").GetComponent<SubEventTrigger>();
            EventDelegate button = new EventDelegate(this, "btnSelectBox");
            EventDelegate.Parameter param = new EventDelegate.Parameter();
            param.obj = box;
            param.field = "GartelixContainer";
            // Each row's delegate carries its own container, so pressing that row's select button
            // calls btnSelectBox with that container.
            button.parameters[0] = param;
            EventDelegate.Add(subEvent.onButtonDelegate, button);
        }

    }
    public void btnSelectBox(GartelixContainer box)
    {
        gameScene.player.btnSelectBox(box);
    }
}
