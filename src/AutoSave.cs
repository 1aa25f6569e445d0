/*
 * Persists a snapshot of the world clock and of each GartelixObject except doors, furniture and
 * tools to a JSON file under the persistent data path. Save builds that file and the saveExist
 * flag. Load hands back the raw text, and Remove deletes both so resuming code finds no save.
 */
using UnityEngine;
using System.IO;

using SimpleJSON;

public class AutoSave : Singleton<AutoSave>
{
	static AutoSave autoSave;

	LightTime lightTime;


	/// <summary>
	/// Writes game time in minutes since midnight, e.g. 7:30 gives 450, plus each brain's GetVP, to
	/// autosave.dat, and the characters' positions with "saveExist" to PlayerPrefs, from which
	/// Player._Init and GartelixNPC.Awake resume them.
	/// </summary>
	public void Save()
	{
		lightTime = GameObject.Find("LightTime").GetComponent<LightTime>();
		Debug.LogError("DataPath: " + Application.persistentDataPath);

		JSONClass jClass = new JSONClass();

		jClass.Add("gametime", (lightTime.simpleTimer.Hour * 60 + lightTime.simpleTimer.Mins) + string.Empty);
		jClass.Add("actionEnded", "true");
		jClass.Add("self", "");

		JSONArray jArray = new JSONArray();

		GartelixObject[] gartelixObjects = FindObjectsOfType(typeof(GartelixObject)) as GartelixObject[];
		
		foreach (GartelixObject ai_obj in gartelixObjects)
		{
			// These checks compare exact types, so subclasses of these three types are still
			// saved.
			if (typeof(GartelixDoor) == ai_obj.GetType()) continue;
			if (typeof(GartelixFurniture) == ai_obj.GetType()) continue;
			if (typeof(GartelixTool) == ai_obj.GetType()) continue;
			jArray.Add(ai_obj.GetVP());
			if (ai_obj is GartelixNPC || ai_obj is Player)
			{
				// Keys are the object name plus a suffix, so two characters sharing a name
				// overwrite each other's stored position.
				PlayerPrefs.SetFloat(ai_obj.name + "initx", ai_obj.transform.localPosition.x);
				PlayerPrefs.SetFloat(ai_obj.name + "inity", ai_obj.transform.localPosition.y);
				PlayerPrefs.SetFloat(ai_obj.name + "initz", ai_obj.transform.localPosition.z);
			}
		}
		// The array is stored as a string value, so a reader must parse "vp" a second time to get
		// the entries.
		jClass.Add("vp", jArray.ToString());

		string data = jClass.ToString();

		File.WriteAllText(Application.persistentDataPath + "/autosave.dat", data);
		PlayerPrefs.SetInt("saveExist", 1);
		PlayerPrefs.Save();
	}
	public string Load()
	{
		if (File.Exists(Application.persistentDataPath + "/autosave.dat"))
		{
			string data = File.ReadAllText(Application.persistentDataPath + "/autosave.dat");
			
			return data;
		}
		// Returns null, not an empty string, when no save file exists.
		return null;
	}
	public void Remove()
	{
		File.Delete(Application.persistentDataPath + "/autosave.dat");
		PlayerPrefs.DeleteKey("saveExist");
		PlayerPrefs.Save();
	}
}
