/*
 * Drives the whole farm scene with Play.Do scripts of taps, screen taps at positions, waits and
 * messages sent to objects, then checks labels, parents, box corn, money and the Android calls the
 * game records. Objects are looked up by name through GameHost, and a private status label is read
 * by reflection. Begin also shortens the timer's minute, so a harvest finishes within a few
 * seconds of simulated time. Tests that walk or harvest start with a tap on btnSkip before
 * anything else, and most of them end by checking that no exception was logged.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Reflection;
using UnityEngine;
using Xunit;

public class FarmTests
{
	/// <summary>
	/// Needed because lblAiObjStatus and the robots list are non-public instance fields.
	/// </summary>
	const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

	// A game hour in 3 s.
	static GameScene Begin()
	{
		GameScene s = Play.Begin();
		Engine.SetField(s.lightTime.GetComponent<SimpleTimer>(), "MinuteTime", 0.05f);
		return s;
	}

	static string Status(string name)
	{
		// Reads the text of the private lblAiObjStatus label on the GartelixObject of that name,
		// which is where the game writes a thing's status line.
		return ((UILabel)typeof(GartelixObject).GetField("lblAiObjStatus", Private).GetValue(GameHost.Get<GartelixObject>(name))).text;
	}

	static string Text(string name) { return GameHost.Get<UILabel>(name).text; }
	static bool Shows(string name) { return GameHost.Obj(name).activeSelf; }
	static GartelixContainer Box(string name) { return GameHost.Get<GartelixContainer>(name); }
	/// <summary>
	/// Ignores height: (0,5,0) and (3,0,4) are 5 apart.
	/// </summary>
	static float Dist(Vector3 a, Vector3 b) { return Vector3.Distance(new Vector3(a.x, 0, a.z), new Vector3(b.x, 0, b.z)); }

	static string Args(string method)
	{
		// Takes the last recorded call to that method and joins its arguments with "|", so
		// requestFirstSentence("Player", "Charles", 2) reads "Player|Charles|2". A method never
		// called reads as "".
		AndroidCall c = AndroidJavaObject.Calls.FindLast(x => x.Method == method);
		return c == null ? "" : string.Join("|", c.Args);
	}

	// Taps btnSelect in the box chooser's row of that box (the rows' buttons share one name).
	static void Choose(string box)
	{
		// Walks every transform under the grid and keeps only rows whose lblName matches, so that
		// row's button gets a unique name that a tap can address.
		foreach (Transform row in GameHost.Obj("BoxPopup/Popup/Grid").GetComponentsInChildren<Transform>())
			if (row.Find("lblName") != null && row.Find("lblName").GetComponent<UILabel>().text == box)
				row.Find("btnSelect").name = "select" + box;
		Play.Do("tap select" + box);
	}

	static void Agent(params string[] actions)
	{
		// Each action goes to Player's receiveAction, followed by a 0.2 s wait so it takes effect
		// before the next action is sent.
		foreach (string a in actions) Play.Do("send Player receiveAction " + a, "wait 0.2");
	}

	[Fact]
	public void BoxToolAndHarvestIntoChosenBoxUntilFull()
	{
		GameScene s = Begin();
		// Without a tool, tapping corn only sets the corn's status line.
		Play.Do("tap btnSkip", "tap Corn1", "wait 2");
		Assert.Equal("I need a tool to pick corns", Status("Corn1"));

		Play.Do("tap Box2", "wait 1");
		Assert.True(s.gameSceneUI.actionPopup.GetGrid(1));
		Play.Do("tap btnBoxOpen");
		Assert.True(Shows("ContainerStatusPopup"));
		Assert.Equal("pick up Tool2", Text("lblTool"));
		Assert.Equal("corn : 0%", Text("lblCorn"));
		Assert.Equal("tool : Tool2", Status("Box2"));
		Play.Do("tap btnTool");
		GameObject tool = GameHost.Obj("Tool2");
		Assert.Equal("Hand_Right_jnt", tool.transform.parent.name);
		Assert.True(tool.activeSelf);
		Assert.Null(Box("Box2").myTool);
		Assert.Equal("put Tool2", Text("lblTool"));

		// With the tool but no container in hand, harvesting is refused with a different line.
		Play.Do("tap btnContainerClose", "tap Corn13", "wait 2");
		Assert.Equal("I need my container to put the corn in", Status("Corn13"));

		Play.Do("tapat -181 -93", "wait 2", "tap Corn3", "wait 1");
		Assert.True(Shows("BoxPopup"));
		Choose("Box6");
		Play.Do("wait 3.5");
		// One game hour of harvesting is expected to yield between 0.5 and 1 corn, and only into
		// the chosen Box6, not Box3 next to it.
		float one = Box("Box6").corn;
		Assert.InRange(one, 0.5f, 1f);
		Assert.Equal(0f, Box("Box3").corn);
		// Tops Box6 up to 9.5. Another hour adds at least 0.5, yet the box is expected to stop at
		// exactly 10 and the corn to report the box as full.
		Box("Box6").AddCorn(9.5f - one);
		Play.Do("wait 3.5");
		Assert.Equal(10f, Box("Box6").corn);
		Assert.Equal("Max Box", Status("Corn3"));
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}

	[Fact]
	public void SellingACarriedBoxAtTheTruckPaysAndFillsIt()
	{
		GameScene s = Begin();
		Player p = s.player;
		p.SQ = 50;
		GartelixContainer box = Box("Box4");
		box.AddCorn(10);
		Play.Do("tap btnSkip", "tap Box4", "wait 1", "tap btnBoxPick");
		Assert.Equal(p.transform, box.transform.parent);
		GameObject[] dummy = s.truck.dummybox;
		Play.Do("tap Truck", "wait 2");
		// Money is expected to be 10 plus 2.5 per corn sold: selling 10 corn shows 35, and all
		// 20.5 corn sold over the three trips give 61.25.
		Assert.Equal("35", Text("HUD/lblMoney"));
		Assert.Equal(0f, box.corn);
		// Each sale is expected to light the next of the truck's dummy boxes in order.
		Assert.True(dummy[0].activeSelf);
		Assert.False(dummy[1].activeSelf);
		box.AddCorn(0.5f);
		Play.Do("tapat -165 -85", "wait 1", "tap Truck", "wait 1");
		Assert.True(dummy[1].activeSelf);
		Assert.False(dummy[2].activeSelf);
		box.AddCorn(10);
		Play.Do("tapat -165 -85", "wait 1", "tap Truck", "wait 1");
		Assert.True(dummy[2].activeSelf);
		Assert.Equal(10f + 0.5f * 20.5f * 5, p.MONEY);
	}

	[Fact]
	public void RobotsBoughtFromTheSellerFollowAndHarvest()
	{
		GameScene s = Begin();
		Player p = s.player;
		p.MONEY = 200;
		Play.Do("tap btnMap", "tap SCHOOL", "tap RobotSeller", "wait 2");
		Assert.True(Shows("NpcPopup"));
		Assert.Equal("buy", Text("btnNpcAction2/Label"));
		Play.Do("tap btnNpcAction2", "tap btnRobotBuy");
		MainController robots = p.GetComponentInChildren<MainController>();
		// A robot costs 50: one buy takes the money from 200 to 150, and three buys leave 50.
		Assert.Equal(1, robots.RobotCount);
		Assert.Equal(150f, p.MONEY);
		Assert.Equal("Buy for $50", Status("Player"));
		Play.Do("tap btnRobotBuy", "tap btnRobotBuy", "tap btnRobotBuy");
		Assert.Equal(3, robots.RobotCount);
		Assert.Equal(50f, p.MONEY);
		// A fourth buy is refused at three robots while money remains. At 40 money the buy is
		// refused for price, and both robots and money stay unchanged.
		Assert.Equal("I have 3 robots already. It's more than enough", Status("Player"));
		p.MONEY = 40;
		Play.Do("tap btnRobotBuy");
		Assert.Equal(3, robots.RobotCount);
		Assert.Equal(40f, p.MONEY);
		Assert.Equal("The Robot is too expensive! I don't have enough money.", Status("Player"));

		Play.Do("tap btnRobotBuyClose", "tapat -40 -30", "wait 5");
		List<GameObject> list = (List<GameObject>)typeof(MainController).GetField("robots", Private).GetValue(robots);
		// After the walk, every robot is expected to stand between 1 and 5 units from the player.
		foreach (GameObject r in list) Assert.InRange(Dist(r.transform.position, p.transform.position), 1f, 5f);

		Play.Do("tap btnSkip", "tap Box2", "wait 2", "tap btnBoxOpen", "tap btnTool", "tap btnContainerClose", "tap Corn1", "wait 1", "tap btnSelect", "wait 3.5");
		// With three robots helping, 3.5 s of harvest is expected to give 3.5 to 4 corn, where the
		// player alone got 0.5 to 1.
		Assert.InRange(Box("Box2").corn, 3.5f, 4f);
	}

	[Fact]
	public void TalkingObservingAndSpeech()
	{
		GameScene s = Play.Begin();
		Play.Do("tap btnMap", "tap CHARLES", "tap Charles", "wait 1");
		Assert.True(Shows("NpcPopup"));
		Assert.False(Shows("btnNpcAction2"));
		Play.Do("tap btnNpcAction1");
		Assert.True(Shows("TalkPopup"));
		// The agent gets speaker, listener and a number, which is 2 here and 1 for Aime below.
		Assert.Equal("Player|Charles|2", Args("requestFirstSentence"));
		Play.Do("send Player firstSentence Hello, I am Charles.");
		Assert.Equal("Hello, I am Charles.", Text("TalkPopup/Popup/lblContent"));
		Play.Do("send Player setTextBarSR where is the farm", "tap btnTalk", "tap btnSay");
		Assert.Equal("Player|Charles|where is the farm|2", Args("talkToNPC"));
		Assert.Equal("Player", Args("requestSR"));
		// The comma-only TalkBack is expected to close the popup and leave time running at normal
		// speed.
		Play.Do("send Player TalkBack ,,,", "wait 0.5");
		Assert.False(Shows("TalkPopup"));
		Assert.Equal(1f, Time.timeScale);

		Play.Do("tap btnRentClose", "tap btnMap", "tap CENTER", "tap VisitorCenter", "wait 1", "tap btnNpcAction1", "wait 1", "tap Aime", "wait 1", "tap btnNpcAction1");
		Assert.Equal("Player|Aime|1", Args("requestFirstSentence"));

		Play.Do("send Player TalkBack ,,,", "tap btnSkip", "tap John", "wait 2", "tap btnNpcAction2", "wait 1");
		Assert.True(Shows("NpcStatusPopup"));
		Assert.Equal("John", Text("NpcStatusPopup/Popup/lblName"));
		Vector3 at = s.player.transform.position;
		// Observing John is expected to bring the camera over him horizontally; leaving puts it
		// back over the player, who has not moved.
		Assert.InRange(Dist(s.cameraView.transform.position, GameHost.Obj("John").transform.position), 0f, 1f);
		Play.Do("tapat -180 -95", "wait 1");
		Assert.False(Shows("NpcStatusPopup"));
		Assert.Equal(at, s.player.transform.position);
		Assert.InRange(Dist(s.cameraView.transform.position, at), 0f, 0.5f);
	}

	[Fact]
	public void AgentCommandsDriveThePlayer()
	{
		GameScene s = Play.Begin();
		Player p = s.player;
		Play.Do("tap btnSkip");
		CultureInfo was = Thread.CurrentThread.CurrentCulture;
		// Under a culture with a comma decimal separator, the dotted coordinates must still parse,
		// and the orientation must still be written with dots. The culture is restored before the
		// asserts run.
		Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
		Agent("move-to -180.25 -89.5");
		Play.Do("wait 3");
		string[] facing = p.GetVP()["orientation"].Value.Split(',');
		Thread.CurrentThread.CurrentCulture = was;
		Assert.Equal(new Vector3(-180.25f, 0, -89.5f), p.transform.position);
		float x = float.Parse(facing[0], CultureInfo.InvariantCulture), z = float.Parse(facing[1], CultureInfo.InvariantCulture);
		// The reported orientation is a horizontal unit vector, checked to 3 decimals.
		Assert.Equal(1f, x * x + z * z, 3);

		GartelixContainer box = Box("Box6");
		GameObject tool = GameHost.Obj("Tool6");
		Play.Do("tap Box6", "wait 1");
		Agent("open");
		Assert.Equal(GartelixContainer.ContainerState.OPEN, box.currentState);
		Play.Do("tap btnTool", "tap btnContainerClose");
		Agent("drop-tool");
		Assert.Equal("Tools", tool.transform.parent.name);
		Assert.True(tool.activeSelf);
		Agent("pick-up-tool");
		Assert.Equal("Hand_Right_jnt", tool.transform.parent.name);
		Agent("put-tool");
		// Putting the tool back stores it as the box's tool and hides it.
		Assert.Same(box.myTool, tool.GetComponent<GartelixTool>());
		Assert.False(tool.activeSelf);
		Agent("close", "pick-up-box");
		Assert.Equal(GartelixContainer.ContainerState.CLOSE, box.currentState);
		Assert.Equal("Player", box.held_by);
		Agent("move-to -172 -89");
		Play.Do("wait 1");
		Assert.InRange(Dist(box.transform.position, new Vector3(-170.5f, 0, -89)), 0f, 0.5f);
		Agent("drop-box");
		Assert.Equal("Boxes", box.transform.parent.name);
		Assert.Equal("", box.held_by);

		// The box grid shown: the first "open" only asks which box, the choice replays it on that box.
		Agent("move-to -188.69 -89.5");
		Play.Do("wait 1.5");
		s.gameSceneUI.actionPopup.Show(0);
		Agent("open");
		Assert.True(Shows("BoxPopup"));
		Assert.Equal(GartelixContainer.ContainerState.CLOSE, Box("Box5").currentState);
		Choose("Box5");
		Assert.Equal(GartelixContainer.ContainerState.OPEN, Box("Box5").currentState);
		// Only the chosen box opens; the other box stays closed.
		Assert.Equal(GartelixContainer.ContainerState.CLOSE, Box("Box2").currentState);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}
}
