/*
 * Checks the game framework around the player: manager boot, clock and lamps, the naming start,
 * save and resume, HUD labels, scene loading and its history, popups, fading, pause, Base64,
 * missions and death. Tests that need no game scene start from Engine.Reset, the others from
 * Play.Begin; several end by checking that no log line mentions an Exception.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class SceneTests
{
	static string Hud(string name) { return GameHost.Get<UILabel>("HUD/" + name).text; }
	static bool Shown(string name) { return GameHost.Obj(name).activeSelf; }
	static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }
	/// <summary>
	/// Smaller values run the clock faster: at 1/30 a frame is one game minute, as the 29 and 30
	/// frame checks show, while 1000 almost stops it.
	/// </summary>
	static void Speed(SimpleTimer t, float minuteTime) { Engine.SetField(t, "MinuteTime", minuteTime); Engine.Frame(); }
	static void Clean() { Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception")); }

	[Fact]
	public void Boot_SetsUpTheFrameworkFromTheDevice_AndRemakesADestroyedManager()
	{
		// Reading Instance after Reset builds the manager, whose framework takes the device's
		// operating system, UI language and screen size.
		Engine.Reset();
		GameManager gm = Singleton<GameManager>.Instance;
		BDFramework bd = gm.bdFramework;
		Assert.True(bd.isInit);
		Assert.NotNull(bd.plugin_Agent);
		Assert.NotNull(bd.soundManager);
		Assert.Equal(SystemInfo.operatingSystem, bd.osVersion);
		Assert.Equal(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, bd.lang);
		Assert.Equal(new[] { Screen.width, Screen.height }, new[] { bd.deviceScreenWidth, bd.deviceScreenHeight });
		Assert.Same(gm, Singleton<GameManager>.Instance);
		// After the object is destroyed and a frame passes, Instance builds a new, set-up manager
		// instead of returning the old one.
		Object.Destroy(gm.gameObject);
		Engine.Frame();
		GameManager next = Singleton<GameManager>.Instance;
		Assert.False(next == null || ReferenceEquals(next, gm));
		Assert.True(next.bdFramework.isInit);
	}

	[Fact]
	public void Clock_ShowsTheTime_CarriesMinutes_SwitchesLamps_AndEachHourTiresThePlayer()
	{
		GameScene s = Play.Begin();
		SimpleTimer t = s.lightTime.simpleTimer;
		Speed(t, 1f / 30);
		// From 9:50, the 30th frame makes HourCount(9, 80) true, so 80 minutes past 9 carry to
		// 10:20, as the label then shows.
		t.SetTime(9 * 60 + 50);
		Assert.Equal("0", Hud("lblTired"));
		Frames(29);
		Assert.False(t.HourCount(9, 50 + 30));
		Frames(1);
		Assert.True(t.HourCount(9, 50 + 30));
		Speed(t, 1000f);
		Engine.Run(0.2f);
		Assert.Equal("10:20 am", Hud("lblTime"));
		// Crossing 10:00 once raised tiredness and hunger from 0 to 4.
		Assert.Equal(new[] { "4", "4" }, new[] { Hud("lblTired"), Hud("lblHungry") });

		Speed(t, 1f / 30);
		// Lamps: at 18:59 off, at 19:08 both on; at 4:59 still on, at 5:08 both off.
		t.SetTime(18 * 60 + 50);
		Frames(9);
		Assert.False(Shown("Streetlamp"));
		Frames(9);
		Assert.True(Shown("Streetlamp") && Shown("NPClamp"));
		t.SetTime(4 * 60 + 50);
		Frames(9);
		Assert.True(Shown("Streetlamp"));
		Frames(9);
		Assert.False(Shown("Streetlamp") || Shown("NPClamp"));
		// Morning turns true at 6:00, one frame after 5:59.
		t.SetTime(5 * 60 + 59);
		Assert.False(t.Morning());
		Frames(1);
		Assert.True(t.Morning());
	}

	[Fact]
	public void Start_NamingPausesTheGame_ThenTheChosenPlayerRuns_AndEachWorkerGetsItsFirstPercept()
	{
		// Before a choice the naming popup is open, timeScale is 0 and no percept has gone out.
		GameScene s = Play.Begin(false);
		Assert.True(s.gameSceneUI.customPopup.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0, Play.Calls("addPercept"));
		GameObject model = GameHost.Obj("Character2");
		// btnOK2 puts the Character2 model under the player, restores timeScale 1 and starts the
		// clock; the camera follows the player to the tapped spot.
		Play.Do("type ipName Ann", "tap btnNext", "tap btnOK2", "tapat -125 -85", "wait 2");
		Assert.Same(model, GameHost.Obj("Player/Model"));
		UILabel name = (UILabel)typeof(GartelixObject).GetField("lblAiObjName", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s.player);
		Assert.Equal("Ann", name.text);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(s.lightTime.simpleTimer.Count > 0);
		Assert.Equal(new Vector3(-125, 0, -85), s.player.transform.position);
		Assert.Equal(s.player.transform.position, s.cameraView.transform.position);
		foreach (string w in new[] { "John", "Gordon", "Irene", "Daniel", "Jasper", "Wilfred" })
		{
			// Each worker's first addPercept in call order names Box1 but not VisitorCenter.
			AndroidCall first = AndroidJavaObject.Calls.Find(c => c.Method == "addPercept" && (string)c.Args[0] == w);
			Assert.Contains("Box1", (string)first.Args[1]);
			Assert.DoesNotContain("VisitorCenter", (string)first.Args[1]);
		}
		Clean();
	}

	[Fact]
	public void Save_ThenAStartOnTheSameData_ResumesTheClockAndThePositions()
	{
		string dir = Play.NewFolder();
		GameScene s = Play.Begin(true, dir);
		Play.Do("tapat -125 -80", "wait 2");
		s.lightTime.simpleTimer.SetTime(13 * 60 + 25);
		GameHost.Obj("John").transform.position = new Vector3(-188, 0, -80);
		Singleton<AutoSave>.Instance.Save();

		// The second start reads the save in the same folder: 13:25 returns as 805 minutes and
		// John keeps his spot, while the player's spot comes back only after naming and choosing
		// again.
		s = Play.Begin(false, dir);
		Assert.Equal(805, s.lightTime.simpleTimer.Hour * 60 + s.lightTime.simpleTimer.Mins);
		Assert.Equal(new Vector3(-188, 0, -80), GameHost.Obj("John").transform.position);
		Play.Do("type ipName Tony", "tap btnNext", "tap btnOK1");
		Assert.Equal(new Vector3(-125, 0, -80), s.player.transform.position);
	}

	[Fact]
	public void Interface_ShowsThePlayersFiguresAsTheyChange()
	{
		GameScene s = Play.Begin();
		s.player.AddMONEY(25);
		s.player.AddHUNGRY(40);
		// Starting from 10 money and 0 hunger, the additions show 35 and 40.
		Assert.Equal(new[] { "35", "40", "80", "93" }, new[] { Hud("lblMoney"), Hud("lblHungry"), Hud("lblHP"), Hud("lblUQ") });
	}

	[Fact]
	public void Interface_EnteringABuildingMovesThePlayerWhileTheMaskIsBlack()
	{
		GameScene s = Play.Begin();
		Play.Do("tapat -110 -60", "wait 4", "tap VisitorCenter", "wait 3", "tap btnNpcAction1");
		UISprite mask = GameHost.Get<UISprite>("ScreenMask");
		float dark = -1;
		// Records the mask alpha at the first frame the player's x turns positive, inside the
		// building; it must be fully black then and clear half a second later.
		for (int i = 0; i < 30 && dark < 0; i++)
		{
			Engine.Frame();
			if (s.player.transform.position.x > 0) dark = mask.alpha;
		}
		Assert.Equal(1f, dark);
		Engine.Run(0.5f);
		Assert.Equal(0f, mask.alpha);
		Assert.Equal(new Vector3(100, 0, 174), s.player.transform.position);
	}

	[Fact]
	public void SceneManager_LoadsKeepsHistoryGoesBack_AndDropsABusyOrEmptyLoad()
	{
		Engine.Reset();
		List<string> built = new List<string>();
		foreach (string n in new[] { "MainScene", "GameScene", "ShopScene" }) Engine.RegisterScene(n, () => built.Add(n));
		SceneManager sm = Singleton<SceneManager>.Instance;
		// MainScene is built before any LoadLevel; a LoadLevel during another load is dropped, so
		// ShopScene is built only when asked again, and the last GoBack and the empty-name
		// LoadLevel add nothing, leaving MainScene.
		sm.GoBack();
		Engine.Run(1);
		sm.LoadLevel("GameScene");
		sm.LoadLevel("ShopScene");
		Engine.Run(1);
		Assert.Equal("GameScene", sm.currentSceneName);
		sm.LoadLevel("ShopScene");
		Engine.Run(1);
		sm.GoBack();
		Engine.Run(1);
		Assert.Equal("GameScene", sm.currentSceneName);
		sm.GoBack();
		Engine.Run(1);
		sm.GoBack();
		sm.LoadLevel("");
		Engine.Run(1);
		Assert.Equal(new[] { "MainScene", "GameScene", "ShopScene", "GameScene", "MainScene" }, built);
		Assert.Equal("MainScene", sm.currentSceneName);
		sm.LoadLevel("GameScene");
		Engine.Run(1);
		sm.LoadLevel("ShopScene");
		Engine.Run(1);
		sm.LoadLevel("GameScene");
		// The test expects this GoBack, made in the same frame as LoadLevel(GameScene), to be
		// dropped, so the next GoBack leads back to ShopScene.
		sm.GoBack();
		Engine.Run(1);
		sm.GoBack();
		Engine.Run(1);
		Assert.Equal("ShopScene", sm.currentSceneName);
	}

	[Fact]
	public void SceneManager_MakeParamAndParseParam()
	{
		Engine.Reset();
		SceneManager sm = Singleton<SceneManager>.Instance;
		Dictionary<string, string> d = new Dictionary<string, string> { { "a", "1" }, { "b", "2" } };
		Assert.Equal("a=1&b=2", sm.MakeParam(d));
		Assert.Equal(d, sm.ParseParam(sm.MakeParam(d)));
		// Parsing skips a piece without = and keeps the last value of a repeated key.
		Assert.Equal(d, sm.ParseParam("a=0&junk&b=2&a=1"));
		Assert.Empty(sm.ParseParam(""));
	}

	[Fact]
	public void SceneClass_EscapeClosesOnlyTheTopPopup()
	{
		GameScene s = Play.Begin();
		s.gameSceneUI.playerPopup.Show();
		// Escape closes only the alert, the popup on top.
		s.gameSceneUI.alterPopup.Show("Hi", 1);
		Play.Do("wait 0.5", "key Escape", "wait 0.5");
		Assert.False(s.gameSceneUI.alterPopup.gameObject.activeSelf);
		Assert.True(s.gameSceneUI.playerPopup.gameObject.activeSelf);
	}

	[Fact]
	public void SceneClass_FadeOutCoversThenFadeInUncoversAndHides()
	{
		GameScene s = Play.Begin();
		s.SetFadeColor(new Color(0, 0, 0, 1));
		s.InitFade();
		UIPanel panel = GameHost.Get<UIPanel>("panelFade");
		s.FadeOut();
		Engine.Run(0.6f);
		Assert.True(panel.gameObject.activeSelf);
		Assert.Equal(1f, panel.alpha);
		s.FadeIn();
		Engine.Run(0.6f);
		Assert.Equal(0f, panel.alpha);
		Assert.False(panel.gameObject.activeSelf);
	}

	[Fact]
	public void SceneClass_PauseAndResumeStopAndRestartTheMusic()
	{
		GameScene s = Play.Begin();
		Singleton<GameManager>.Instance.bdFramework.soundManager.PlayBGM("Sounds/coin");
		AudioSource bgm = GameObject.Find("bgmSource").GetComponent<AudioSource>();
		s.gameObject.SendMessage("OnApplicationPause", true);
		Engine.Frame();
		Assert.False(bgm.isPlaying);
		s.gameObject.SendMessage("OnApplicationPause", false);
		Engine.Frame();
		Assert.True(bgm.isPlaying);
	}

	[Fact]
	public void SceneClass_Base64RoundTrip()
	{
		GameScene s = Play.Begin(false);
		Assert.Equal("aGk=", s.Base64Encode("hi"));
		Assert.Equal("옥수수 corn & 100$", s.Base64Decode(s.Base64Encode("옥수수 corn & 100$")));
	}

	[Fact]
	public void AlterPopup_ShowsItsButtons_AndEachCallbackFiresOnce()
	{
		GameScene s = Play.Begin();
		AlterPopup a = s.gameSceneUI.alterPopup;
		int ok = 0, cancel = 0;
		a.Show("Wait", 0);
		Assert.Equal("Wait", GameHost.Get<UILabel>("AlterPopup/Popup/lblMessage").text);
		// Type 0 shows no button row, type 1 only the one-button row and type 2 only the
		// two-button row.
		Assert.False(Shown("oneButton") || Shown("twoButton"));
		a.Show("cost $10", 1, r => ok++);
		Assert.True(Shown("oneButton") && !Shown("twoButton"));
		Play.Do("tap btnAlertOk", "wait 0.5");
		// Calling the handler again after the tap leaves each counter at one.
		a.btn_Ok();
		Assert.Equal(1, ok);
		Assert.False(a.gameObject.activeSelf);
		a.Show("Sure?", 2, r => ok++, r => cancel++);
		Assert.True(Shown("twoButton") && !Shown("oneButton"));
		Play.Do("tap btnAlertNo", "wait 0.5");
		a.btn_Cancel();
		Assert.Equal(new[] { 1, 1 }, new[] { ok, cancel });
		Assert.False(a.gameObject.activeSelf);
	}

	[Fact]
	public void SceneAlert_ShowsOnlyOnceTheSceneWasLoadedThroughTheSceneManager()
	{
		GameScene s = Play.Begin();
		// On a scene started straight by the host the alert stays hidden; after a load through the
		// SceneManager and a new choice, GameHost.Scene is the new scene and its alert shows.
		s.AlterPopup("Hello", 1);
		Engine.Run(0.3f);
		Assert.False(s.gameSceneUI.alterPopup.gameObject.activeSelf);
		Singleton<SceneManager>.Instance.LoadLevel("GameScene");
		Play.Do("wait 1", "type ipName Tony", "tap btnNext", "tap btnOK1", "wait 0.5");
		s = GameHost.Scene;
		int ok = 0;
		s.AlterPopup("Hello", 1, r => ok++);
		Play.Do("wait 0.3");
		Assert.Equal("Hello", GameHost.Get<UILabel>("AlterPopup/Popup/lblMessage").text);
		Play.Do("tap btnAlertOk", "wait 0.5");
		Assert.Equal(1, ok);
		Clean();
	}

	[Fact]
	public void AutoSave_CattleStopWritesTheSave_LoadReadsIt_RemoveDeletesIt()
	{
		Play.Begin();
		AutoSave save = Singleton<AutoSave>.Instance;
		// Before any save Load gives null; four seconds of walking write the file, with a gametime
		// between 420 and 430 minutes, just after 7:00.
		string file = Path.Combine(Application.persistentDataPath, "autosave.dat");
		Assert.Null(save.Load());
		Play.Do("tapat -110 -60", "wait 4");
		Assert.True(File.Exists(file));
		JSONNode data = JSONNode.Parse(save.Load());
		Assert.InRange(data["gametime"].AsInt, 420, 430);
		Assert.Contains("John", data["vp"].Value);
		Assert.Equal(1, PlayerPrefs.GetInt("saveExist"));
		save.Remove();
		Assert.False(File.Exists(file));
		Assert.Null(save.Load());
		Assert.Equal(0, PlayerPrefs.GetInt("saveExist"));
	}

	[Fact]
	public void Missions_ShowTheFurthestStepReached()
	{
		GameScene s = Play.Begin();
		s.NextMission(GameScene.MISSION.STEP2);
		Assert.Equal("STEP2", Hud("lblMission"));
		// A lower step leaves STEP2 on the label; only a further step replaces it.
		s.NextMission(GameScene.MISSION.STEP1);
		Assert.Equal("STEP2", Hud("lblMission"));
		s.NextMission(GameScene.MISSION.STEP2);
		s.NextMission(GameScene.MISSION.STEP4);
		Assert.Equal("STEP4", Hud("lblMission"));
	}

	[Fact]
	public void Death_ShowsTheDieInfo_ThenTheEndPopup_WhoseRestartReloadsTheGame()
	{
		GameScene s = Play.Begin();
		GameManager gm = Singleton<GameManager>.Instance;
		s.player.STRENGTH = 0;
		// With strength 0 the die info is up by 4.8 seconds and the end popup by 5.3.
		Engine.Run(4.8f);
		Assert.True(Shown("goDieInfo"));
		Assert.False(s.gameSceneUI.gameEndPopup.gameObject.activeSelf);
		Engine.Run(0.5f);
		Assert.True(s.gameSceneUI.gameEndPopup.gameObject.activeSelf);
		Play.Do("tap btnRestart", "wait 0.5");
		// The old manager compares equal to null after Restart, as Unity's equality does for
		// destroyed objects.
		Assert.True(gm == null);
		Assert.NotSame(s, GameHost.Scene);
		Assert.True(GameHost.Scene.gameSceneUI.customPopup.gameObject.activeSelf);
		Assert.True(Singleton<GameManager>.Instance.bdFramework.isInit);
		Clean();
	}
}
