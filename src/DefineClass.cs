/*
 * Base MonoBehaviour holding shared constants and settings, such as the 960×640 reference screen
 * size and the bundle version. It also provides an in-place list shuffle and a depth-first child
 * lookup by name.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System;
using System.Collections.Generic;

public class DefineClass : MonoBehaviour
{
	public const string TAG = "GARTELIX : ";
	
	public static string PRODUCT_NAME = "Furturable";
	
	[System.NonSerialized]
	public bool USE_2D_UI = true;
	public static float SCREEN_WIDTH = 960f;
	public static float SCREEN_HEIGHT = 640f;
    
    [System.NonSerialized]
    public static string BUNDLE_VERSION = "1.0.0";
	
	
	public static bool debugMode = true;
	
	
	#region ETC UTIL
    /// <summary>
    /// Fisher–Yates shuffle: each pass swaps position n with a random index from 0 to n. Lists of
    /// zero or one element are left unchanged.
    /// </summary>
    public void Shuffle<T>(IList<T> list) { 
        System.Random rng = new System.Random(); 
        int n = list.Count; 
        while (n > 1) { 
            n--; 
            int k = rng.Next(n + 1); 
            T value = list[k]; 
            list[k] = list[n]; 
            list[n] = value; 
        } 
    }
    
    /// <summary>
    /// Checks direct children first, then searches each child's subtree in order, and returns null
    /// when no descendant has the name.
    /// </summary>
    public static Transform FindChildOfName(Transform parent, string name)
	{
		Transform child = parent.FindChild(name);
		if (child != null)
			return child;
		
		for (int i = 0; i < parent.childCount; i++)
		{
			child = FindChildOfName(parent.GetChild(i), name);
			if (child != null)
				return child;
		}
		
		return child;
	}
	#endregion ETC UTIL
}
