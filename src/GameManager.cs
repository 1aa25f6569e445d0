/*
 * Creates the framework object on Awake and keeps it across scene loads only when its Init reports
 * success; the manager itself always persists.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class GameManager : Singleton<GameManager> {
	[NonSerialized] public BDFramework bdFramework;
	private void Awake() {
		bdFramework = new GameObject("BDFramework").AddComponent<BDFramework>();
		bdFramework.Init((bool success) => {
			if(success == true) {
				DontDestroyOnLoad(bdFramework);
			}
		});

		DontDestroyOnLoad(this);
	}
}
