/*
 * Sends commands to the workers as receiveAction messages through the host and checks their
 * positions, figures and carried items, and the percepts recorded by AndroidJavaObject. Percepts
 * gathers one worker's addPercept payloads in call order and parses them, so a change in count
 * shows whether a percept went out. Near allows 0.05 on x and z.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class WorkerTests
{
	static GartelixNPC W(string name) { return GameHost.Get<GartelixNPC>(name); }

	static List<JSONNode> Percepts(string name)
	{
		List<JSONNode> list = new List<JSONNode>();
		foreach (AndroidCall c in AndroidJavaObject.Calls)
			if (c.Method == "addPercept" && (string)c.Args[0] == name) list.Add(JSONNode.Parse((string)c.Args[1]));
		return list;
	}

	static void Near(float x, float z, Transform t)
	{
		Assert.True(Mathf.Abs(t.position.x - x) < 0.05f && Mathf.Abs(t.position.z - z) < 0.05f, t.name + " at " + t.position);
	}

	static SimpleTimer FastTime(GameScene s)
	{
		// MinuteTime 0.05 lets actions that take game time end within a few seconds.
		SimpleTimer timer = s.lightTime.GetComponent<SimpleTimer>();
		Engine.SetField(timer, "MinuteTime", 0.05f);
		return timer;
	}

	[Fact]
	public void MoveToWalksThereThenItsPerceptReachesTheAgent()
	{
		GameScene s = Play.Begin();
		GartelixNPC john = W("John");
		SimpleTimer timer = s.lightTime.simpleTimer;
		int start = timer.Hour * 60 + timer.Mins, sent = Percepts("John").Count;
		// While the first move runs, the second move-to and the eat are not carried out: John ends
		// at (-185, -88) with his 10 money and one new percept.
		Play.Do("send John receiveAction move-to -185 -88", "send John receiveAction move-to -170 -88", "wait 0.3");
		Assert.False(john.ACTION_ENDED);
		Assert.Equal(sent, Percepts("John").Count);
		Play.Do("send John receiveAction eat", "wait 2");
		Near(-185, -88, john.transform);
		Assert.Equal(10f, john.MONEY);
		List<JSONNode> p = Percepts("John");
		Assert.Equal(sent + 1, p.Count);
		JSONNode last = p[p.Count - 1];
		// gametime lies between the minutes at sending and now.
		Assert.InRange(last["gametime"].AsInt, start, timer.Hour * 60 + timer.Mins);
		Assert.Equal("true", last["actionEnded"].Value);
		Assert.Equal("-185,0,-88", JSONNode.Parse(last["self"].Value)["position"].Value);
		Assert.Contains("\"object-name\":\"Gordon\"", last["vp"].Value);

		Play.Do("send John receiveAction move-to -170 -88", "wait 2");
		Near(-170, -88, john.transform);
		Assert.Equal(sent + 2, Percepts("John").Count);
		// A trip away and back sends one percept per move.
		Play.Do("send John receiveAction move-to -120 -80", "wait 8", "send John receiveAction move-to -170 -88", "wait 6");
		Near(-170, -88, john.transform);
		Assert.Equal(sent + 4, Percepts("John").Count);

		// Where a comma is the decimal separator, numbers still go both ways with a dot.
		CultureInfo was = Thread.CurrentThread.CurrentCulture;
		Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
		Play.Do("send John receiveAction move-to -185 -88.5", "wait 2", "send John receiveAction move-to -185 -87.5", "wait 1");
		string tool = GameHost.Get<GartelixTool>("Tool2").GetVP()["position"].Value;
		Thread.CurrentThread.CurrentCulture = was;
		Assert.Equal(3, tool.Split(',').Length);
		Near(-185, -87.5f, john.transform);
		// Index sent + 5 is the sixth percept since sent: the first walk, the move to -170, the
		// round trip's two, the move to -88.5, then this one to -87.5.
		last = Percepts("John")[sent + 5];
		JSONNode self = JSONNode.Parse(last["self"].Value);
		Assert.Equal("-185,0,-87.5", self["position"].Value);
		// Moving from z -88.5 to -87.5 faces +z, so the orientation's second part is between 0.99
		// and 1.
		Assert.InRange(float.Parse(self["orientation"].Value.Split(',')[1], CultureInfo.InvariantCulture), 0.99f, 1f);
		JSONNode seen = JSONNode.Parse(last["vp"].Value);
		for (int i = 0; i < seen.Count; i++) Assert.Equal(3, seen[i]["position"].Value.Split(',').Length);
		Assert.Equal("0,1", seen[0]["orientation"].Value);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}

	[Fact]
	public void BoxAndToolCommandsMoveTheBoxAndTheTool()
	{
		Play.Begin();
		GartelixNPC john = W("John");
		GartelixContainer box = GameHost.Get<GartelixContainer>("Box2");
		GartelixTool tool = box.myTool;
		// The tool cannot be taken from the closed box; after open, Tool2 goes from the box to
		// John.
		Play.Do("send John receiveAction move-to -191.59 -93.56", "wait 1.5", "send John receiveAction pick-up-tool Tool2");
		Assert.Equal("", john.CARRIES);
		Play.Do("send John receiveAction open Box2", "send John receiveAction pick-up-tool Tool2");
		Assert.Equal(GartelixContainer.ContainerState.OPEN, box.currentState);
		Assert.Equal("Tool2", john.CARRIES);
		Assert.Null(box.myTool);
		// The box is refused while a tool is carried, and the reply comes back in the command's
		// output.
		Assert.Contains("I can't pick it up now", Play.Do("send John receiveAction pick-up-box Box2"));
		Assert.Equal("", box.held_by);
		// put-tool returns the tool to the box hidden, after which the box can be picked up and is
		// parented to John.
		Play.Do("send John receiveAction put-tool Box2", "wait 0.2");
		Assert.Same(tool, box.myTool);
		Assert.False(tool.gameObject.activeSelf);
		Assert.Equal("", john.CARRIES);
		Play.Do("send John receiveAction pick-up-box Box2");
		Assert.Equal("John", box.held_by);
		Assert.Same(john.transform, box.transform.parent);
		Play.Do("send John receiveAction pick-corn Box2");
		Assert.True(john.ACTION_ENDED);
		Play.Do("send John receiveAction drop-box");
		Assert.Equal("", box.held_by);
		Assert.Equal("Boxes", box.transform.parent.name);
		// drop-tool puts the tool under Tools, shows it and clears held_by; John's latest percept
		// then carries nothing.
		Play.Do("send John receiveAction pick-up-tool Tool2", "send John receiveAction drop-tool", "wait 0.2");
		Assert.Equal("Tools", tool.transform.parent.name);
		Assert.True(tool.gameObject.activeSelf);
		Assert.Equal("", tool.held_by);
		JSONNode self = JSONNode.Parse(Percepts("John")[Percepts("John").Count - 1]["self"].Value);
		Assert.Equal("", self["carries"].Value);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}

	[Fact]
	public void TestKeysMoveOpenTakeAndPickCornIntoTheBoxes()
	{
		GameScene s = Play.Begin();
		Play.Do("send John receiveAction pick-corn Box2", "wait 0.2");
		Assert.True(W("John").ACTION_ENDED);
		// Key Q walks all six workers to these x, z spots within three seconds.
		Play.Do("key Q", "wait 3");
		string[] names = { "John", "Gordon", "Irene", "Daniel", "Jasper", "Wilfred" };
		float[,] to = { { -191.59f, -93.56f }, { -183.2f, -93.6f }, { -175.4f, -93.63f }, { -187.59f, -93.63f }, { -179.13f, -93.63f }, { -201.4f, -97.025f } };
		for (int i = 0; i < 6; i++) Near(to[i, 0], to[i, 1], W(names[i]).transform);
		Play.Do("key T");
		Assert.Contains("I don't have a tool", Play.Do("send John receiveAction pick-corn Box2", "wait 0.2"));
		Assert.True(W("John").ACTION_ENDED);
		FastTime(s);
		// At two seconds Daniel is still picking and Box5 is empty; at four he is done and Box5,
		// Box2 and Box1 hold one corn each.
		Play.Do("key Y", "key I", "wait 2");
		Assert.False(W("Daniel").ACTION_ENDED);
		Assert.Equal(0f, GameHost.Get<GartelixContainer>("Box5").corn);
		Play.Do("wait 2");
		Assert.True(W("Daniel").ACTION_ENDED);
		Assert.Equal(1f, GameHost.Get<GartelixContainer>("Box5").corn);
		Assert.Equal(1f, GameHost.Get<GartelixContainer>("Box2").corn);
		Assert.Equal(1f, GameHost.Get<GartelixContainer>("Box1").corn);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}

	[Fact]
	public void EatRestAndSleepTakeTheirTimeThenEnd()
	{
		GameScene s = Play.Begin();
		SimpleTimer timer = FastTime(s);
		GartelixNPC john = W("John");
		john.HUNGRY = 30;
		john.TIRED = 50;
		// Eating costs 5 of John's 10 money and takes 24 hunger at once, from 30 to 6, but ends
		// only a second later; at 4 money he refuses.
		Play.Do("send John receiveAction eat", "wait 1");
		Assert.Equal(5f, john.MONEY);
		Assert.Equal(6f, john.HUNGRY);
		Assert.False(john.ACTION_ENDED);
		Play.Do("wait 1");
		Assert.True(john.ACTION_ENDED);
		john.MONEY = 4;
		Assert.Contains("I don't have money even for 1 food...", Play.Do("send John receiveAction eat"));
		Assert.True(john.ACTION_ENDED);
		Assert.Equal(6f, john.HUNGRY);
		// A rest takes 14 tiredness at once, 50 to 36, and ends a second later.
		Play.Do("send John receiveAction take-rest", "wait 1");
		Assert.Equal(36f, john.TIRED);
		Assert.False(john.ACTION_ENDED);
		Play.Do("wait 1");
		Assert.True(john.ACTION_ENDED);
		// Sleep from 22:00 clears tiredness within 20 seconds but ends only at 6:00.
		timer.SetTime(22 * 60);
		Play.Do("send John receiveAction sleep", "wait 20");
		Assert.Equal(0f, john.TIRED);
		Assert.False(john.ACTION_ENDED);
		Play.Do("wait 6");
		Assert.True(john.ACTION_ENDED);
		Assert.Equal(6, timer.Hour);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}

	[Fact]
	public void StudyAndWorkOutOnlyInsideTheSchoolAndTheGym()
	{
		GameScene s = Play.Begin();
		GartelixNPC john = W("John");
		Play.Do("send John receiveAction study", "send John receiveAction work-out");
		Assert.True(john.ACTION_ENDED);
		// At the school door 5 money does not get John in; with 25 he enters at (300, 174) and
		// keeps 15, a fee of 10.
		Play.Do("send John receiveAction move-to -20 -41", "wait 20");
		Vector3 door = john.transform.position;
		john.MONEY = 5;
		Play.Do("send John receiveAction pay");
		Assert.Equal(door, john.transform.position);
		john.MONEY = 25;
		Play.Do("send John receiveAction pay");
		Near(300, 174, john.transform);
		Assert.Equal(15f, john.MONEY);
		FastTime(s);
		Play.Do("send John receiveAction work-out");
		Assert.True(john.ACTION_ENDED);
		// Work-out ends at once in the school; study walks to the desk at (296, 180) and has added
		// the point by 1.5 seconds, before the action ends.
		Play.Do("send John receiveAction study", "wait 1.5");
		Near(296, 180, john.transform);
		Assert.Equal(101f, john.IQ);
		Assert.False(john.ACTION_ENDED);
		Play.Do("wait 2.5");
		Assert.True(john.ACTION_ENDED);
		// The gym fee takes 15 to 5, and work-out walks to (196, 180).
		Play.Do("send John receiveAction move-to -60 -41", "wait 6", "send John receiveAction pay");
		Near(200, 174, john.transform);
		Assert.Equal(5f, john.MONEY);
		Play.Do("send John receiveAction work-out", "wait 1");
		Near(196, 180, john.transform);
		Assert.Equal(101f, john.STRENGTH);
		Assert.False(john.ACTION_ENDED);
		Play.Do("wait 3.5");
		Assert.True(john.ACTION_ENDED);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}
}
