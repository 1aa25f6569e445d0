using UnityEngine;

/// <summary>
/// The game clock. It advances one game minute every MinuteTime seconds of scaled time, so it
/// stops while the game is paused, and on every hour it lets the player and every character pass
/// that hour.
/// </summary>
public class SimpleTimer : MonoBehaviour
{
	[SerializeField]
	private float MinuteTime = 1f;
	[SerializeField]
	private int StartHour = 7;
	[SerializeField]
	private int StartMins = 0;

	private const int DAY = 24 * 60;

	private GameScene gameScene;

	private int minutes;
	private int count;
	private int checkMark;
	private float seconds;

	public int Hour { get { return minutes / 60; } }
	public int Mins { get { return minutes % 60; } }
	public string AmPm { get { return Hour < 12 ? "am" : "pm"; } }
	public string TimeText { get { return string.Format("{0}:{1:00} {2}", (Hour + 11) % 12 + 1, Mins, AmPm); } }

	/// <summary>
	/// Game minutes since the game started.
	/// </summary>
	public int Count { get { return count; } }

	/// <summary>
	/// Setting it marks a count (callers set it to Count); reading it gives the game minutes since
	/// that mark.
	/// </summary>
	public int CheckCount
	{
		get { return count - checkMark; }
		set { checkMark = value; }
	}

	public void Init(GameScene _gameScene)
	{
		gameScene = _gameScene;
		minutes = StartHour * 60 + StartMins;
	}

	/// <summary>
	/// Sets the clock to the given minutes since midnight, as AutoSave stores it.
	/// </summary>
	public void SetTime(int _minutes)
	{
		minutes = _minutes % DAY;
	}

	public bool Morning()
	{
		return Hour >= 6 && Hour < 12;
	}

	/// <summary>
	/// True once the clock has reached hour:min, read modulo a day (minutes past 59 carry into the
	/// hour, hour 24 is midnight), and for the 12 hours after it.
	/// </summary>
	public bool HourCount(int hour, int min)
	{
		int target = (hour * 60 + min) % DAY;
		return (minutes - target + DAY) % DAY < DAY / 2;
	}

	void Update()
	{
		seconds += Time.deltaTime;
		while (seconds >= MinuteTime)
		{
			seconds -= MinuteTime;
			count++;
			minutes = (minutes + 1) % DAY;

			if (Mins == 0)
			{
				PassbyTime();
			}
		}
	}

	void PassbyTime()
	{
		gameScene.player.PassbyTime();

		GartelixNPC[] npcs = FindObjectsOfType(typeof(GartelixNPC)) as GartelixNPC[];
		foreach (GartelixNPC npc in npcs)
		{
			npc.PassbyTime();
		}
	}
}
