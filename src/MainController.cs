using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's robots. The MainSystem object carrying this sits under the player, whom the robots
/// walk after (FOLLOW) or whose corn they go to pick (PICK). They are shown on the farm only.
/// </summary>
public class MainController : MonoBehaviour
{
	public enum ROBOTSTATE
	{
		FOLLOW,
		PICK
	}

	[System.NonSerialized]
	public ROBOTSTATE MainRobot;

	[SerializeField]
	private GameObject robotPrefab;

	private float speed = 8f;

	private List<GameObject> robots = new List<GameObject>();
	private GartelixObject.STATE masterState;
	private Transform corn;
	private bool isOn = true;

	public int RobotCount { get { return robots.Count; } }

	public void AddRobot()
	{
		GameObject robot = (GameObject)Instantiate(robotPrefab, transform.parent.position, Quaternion.identity);
		robot.SetActive(isOn);
		robots.Add(robot);
	}

	public void OnRobot()
	{
		SetRobots(true);
	}

	public void OffRobot()
	{
		SetRobots(false);
	}

	void SetRobots(bool on)
	{
		isOn = on;
		for (int i = 0; i < robots.Count; i++)
		{
			robots[i].SetActive(on);
		}
	}

	public void SetMasterInfo(GartelixObject.STATE state)
	{
		masterState = state;
	}

	public void PickCorn(string cornName)
	{
		MainRobot = ROBOTSTATE.PICK;
		if (corn == null || corn.name != cornName)
		{
			corn = GameObject.Find(cornName).transform;
		}
	}

	public void UpdateRobot()
	{
		// Robots told to follow while the player works stay at the work they were doing.
		if (MainRobot == ROBOTSTATE.FOLLOW && masterState == GartelixObject.STATE.WORK)
			return;

		Vector3 goal = (MainRobot == ROBOTSTATE.PICK) ? corn.position : transform.parent.position;

		for (int i = 0; i < robots.Count; i++)
		{
			// Each robot keeps its own spot beside the goal, 1.5 apart, so they do not stack.
			Vector3 spot = goal + new Vector3(1.5f * (i + 1), 0f, -1.5f);
			robots[i].transform.position = Vector3.MoveTowards(robots[i].transform.position, spot, speed * Time.deltaTime);
		}
	}
}
