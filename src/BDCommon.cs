using UnityEngine;

/// <summary>
/// Answers the device queries of BDFramework from what the engine reports. Each query leaves its
/// answer in result before it calls back.
/// </summary>
public class BDCommon : MonoBehaviour
{
	[System.NonSerialized]
	public string result = string.Empty;

	public void GetOSVersion(System.Action<bool> callback)
	{
		result = SystemInfo.operatingSystem;
		callback(true);
	}

	public void GetLanguageCode(System.Action<bool> callback)
	{
		result = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		callback(true);
	}

	/// <summary>
	/// The answer reads "width,height".
	/// </summary>
	public void GetDeviceScreenSize(System.Action<bool> callback)
	{
		result = Screen.width + "," + Screen.height;
		callback(true);
	}
}
