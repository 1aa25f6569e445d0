using UnityEngine;
using System;

/// <summary>
/// The game's interface: the player's figures, the mission, the activity gauge, the map, camera
/// and lamp buttons, the black mask and the popups. The Set...Btn and SetGage methods switch their
/// object: shown becomes hidden and hidden becomes shown.
/// </summary>
public class GameSceneUI : MonoBehaviour
{
	private GameScene gameScene;

	public GameObject gartelixObjectLabel;
	public GameObject gartelixObjectPicker;
	public GameObject aonPrefab;
	public GameObject acsPrefab;
	public GameObject aopPrefab;
	public UILabel lblTime;

	public GameEndPopup gameEndPopup;
	public AlterPopup alterPopup;
	public BoxPopup boxPopup;
	public ContainerStatusPopup containerStatusPopup;
	public NpcStatusPopup npcStatusPopup;
	public ActionPopup actionPopup;
	public NpcPopup npcPopup;
	public HousePopup housePopup;
	public TalkPopup talkPopup;
	public RobotBuyPopup robotBuyPopup;
	public PlayerPopup playerPopup;
	public MapPopup mapPopup;
	public HouseRentPopup houseRentPopup;
	public CustomPopup customPopup;

	[SerializeField]
	private UILabel lblUQ;
	[SerializeField]
	private UILabel lblMoney;
	[SerializeField]
	private UILabel lblHP;
	[SerializeField]
	private UILabel lblHungry;
	[SerializeField]
	private UILabel lblTired;
	[SerializeField]
	private UILabel lblMission;
	[SerializeField]
	private GameObject goDieInfo;
	[SerializeField]
	private GameObject goGage;
	[SerializeField]
	private UISprite spGage;
	[SerializeField]
	private GameObject btnMap;
	[SerializeField]
	private GameObject goControllCamera;
	[SerializeField]
	private GameObject btnLamp;
	[SerializeField]
	private UISprite blackMask;

	private TweenAlpha twBlackMask;
	private Action<string> blackMaskCallback;

	/// <summary>
	/// Inits every popup but the naming one, which GameScene inits and opens itself.
	/// </summary>
	public void Init(GameScene _gameScene)
	{
		gameScene = _gameScene;

		gameEndPopup.Init();
		alterPopup.Init();
		boxPopup.Init(gameScene);
		containerStatusPopup.Init(gameScene);
		npcStatusPopup.Init();
		actionPopup.Init();
		npcPopup.Init();
		housePopup.Init();
		talkPopup.Init();
		robotBuyPopup.Init();
		playerPopup.Init();
		mapPopup.Init();
		houseRentPopup.Init();

		twBlackMask = blackMask.gameObject.AddComponent<TweenAlpha>();
		twBlackMask.enabled = false;
		twBlackMask.from = 0f;
		twBlackMask.to = 1f;
		twBlackMask.duration = 0.3f;
		twBlackMask.AddOnFinished(BlackMaskFinished);
	}

	public void SetUQ(float uq)
	{
		lblUQ.text = "" + (int)uq;
	}

	public void SetMoney(float money)
	{
		lblMoney.text = "" + (int)money;
	}

	public void SetHP(float hp)
	{
		lblHP.text = "" + (int)hp;
	}

	public void SetHungry(float hungry)
	{
		lblHungry.text = "" + (int)hungry;
	}

	public void SetTired(float tired)
	{
		lblTired.text = "" + (int)tired;
	}

	public void SetMission(GameScene.MISSION step)
	{
		lblMission.text = step.ToString();
	}

	public void ShowDieInfo()
	{
		goDieInfo.SetActive(true);
	}

	public bool GetNpcpopup()
	{
		return npcPopup.gameObject.activeSelf;
	}

	public bool GetGage()
	{
		return goGage.activeSelf;
	}

	public void SetGage()
	{
		goGage.SetActive(!goGage.activeSelf);
	}

	public void ActionGage(float value)
	{
		spGage.fillAmount = value;
	}

	public bool GetMapBtn()
	{
		return btnMap.activeSelf;
	}

	public void SetMapBtn()
	{
		btnMap.SetActive(!btnMap.activeSelf);
	}

	public void SetControllCameraBtn()
	{
		goControllCamera.SetActive(!goControllCamera.activeSelf);
	}

	public bool GetLampBtn()
	{
		return btnLamp.activeSelf;
	}

	public void SetLampBtn()
	{
		btnLamp.SetActive(!btnLamp.activeSelf);
	}

	public void btnControllCamera()
	{
		gameScene.isControllCamera = !gameScene.isControllCamera;
	}

	/// <summary>
	/// Fades the screen to black, calls back there (the caller moves the player), then fades back.
	/// </summary>
	public void InOutBlackMask(Action<string> callback)
	{
		blackMaskCallback = callback;
		twBlackMask.PlayForward();
	}

	void BlackMaskFinished()
	{
		// The tween finishes at both ends; only the black end has a callback waiting.
		if (blackMaskCallback == null) return;

		Action<string> callback = blackMaskCallback;
		blackMaskCallback = null;
		callback("success");

		twBlackMask.PlayReverse();
	}
}
