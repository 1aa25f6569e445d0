using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The game scene. Its Awake starts the camera, the clock and the interface and opens the naming
/// popup; InitGame starts the player once a name and a character are chosen.
/// </summary>
public class GameScene : SceneClass
{
	public enum MISSION
	{
		STEP1,
		STEP2,
		STEP3,
		STEP4,
		STEP5,
		STEP6
	}

	public GameSceneUI gameSceneUI;
	public LightTime lightTime;
	public CameraView cameraView;
	public Player player;
	public GartelixCarriage truck;
	public GameObject objTool;
	public GameObject objPosition;
	public GartelixFurniture[] Equipment;
	public GartelixFurniture[] SchoolDesk;
	public GartelixDoor house;
	public ParticleSystem particleMovePos;
	public Dictionary<string, GameObject> prefabHouseItems = new Dictionary<string, GameObject>();

	[NonSerialized] public bool isNpcPick;
	[NonSerialized] public bool isControllCamera;
	[NonSerialized] public bool isInitialPerceptSent;
	[NonSerialized] public GartelixObject actionObj;
	[NonSerialized] public int missionStep = -1;

	public override void Awake()
	{
		base.Awake();

		cameraView.Init(this);
		lightTime.Init(this);
		gameSceneUI.Init(this);

		string data = Singleton<AutoSave>.Instance.Load();
		if (data != null)
		{
			lightTime.simpleTimer.SetTime(JSONNode.Parse(data)["gametime"].AsInt);
		}

		gameSceneUI.customPopup.Init(this);
		gameSceneUI.customPopup.Show();
	}

	/// <summary>
	/// Once the player is ready the camera follows it, and each agent-driven character gets its
	/// first percept, holding what a view holds (as AutoSave gathers it), before it may send more.
	/// </summary>
	public void InitGame(Transform model, string name)
	{
		player.Init(model, name, (result) => {
			cameraView.SetTarget(player.transform);

			List<GartelixObject> viewObjects = new List<GartelixObject>();
			foreach (GartelixObject ai_obj in FindObjectsOfType(typeof(GartelixObject)) as GartelixObject[])
			{
				if (typeof(GartelixDoor) == ai_obj.GetType()) continue;
				if (typeof(GartelixFurniture) == ai_obj.GetType()) continue;
				if (typeof(GartelixTool) == ai_obj.GetType()) continue;
				viewObjects.Add(ai_obj);
			}

			foreach (GartelixNPC npc in FindObjectsOfType(typeof(GartelixNPC)) as GartelixNPC[])
			{
				if (npc.NpcType == GartelixObject.NPCTYPE.WORKER)
				{
					npc.addPercept(viewObjects);
				}
			}

			isInitialPerceptSent = true;
		});
	}

	/// <summary>
	/// A step already reached, or one before it, changes nothing.
	/// </summary>
	public void NextMission(MISSION step)
	{
		if ((int)step <= missionStep) return;
		missionStep = (int)step;
		gameSceneUI.SetMission(step);
	}

	public GartelixContainer FindBoxOfName(string name)
	{
		foreach (GartelixContainer box in FindObjectsOfType(typeof(GartelixContainer)) as GartelixContainer[])
		{
			if (box.object_name == name) return box;
		}
		return null;
	}

	/// <summary>
	/// A tool is hidden while a box holds it, so the boxes' tools are searched after the tools in
	/// sight.
	/// </summary>
	public GartelixTool FindToolOfName(string name)
	{
		foreach (GartelixTool tool in FindObjectsOfType(typeof(GartelixTool)) as GartelixTool[])
		{
			if (tool.object_name == name) return tool;
		}
		foreach (GartelixContainer box in FindObjectsOfType(typeof(GartelixContainer)) as GartelixContainer[])
		{
			if (box.myTool != null && box.myTool.object_name == name) return box.myTool;
		}
		return null;
	}
}
