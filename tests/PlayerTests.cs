/*
 * Drives the chosen player with host commands and checks position, labels and figures afterwards.
 * Helpers speed the clock by overwriting the timer's MinuteTime, step frames until a condition
 * holds and read the private status label by reflection. Each test starts from Play.Begin, with 10
 * money and no tiredness or hunger.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PlayerTests
{
	static void AssertAt(GameScene s, float x, float z)
	{
		Vector3 p = s.player.transform.position;
		Assert.Equal(x, p.x, 3);
		Assert.Equal(z, p.z, 3);
	}

	static SimpleTimer FastTime(GameScene s, float minute)
	{
		SimpleTimer t = s.lightTime.simpleTimer;
		// Smaller values make game minutes pass in fewer frames; 1 slows the clock back down
		// before walking.
		Engine.SetField(t, "MinuteTime", minute);
		return t;
	}

	static void Until(Func<bool> done)
	{
		// Stops after 3000 frames and then asserts, so a condition that never comes fails instead
		// of hanging.
		for (int i = 0; i < 3000 && !done(); i++) Engine.Frame();
		Assert.True(done());
	}

	static string Text(string label) { return GameHost.Get<UILabel>(label).text; }

	static string Status(GameScene s)
	{
		FieldInfo f = typeof(GartelixObject).GetField("lblAiObjStatus", BindingFlags.Instance | BindingFlags.NonPublic);
		return ((UILabel)f.GetValue(s.player)).text;
	}

	static void Enter(string point, string door, bool pay = true)
	{
		// pay confirms the fee alert; the Visitor Center is entered without one.
		Play.Do("tap btnMap", "tap " + point, "wait 1", "tap " + door, "wait 2", "tap btnNpcAction1");
		if (pay) Play.Do("tap btnAlertOk");
		Play.Do("wait 1");
	}

	[Fact]
	public void GroundTapWalksThereAndPlayerTapTogglesZoomAndPopup()
	{
		GameScene s = Play.Begin();
		Play.Do("wait 1", "tapat -125 -85", "wait 2");
		Vector3 marker = s.particleMovePos.transform.position;
		Assert.Equal(-125f, marker.x, 2);
		Assert.Equal(-85f, marker.z, 2);
		Assert.Equal(marker.x, s.player.transform.position.x);
		Assert.Equal(marker.z, s.player.transform.position.z);

		// The first tap zooms the top camera to field of view 30 and opens the popup without
		// moving the player; the second restores 50 and closes it.
		Play.Do("tap Player", "wait 1");
		Assert.Equal(30f, s.cameraView.TopCamera.fieldOfView);
		Assert.True(s.gameSceneUI.playerPopup.gameObject.activeSelf);
		AssertAt(s, marker.x, marker.z);

		Play.Do("tap Player", "wait 1");
		Assert.Equal(50f, s.cameraView.TopCamera.fieldOfView);
		Assert.False(s.gameSceneUI.playerPopup.gameObject.activeSelf);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}

	[Fact]
	public void MapMovesAndSkipPutThePlayerAtTheirPoints()
	{
		GameScene s = Play.Begin();
		Play.Do("wait 1", "tap btnSkip", "wait 1");
		AssertAt(s, -170, -88);

		Play.Do("tap btnMap", "tap CENTER", "wait 1");
		AssertAt(s, -100, -46);
		// The mission label is empty at the center and reads STEP3 only after moving to FARM.
		Assert.Equal("", Text("HUD/lblMission"));

		Play.Do("tap btnMap", "tap FARM", "wait 1");
		AssertAt(s, -170, -88);
		Assert.Equal("STEP3", Text("HUD/lblMission"));
	}

	[Fact]
	public void DoorsCostTenExceptTheVisitorCenterAndTheExitLeadsOut()
	{
		GameScene s = Play.Begin();
		Play.Do("wait 1", "tap btnMap", "tap TRAING", "wait 1", "tap Gym", "wait 2");
		Assert.True(s.gameSceneUI.npcPopup.gameObject.activeSelf);
		Assert.Equal("Enter", Text("btnNpcAction1/Label"));
		Play.Do("tap btnNpcAction1");
		Assert.Equal("cost $10", Text("AlterPopup/Popup/lblMessage"));
		Play.Do("tap btnAlertOk", "wait 1");
		// Paying the fee takes the starting 10 to 0 and puts the player inside at (200, 174).
		AssertAt(s, 200, 174);
		Assert.Equal("0", Text("HUD/lblMoney"));

		Play.Do("tapat 200 165", "wait 2");
		AssertAt(s, -60, -46);

		// With no money, entering again shows Not enough money, money stays 0 and the player is
		// left outside, where z is negative.
		Play.Do("tap Gym", "wait 2", "tap btnNpcAction1", "tap btnAlertOk", "wait 1");
		Assert.True(s.gameSceneUI.alterPopup.gameObject.activeSelf);
		Assert.Equal("Not enough money", Text("AlterPopup/Popup/lblMessage"));
		Assert.True(s.player.transform.position.z < 0);
		Assert.Equal(0f, s.player.MONEY);

		Play.Do("tap btnAlertOk");
		Enter("CENTER", "VisitorCenter", false);
		AssertAt(s, 100, 174);
		Assert.Equal(0f, s.player.MONEY);
	}

	[Fact]
	public void RentingFromCharlesAfterTheTalkOpensTheHomeAndItsItemsChange()
	{
		GameScene s = Play.Begin();
		Play.Do("wait 1", "tap btnMap", "tap CHARLES", "wait 1", "tap Charles", "wait 2", "tap btnNpcAction1");
		Assert.False(s.gameSceneUI.houseRentPopup.gameObject.activeSelf);
		// The rent popup opens only after the player receives TalkBack, not on talking to Charles
		// alone.
		Play.Do("send Player TalkBack ,,,", "wait 1");
		Assert.True(s.gameSceneUI.houseRentPopup.gameObject.activeSelf);
		Assert.False(GameHost.Obj("MapPopup/Popup/HOME").activeSelf);

		Play.Do("tap btnRentHouse", "wait 1");
		AssertAt(s, 0, 174);
		Assert.True(GameHost.Obj("MapPopup/Popup/HOME").activeSelf);

		HouseItem items = GameHost.Get<HouseItem>("Houseitem");
		GameObject old = items.Chair;
		// The earlier chair reference then compares equal to null, as Unity's equality does for
		// destroyed objects, and Chair_2 is the only child of ChairSlot.
		Play.Do("tap Home/Computer", "wait 2", "tap btnNpcAction2", "tap HousePopup/Popup/Chair_2", "wait 1");
		GameObject chair = items.Chair;
		Assert.True(old == null);
		Assert.Equal("Chair_2", chair.name);
		Assert.Equal("ChairSlot", chair.transform.parent.name);
		Assert.Equal(1, chair.transform.parent.childCount);

		Play.Do("tap HousePopup/Popup/Chair_2", "wait 1");
		Assert.Same(chair, items.Chair);
		Assert.Equal(1, chair.transform.parent.childCount);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}

	[Fact]
	public void SleepUntilMorningClearsTirednessAndARestTakesFourteen()
	{
		GameScene s = Play.Begin();
		Play.Do("wait 1");
		s.player.btnRentHouse();
		Play.Do("wait 1");
		SimpleTimer t = FastTime(s, 0.02f);
		// From 22:00 with tiredness 40, the bed lets the night run: at 3:00 tiredness is higher,
		// and a frame after 6:00 it is 0.
		t.SetTime(22 * 60);
		s.player.AddTIRED(40);
		Play.Do("tap Home/Bed");
		Until(() => t.Hour == 3);
		Assert.True(s.player.TIRED > 40);
		Until(() => t.Hour == 6);
		Engine.Frame();
		Assert.Equal(0f, s.player.TIRED);
		Assert.Equal("0", Text("HUD/lblTired"));

		// A rest from 8:10 keeps tiredness at 30 until 8:35 and has taken 14 off by 8:45, leaving
		// 16.
		t.SetTime(8 * 60 + 10);
		s.player.AddTIRED(30);
		Play.Do("send Player receiveAction take-rest");
		Until(() => t.Mins == 35);
		Assert.Equal(30f, s.player.TIRED);
		Until(() => t.Mins == 45);
		Assert.Equal(16f, s.player.TIRED);

		Play.Do("wait 3");
		Assert.Equal("", Status(s));
		Play.Do("tap Home/Sopa", "wait 1");
		Assert.Equal("Resting...", Status(s));
	}

	[Fact]
	public void EatingCostsFiveAndTakes24HungerAndNeedsTheMoney()
	{
		GameScene s = Play.Begin();
		Play.Do("wait 1");
		Enter("CENTER", "VisitorCenter", false);
		SimpleTimer t = FastTime(s, 0.05f);
		// At 7:00 eating takes hunger 50 down by 24 to 26 and costs 5 of the 10 money.
		t.SetTime(7 * 60);
		s.player.AddHUNGRY(50);
		Play.Do("tap CenterRoom/Table");
		Until(() => s.player.HUNGRY < 50);
		Assert.Equal(26f, s.player.HUNGRY);
		Assert.Equal("5", Text("HUD/lblMoney"));

		FastTime(s, 1f);
		// Money 4 is under the price of 5, so the next try only shows the refusal.
		s.player.AddMONEY(-1);
		Play.Do("tapat 100 176", "wait 1", "tap CenterRoom/Table", "wait 1");
		Assert.Equal("I can't buy food now. I have to work to eat...", Status(s));
		Assert.Equal(4f, s.player.MONEY);
		Assert.Equal(26f, s.player.HUNGRY);
	}

	[Fact]
	public void StudyAndExerciseEachAddOneAfterAGameHour()
	{
		GameScene s = Play.Begin();
		Play.Do("wait 1");
		s.player.AddMONEY(10);
		GameObject gage = GameHost.Obj("HUD/goGage");
		UISprite fill = GameHost.Get<UISprite>("spGage");

		Enter("TRAING", "Gym");
		SimpleTimer t = FastTime(s, 0.05f);
		float strength = s.player.STRENGTH;
		Play.Do("tap GymRoom/Equipment");
		Until(() => gage.activeSelf);
		Until(() => !gage.activeSelf);
		Assert.InRange(s.player.STRENGTH - strength, 0.8f, 1f);

		Play.Do("tapat 200 165", "wait 2");
		FastTime(s, 1f);
		Enter("SCHOOL", "School");
		AssertAt(s, 300, 174);
		FastTime(s, 0.05f);
		Play.Do("tap SchoolRoom/Desk");
		Until(() => gage.activeSelf);
		// Halfway through, with CheckCount at 30, the gauge is about half full and IQ is still
		// 100; the point is added when the gauge hides.
		Until(() => t.CheckCount >= 30);
		Engine.Frame();
		Assert.InRange(fill.fillAmount, 0.45f, 0.6f);
		Assert.Equal(100f, s.player.IQ);
		Until(() => !gage.activeSelf);
		Assert.Equal(101f, s.player.IQ);
	}
}
