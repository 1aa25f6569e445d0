// The host that does the engine's part: the resources and the scene "GameScene", built as the engine's scene file would hold it.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds every object by code, on the same layer rules as the host. Roots records the top-level
/// objects, which GameHost walks for lookups and reports.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// Layer 5 marks interface objects. It must match GameHost.UI. Collider centring and camera
    /// culling depend on it.
    /// </summary>
    const int UI = 5;
    /// <summary>
    /// Index i ties each worker to WorkerX[i], the box at row i of BoxXZ, and a start point, all
    /// created in the same loop of Build.
    /// </summary>
    static readonly string[] Workers = { "John", "Gordon", "Irene", "Daniel", "Jasper", "Wilfred" };
    // Each worker starts at (x, -86). The boxes, paired as the test keys pair them (Box1 Wilfred's, Box2 John's, Box3
    // Gordon's, ...), stand just off the line to the spot key Q sends each worker to, so the walk there ends on it.
    static readonly float[] WorkerX = { -191.59f, -183.2f, -175.4f, -187.59f, -179.13f, -201.4f };
    /// <summary>
    /// Row i holds the x and z of Box(i+1).
    /// </summary>
    static readonly float[,] BoxXZ = { { -200.5f, -95.5f }, { -190.69f, -92f }, { -182.3f, -92f }, { -174.5f, -92f }, { -186.69f, -92f }, { -178.23f, -92f } };
    /// <summary>
    /// Paired by index with MoveXZ. Index 0 is the player's spawn at (−135, −90). Map buttons exist
    /// only for indexes 1–6, so CHAIR gets a point but no button.
    /// </summary>
    static readonly string[] MovePoints = { "STARTPOSI", "CHARLES", "HOME", "TRAING", "CENTER", "SCHOOL", "FARM", "CHAIR" };
    static readonly float[,] MoveXZ = { { -135, -90 }, { -80, -66 }, { 20, -46 }, { -60, -46 }, { -100, -46 }, { -20, -46 }, { -170, -88 }, { -2, 180 } };
    /// <summary>
    /// Each item gets a home slot with an "_1" object, an "_2" prefab and a house popup button.
    /// </summary>
    static readonly string[] HouseItems = { "Chair", "Couch", "Desk", "DoubleBed", "Oven", "Table", "Tv" };

    /// <summary>
    /// Top-level objects in creation order. Build clears the list, so reloading the scene does not
    /// keep earlier roots.
    /// </summary>
    public static readonly List<GameObject> Roots = new List<GameObject>();

    // ---- helpers ----
    static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }

    // A world object standing at pos (a box collider's bottom on pos), or an interface object (centred collider).
    public static GameObject Obj(string name, GameObject parent, Vector3 pos, Vector3? box = null, string tag = null, bool trigger = false)
    {
        GameObject g = new GameObject(name);
        // Top-level objects start inactive, so their components' Awake runs only when Build
        // activates them in its final step. Child objects take their parent's layer.
        if (parent == null) { g.SetActive(false); Roots.Add(g); }
        else { g.transform.SetParent(parent.transform, false); g.layer = parent.layer; }
        g.transform.localPosition = pos;
        if (tag != null) g.tag = tag;
        if (box.HasValue)
        {
            BoxCollider c = g.AddComponent<BoxCollider>();
            c.size = box.Value;
            // A world box with height 2 gets centre y = 1, so its bottom rests on pos. Interface
            // boxes stay centred on the widget.
            c.center = g.layer == UI ? Vector3.zero : V(0, box.Value.y / 2, 0);
            c.isTrigger = trigger;
        }
        return g;
    }

    static GameObject Obj(string name, GameObject parent, float x, float z, Vector3? box = null, string tag = null, bool trigger = false)
    { return Obj(name, parent, V(x, 0, z), box, tag, trigger); }
    /// <summary>
    /// Sets a field by name through the engine, for the private fields the components keep.
    /// </summary>
    static void Set(object target, string field, object value) { Engine.SetField(target, field, value); }
    static GameObject Inactive(GameObject g) { g.SetActive(false); return g; }
    static GameObject UIObj(string name, GameObject parent, float x, float y) { return Obj(name, parent, V(x, y, 0)); }
    /// <summary>
    /// The "Popup" child that Popup&lt;T&gt; creates. Each popup's contents go under it.
    /// </summary>
    static GameObject In(Popup p) { return p.transform.Find("Popup").gameObject; }

    static UILabel Label(GameObject parent, string name, float x, float y, string text = "")
    {
        UILabel l = UIObj(name, parent, x, y).AddComponent<UILabel>();
        l.text = text;
        return l;
    }

    // A template outside the scene (Engine.MakePrefab) carrying the given components.
    static GameObject Prefab(string name, int layer, params System.Type[] types)
    {
        GameObject g = new GameObject(name);
        g.SetActive(false);
        g.layer = layer;
        foreach (System.Type t in types) g.AddComponent(t);
        return Engine.MakePrefab(g);
    }

    static EventDelegate Call(MonoBehaviour target, string method, Object arg = null, string field = null)
    {
        EventDelegate d = new EventDelegate(target, method);
        // Checked by reference, so only a missing argument is skipped. When field is given, the
        // parameter reads that member of arg, such as an input's value or a button's name.
        if (!ReferenceEquals(arg, null)) d.parameters[0] = new EventDelegate.Parameter { obj = arg, field = field };
        return d;
    }

    // A button as NGUI holds it: a collider and a SubEventTrigger whose list runs the given calls in order.
    static GameObject Button(GameObject parent, string name, float x, float y, params EventDelegate[] calls)
    {
        // A 140×50 collider. It is centred only when the parent is on the interface layer.
        GameObject b = Obj(name, parent, V(x, y, 0), V(140, 50, 1));
        SubEventTrigger s = b.AddComponent<SubEventTrigger>();
        foreach (EventDelegate c in calls) s.onButtonDelegate.Add(c);
        return b;
    }

    static T Popup<T>(GameObject root, string name) where T : Popup
    {
        // The popup root starts inactive. Its "Popup" child carries the PopupAnimation that
        // GameHost's report skips, with a BlackMask sprite beside it.
        GameObject g = Inactive(UIObj(name, root, 0, 0));
        GameObject p = UIObj("Popup", g, 0, 0);
        p.AddComponent<UISprite>();
        p.AddComponent<PopupAnimation>();
        UIObj("BlackMask", g, 0, 0).AddComponent<UISprite>();
        return g.AddComponent<T>();
    }

    static GameObject Npc(string name, GameObject parent, float x, float z, GartelixObject.NPCTYPE type)
    {
        // NPCs are tagged "NPC" and have a 3×2×3 trigger collider. Only workers get a
        // NavMeshAgent, at speed 10.
        GameObject g = Obj(name, parent, x, z, V(3, 2, 3), "NPC", true);
        if (type == GartelixObject.NPCTYPE.WORKER) g.AddComponent<NavMeshAgent>().speed = 10;
        g.AddComponent<Animator>();
        g.AddComponent<GartelixNPC>().NpcType = type;
        return g;
    }

    static GartelixFurniture Furniture(string name, GameObject parent, float x, float z, int type = 0)
    {
        // Furniture pieces are 1.5×1×1.5 colliders tagged "Furniture".
        GartelixFurniture f = Obj(name, parent, x, z, V(1.5f, 1, 1.5f), "Furniture").AddComponent<GartelixFurniture>();
        f.type = type;
        return f;
    }

    // ---- resources ----
    public static void Setup()
    {
        // The list item template is built inactive on the interface layer, so its label and button
        // inherit that layer and its button collider is centred.
        GameObject item = Inactive(new GameObject("List_Item_Box"));
        item.layer = UI;
        Label(item, "lblName", -60, 0);
        Obj("btnSelect", item, V(60, 0, 0), V(100, 40, 1)).AddComponent<SubEventTrigger>();
        Engine.RegisterResource("Prefabs/List_Item_Box", Engine.MakePrefab(item));
        // MainSystem carries a MainController whose robotPrefab is set to an empty "Robot" prefab.
        GameObject system = Prefab("MainSystem", 0, typeof(MainController));
        Set(system.GetComponent<MainController>(), "robotPrefab", Prefab("Robot", 0));
        Engine.RegisterResource("Prefabs/MainSystem", system);

        // 22050 samples at 44100 Hz make half a second of silence. pick_2's 44100 samples make one
        // second.
        Engine.RegisterResource("Sounds/coin", AudioClip.Create("coin", 22050, 1, 44100, false));
        Engine.RegisterResource("Sounds/pick_2", AudioClip.Create("pick_2", 44100, 1, 44100, false));
        // Build is registered under the name "GameScene", which GameHost then loads.
        Engine.RegisterScene("GameScene", Build);
    }

    // ---- the scene ----
    public static void Build()
    {
        Roots.Clear();
        GameObject sceneGo = Obj("GameScene", null, Vector3.zero);
        GameScene scene = sceneGo.AddComponent<GameScene>();

        // Cameras: the rig follows the player; the interface camera sits with the interface, far from the world.
        GameObject rig = Obj("CameraView", null, Vector3.zero);
        // The same component is stored both in scene.cameraView and in the local view.
        CameraView view = scene.cameraView = rig.AddComponent<CameraView>();
        // Only the top camera starts active. Every world camera looks at the rig's origin.
        view.TopCamera = WorldCamera("TopCamera", rig, V(0, 40, -30), true);
        view.TopCamera.fieldOfView = 50;
        view.TopCamera.tag = "MainCamera";
        view.FrontCamera = WorldCamera("FrontCamera", rig, V(0, 2, -5), false);
        view.RobotCamera = WorldCamera("RobotCamera", rig, V(0, 20, -20), false);
        view.CornFieldCamera = WorldCamera("CornFieldCamera", rig, V(0, 30, -20), false);

        GameObject lightGo = Obj("LightTime", null, Vector3.zero);
        scene.lightTime = lightGo.AddComponent<LightTime>();
        lightGo.AddComponent<SimpleTimer>();
        // Fills LightTime's fields by name: a sun light, the two lamp objects kept hidden, and
        // TimeSpeed 1.
        Set(scene.lightTime, "Sun", Obj("Sun", lightGo, V(0, 100, 0)).AddComponent<Light>());
        Set(scene.lightTime, "Streetlamp", Inactive(Obj("Streetlamp", lightGo, Vector3.zero)));
        Set(scene.lightTime, "NPClamp", Inactive(Obj("NPClamp", lightGo, Vector3.zero)));
        Set(scene.lightTime, "TimeSpeed", 1);

        // Positioned at y = −1 with its collider raised half a unit, the ground's top lies at y =
        // 0. That is the plane tapat aims at.
        Obj("Ground", null, V(0, -1, 0), V(1000, 1, 1000), "Road");
        scene.particleMovePos = Obj("MoveMarker", null, Vector3.zero).AddComponent<ParticleSystem>();
        scene.objTool = Obj("Tools", null, Vector3.zero);
        scene.objPosition = Obj("Boxes", null, Vector3.zero);

        // Triggers: the farm is everything west of x = -146 (InFarm inside, OutFarm outside).
        GameObject triggers = Obj("Triggers", null, Vector3.zero);
        // The two 200-deep walls stand 2 units apart on either side of x = −146, spanning z from
        // −200 to 0.
        Obj("InFarm", triggers, -147, -100, V(0.5f, 3, 200), "InFarm", true);
        Obj("OutFarm", triggers, -145, -100, V(0.5f, 3, 200), "OutFarm", true);
        Obj("Prop_CattleStop", triggers, -120, -65, V(0.5f, 3, 20), null, true);
        Obj("NpcHouse", triggers, 50, -40, V(4, 3, 1), null, true);

        GameObject town = Obj("Town", null, Vector3.zero);
        string[] doors = { "VisitorCenter", "Gym", "School", "House" };
        for (int i = 0; i < 4; i++)
            scene.house = Obj(doors[i], town, -100 + 40 * i, -40, V(4, 3, 1), i == 3 ? "PlayerHouse" : "Door", true).AddComponent<GartelixDoor>();
        Npc("Charles", town, -80, -62, GartelixObject.NPCTYPE.INFO);
        Npc("RobotSeller", town, -40, -62, GartelixObject.NPCTYPE.MERCHANT);

        // Traffic: a car and a walker on routes of a few points.
        GameObject car = Obj("Car", town, -110, -20, V(2, 1.5f, 4), null, true);
        car.AddComponent<NavMeshAgent>().speed = 8;
        // The car gets a four-point loop route, from P1 at (−110, −20) to P4 at (−110, 10). The
        // walker gets three points.
        Set(car.AddComponent<CarObject>(), "MovePosition", Route("CarRoute", town, -110, -20, 40, -20, 40, 10, -110, 10));
        GameObject walker = Obj("Walker", town, -100, -30);
        walker.AddComponent<NavMeshAgent>().speed = 3;
        walker.AddComponent<Animator>();
        Set(walker.AddComponent<NpcObject>(), "MovePosition", Route("WalkerRoute", town, -100, -30, 0, -30, 0, -34));

        // The farm: boxes holding their tools, corn in rows south of the boxes, the workers north of them, the truck.
        GameObject farm = Obj("Farm", null, Vector3.zero);
        GameObject npcPoints = Obj("NpcPoints", farm, Vector3.zero);
        // NPC exit points outside each building. Every worker's route lists them after its own
        // start point.
        GameObject[] outPoints = { Obj("NpcHomeOut", npcPoints, 50, -46), Obj("GymOut", npcPoints, -60, -47), Obj("CenterOut", npcPoints, -100, -47), Obj("SchoolOut", npcPoints, -20, -47) };
        for (int i = 0; i < 6; i++)
        {
            GameObject b = Obj("Box" + (i + 1), scene.objPosition, BoxXZ[i, 0], BoxXZ[i, 1], V(1.2f, 1.5f, 1.2f), "Box");
            // Each box starts closed: its "Open" marker is hidden, its "Close" marker is shown,
            // and its state is set to CLOSE.
            Inactive(Obj("Open", b, Vector3.zero));
            Obj("Close", b, Vector3.zero);
            GartelixContainer box = b.AddComponent<GartelixContainer>();
            box.currentState = GartelixContainer.ContainerState.CLOSE;
            box.myTool = Obj("Tool" + (i + 1), b, V(0, 0.5f, 0), V(0.4f, 0.4f, 1.2f), "Tool").AddComponent<GartelixTool>();
            // The tool sits inside its box and points back to the box that holds it.
            box.myTool.inBoxObject = box;

            GameObject w = Npc(Workers[i], farm, WorkerX[i], -86, GartelixObject.NPCTYPE.WORKER);
            Obj("Hand_Right_jnt", w, V(0.3f, 1.2f, 0));
            GameObject start = Obj(Workers[i] + "Start", npcPoints, WorkerX[i], -86);
            // The route order is the worker's own start point, then NpcHomeOut, GymOut, CenterOut
            // and SchoolOut.
            Set(w.GetComponent<GartelixNPC>(), "MovePosition", new[] { start, outPoints[0], outPoints[1], outPoints[2], outPoints[3] });
        }
        float[] cornZ = { -96, -102, -107, -112, -117 };
        int n = 0;
        // Six columns (x = −193, −187, …, −163) in each of 5 rows make Corn1–Corn30, numbered row
        // by row.
        foreach (float z in cornZ)
            for (float x = -193; x <= -163; x += 6)
                Corn(farm, ++n, x, z);
        // Wilfred's key-Q spot lies west of the rows: this corn's CornPosi reaches it, not Box1.
        Corn(farm, ++n, -199, -99);
        // The truck sits under a TruckStop point at (−160, −80).
        GameObject truck = Obj("Truck", Obj("TruckStop", farm, -160, -80), Vector3.zero, V(3, 2, 5), "Truck");
        scene.truck = truck.AddComponent<GartelixCarriage>();
        scene.truck.dummybox = new GameObject[4];
        // The four dummy boxes sit at local z −1.5, −0.5, 0.5 and 1.5. Only the fourth starts
        // visible.
        for (int i = 0; i < 4; i++) scene.truck.dummybox[i] = Obj("dummybox" + (i + 1), truck, V(0, 2, -1.5f + i));
        for (int i = 0; i < 3; i++) scene.truck.dummybox[i].SetActive(false);

        // Interiors at (0|100|200|300, 0, 174): home, visitor center, gym, school; OutDoor strips south of each.
        GameObject inside = Obj("InSide", null, Vector3.zero);
        string[] rooms = { "Home", "CenterRoom", "GymRoom", "SchoolRoom" };
        GameObject[] room = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            room[i] = Obj(rooms[i], inside, Vector3.zero);
            // Each room's OutDoor trigger lies at z = 168, x = 100·i, below the room's contents at
            // z 180–188.
            Obj("OutDoor", room[i], 100 * i, 168, V(10, 3, 0.5f), "OutDoor", true);
        }
        Obj("HomeLight", room[0], 0, 186);
        string[] homeFurniture = { "Bed", "Chair", "Sopa", "Table", "Desk", "Tv", "Icebox", "Computer" };
        GartelixFurniture[] home = new GartelixFurniture[8];
        // Two rows of four at x = −6, −2, 2 and 6, with z = 180 and 184. For example, i = 5 (Tv)
        // lands at (−2, 184). Only Table gets type 1.
        for (int i = 0; i < 8; i++) home[i] = Furniture(homeFurniture[i], room[0], -6 + 4 * (i % 4), 180 + 4 * (i / 4), i == 3 ? 1 : 0);
        Furniture("Table", room[1], 106, 180, 1);
        scene.Equipment = new GartelixFurniture[3];
        scene.SchoolDesk = new GartelixFurniture[3];
        for (int i = 0; i < 3; i++)
        {
            // Equipment pieces get types 1–3 at x = 196, 200 and 204. The school desks keep type
            // 0.
            scene.Equipment[i] = Furniture("Equipment", room[2], 196 + 4 * i, 180, i + 1);
            scene.SchoolDesk[i] = Furniture("Desk", room[3], 296 + 4 * i, 180);
        }
        GameObject[] insideNpc = { Npc("Aime", room[1], 100, 182, GartelixObject.NPCTYPE.INFO), Npc("Bruce", room[2], 200, 184, GartelixObject.NPCTYPE.INFO), Npc("Alan", room[3], 300, 184, GartelixObject.NPCTYPE.INFO) };

        HouseItem houseItem = Obj("Houseitem", room[0], Vector3.zero).AddComponent<HouseItem>();
        foreach (string item in HouseItems)
        {
            // Slots run along z = 188 at x = −8 + 2·index, for example Couch at −6. The items are
            // distinct, so IndexOf matches the loop order.
            GameObject slot = Obj(item + "Slot", houseItem.gameObject, -8 + 2 * System.Array.IndexOf(HouseItems, item), 188);
            // The field name for DoubleBed is spelt "Doublebed". The other items use their own
            // names.
            Set(houseItem, item == "DoubleBed" ? "Doublebed" : item, Obj(item + "_1", slot, Vector3.zero));
            scene.prefabHouseItems[item + "_2"] = Prefab(item + "_2", 0);
        }

        // The player: placeholder model, move points, the indoor characters, the home's seats.
        GameObject playerGo = Obj("Player", null, MoveXZ[0, 0], MoveXZ[0, 1], V(1, 2, 1), "Tony");
        Obj("Body", playerGo, V(0, 0.1f, 0), V(0.8f, 1.8f, 0.8f), "Player", true);
        playerGo.AddComponent<NavMeshAgent>();
        Player player = scene.player = playerGo.AddComponent<Player>();
        player.NpcType = GartelixObject.NPCTYPE.NONE;
        GameObject points = Obj("PlayerPoints", null, Vector3.zero);
        GameObject[] moves = new GameObject[MovePoints.Length];
        for (int i = 0; i < moves.Length; i++) moves[i] = Obj("Point_" + MovePoints[i], points, MoveXZ[i, 0], MoveXZ[i, 1]);
        Set(player, "model", Obj("model", playerGo, Vector3.zero).transform);
        Set(player, "MovePosition", moves);
        Set(player, "m_InsideNpc", insideNpc);
        // The seats are the home's Chair, Sopa and Table.
        Set(player, "SitModel", new[] { home[1], home[2], home[3] });
        Set(player, "Houseitem", houseItem);

        scene.gameSceneUI = BuildUI(sceneGo, scene, player, view);

        // Activation: the scene first (its Awake boots the game and inits the interface), the cameras and clock, then the rest.
        foreach (GameObject r in Roots.ToArray()) if (r == sceneGo || r == rig || r == lightGo) r.SetActive(true);
        foreach (GameObject r in Roots.ToArray()) r.SetActive(true);
    }

    static void Corn(GameObject farm, int n, float x, float z)
    {
        GameObject c = Obj("Corn" + n, farm, x, z, V(1, 2, 1), "Corn");
        // A 5.6×0.4×4.6 trigger around the corn's base, tagged "CornPosi".
        Obj("CornPosi", c, Vector3.zero, V(5.6f, 0.4f, 4.6f), "CornPosi", true);
        c.AddComponent<GartelixCorn>().Type = 1;
    }

    static Camera WorldCamera(string name, GameObject rig, Vector3 pos, bool active)
    {
        GameObject g = Obj(name, rig, pos);
        g.transform.LookAt(rig.transform.position);
        Camera c = g.AddComponent<Camera>();
        // Clears bit 5 (value 32), so world cameras render every layer except the interface.
        c.cullingMask = ~(1 << UI);
        if (!active) g.SetActive(false);
        return c;
    }

    static GameObject Route(string name, GameObject parent, params float[] xz)
    {
        GameObject r = Obj(name, parent, Vector3.zero);
        // Reads the numbers as (x, z) pairs, naming the points P1, P2, … in order.
        for (int i = 0; i < xz.Length; i += 2) Obj("P" + (i / 2 + 1), r, xz[i], xz[i + 1]);
        return r;
    }

    // ---- the interface ----
    static GameSceneUI BuildUI(GameObject sceneGo, GameScene scene, Player player, CameraView view)
    {
        // Placed at x = 10000, far from the world. Its layer is set after creation so that every
        // interface child inherits layer 5 and gets centred colliders.
        GameObject root = Obj("UI Root", sceneGo, V(10000, 0, 0));
        root.layer = UI;
        // 640 interface units equal 2 world units. With orthographicSize 1 the camera sees 2 units
        // of height, so the 640-pixel screen height spans exactly 640 interface units.
        root.transform.localScale = Vector3.one * (2f / 640f);
        Camera uiCam = view.UICamera = UIObj("UICamera", root, 0, 0).AddComponent<Camera>();
        uiCam.transform.localPosition = V(0, 0, -100);
        uiCam.orthographic = true;
        uiCam.orthographicSize = 1;
        // The interface camera renders only layer 5, the reverse of the world cameras' mask.
        uiCam.cullingMask = 1 << UI;

        GameSceneUI ui = root.AddComponent<GameSceneUI>();
        ui.gartelixObjectLabel = UIObj("ObjectLabels", root, 0, 0);
        ui.gartelixObjectPicker = UIObj("ObjectPickers", root, 0, 0);
        ui.aonPrefab = Prefab("ObjectName", UI, typeof(UILabel), typeof(GartelixObjectName));
        ui.acsPrefab = Prefab("ObjectStatus", UI, typeof(UILabel), typeof(GartelixStatus));
        ui.aopPrefab = Prefab("ObjectPicker", UI, typeof(UISprite), typeof(GartelixObjectPicker));

        // Popups: contents under each one's "Popup" child; buttons along the bottom, clear of the screen's middle.
        GameEndPopup end = ui.gameEndPopup = Popup<GameEndPopup>(root, "GameEndPopup");
        Label(In(end), "lblGameOver", 0, 100, "Game Over");
        Button(In(end), "btnRestart", -100, -260, Call(end, "btnRestart"));
        Button(In(end), "btnExit", 100, -260, Call(end, "btnExit"));

        AlterPopup alter = ui.alterPopup = Popup<AlterPopup>(root, "AlterPopup");
        Set(alter, "lblMessage", Label(In(alter), "lblMessage", 0, 100));
        // The oneButton and twoButton groups are both handed to the popup. Ok and Yes call the
        // same btn_Ok.
        GameObject one = UIObj("oneButton", In(alter), 0, 0), two = UIObj("twoButton", In(alter), 0, 0);
        Button(one, "btnAlertOk", 0, -260, Call(alter, "btn_Ok"));
        Button(two, "btnAlertYes", -100, -260, Call(alter, "btn_Ok"));
        Button(two, "btnAlertNo", 100, -260, Call(alter, "btn_Cancel"));
        Set(alter, "oneButton", one);
        Set(alter, "twoButton", two);

        BoxPopup boxes = ui.boxPopup = Popup<BoxPopup>(root, "BoxPopup");
        UIGrid grid = UIObj("Grid", In(boxes), 340, 200).AddComponent<UIGrid>();
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.cellHeight = 60;
        grid.enabled = false;
        // The list grid is vertical, with 60-unit rows, and starts disabled. The popup receives
        // its GameObject.
        Set(boxes, "grid", grid.gameObject);
        Button(In(boxes), "btnBoxPopupClose", 340, -260, Call(boxes, "Close"));

        ContainerStatusPopup status = ui.containerStatusPopup = Popup<ContainerStatusPopup>(root, "ContainerStatusPopup");
        Set(status, "lblTool", Label(In(status), "lblTool", 340, 120));
        Set(status, "lblCorn", Label(In(status), "lblCorn", 340, 80));
        // The popup receives the tool button's BoxCollider rather than the button object.
        Set(status, "bcToolBtn", Button(In(status), "btnTool", 260, -260, Call(status, "btnTool")).GetComponent<BoxCollider>());
        Button(In(status), "btnContainerClose", 420, -260, Call(status, "Close"));

        NpcStatusPopup npcStatus = ui.npcStatusPopup = Popup<NpcStatusPopup>(root, "NpcStatusPopup");
        Set(npcStatus, "lblName", Label(In(npcStatus), "lblName", -340, 200));
        Set(npcStatus, "lblStatus", Label(In(npcStatus), "lblStatus", -340, 120));

        ActionPopup action = ui.actionPopup = Popup<ActionPopup>(root, "ActionPopup");
        GameObject grid0 = UIObj("Grid0", In(action), 0, 0), grid1 = UIObj("Grid1", In(action), 0, 0);
        // Both close buttons close the popup first and then call the player's btnActionPopupClose.
        // The box action buttons line up at x = −420 to 140 in steps of 140.
        Button(grid0, "btnActionClose0", 420, -260, Call(action, "Close"), Call(player, "btnActionPopupClose"));
        string[] boxActions = { "BoxOpen", "BoxClose", "BoxPick", "BoxDrop", "BackToolPut" };
        for (int i = 0; i < boxActions.Length; i++) Button(grid1, "btn" + boxActions[i], -420 + 140 * i, -260, Call(player, boxActions[i]));
        Button(grid1, "btnActionClose", 420, -260, Call(action, "Close"), Call(player, "btnActionPopupClose"));
        Set(action, "grids", new[] { grid0, grid1 });

        NpcPopup npcPopup = ui.npcPopup = Popup<NpcPopup>(root, "NpcPopup");
        GameObject[] npcButtons = new GameObject[3];
        UILabel[] npcLabels = new UILabel[3];
        for (int i = 0; i < 3; i++)
        {
            // The three choice buttons sit at x = −140, 0 and 140. Each closes the popup, then
            // calls the player's matching btnNpcAction, and carries a child "Label".
            npcButtons[i] = Button(In(npcPopup), "btnNpcAction" + (i + 1), -140 + 140 * i, -260, Call(npcPopup, "Close"), Call(player, "btnNpcAction" + (i + 1)));
            npcLabels[i] = Label(npcButtons[i], "Label", 0, 0);
        }
        Set(npcPopup, "buttons", npcButtons);
        Set(npcPopup, "lblButtons", npcLabels);

        HousePopup house = ui.housePopup = Popup<HousePopup>(root, "HousePopup");
        for (int i = 0; i < HouseItems.Length; i++)
        {
            string item = HouseItems[i] + "_2";
            // Buttons are named after the "_2" prefabs, for example "Chair_2", so ChangeHouseItem
            // receives that name. They sit at x = −420 to 300.
            GameObject b = Button(In(house), item, -420 + 120 * i, -200);
            b.GetComponent<SubEventTrigger>().onButtonDelegate.Add(Call(player, "ChangeHouseItem", b, "name"));
        }
        Button(In(house), "btnHouseClose", 420, -260, Call(house, "Close"));

        TalkPopup talk = ui.talkPopup = Popup<TalkPopup>(root, "TalkPopup");
        Set(talk, "lblName", Label(In(talk), "lblName", 0, 200));
        Set(talk, "lblContent", Label(In(talk), "lblContent", 0, 150));
        UIInput ipTalk = Obj("ipTalk", In(talk), V(-100, -200, 0), V(400, 50, 1)).AddComponent<UIInput>();
        Set(talk, "ipTalk", ipTalk);
        // btnTalk passes the talk input's current value to the player.
        Button(In(talk), "btnTalk", 200, -200, Call(player, "btnTalk", ipTalk, "value"));
        Button(In(talk), "btnSay", 340, -200, Call(player, "btnSay"));
        Button(In(talk), "btnTalkClose", 420, -260, Call(player, "btnTalkClose"));

        RobotBuyPopup robotBuy = ui.robotBuyPopup = Popup<RobotBuyPopup>(root, "RobotBuyPopup");
        Button(In(robotBuy), "btnRobotBuy", -100, -260, Call(player, "btnRobotBuy"));
        // Leaving the shop ends the meeting with the seller, as the choice popup's Cancel does.
        Button(In(robotBuy), "btnRobotBuyClose", 100, -260, Call(robotBuy, "Close"), Call(player, "btnNpcAction3"));

        ui.playerPopup = Popup<PlayerPopup>(root, "PlayerPopup");

        MapPopup map = ui.mapPopup = Popup<MapPopup>(root, "MapPopup");
        for (int i = 1; i < 7; i++)
        {
            // Buttons for CHARLES through FARM sit at x = −350 to 350. Each closes the map and
            // passes its own name to btnMapMove. The HOME button starts hidden and is handed to
            // the map as homePoint.
            GameObject b = Button(In(map), MovePoints[i], -350 + 140 * (i - 1), -200);
            b.GetComponent<SubEventTrigger>().onButtonDelegate.AddRange(new[] { Call(map, "Close"), Call(player, "btnMapMove", b, "name") });
            if (MovePoints[i] == "HOME") Set(map, "homePoint", Inactive(b));
        }
        Button(In(map), "btnMapClose", 420, -260, Call(map, "Close"));

        HouseRentPopup rent = ui.houseRentPopup = Popup<HouseRentPopup>(root, "HouseRentPopup");
        Button(In(rent), "btnRentHouse", -100, -260, Call(rent, "Close"), Call(player, "btnRentHouse"));
        Button(In(rent), "btnRentClose", 100, -260, Call(rent, "Close"));

        // The naming popup: a name, then one of three characters, each OK button handing over its model.
        CustomPopup custom = ui.customPopup = Popup<CustomPopup>(root, "CustomPopup");
        // The character choice group starts hidden, so the name entry shows first.
        GameObject goName = UIObj("goName", In(custom), 0, 0), goChar = Inactive(UIObj("goChar", In(custom), 0, 0));
        Set(custom, "goName", goName);
        Set(custom, "goChar", goChar);
        Set(custom, "ipName", Obj("ipName", goName, V(0, 0, 0), V(400, 50, 1)).AddComponent<UIInput>());
        Button(goName, "btnNext", 0, -260, Call(custom, "btnNext"));
        for (int i = 1; i <= 3; i++)
        {
            // The three models sit at x = −300, 0 and 300 with their Animator disabled. Each OK
            // button passes its model's transform to btnOK.
            GameObject model = UIObj("Character" + i, goChar, -300 + 300 * (i - 1), 0);
            model.AddComponent<Animator>().enabled = false;
            Obj("Hand_Right_jnt", model, V(0.3f, 1.2f, 0));
            Button(goChar, "btnOK" + i, -300 + 300 * (i - 1), -260, Call(custom, "btnOK", model.transform));
        }

        // The heads-up display: clock, figures, mission, gauge, die info and the map, camera, lamp and skip buttons.
        GameObject hud = UIObj("HUD", root, 0, 0);
        ui.lblTime = Label(hud, "lblTime", 0, 290);
        string[] figures = { "lblUQ", "lblMoney", "lblHP", "lblHungry", "lblTired", "lblMission" };
        // x = −420, −280, −140, then 140, 280, 420: from the fourth label on, 140 is added,
        // leaving x = 0 empty in that row.
        for (int i = 0; i < figures.Length; i++) Set(ui, figures[i], Label(hud, figures[i], -420 + 140 * i + (i > 2 ? 140 : 0), 250));
        GameObject die = Inactive(UIObj("goDieInfo", hud, 0, 100));
        Label(die, "lblDieInfo", 0, 0, "Your character has died");
        Set(ui, "goDieInfo", die);
        GameObject gage = Inactive(UIObj("goGage", hud, 0, -180));
        Set(ui, "goGage", gage);
        Set(ui, "spGage", UIObj("spGage", gage, 0, 0).AddComponent<UISprite>());
        // The map, camera and lamp buttons start hidden. Only btnSkip is visible from the start.
        Set(ui, "btnMap", Inactive(Button(hud, "btnMap", 420, 180, Call(map, "Show"))));
        Set(ui, "goControllCamera", Inactive(Button(hud, "btnControllCamera", 420, 120, Call(ui, "btnControllCamera"))));
        Set(ui, "btnLamp", Inactive(Button(hud, "btnLamp", 420, 60, Call(player, "btnLamp"))));
        Button(hud, "btnSkip", -420, 180, Call(player, "btnSkip"));
        UISprite mask = UIObj("ScreenMask", root, 0, 0).AddComponent<UISprite>();
        // Alpha 0 makes the screen mask fully transparent at the start.
        mask.alpha = 0;
        Set(ui, "blackMask", mask);
        return ui;
    }
}
