/*
 * Tests individual game parts through the same simulated engine: the sound manager's effect pool
 * and music tracks, sound files loaded from a data folder, floating labels, the outline pulse, the
 * car's and the walker's routes, camera control, scroll dots, a button trigger, the equipment
 * scripts, UtilEvent, MCrypt, DefineClass and the agent plug-in. Most tests start the scene with
 * Play.Begin; the ones on standalone objects call Engine.Reset and build their own GameObjects.
 * Engine.Run and Engine.Frame advance simulated time, and the Android bridge's recorded Calls list
 * stands in for the agent's side.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ObvaTro;
using UnityEngine;
using Xunit;

public class PartsTests
{
	/// <summary>
	/// Climbs from the runtime type through its base types with DeclaredOnly, because GetField on a
	/// derived type does not return private fields declared on a base class. It gives default(T)
	/// when no class in the chain declares the name.
	/// </summary>
	static T F<T>(object o, string name)
	{
		for (System.Type t = o.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null) return (T)f.GetValue(o);
		}
		return default(T);
	}

	static SoundManager Sounds { get { return Singleton<GameManager>.Instance.bdFramework.soundManager; } }
	static AudioSource Source(string name) { return Sounds.transform.Find(name).GetComponent<AudioSource>(); }
	/// <summary>
	/// Pool indices are 0-based while the child names start at 1: index 0 is sfxSource1. The tests
	/// expect 50 sources, so index 49 is sfxSource50.
	/// </summary>
	static AudioSource Sfx(int i) { return Source("sfxSource" + (i + 1)); }

	[Fact]
	public void EffectsRotateThroughThePoolAndStopOne()
	{
		Play.Begin();
		SoundManager sm = Sounds;
		int first = sm.PlaySFX("Sounds/coin");
		Assert.True(Sfx(first).isPlaying);
		Engine.Run(1);
		// The next effect takes the next slot, wrapping modulo 50, so slot 49 is followed by 0.
		Assert.Equal((first + 1) % 50, sm.PlaySFX("Sounds/coin"));
		List<int> looped = new List<int>();
		// Two coin plays plus 48 looping effects make 50 plays, one for each slot. Stopping
		// looped[5] frees that slot, and the test expects the first coin's slot to be free again
		// as well.
		for (int i = 0; i < 48; i++) looped.Add(sm.PlaySFX("Sounds/pick_2", true));
		sm.StopSFX(looped[5]);
		Assert.False(Sfx(looped[5]).isPlaying);
		Assert.Equal(first, sm.PlaySFX("Sounds/coin"));
		Assert.Equal(looped[5], sm.PlaySFX("Sounds/coin"));
		Assert.Equal("coin", Sfx(looped[5]).clip.name);
		// With every slot busy, the call must still return, here expected to be the slot after the
		// last one used. It runs on another task so that a hang fails after 5 s instead of
		// stalling the run.
		Task<int> full = Task.Run(() => sm.PlaySFX("Sounds/coin"));
		Assert.True(full.Wait(5000));
		Assert.Equal((looped[5] + 1) % 50, full.Result);
	}

	[Fact]
	public void SameMusicIsNotRestartedAndTracksMoveOn()
	{
		Play.Begin();
		SoundManager sm = Sounds;
		AudioSource bgm = Source("bgmSource");
		Assert.NotEqual(-1, sm.PlayBGM("Sounds/pick_2"));
		Engine.Run(0.5f);
		// Asking for the track that is already playing returns -1 and does not restart it, so
		// playback time keeps growing past 0.4 s.
		Assert.Equal(-1, sm.PlayBGM("Sounds/pick_2"));
		Assert.True(bgm.time > 0.4f);
		sm.StopBGM();
		sm.AddBGMTrack("Sounds/coin");
		sm.AddBGMTrack("Sounds/pick_2");
		sm.PlayBGMTrack();
		Assert.Equal("coin", bgm.clip.name);
		// The test expects the change from coin to pick_2 to come between 4.5 and 5.5 s. While
		// paused the track does not advance, and after resuming the list wraps back to coin.
		Engine.Run(4.5f);
		Assert.Equal("coin", bgm.clip.name);
		Engine.Run(1);
		Assert.Equal("pick_2", bgm.clip.name);
		Assert.True(bgm.isPlaying);
		sm.PauseBGM();
		Engine.Run(5);
		Assert.Equal("pick_2", bgm.clip.name);
		sm.ResumeBGM();
		Engine.Run(5);
		Assert.Equal("coin", bgm.clip.name);
	}

	[Fact]
	public void MusicPausesResumesAndTakesTheVolume()
	{
		Play.Begin();
		SoundManager sm = Sounds;
		AudioSource bgm = Source("bgmSource");
		sm.PlayBGM("Sounds/pick_2");
		Engine.Run(0.5f);
		sm.PauseBGM();
		Engine.Run(1);
		Assert.False(bgm.isPlaying);
		sm.ResumeBGM();
		Assert.True(bgm.isPlaying);
		// Resume continues from the paused position near 0.5 s instead of starting over.
		Assert.InRange(bgm.time, 0.4f, 0.6f);
		sm.SetBGMVolume(0.5f);
		sm.SetSFXVolume(0.2f);
		Assert.Equal(0.5f, bgm.volume);
		Assert.Equal(0.2f, Sfx(0).volume);
		Assert.Equal(0.2f, Sfx(49).volume);
	}

	[Fact]
	public void SoundFileInTheDataFolderIsPreferredToResources()
	{
		string folder = Play.NewFolder();
		Directory.CreateDirectory(Path.Combine(folder, "Sounds"));
		using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(folder, "Sounds", "coin.wav"))))
		{
			// A standard PCM WAV header: RIFF size is 36 plus the data size, a 16-byte fmt chunk,
			// format 1, one channel, 8000 Hz, 8000 bytes per second, 1-byte blocks and 8 bits,
			// followed by 24000 zero bytes. That is 3 s of silence, so the sound should still play
			// after 2 s if this file is the one used.
			w.Write("RIFF".ToCharArray()); w.Write(36 + 24000); w.Write("WAVEfmt ".ToCharArray());
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
			w.Write("data".ToCharArray()); w.Write(24000); w.Write(new byte[24000]);
		}
		Play.Begin(true, folder);
		int i = Sounds.PlaySFX("Sounds/coin");
		Engine.Run(2);
		Assert.True(Sfx(i).isPlaying);
		// pick_2 has no file in the data folder, so it comes from the game's resources and is
		// expected to be 1 s long.
		Assert.Equal(1f, Singleton<GameManager>.Instance.bdFramework.LoadSound("Sounds/pick_2").length);
	}

	[Fact]
	public void LabelsFollowTheirObjectAndHideWithoutTheirCamera()
	{
		GameScene scene = Play.Begin();
		GartelixContainer box = GameHost.Get<GartelixContainer>("Box2");
		UILabel name = F<UILabel>(box, "lblAiObjName"), status = F<UILabel>(box, "lblAiObjStatus");
		UISprite picker = F<UISprite>(box, "spAiObjPicker");
		box.isPicker = true;
		Engine.Frame();
		Vector3 was = name.transform.localPosition;
		// The status label is expected to sit 40 units above the name label.
		Assert.Equal(was.y + 40, status.transform.localPosition.y, 1);
		box.transform.position += new Vector3(5, 0, 0);
		Engine.Frame();
		// Moving the box 5 world units is expected to move its labels more than 10 units in their
		// own space, keeping all three in one column.
		Assert.True(name.transform.localPosition.x > was.x + 10);
		Assert.Equal(name.transform.localPosition.x, status.transform.localPosition.x, 1);
		Assert.Equal(name.transform.localPosition.x, picker.transform.localPosition.x, 1);
		Assert.True(name.enabled && status.enabled && picker.enabled);
		scene.cameraView.CameraInfo = CameraView.VIEW.FRONT;
		// Labels are expected to hide in the front view and come back in the top view; the 0.1 s
		// run gives the update time to happen.
		Engine.Run(0.1f);
		Assert.False(name.enabled || status.enabled || picker.enabled);
		scene.cameraView.CameraInfo = CameraView.VIEW.TOP;
		Engine.Run(0.1f);
		Assert.True(name.enabled && status.enabled && picker.enabled);
		box.isPicker = false;
		Engine.Frame();
		Assert.False(picker.enabled);
	}

	[Fact]
	public void OutlinePulsesWithTheGameMinutes()
	{
		GameScene scene = Play.Begin();
		SimpleTimer timer = scene.lightTime.simpleTimer;
		// A 1000 s minute keeps the clock where SetTime puts it during the short runs below.
		Engine.SetField(timer, "MinuteTime", 1000f);
		GameObject g = new GameObject("Statue");
		Renderer lit = new GameObject("a").AddComponent<Renderer>(), plain = new GameObject("b").AddComponent<Renderer>();
		lit.transform.SetParent(g.transform);
		plain.transform.SetParent(lit.transform);
		GartelixCorn corn = g.AddComponent<GartelixCorn>();
		corn.ChangeOutlineShader(true);
		plain.material.shader = Shader.Find("Standard");
		// 7 * 60 + 12 is 07:12 as minutes of the day. The outline's alpha is expected to be 0.4
		// then and 0.6 at 07:42, while the renderer switched to Standard keeps a black outline
		// colour.
		timer.SetTime(7 * 60 + 12);
		Engine.Run(0.2f);
		Assert.Equal(0.4f, lit.material.GetColor("_OutlineColor").a, 3);
		timer.SetTime(7 * 60 + 42);
		Engine.Run(0.2f);
		Assert.Equal(0.6f, lit.material.GetColor("_OutlineColor").a, 3);
		Assert.Equal(new Color(0, 0, 0), plain.material.GetColor("_OutlineColor"));
	}

	[Fact]
	public void CarFollowsItsRouteAndStopsWhileAPersonIsInItsWay()
	{
		Play.Begin();
		Transform car = GameHost.Obj("Car").transform;
		// Each placement is just short of a corner of the route, checking the turn: from (39.5,
		// -20) the car should head up z along x = 40, at (40, 9.5) down x along z = 10, and at
		// (-109.5, 10) down z along x = -110.
		car.position = new Vector3(39.5f, 0, -20);
		Engine.Run(0.5f);
		Assert.True(car.position.z > -19 && Mathf.Abs(car.position.x - 40) < 0.1f);
		car.position = new Vector3(40, 0, 9.5f);
		Engine.Run(0.5f);
		Assert.True(car.position.x < 39 && Mathf.Abs(car.position.z - 10) < 0.1f);
		car.position = new Vector3(-109.5f, 0, 10);
		Engine.Run(0.5f);
		Assert.True(car.position.z < 9 && Mathf.Abs(car.position.x + 110) < 0.1f);

		GameObject person = new GameObject("Passer");
		person.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
		foreach (string tag in new[] { "Untagged", "NPC", "Player" })
		{
			person.tag = tag;
			person.transform.position = car.position;
			Engine.Frame();
			Vector3 at = car.position;
			Engine.Run(0.5f);
			// Only NPC and Player tags are expected to stop the car; an untagged body is driven
			// past, and the car moves again once the blocker leaves.
			Assert.Equal(tag == "Untagged", Vector3.Distance(at, car.position) > 1);
			person.transform.position = new Vector3(500, 0, 500);
			Engine.Frame();
			at = car.position;
			Engine.Run(0.5f);
			Assert.True(Vector3.Distance(at, car.position) > 1);
		}
		GameObject second = new GameObject("Passer2");
		second.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
		second.tag = "NPC";
		person.transform.position = second.transform.position = car.position;
		Engine.Frame();
		person.transform.position = new Vector3(500, 0, 500);
		Engine.Frame();
		// With two blockers, removing one is expected to keep the car exactly where it is until
		// the second one also leaves.
		Vector3 held = car.position;
		Engine.Run(0.5f);
		Assert.Equal(held, car.position);
		second.transform.position = new Vector3(500, 0, 500);
		Engine.Run(0.5f);
		Assert.True(Vector3.Distance(held, car.position) > 1);

		Play.Do("tap btnMap", "tap SCHOOL", "tapat -20 -20", "wait 3");
		car.position = new Vector3(-110, 0, -20);
		Engine.Run(0.1f);
		car.position = new Vector3(-30, 0, -20);
		Engine.Run(3);
		// With the player standing at (-20, -20), the car from -30 is expected to stop between x =
		// -22 and -21 and to pass once the player steps away.
		Assert.InRange(car.position.x, -22f, -21f);
		Play.Do("tapat -20 -30", "wait 1");
		Assert.True(car.position.x > -19);
	}

	[Fact]
	public void WalkerFollowsItsRoute()
	{
		Play.Begin();
		GameObject walker = GameHost.Obj("Walker");
		Engine.Run(1);
		Assert.InRange(walker.transform.position.x, -98f, -96f);
		// The walking speed feeds the animator's Speed_f, expected to be 0.6 while walking and 0
		// once the agent's speed is zero.
		Assert.Equal(0.6f, walker.GetComponent<Animator>().GetFloat("Speed_f"));
		walker.transform.position = new Vector3(-0.3f, 0, -30);
		Engine.Run(2);
		Assert.True(walker.transform.position.x < -0.5f && walker.transform.position.z < -33.9f);
		// Moving the route object is expected to move the points the walker heads for with it.
		GameHost.Obj("WalkerRoute").transform.position = new Vector3(0, 0, 10);
		walker.transform.position = new Vector3(-100, 0, -25);
		Engine.Run(2);
		Assert.InRange(walker.transform.position.z, -20.2f, -19.8f);
		walker.GetComponent<NavMeshAgent>().speed = 0;
		Engine.Run(0.1f);
		Assert.Equal(0f, walker.GetComponent<Animator>().GetFloat("Speed_f"));
	}

	[Fact]
	public void CameraControlPansAndZoomsWithinLimitsAndViewsSwitchCameras()
	{
		GameScene scene = Play.Begin();
		CameraView view = scene.cameraView;
		Play.Do("wait 1", "tap btnControllCamera");
		Assert.True(scene.isControllCamera);
		Vector3 p = view.transform.position;
		Play.Do("drag 96 0", "drag 0 64");
		// Drags count as a fraction of the screen: 96 px of a 960 px width and 64 px of a 640 px
		// height are both a tenth, and each is expected to move the camera back 1.25 units.
		Assert.Equal(p.x - 1.25f, view.transform.position.x, 1);
		Assert.Equal(p.z - 1.25f, view.transform.position.z, 1);
		Play.Do("pinch -300");
		// A pinch of -300 widens the view from 25 to 55. Larger pinches are expected to clamp the
		// field of view to the range 25 to 75.
		Assert.Equal(55f, view.TopCamera.fieldOfView, 0);
		Play.Do("pinch -3000");
		Assert.Equal(75f, view.TopCamera.fieldOfView);
		Play.Do("pinch 6000");
		Assert.Equal(25f, view.TopCamera.fieldOfView);
		view.CameraInfo = CameraView.VIEW.FRONT;
		Engine.Frame();
		// Setting the front view leaves the top camera on while camera control is active. Turning
		// control off switches to the front camera, back over the player.
		Assert.True(view.TopCamera.gameObject.activeSelf);
		Play.Do("tap btnControllCamera");
		Assert.False(view.TopCamera.gameObject.activeSelf);
		Assert.True(view.FrontCamera.gameObject.activeSelf);
		Assert.Equal(scene.player.transform.position.x, view.transform.position.x, 1);
	}

	[Fact]
	public void ScrollDotLightsTheCentredPageAndStopsAtTheEnds()
	{
		Engine.Reset();
		UICenterOnChild coc = new GameObject("Pages").AddComponent<UICenterOnChild>();
		foreach (string n in new[] { "A", "B", "C" }) new GameObject(n).transform.SetParent(coc.transform);
		GameObject dot = new GameObject("Dot");
		dot.AddComponent<UISprite>();
		ScrollDot sd = new GameObject("Dots").AddComponent<ScrollDot>();
		Engine.SetField(sd, "dotPrefab", Engine.MakePrefab(dot));
		Engine.SetField(sd, "uiCoc", coc);
		Engine.SetField(sd, "activate_name", "on");
		Engine.SetField(sd, "deactivate_name", "off");
		sd.Init();
		UISprite[] dots = sd.GetComponentsInChildren<UISprite>();
		Assert.Equal(new[] { "A", "B", "C" }, dots.Select(d => d.name));
		// One dot per page, named after its page and placed 40 apart around zero, so three pages
		// give -40, 0 and 40.
		Assert.Equal(new[] { -40f, 0f, 40f }, dots.Select(d => d.transform.localPosition.x));
		sd.btnNextPage();
		Assert.Equal(new[] { "off", "on", "off" }, dots.Select(d => d.spriteName));
		sd.btnNextPage();
		sd.btnNextPage();
		// Next page on the last page stays at index 2, and previous page on the first stays on A.
		Assert.Equal(2, sd.currentIndex);
		sd.btnMovePage(0);
		sd.btnPrevPage();
		Assert.Equal("A", coc.centeredObject.name);
		Assert.Equal(new[] { "on", "off", "off" }, dots.Select(d => d.spriteName));
	}

	[Fact]
	public void SubEventTriggerRunsItsCallsOnceAfterAClick()
	{
		Engine.Reset();
		GameObject b = new GameObject("Button");
		int n = 0;
		b.AddComponent<SubEventTrigger>().onButtonDelegate.Add(new EventDelegate(() => n++));
		Engine.Frame();
		b.SendMessage("OnPress", true);
		Engine.Run(0.1f);
		// A press is expected to shrink the button to 0.95 of its size.
		Assert.Equal(0.95f, b.transform.localScale.x, 3);
		b.SendMessage("OnPress", false);
		b.SendMessage("OnClick");
		// The click does not run the calls at once but within the next 0.3 s. A later press and
		// release without a click does not run them again.
		Assert.Equal(0, n);
		Engine.Run(0.3f);
		Assert.Equal(1, n);
		b.SendMessage("OnPress", true);
		Engine.Run(0.1f);
		b.SendMessage("OnPress", false);
		Engine.Run(0.3f);
		Assert.Equal(1, n);
	}

	[Fact]
	public void EquipItemsEquipsTheDatabaseItemsThenRemovesItself()
	{
		Engine.Reset();
		// id16 values 5 and 7 match the itemIDs below. Item levels are expected to fall within
		// each item's min and max, and id 99, which no database holds, is logged and skipped.
		InvBaseItem sword = new InvBaseItem { id16 = 5, slot = InvBaseItem.Slot.Weapon, minItemLevel = 3, maxItemLevel = 4 };
		InvBaseItem coat = new InvBaseItem { id16 = 7, slot = InvBaseItem.Slot.Body, minItemLevel = 9, maxItemLevel = 9 };
		new GameObject("Db").AddComponent<InvDatabase>().items.AddRange(new[] { sword, coat });
		GameObject hero = new GameObject("Hero");
		hero.AddComponent<EquipItems>().itemIDs = new[] { 5, 99, 7 };
		Engine.Frame();
		InvGameItem[] eq = hero.GetComponent<InvEquipment>().equippedItems;
		Assert.Same(sword, eq[(int)InvBaseItem.Slot.Weapon].baseItem);
		Assert.InRange(eq[(int)InvBaseItem.Slot.Weapon].itemLevel, 3, 4);
		Assert.Equal(9, eq[(int)InvBaseItem.Slot.Body].itemLevel);
		Assert.Contains("Can't resolve the item ID of 99", Engine.Log);
		// After equipping, the EquipItems component is expected to be gone from the object.
		Assert.Null(hero.GetComponent<EquipItems>());
	}

	[Fact]
	public void EquipRandomItemEquipsFromTheFirstDatabaseOnly()
	{
		Engine.Reset();
		GameObject button = new GameObject("Button");
		EquipRandomItem r = button.AddComponent<EquipRandomItem>();
		// Clicks with no database, and then with an empty one, must not throw or equip anything.
		button.SendMessage("OnClick");
		InvDatabase db0 = new GameObject("Db0").AddComponent<InvDatabase>();
		r.equipment = new GameObject("Hero").AddComponent<InvEquipment>();
		button.SendMessage("OnClick");
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
		Assert.All(r.equipment.equippedItems, Assert.Null);
		db0.items.Add(new InvBaseItem { slot = InvBaseItem.Slot.Weapon });
		db0.items.Add(new InvBaseItem { slot = InvBaseItem.Slot.Body });
		new GameObject("Db1").AddComponent<InvDatabase>().items.Add(new InvBaseItem { slot = InvBaseItem.Slot.Boots });
		for (int i = 0; i < 10; i++) button.SendMessage("OnClick");
		InvGameItem[] eq = r.equipment.equippedItems.Where(x => x != null).ToArray();
		Assert.NotEmpty(eq);
		// Each equipped item's baseItemID must equal its index in Db0. An item from Db1 would give
		// -1 there and fail.
		Assert.All(eq, x => Assert.Equal(x.baseItemID, db0.items.IndexOf(x.baseItem)));
	}

	[Fact]
	public void UtilEventReadsTheCurrentEvent()
	{
		Rect r = new Rect(0, 0, 10, 10);
		Event.current = new Event { type = EventType.MouseDown, mousePosition = new Vector2(5, 5), keyCode = KeyCode.Return };
		// A MouseDown inside the rectangle counts as a click; once the event is MouseUp, the
		// pointer is still over it but there is no click.
		Assert.True(UtilEvent.IsClicked(r));
		Assert.False(UtilEvent.IsClicked(new Rect(20, 20, 10, 10)));
		Assert.False(UtilEvent.IsEnterPressed());
		Assert.True(UtilEvent.IsInputUnsignedNumber());
		Event.current.type = EventType.MouseUp;
		Assert.True(UtilEvent.IsMouseOn(r) && !UtilEvent.IsClicked(r));
		Event.current = new Event { type = EventType.KeyDown, keyCode = KeyCode.KeypadEnter, character = '7' };
		// KeypadEnter counts as Enter, and '7' as an unsigned number. '-', '.' and 'a' count as
		// neither.
		Assert.True(UtilEvent.IsEnterPressed() && UtilEvent.IsInputUnsignedNumber());
		foreach (char c in "-.a")
		{
			Event.current = new Event { type = EventType.KeyDown, keyCode = KeyCode.A, character = c };
			Assert.False(UtilEvent.IsInputUnsignedNumber() || UtilEvent.IsEnterPressed());
		}
		// Clears the shared current event so it does not reach other tests.
		Event.current = null;
	}

	[Fact]
	public void MCryptRoundTripsAndTakesEmptyAndNullAsEmpty()
	{
		MCrypt m = new MCrypt();
		string key = "0123456789abcdef0123456789abcdef", iv = "fedcba9876543210fedcba9876543210";
		string text = "Tony sold 12 boxes of corn at the truck, 농장";
		string secret = m.EncryptAES256(key, iv, text);
		// The result is Base64, and the decoded ciphertext must not show the plain text. Korean
		// text included, it must round-trip exactly.
		Assert.DoesNotContain("Tony", System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(secret)));
		Assert.Equal(text, m.DecryptAES256(key, iv, secret));
		Assert.Equal("", m.DecryptAES256(key, iv, ""));
		// Both the empty string and the text "null" decrypt to "".
		Assert.Equal("", m.DecryptAES256(key, iv, "null"));
	}

	[Fact]
	public void ShuffleKeepsTheItemsAndFindChildOfNamePrefersNearChildren()
	{
		Engine.Reset();
		GameObject root = new GameObject("Root");
		List<int> list = Enumerable.Range(0, 20).ToList();
		root.AddComponent<DefineClass>().Shuffle(list);
		// Compares against sorted order, which holds by chance only once in 20! shuffles; sorting
		// the result back proves that no item was lost or duplicated.
		Assert.NotEqual(Enumerable.Range(0, 20), list);
		Assert.Equal(Enumerable.Range(0, 20), list.OrderBy(x => x));
		Transform a = new GameObject("a").transform, b = new GameObject("b").transform, deep = new GameObject("x").transform, near = new GameObject("x").transform;
		a.SetParent(root.transform);
		b.SetParent(a);
		deep.SetParent(b);
		Assert.Same(deep, DefineClass.FindChildOfName(root.transform, "x"));
		near.SetParent(root.transform);
		// Finds a descendant two levels down, yet the direct child "x" added later is returned
		// instead of the deeper one.
		Assert.Same(near, DefineClass.FindChildOfName(root.transform, "x"));
		Assert.Null(DefineClass.FindChildOfName(root.transform, "y"));
	}

	[Fact]
	public void AgentCallsCarryTheirArgumentsAndTempReceiversLogTheAnswers()
	{
		Play.Begin();
		Plugin_Agent agent = Singleton<GameManager>.Instance.bdFramework.plugin_Agent;
		agent.GetSurrounding("John", "{}");
		agent.GetAction("John", 7, "FARM", 1, 2, 3, 4);
		agent.AddPercept("Gordon", "{\"self\":1}");
		agent.RequestFirstSentence("John", "Tony", 1);
		agent.TalkToNPC("John", "Tony", "hello", 2);
		agent.RequestSR("Tony");
		// The six most recent recorded calls, one for each plug-in call above, in the same order.
		List<AndroidCall> calls = AndroidJavaObject.Calls.Skip(AndroidJavaObject.Calls.Count - 6).ToList();
		Assert.Equal(new object[] { "John", "{}" }, calls[0].Args);
		// getAction is expected to gain a trailing "summer" argument besides the seven it was
		// given.
		Assert.Equal(new object[] { "John", 7, "FARM", 1, 2, 3, 4, "summer" }, calls[1].Args);
		Assert.Equal(new object[] { "Gordon", "{\"self\":1}" }, calls[2].Args);
		Assert.Equal(new object[] { "John", "Tony", 1 }, calls[3].Args);
		Assert.Equal(new object[] { "John", "Tony", "hello", 2 }, calls[4].Args);
		Assert.Equal(new object[] { "Tony" }, calls[5].Args);
		Assert.Equal(new[] { "getSurrounding", "getAction", "addPercept", "requestFirstSentence", "talkToNPC", "requestSR" }, calls.Select(c => c.Method));

		new GameObject("Temp").AddComponent<GartelixTemp>();
		string[] receivers = { "SetUserName", "TalkBack", "firstSentence", "receiveAction", "receiveLog" };
		foreach (string m in receivers) Play.Do("send Temp " + m + " move-to 1 2");
		// Each receiver on GartelixTemp logs "temp <method> : <text>".
		foreach (string m in receivers) Assert.Contains("temp " + m + " : move-to 1 2", Engine.Log);
	}
}
