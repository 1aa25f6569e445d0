using UnityEngine;
using System;
using SimpleJSON;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;

/// <summary>
/// Player extends GartelixObject, and the fields it uses without declaring them (m_State,
/// m_WorkState, m_TargetPosition, m_NavMeshAgent, isPick, hour, min, playSFX and the stats) are
/// inherited from that base.
/// </summary>
public class Player : GartelixObject
{
	/// <summary>
	/// G and T cache this object's GameObject and Transform; they are set in _Init only after its
	/// 0.1 second wait, and Update reads T only once isInit is true.
	/// </summary>
	private GameObject G;
	private Transform T;
	
	[SerializeField]
	private Transform model;
	/// <summary>
	/// MovePosition is indexed by PLAYERMOVEPOINT values cast to int, so its order must follow that
	/// enum: STARTPOSI at 0, HOME at 2, TRAING at 3, CENTER at 4, SCHOOL at 5, FARM at 6.
	/// </summary>
	[SerializeField]
	private GameObject[] MovePosition;
	/// <summary>
	/// m_InsideNpc is indexed by INSIDE (AIME 0, BRUCE 1, ALAN 2); _Init hides all three, and
	/// InEnter and OutEnter show and hide the one for the interior entered or left.
	/// </summary>
	[SerializeField]
	private GameObject[] m_InsideNpc = new GameObject[3];
	/// <summary>
	/// SitModel is indexed by FURNITURE (CHAIR 0, SOPA 1, TABLE 2) and supplies the seat positions
	/// GoSit and GoEat use inside the home.
	/// </summary>
	[SerializeField]
	private GartelixFurniture[] SitModel; 
	
	private Animator UserAnimator;    

	private bool isInit = false;
	private RaycastHit m_Hitinfo;
	private PLAYERMOVEPOINT m_MovePoint;
	private GartelixFurniture m_Furniture;
	private GameObject m_HomeLight;
	/// <summary>
	/// m_Room records which furniture the current approach is for; the arrival branch in
	/// PlayerState chooses the activity from it, and the WAIT state resets it to NONE.
	/// </summary>
	private INROOM m_Room;

	private bool isZoom = false;
	private bool m_HaveCorn;

	/// <summary>
	/// Nearby objects gathered by the trigger callbacks: added on enter, removed on exit, with the
	/// Contains check keeping each object in the list at most once.
	/// </summary>
	private List<GartelixObject> action_vp_targets = new List<GartelixObject>();

	public GartelixNPC talkTarget;
	/// <summary>
	/// talkNpcInfo is the NPC last tapped or found by the forward probe; Meet compares the NPC
	/// asking to meet against it, and talkTarget becomes it when the meeting starts.
	/// </summary>
	private GartelixNPC talkNpcInfo;

	/// <summary>
	/// INROOM values select what arrival does in PlayerState; NONE means no furniture target.
	/// </summary>
	private enum INROOM
	{
		BED,
		CHAIR,
		SOPA,
		TABLE,
		TV,
		LIGHT,
		ICEBOX,
		COMPUTER,
		DESK,
		EQUIPMENT,
		NONE
	}

	private enum FURNITURE
	{
		CHAIR,
		SOPA,
		TABLE
	}

	private enum INSIDE
	{
		AIME,
		BRUCE,
		ALAN
	}
	
	/// <summary>
	/// Besides indexing MovePosition, these names are matched as strings in btnMapMove, so renaming
	/// a value changes which map button reaches which point.
	/// </summary>
	public enum PLAYERMOVEPOINT
	{
		STARTPOSI,
		CHARLES,
		HOME,
		TRAING,
		CENTER,
		SCHOOL,
		FARM,
		CHAIR,
		NONE,
		AI,
        MAX_COUNT
	}
	
	enum UI
	{
		CHECK,
		STATE,
		CORN
	}
	[SerializeField]
	private bool m_Talk = false;

	private MainController RobotSystem;
	private bool isObserver = false;

	/// <summary>
	/// Handlers for the three buttons of the npc popup; whichever code opens that popup sets them,
	/// and btnNpcAction1 to 3 each run one once and then clear it.
	/// </summary>
	private Action<string> npcAction1 = null;
	private Action<string> npcAction2 = null;
	private Action<string> npcAction3 = null;

	[SerializeField]
	private GartelixContainer PickBox;
	[SerializeField]
	private GartelixContainer useBox;
	[SerializeField]
	private GartelixCorn useCorn;
	[SerializeField]
	private GartelixTool useTool;
	/// <summary>
	/// BackTool is the tool object held in the right hand under BackToolParent, and useTool is its
	/// GartelixTool component; pick, drop and put set and clear the two together.
	/// </summary>
	private GameObject BackTool;
	private GameObject BackToolParent;
	/// <summary>
	/// isRayCast is true once the forward probe has run, or is not wanted, for the current
	/// approach, so ForwardInfo fires at most once while within 2.5 units of the target.
	/// </summary>
	private bool isRayCast;
	[SerializeField]
	private HouseItem Houseitem;
	/// <summary>
	/// isDoorPick marks an approach to a door; within 2.5 units it opens the door popup instead of
	/// the forward probe, and the WAIT state clears it.
	/// </summary>
	private bool isDoorPick;
	private GartelixDoor useDoor;
	/// <summary>
	/// isOver limits the death sequence to a single run once HEALTH reaches zero.
	/// </summary>
	private bool isOver;
	/// <summary>
	/// isEat records that the current meal is already paid for, so a return to GOEAT before a WAIT
	/// or MOVE does not charge again.
	/// </summary>
	private bool isEat;
	/// <summary>
	/// isBoxSelect carries the box-choice popup across two calls of AroundCheck, as described on
	/// that method.
	/// </summary>
	private bool isBoxSelect;
	private GameObject robotPrefab;

	/// <summary>
	/// Starts the setup coroutine; the callback receives "success" after a 0.1 second wait and one
	/// more frame, and from then on Update runs.
	/// </summary>
	public void Init(Transform _model,string _name,Action<string> callback)
	{
		StartCoroutine(_Init(_model,_name,callback));
	}

	IEnumerator _Init(Transform _model, string _name, Action<string> callback)
	{		
		// The serialized placeholder model is destroyed and the passed model takes its place under
		// gameScene.player with a reset local transform, an enabled Animator, an added
		// PlayerAnimator and layer 0 for it and all its children.
		Destroy(model.gameObject);
		_model.parent = gameScene.player.transform;
		_model.localPosition = Vector3.zero;
		_model.localRotation = Quaternion.Euler(0, 0, 0);
		_model.localScale = Vector3.one;	
		_model.GetComponent<Animator>().enabled = true;
		_model.gameObject.AddComponent<PlayerAnimator>();
		_model.name = "Model";
		_model.gameObject.layer = 0;
		NGUITools.SetChildLayer(_model, 0);

		this.model = _model;

		// The short wait comes before the lookups below, including the child named "Model" that
		// this method has just renamed.
		yield return new WaitForSeconds(0.1f);

		G = gameObject;
		T = transform;

		object_name = gameObject.name;
		object_type = "npc";
		lblAiObjName.text = _name;
		location = "home";

		m_NavMeshAgent = GetComponent<NavMeshAgent>();
		m_NavMeshAgent.enabled = true;

		GameObject temp = T.FindChild("Model").gameObject;
		UserAnimator = temp.GetComponent<Animator>();

		m_HomeLight = GameObject.Find("InSide/Home/HomeLight");

		BackToolParent = DefineClass.FindChildOfName(T, "Hand_Right_jnt").gameObject;

		isRayCast = false;
		m_HaveCorn = false;
		m_MovePoint = PLAYERMOVEPOINT.STARTPOSI;

		// A save is marked by the PlayerPrefs int "saveExist" being 1; only then is the position
		// read from the float keys built from this object's name plus "initx", "inity" and
		// "initz", otherwise the STARTPOSI point is used. Target and position get the same value,
		// so the first frame has nothing to walk to.
		if (PlayerPrefs.GetInt("saveExist") != 1)
		{
			m_TargetPosition = MovePosition[(int)PLAYERMOVEPOINT.STARTPOSI].transform.localPosition;
			T.localPosition = MovePosition[(int)PLAYERMOVEPOINT.STARTPOSI].transform.localPosition;
		}
		else
		{
			m_TargetPosition = new Vector3(PlayerPrefs.GetFloat(gameObject.name + "initx"),
				PlayerPrefs.GetFloat(gameObject.name + "inity"),
				PlayerPrefs.GetFloat(gameObject.name + "initz"));
			
			T.localPosition = new Vector3(PlayerPrefs.GetFloat(gameObject.name + "initx"),
				PlayerPrefs.GetFloat(gameObject.name + "inity"),
				PlayerPrefs.GetFloat(gameObject.name + "initz"));
		}

		UserAnimator.enabled = true;
		UserAnimator.SetBool("Static_b", true);
		UserAnimator.SetBool("Death_b", false);
		isOver = false;
		gameSceneUI.gameEndPopup.Close();

		// The first frame takes the full WAIT reset in PlayerState, and PlayerMove turns STARTPOSI
		// into NONE in that same frame.
		m_State = GartelixObject.STATE.WAIT;
		m_WorkState = CORN.WAIT;

		isHired = false;
		gameScene.house.ChangeOutlineShader(false);
		gameScene.house.SetNameLabel(string.Empty);

		isInit = true;
		m_Area = AREA.TOWN;

		for (int i=0; i < m_InsideNpc.Length; i++)
		{
			m_InsideNpc[i].SetActive(false);
		}

		// HUD values are pushed once here; afterwards each Add override below refreshes the values
		// it changes.
		gameSceneUI.SetUQ(UQ);
		gameSceneUI.SetMoney(MONEY);
		gameSceneUI.SetHP(HEALTH);
		gameSceneUI.SetHungry(HUNGRY);
		gameSceneUI.SetTired(TIRED);

		yield return null;
		
		callback("success");
	}

	void Update()
	{
		// Nothing runs until _Init has finished and set isInit.
		if (!isInit)
			return;

		// Only a HEALTH of exactly 0 starts the death branch; any other value keeps the normal
		// loop.
		if (HEALTH != 0)
		{
			// State runs before input and the talk popup, so a tap in this frame sets a target and
			// state that PlayerState acts on in the next frame; the robots are updated last.
			if (!isObserver)
			{
				PlayerState();
	                       PlayerMove();
	                       NpcTalk();

				if (RobotSystem != null)
				{
					RobotSystem.UpdateRobot();
				}
			}
			else
			{
				// In observer mode the camera follows an NPC; any tap that hits something returns
				// the camera to the player and closes the status popup.
				if (TouchEvent(ref m_Hitinfo))
				{
					isObserver = false;
					gameScene.cameraView.SetTarget(T);
					gameSceneUI.npcStatusPopup.Close();
				}
			}
		}
		else
		{
			// The death animation and info run once; the end popup follows five seconds later
			// through Invoke of Die.
			if (!isOver)
			{
				isOver = true;
				UserAnimator.SetBool("Death_b", true);

				gameSceneUI.ShowDieInfo();

				Invoke("Die", 5.0f);
			}
		}
			
	}
	
	void Die()
	{
		gameSceneUI.gameEndPopup.Show();
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Entering OutFarm always advances the mission to STEP3, but only when the area was FARM
		// does it switch to TOWN, stop the robots and drop any carried box and tool.
		if (other.tag == "OutFarm")
		{
			gameScene.NextMission(GameScene.MISSION.STEP3);
			if (m_Area == AREA.FARM)
			{
				m_Area = AREA.TOWN;
                		if (RobotSystem != null)
                		{
                    			RobotSystem.OffRobot();				
                		}
				BoxDrop ();
				BackToolDrop ();
            		}
		}

		// InFarm only counts when not already on the farm, so repeated entries do not restart the
		// robots.
		if (other.tag == "InFarm" && m_Area != AREA.FARM)
		{
			m_Area = AREA.FARM;
			if (RobotSystem != null)
			{
				RobotSystem.OnRobot();				
			}
		}
			
		// The house trigger enters the home only from the town, and InEnter itself still refuses
		// while isHired is false.
		if (other.tag == "PlayerHouse")
		{
			if (other.name == "House" && m_Area == AREA.TOWN)
			{
				InEnter ("Home");
			}
		}
		else if (other.tag == "OutDoor")
		{
			// OutEnter receives the area before it is reset to TOWN, because it uses it later,
			// inside the fade callback, to choose the exit point and the NPC to hide.
			OutEnter (m_Area);
			m_Area = AREA.TOWN;
		}

		// Passing the collider named Prop_CattleStop saves the game through the AutoSave
		// singleton.
		if (other.name == "Prop_CattleStop")
		{
			Singleton<AutoSave>.Instance.Save();
		}

		GartelixObject targetobjs = other.GetComponent <GartelixObject>();

		// GetType compares the exact runtime type, so only GartelixDoor and GartelixFurniture
		// themselves are left out; subclasses of either are still added.
		if(targetobjs != null && !(typeof(GartelixDoor) == targetobjs.GetType() || typeof(GartelixFurniture) == targetobjs.GetType()) )
		{
			if (!action_vp_targets.Contains(targetobjs))
			action_vp_targets.Add(targetobjs);
		}
	}

	void OnTriggerExit(Collider other)
	{
		GartelixObject targetobjs = other.GetComponent <GartelixObject>();
		
		if(targetobjs != null && action_vp_targets.Contains (targetobjs) )
		{
			action_vp_targets.Remove(targetobjs);
		}
	}

	void PlayerNavSpeedControl(Vector3 Click) 
	{
		// Distance is measured on the ground plane; heights are ignored.
		float moveDistance = Vector3.Distance(new Vector3(Click.x, 0, Click.z), new Vector3(T.localPosition.x, 0, T.localPosition.z));

		// Speed falls in distance bands and with tiredness by TIRED/20: a click 20 units away with
		// TIRED 40 gives 12 - 2 = 10, and one 3 units away with TIRED 0 gives 20.
		if (moveDistance > 15f)
			m_NavMeshAgent.speed = 12f - TIRED/2f/10f;
		else if (moveDistance > 10f)
			m_NavMeshAgent.speed = 16f - TIRED/2f/10f;
		else if (moveDistance > 5f)
			m_NavMeshAgent.speed = 20f - TIRED/2f/10f;
		else
			m_NavMeshAgent.speed = 20f - TIRED/2f/10f;
	}

	/// <summary>
	/// Reports a world hit only for a fresh mouse click or a single touch whose screen point hits
	/// nothing under the UI camera; a hit on the UI swallows the tap. Both cases cast from
	/// Input.mousePosition through the top camera.
	/// </summary>
	bool TouchEvent(ref RaycastHit hitInfo)
	{
		if(Input.GetMouseButtonDown(0) || Input.touchCount == 1)
		{
			Ray rayUI = gameScene.cameraView.UICamera.ScreenPointToRay (Input.mousePosition);
			RaycastHit hitUI;
			
			if(Physics.Raycast(rayUI, out hitUI))
			{
				return false;
			}

			Ray ray = gameScene.cameraView.TopCamera.ScreenPointToRay(Input.mousePosition);
			
			if(Physics.Raycast(ray, out hitInfo))
			{						
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Used when standing at an object: stops in place, turns to face the target, then casts a
	/// 2.5-unit ray from one unit above the feet along the facing and takes the component of each
	/// hit with the requested tag, so the last matching hit in the returned array wins.
	/// </summary>
	void ForwardInfoGartelix(Transform target, string checktag = "")
	{
		m_TargetPosition = T.transform.localPosition;
		T.transform.LookAt(target);

		RaycastHit[] hits = Physics.RaycastAll(new Vector3(T.transform.localPosition.x, T.transform.localPosition.y + 1, T.transform.localPosition.z), T.transform.localRotation * Vector3.forward, 2.5f);

		for (int i = 0; i < hits.Length; i++)
		{
			if (checktag == "Box")
			{
				if (hits[i].collider.tag == checktag)
				{
					useBox = hits[i].collider.GetComponent<GartelixContainer>();
				}
			}
			else if (checktag == "Truck")
			{
				if (hits[i].collider.tag == checktag)
				{
					
				}
			}
			else if (checktag == "Corn")
			{
				if (hits[i].collider.tag == checktag)
				{
					useCorn = hits[i].collider.GetComponent<GartelixCorn>();
				}
			}
		}
	}
	
	/// <summary>
	/// Forward probe made once within 2.5 units of the target: a 5-unit ray along the facing turns
	/// what it hits into work. A box starts GOBOX when not carrying, a truck starts GOTRUCK while
	/// carrying, corn starts GOCORN with a tool and no box, an NPC records the talk target, a free
	/// tool is picked up and a door prepares the door popup. Hits are handled in array order, so
	/// later ones can overwrite earlier ones.
	/// </summary>
	void ForwardInfo(Vector3 Position)
	{
		RaycastHit[] hits = Physics.RaycastAll(new Vector3(T.transform.localPosition.x, T.transform.localPosition.y + 1, T.transform.localPosition.z), T.transform.localRotation * Vector3.forward, 5f);

		if (hits.Length > 0)
		{
			for (int i = 0; i < hits.Length; i++)
			{
				if (hits[i].collider.tag == "Box" && !isPick)
				{
					useBox = hits[i].collider.GetComponent<GartelixContainer>();
					m_WorkState = CORN.GOBOX;
					m_State = STATE.WORK;

					isRayCast = true;
				}
				else if (hits[i].collider.tag == "Truck" && isPick)
				{
					m_WorkState = CORN.GOTRUCK;
					m_State = STATE.WORK;

					isRayCast = true;
				}
				else if (hits[i].collider.tag == "Corn" && useTool != null && !isPick)
				{
					useCorn = hits[i].collider.GetComponent<GartelixCorn>();
					m_WorkState = CORN.GOCORN;
					m_State = STATE.WORK;

					isRayCast = true;
				}
				else if (hits[i].collider.tag == "NPC")
				{
					// NPCs tagged WorkMan or StoreMan have their GartelixNPC on the parent of the
					// hit collider; others have it on the collider itself.
					if (hits[i].collider.transform.parent.tag == "WorkMan" ||
						hits[i].collider.transform.parent.tag == "StoreMan")
					{
						talkNpcInfo = hits[i].collider.transform.parent.GetComponent<GartelixNPC>();
					}
					else
					{
						talkNpcInfo = hits[i].collider.GetComponent<GartelixNPC>();
					}
					gameScene.isNpcPick = true;
					m_WorkState = CORN.WAIT;

					isRayCast = true;
				}
				else if (hits[i].collider.tag == "Tool")
				{
					if (useTool == null)
					{
						BackToolPick(hits[i].collider.gameObject);
					}
					isRayCast = true;
				}
				else if (hits[i].collider.tag == "Door")
				{
					useDoor = hits[i].collider.GetComponent<GartelixDoor>();
					isDoorPick = true;
					isRayCast = true;

				}
			}
		}
	}
	
	/// <summary>
	/// Searches a sphere around t for the named thing and returns whether the calling command may
	/// go on, setting useTool, useCorn or m_Furniture and turning toward what it found. When
	/// actionPopup.GetGrid(0) is true and name is "Box", the first call lists nearby boxes, sets
	/// isBoxSelect and returns false; the choice in btnSelectBox replays the command through
	/// receiveAction, and this second call consumes the flag and returns true at once.
	/// </summary>
	public bool AroundCheck(Transform t, float radius, string name)
	{
		if (isBoxSelect)
		{
			isBoxSelect = false;
			return true;
		}
		
		int count = 0;
		Collider[] colliders = Physics.OverlapSphere(t.transform.localPosition, radius);
		
		if (gameSceneUI.actionPopup.GetGrid(0) && name == "Box")
		{
			// useBox is cleared so that only the box chosen in the popup is used afterwards.
			useBox = null;
			
			for (int i = 0; i < colliders.Length; i++)
			{
				if (colliders[i].tag == "Box")
					count ++;
			}
			
			// Even a single box nearby opens the choice popup.
			if (count >= 1)
			{
				isBoxSelect = true;
				gameSceneUI.boxPopup.Show(colliders);
				return false;
			}
		}
		
		for (int i = 0; i < colliders.Length; i++)
		{
			if (name == "Box")
			{
				if (colliders[i].tag == name)
				{
					m_State = STATE.WORK;
					return true;
				}
			}
			else if (name == "Tool")
			{
				// A tool is stored in useTool only if nobody holds it, but a Tool-tagged collider
				// returns true either way; receiveAction then picks up useTool only if it is set.
				if (colliders[i].tag == name)
				{
					if (colliders[i].GetComponent<GartelixTool>().held_by == string.Empty)
					{
						useTool = colliders[i].GetComponent<GartelixTool>();
					}
					return true;
				}
			}
			else if (name == "Corn")
			{
				if (colliders[i].tag == name)
				{
					useCorn = colliders[i].GetComponent<GartelixCorn>();
					T.transform.LookAt(new Vector3(colliders[i].transform.localPosition.x, colliders[i].transform.localPosition.y, colliders[i].transform.localPosition.z));
					return true;
				}
			}
			else if (colliders[i].name == name)
			{
				m_Furniture = colliders[i].GetComponent<GartelixFurniture>();
				
				if (m_Furniture != null)
				{
					T.transform.LookAt(new Vector3(colliders[i].transform.localPosition.x, colliders[i].transform.localPosition.y, colliders[i].transform.localPosition.z));
					
					if (name == "Bed")
					{
						m_Room = INROOM.BED;
						GoSleep();
					}
					else if (name == "Sopa")
					{
						m_Room = INROOM.SOPA;
						GoSit();
					}
					else if (name == "Chair")
					{
						m_Room = INROOM.CHAIR;
						GoSit();
					}
					else if (name == "Table")
					{
						m_Room = INROOM.TABLE;
						GoEat();
					}
				}
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns true when the box popup is already open, or when a Box-tagged collider lies within
	/// radius, in which case the work loop is set to WAIT and the popup opens with every collider
	/// found; false means no box is near.
	/// </summary>
	bool BoxCheck(Transform t, float radius)
	{
		if (!gameSceneUI.boxPopup.gameObject.activeSelf)
		{
			Collider[] colliders = Physics.OverlapSphere(t.transform.localPosition, radius);
			
			for (int i = 0; i < colliders.Length; i++)
			{
				if (colliders[i].tag == "Box")
				{
					m_WorkState = CORN.WAIT;
					gameSceneUI.boxPopup.Show(colliders);
					return true;
				}
			}
			
			return false;
		}
		else
			return true;
	}

	/// <summary>
	/// Prepares the door popup: Enter costs 10 money for every door except VisitorCenter, and with
	/// less than 10 an alert says so and nothing else happens. The other two buttons do nothing.
	/// </summary>
	void DoorCheck()
	{
		if (useDoor != null)
		{
			gameSceneUI.npcPopup.Show("Enter", string.Empty, "Cancel");
			
			npcAction1 = (action1) => {
				if (useDoor.object_name != "VisitorCenter" )
                    		{					
					// Money is checked when the cost alert is confirmed, not when the door popup
					// opens.
					gameSceneUI.alterPopup.Show("cost $10", 1, (ok) => { 
						if (MONEY >= 10)
                        			{
							AddMONEY(-10);
                            				InEnter(useDoor.object_name);
                        			}
                        			else
                        			{
							gameSceneUI.alterPopup.Show("Not enough money", 1, (Next) => { });
                        			}
					});
                    		}
				else
				{
					InEnter(useDoor.object_name);
				}
			};
			npcAction2 = (action1) => {};
			npcAction3 = (action1) => {};
		}
	}
	
	/// <summary>
	/// Handles taps and fixed move points, and does nothing while the camera is under manual
	/// control.
	/// </summary>
	void PlayerMove()
	{
		if (gameScene.isControllCamera)
			return;
		
		switch (m_MovePoint)
		{
		// The STARTPOSI value set by _Init triggers one reset to WAIT, and that frame ends without
		// reading input.
		case PLAYERMOVEPOINT.STARTPOSI:
			m_State = STATE.WAIT;
			
			m_MovePoint = PLAYERMOVEPOINT.NONE;

			return;
		}			
		
		if (TouchEvent(ref m_Hitinfo))
		{
			// Taps are ignored while a talk is starting.
			if (!m_Talk)
			{
				PlayerNavSpeedControl(m_Hitinfo.point);

				m_MovePoint = PLAYERMOVEPOINT.NONE;

				gameSceneUI.actionPopup.Close();
				
				// A tap on a collider tagged Tony, or any tap while zoomed, toggles the zoom
				// instead of moving; every other tap starts a MOVE and is passed to
				// HitColliderTag.
				if (!isZoom && m_Hitinfo.collider.tag != "Tony")
				{
					m_State = STATE.MOVE;
					m_WorkState = CORN.WAIT;
					HitColliderTag(m_Hitinfo);
				}
				else
				{
					if (isZoom)
					{
						ZoomOut();
					}
					else
					{
						ZoomIn();
					}
					
					gameScene.isNpcPick = false;
				}
			}
		}

		// While a fixed move point is set it overrides the tap target every frame; the WAIT state
		// and the teleports set it back to NONE.
		if (m_MovePoint != PLAYERMOVEPOINT.NONE)
		{
			PlayerNavSpeedControl(MovePosition[(int)m_MovePoint].transform.localPosition);
			m_TargetPosition = MovePosition[(int)m_MovePoint].transform.localPosition;
		}
	}

	/// <summary>
	/// Turns a tap hit into a target and a pending action. The point is flattened to y 0 except for
	/// Tony and Untagged hits, which leave the target unchanged. Road, Tony and WorkMan hits set
	/// isRayCast so no forward probe runs on the approach; every other tag allows one.
	/// </summary>
	void HitColliderTag(RaycastHit info)
	{
		if (info.collider.tag != "Tony" && info.collider.tag != "Untagged")
		{
			Vector3 infoVector = info.point;
			m_TargetPosition = new Vector3(infoVector.x, 0, infoVector.z);
		}
		
		// On the farm the robots are told to follow and given the new state.
		if (m_Area == AREA.FARM && RobotSystem != null)
		{
			RobotSystem.MainRobot = MainController.ROBOTSTATE.FOLLOW;
			RobotSystem.SetMasterInfo(m_State);
		}
		
		if (info.collider.tag == "Road" ||
		    info.collider.tag == "Tony" ||
		    info.collider.tag == "WorkMan")
		{
			isRayCast = true;
		}
		else
		{
			isRayCast = false;
		}
		
		if (info.collider.tag == "NPC")
		{			
			gameScene.isNpcPick = true;
			
			if (info.collider.transform.parent.tag == "WorkMan" ||
			    info.collider.transform.parent.tag == "StoreMan")
			{
				talkNpcInfo = info.collider.transform.parent.GetComponent<GartelixNPC>();
			}
			else
			{
				talkNpcInfo = info.collider.GetComponent<GartelixNPC>();
			}				
			
		}
		else
		{
			gameScene.isNpcPick = false;
		}
		
		if (info.collider.tag == "Door")
		{
			useDoor = info.collider.GetComponent<GartelixDoor>();
			if (useDoor != null)
				m_TargetPosition = useDoor.transform.localPosition;
			isDoorPick = true;
		}
		
		// Any furniture used before is released before the new choice is made.
		if (m_Furniture != null)
		{
			m_Furniture.isUsed = false;
		}
		
		if (info.collider.tag == "Furniture")
		{
			// A computer popup still open from an earlier sit is closed, and all activity
			// animations are reset before the next one starts.
			if (gameSceneUI.GetNpcpopup() && m_Room == INROOM.COMPUTER)
			{
				gameSceneUI.npcPopup.Close();
			}
			
			UserAnimator.SetInteger("Pick", 0);
			UserAnimator.SetInteger("Eat", 0);
			UserAnimator.SetInteger("Sit", 0);
			UserAnimator.SetInteger("Sleep", 0);
			UserAnimator.SetInteger("Animation_int", 0);
			
			m_Furniture = info.collider.GetComponent<GartelixFurniture>();
			
			// Names map to rooms and GO actions: Bed sleeps; Chair, Sopa, Desk, Tv and Computer
			// sit; Table and Icebox eat; Equipment exercises. A Furniture tag with any other name
			// only resets the animations.
			if (info.collider.name == "Bed")
			{
				m_Room = INROOM.BED;

				GoSleep();
			}
			else if (info.collider.name == "Chair")
			{
				m_Room = INROOM.CHAIR;

				GoSit();
			}
			else if (info.collider.name == "Sopa")
			{
				m_Room = INROOM.SOPA;

				GoSit();
			}
			else if (info.collider.name == "Table")
			{
				m_Room = INROOM.TABLE;

				GoEat();
			}
			else if (info.collider.name == "Desk")
			{
				m_Room = INROOM.DESK;

				GoSit();
			}
			else if (info.collider.name == "Tv")
			{
				m_Room = INROOM.TV;

				GoSit();
			}
			else if (info.collider.name == "Icebox")
			{
				m_Room = INROOM.ICEBOX;

				GoEat();
			}
			else if (info.collider.name == "Computer")
			{
				m_Room = INROOM.COMPUTER;

				GoSit();
			}
			else if (info.collider.name == "Equipment")
			{
				m_Room = INROOM.EQUIPMENT;
				
				GoExercise();
			}
		}
		else if (info.collider.tag == "Box")
		{
			// While carrying a box, only a tap on the same box (compared by object_name) continues
			// to it; a different box cancels into WAIT.
			if (PickBox != null)
			{
				if (PickBox.object_name == info.collider.GetComponent<GartelixContainer>().object_name)
				{
					useBox = info.collider.GetComponent<GartelixContainer>();
					m_WorkState = CORN.GOBOX;
					m_State = STATE.WORK;
				}
				else
				{
					m_State = STATE.WAIT;
				}
			}
			else
			{
				useBox = info.collider.GetComponent<GartelixContainer>();
				m_WorkState = CORN.GOBOX;
				m_State = STATE.WORK;
			}
		}
		else if (info.collider.tag == "Truck")
		{
			m_WorkState = CORN.GOTRUCK;
			m_State = STATE.WORK;
		}
		else if (info.collider.tag == "Corn")
		{
			useCorn = info.collider.GetComponent<GartelixCorn>();
			m_WorkState = CORN.GOCORN;
			m_State = STATE.WORK;
		}
		
		// The ground marker particle is placed 0.1 above the hit point, but not for NPC or door
		// taps.
		if (!gameScene.isNpcPick && !isDoorPick)
		{
			Vector3 particlePos = info.point;
			particlePos.y = info.point.y + 0.1f;
			gameScene.particleMovePos.transform.localPosition = particlePos;

			gameScene.particleMovePos.Play();
		}
	}
	
	/// <summary>
	/// Runs the per-state logic and then the shared movement step. Timed states wait for the
	/// timer's HourCount to report the hour and min stored when they began, then apply their effect
	/// and go to WAIT.
	/// </summary>
	void PlayerState() 
	{
		float time = 0;
		float gage = 0;
		
		switch (m_State)
		{
		case STATE.SLEEP:

			// Sleep pins the target to the current position so the agent stays put, and ends only
			// when the timer reports morning, clearing TIRED.
			m_TargetPosition = new Vector3(T.localPosition.x, 0, T.localPosition.z);
			
			if (gameScene.lightTime.simpleTimer.Morning())
			{
				Sleep ();
				UserAnimator.SetInteger("Sleep", 2);
				m_State = STATE.WAIT;
			}
			
			break;
			
		case STATE.EXERCISE:
			
			// The gauge value is CheckCount / 60: with CheckCount 30 the percentage is 50 and the
			// gauge 0.5.
			time = (gameScene.lightTime.simpleTimer.CheckCount / 60f) * 100;
			gage = time / 100;
			
			gameSceneUI.ActionGage(gage);
			
			if (gameScene.lightTime.simpleTimer.HourCount(hour, min))
			{
				Exercise ();
				m_State = STATE.WAIT;
			}
			
			break;
			
		case STATE.STUDY:
			
			time = (gameScene.lightTime.simpleTimer.CheckCount / 60f) * 100;
			gage = time / 100;
			
			gameSceneUI.ActionGage(gage);
			
			if (gameScene.lightTime.simpleTimer.HourCount(hour, min))
			{
				Study ();
				m_State = STATE.WAIT;
			}
			
			break;
			
		case STATE.EAT:
			
			m_TargetPosition = new Vector3(T.localPosition.x, 0, T.localPosition.z);
			
			if (gameScene.lightTime.simpleTimer.HourCount(hour, min))
			{
				Eat ();
				m_State = STATE.WAIT;
			}
			
			break;

		case STATE.REST:
			
			m_TargetPosition = new Vector3(T.localPosition.x, 0, T.localPosition.z);
			
			if (gameScene.lightTime.simpleTimer.HourCount(hour, min))
			{
				TakeRest ();
				m_State = STATE.WAIT;
			}
			
			break;
			
		case STATE.SIT:						
			break;
			
		case STATE.WORK:
			
			WorkState ();
			
			break;
			
		// WAIT is a one-frame reset: it clears the door flag, room, gauge, box use, animator
		// values, meal payment, auto-corn flag, work state and move point, stops the agent where
		// it stands and moves on to IDLE.
		case STATE.WAIT:
			
			if (isDoorPick)
			{
				isDoorPick = false;
			}
			
			m_Room = INROOM.NONE;
			
			if (gameSceneUI.GetGage())
			{
				UserAnimator.SetInteger("Traing", 0);
				gameSceneUI.SetGage();
			}
			
			if (useBox != null)
			{
				useBox.used_by = string.Empty;
			}
			
			UserAnimator.SetInteger("Sit", 0);
			UserAnimator.SetInteger("Sleep", 0);
			UserAnimator.SetInteger("Eat", 0);
			UserAnimator.SetInteger("Pick", 0);
			UserAnimator.SetInteger("Animation_int", 0);
			UserAnimator.SetFloat("Speed_f", 0);
			UserAnimator.SetFloat("Animation_int", 3);
			
			isEat = false;
			isCornAuto = false;
			
			m_WorkState = CORN.WAIT;
			m_MovePoint = PLAYERMOVEPOINT.NONE;
			
			m_TargetPosition = new Vector3(T.localPosition.x, 0, T.localPosition.z);
			m_NavMeshAgent.SetDestination(m_TargetPosition);
			
			m_State = STATE.IDLE;
			
			break;
		case STATE.MOVE:
			
			// A playing sound id (playSFX 0 or more) means work was interrupted by a move, so the
			// work flags are cleared and the sound stopped; -1 means nothing is playing.
			if (playSFX >= 0)
			{
				isEat = false;
				isCornAuto = false;
				
				m_WorkState = CORN.WAIT;
								
				soundManager.StopSFX(playSFX);
				playSFX = -1;					
			}
			
			// While walking in town or on the farm with the top camera and no talk starting,
			// SetMapBtn and SetControllCameraBtn are called if GetMapBtn is false.
			if (m_Area == AREA.TOWN || m_Area == AREA.FARM)
			{
				if (!m_Talk)
				if (gameScene.cameraView.CameraInfo == CameraView.VIEW.TOP)
				{
					if (!gameSceneUI.GetMapBtn())
					{
						gameSceneUI.SetMapBtn();
						gameSceneUI.SetControllCameraBtn();
					}
				}
			}
			
			if (gameSceneUI.GetGage())
			{
				UserAnimator.SetInteger("Traing", 0);
				gameSceneUI.SetGage();
			}
			
			// Walking away from the computer or a door closes the popup they opened and forgets
			// the door.
			if (gameSceneUI.GetNpcpopup())
			{
				if (m_Room == INROOM.COMPUTER || useDoor != null)
				{
					useDoor = null;
					gameSceneUI.npcPopup.Close();
				}
			}
			
			UserAnimator.SetInteger("Eat", 0);
			UserAnimator.SetInteger("Pick", 0);
			UserAnimator.SetInteger("Sit", 0);
			UserAnimator.SetInteger("Sleep", 0);
			UserAnimator.SetInteger("Animation_int", 0);
			
			break;
		case STATE.IDLE:

			// In IDLE the buttons follow the action popup: with neither grid 0 nor grid 1 shown
			// they are called when GetMapBtn is false; otherwise they are called when GetMapBtn is
			// true.
			if (m_Area == AREA.TOWN || m_Area == AREA.FARM)
			{
				if (!m_Talk)
				if (!gameSceneUI.actionPopup.GetGrid(0) && !gameSceneUI.actionPopup.GetGrid(1))
				{
					if (!gameSceneUI.GetMapBtn())
					{
						gameSceneUI.SetMapBtn();
						gameSceneUI.SetControllCameraBtn();
					}
				}
				else 
				{
					if (gameSceneUI.GetMapBtn())
					{
						gameSceneUI.SetMapBtn();
						gameSceneUI.SetControllCameraBtn();
					}
				}
			}
			
			break;
		}
		
		// The distance is taken after the state switch, so it uses any target the switch just set.
		float moveDistance = Vector3.Distance(new Vector3(T.transform.localPosition.x, 0, T.transform.localPosition.z), new Vector3 (m_TargetPosition.x, 0, m_TargetPosition.z));

		// During a talk the destination is refreshed every frame, holding the agent at the target
		// Meet set.
		if (m_Talk)
			m_NavMeshAgent.SetDestination(m_TargetPosition);
		
		if (m_State == STATE.MOVE || m_State == STATE.AIMOVE || 
		    m_State == STATE.GOREST || m_State == STATE.GOSLEEP || 
		    m_State == STATE.GOEAT || m_State == STATE.GOEXERCISE)
		{
			// Arrival within 0.1 of the target runs the arrival actions, as the workers' moves do.
			if (moveDistance <= 0.1f)
			{
				// GOREST arrival depends on m_Room: DESK studies for one game hour, COMPUTER sits
				// and offers Study for 10 money or the house shop, TV and SOPA sit with no timer,
				// and anything else rests for half an hour.
				if (m_State == STATE.GOREST)
				{
					if (m_Room == INROOM.DESK)
					{
						ShowStatusLabel("Studying...");
						
						UserAnimator.SetInteger("Sit", 1);
						
						gameScene.lightTime.simpleTimer.CheckCount = gameScene.lightTime.simpleTimer.Count;
						
						gameSceneUI.SetGage();
						
						// The study ends one game hour later: with the timer at 14:20, hour
						// becomes 15 and min 20.
						hour = gameScene.lightTime.simpleTimer.Hour + 1;
						min = gameScene.lightTime.simpleTimer.Mins;

						T.transform.localRotation = Quaternion.AngleAxis(0, Vector3.up);

						m_State = STATE.STUDY;
					}
					else if (m_Room == INROOM.COMPUTER)
					{
						ShowStatusLabel("Turn on the Computer...");
						
						m_State = STATE.SIT;
						UserAnimator.SetInteger("Sit", 1);					

						T.transform.localRotation = Quaternion.AngleAxis(0, Vector3.up);
						
						gameSceneUI.npcPopup.Show("Study", "Buy", "Cancel");
						// The Study button charges 10 only when pressed and starts the same
						// one-hour study as the desk; with less than 10 it only shows a message.
						npcAction1 = (action1) =>
						{
							if (MONEY >= 10)
                    						{
                        						AddMONEY(-10);
                        
                                                    		ShowStatusLabel("Studying...");

                                                    		gameScene.lightTime.simpleTimer.CheckCount = gameScene.lightTime.simpleTimer.Count;
                        
                        						gameSceneUI.SetGage();
                        
                        						hour = gameScene.lightTime.simpleTimer.Hour + 1;
                        						min = gameScene.lightTime.simpleTimer.Mins;
                        
                        						m_State = STATE.STUDY;
                    						}
                    						else
                    						{
								ShowStatusLabel("Not enough money...");
                    						}							
						};
						npcAction2 = (action1) => {
							gameSceneUI.housePopup.Show();
						};
						npcAction3 = (action1) => {};
					}
					else if (m_Room == INROOM.TV)
					{
						ShowStatusLabel("Turn on Tv...");
						
						UserAnimator.SetInteger("Sit", 2);

						T.transform.localRotation = Quaternion.AngleAxis(90, Vector3.up);
						
						m_State = STATE.SIT;
					}
					else if (m_Room == INROOM.SOPA)
					{
						ShowStatusLabel("Resting...");
						
						UserAnimator.SetInteger("Sit", 2);
						
						T.transform.localRotation = Quaternion.AngleAxis(90, Vector3.up);
						
						m_State = STATE.SIT;
					}
					else
					{
						ShowStatusLabel("Resting...");
						
						// Rest lasts half an hour: the current hour, with 30 added to the current
						// minutes.
						hour = gameScene.lightTime.simpleTimer.Hour;
						min = gameScene.lightTime.simpleTimer.Mins + 30;
						
						m_State = STATE.REST;
						
						if (m_Furniture != null)
						{
							// Facing follows the furniture type: type 1 faces -180 degrees, any
							// other type -90.
							if(m_Furniture.type == 1)
							{
								T.transform.localRotation = Quaternion.AngleAxis(-180, Vector3.up);
							}
							else
							{
								T.transform.localRotation = Quaternion.AngleAxis(-90, Vector3.up);
							}
						}

						UserAnimator.SetInteger("Animation_int", 9);
					}
				}
				else if (m_State == STATE.GOSLEEP)
				{
					ShowStatusLabel("Sleeping...");
					
					UserAnimator.SetInteger("Sleep", 1);

					m_State = STATE.SLEEP;

					T.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);
				}
				else if (m_State == STATE.GOEAT)
				{
					// A meal costs 5 once per visit, tracked by isEat; without 5 money the message
					// is shown and the state stays GOEAT.
					if (!isEat)
					{
						if (MONEY >= 5)
						{
							AddMONEY(-5);
							
							ShowStatusLabel("Eating...");
							
							hour = gameScene.lightTime.simpleTimer.Hour;
							min = gameScene.lightTime.simpleTimer.Mins + 30;
							
							if(m_Area == AREA.HOME)
							{
								T.transform.localRotation = Quaternion.AngleAxis(0, Vector3.up);
							}
							else if (m_Furniture != null)
							{
								if(m_Furniture.type == 1)
								{
									T.transform.localRotation = Quaternion.AngleAxis(-180, Vector3.up);
								}
								else
								{
									T.transform.localRotation = Quaternion.AngleAxis(-90, Vector3.up);
								}
							}
							
							isEat = true;
							m_State = STATE.EAT;
							// The float draw is truncated: the eat animation index is 1 or 2, and
							// 3 only when the draw is exactly 3.
							float rand = UnityEngine.Random.Range(1f, 3f);
							UserAnimator.SetInteger("Eat", (int)rand);
						}
						else
						{
							ShowStatusLabel("I can't buy food now. I have to work to eat...");
						}			
					}
					else
					{
						m_State = STATE.EAT;
						float rand = UnityEngine.Random.Range(1f, 3f);
						UserAnimator.SetInteger("Eat", (int)rand);
					}
				}
				else if (m_State == STATE.GOEXERCISE)
				{
					
					// Exercise lasts one game hour; the Traing animator value is the furniture
					// type, and the type chooses the facing: 2 is -60 degrees, 3 and 4 are 0, 1
					// and 5 are 90.
					ShowStatusLabel("Exercising...");
					
					gameScene.lightTime.simpleTimer.CheckCount = gameScene.lightTime.simpleTimer.Count;
					
					gameSceneUI.SetGage();
					
					if (m_Furniture != null)
					{
						UserAnimator.SetInteger("Traing", m_Furniture.type);
					}
					
					if (m_Furniture.type == 2)
					{
						T.transform.localRotation = Quaternion.AngleAxis(-60, Vector3.up);
					}
					else if (m_Furniture.type == 4 || m_Furniture.type == 3)
					{
						T.transform.localRotation = Quaternion.AngleAxis(0, Vector3.up);
					}
					else if (m_Furniture.type == 5 || m_Furniture.type == 1)
					{
						T.transform.localRotation = Quaternion.AngleAxis(90, Vector3.up);
					}
					
					hour = gameScene.lightTime.simpleTimer.Hour + 1;
					min = gameScene.lightTime.simpleTimer.Mins;
					
					m_State = STATE.EXERCISE;
				}
				else
				{
					// Plain moves end in WAIT, but while an NPC pick is pending the state is left
					// as it is.
					if (!gameScene.isNpcPick)
					m_State = STATE.WAIT;
				}
				
				UserAnimator.SetFloat("Speed_f", 0);
			}
			else if (moveDistance <= 2.5)
			{			
				if (isDoorPick)
				{
					DoorCheck();
					
					m_State = STATE.WAIT;
				}
				else
				{
					if (!isRayCast)
					{
						ForwardInfo(m_TargetPosition);
					}
				}
			}
			else
			{
				UserAnimator.SetFloat ("Speed_f", 0.6f);
			}
			
			// SetDestination runs every frame of a moving state, so target changes made anywhere
			// earlier in the frame take effect at once.
			m_NavMeshAgent.SetDestination(m_TargetPosition);
		}
	}
	
	/// <summary>
	/// Farm work loop, one step per frame while in STATE.WORK. A manual corn approach walks to the
	/// plant, then needs a tool and a box within 4 units, and choosing the box restarts the loop in
	/// auto mode. Auto mode stays in place, picks for one game hour (GET), adds the yield (HAVE)
	/// and returns to GOCORN until the box holds 10 or more. Every exit passes through WAIT, which
	/// also sets the main state to WAIT.
	/// </summary>
	void WorkState()
	{
		float moveDistance = 0;
		
		switch (m_WorkState)
		{
		case CORN.GOCORN:
			
			if (useCorn != null)
			{
				if (!isCornAuto)
				{
					m_TargetPosition = new Vector3(useCorn.transform.localPosition.x, 0, useCorn.transform.localPosition.z);
				}
				else
				{
					m_TargetPosition = new Vector3(T.transform.localPosition.x, 0, T.transform.localPosition.z);
				}
				
				moveDistance = Vector3.Distance(new Vector3(T.localPosition.x, 0, T.localPosition.z), new Vector3 (m_TargetPosition.x, 0, m_TargetPosition.z));
				
				if (moveDistance <= 1)
				{
					UserAnimator.SetFloat("Speed_f", 0);
					
					if (isCornAuto)
					{
						if (useBox != null)
						{
							// The loop stops once the box holds 10 or more; below that another
							// hour of picking starts and the box is marked as used by this player.
							if (useBox.corn >= 10)
							{
								if (useCorn != null)
								{
									useCorn.ShowStatusLabel(useCorn.arrStatusText[(int)GartelixCorn.StatusText.MAX_BOX]);
									m_WorkState = CORN.WAIT;
								}
								
								if (RobotSystem != null)
								{
									RobotSystem.MainRobot = MainController.ROBOTSTATE.FOLLOW;
									RobotSystem.SetMasterInfo(m_State);
								}
							}
							else
							{
								hour = gameScene.lightTime.simpleTimer.Hour + 1;
								min = gameScene.lightTime.simpleTimer.Mins;
								
								ForwardInfoGartelix(useCorn.transform, "Corn");
								m_WorkState = CORN.GET;
								
								useBox.used_by = gameObject.name;
							}
						}
						else
						{
							m_WorkState = CORN.WAIT;
						}
					}
					else if (useTool == null)
					{
						m_WorkState = CORN.NOTOOL;
					}
					else
					{
						// Outside auto mode a tool is needed first, then a box within 4 units;
						// BoxCheck opens the box choice, or NOBOX reports that none is near.
						if (!BoxCheck(T, 4.0f))
						{
							m_WorkState = CORN.NOBOX;
						}
					}
				}
				else
				{
					UserAnimator.SetFloat("Speed_f", 0.6f);
				}
			}
			
			break;
		case CORN.GOBOX:
			
			m_TargetPosition = new Vector3(useBox.transform.localPosition.x, 0, useBox.transform.localPosition.z);
			
			moveDistance = Vector3.Distance(new Vector3(T.localPosition.x, 0, T.localPosition.z), new Vector3 (m_TargetPosition.x, 0, m_TargetPosition.z));
			
			// Carrying a box counts as arrived, so the action popup for grid 1 opens at once.
			if (moveDistance <= 2 || isPick)
			{
				ForwardInfoGartelix(useBox.transform, "Box");
				
				gameSceneUI.actionPopup.Show(1);
				
				m_WorkState = CORN.WAIT;
				
				UserAnimator.SetFloat("Speed_f", 0);
			}
			else
			{
				UserAnimator.SetFloat("Speed_f", 0.6f);
			}
			
			break;
		case CORN.GOTRUCK:
			
			// The truck target is the position of the truck's parent, flattened to the ground.
			Vector3 tra = gameScene.truck.transform.parent.transform.localPosition;
			m_TargetPosition = new Vector3(tra.x, 0, tra.z);
			
			moveDistance = Vector3.Distance(new Vector3(T.localPosition.x, 0, T.localPosition.z), new Vector3 (m_TargetPosition.x, 0, m_TargetPosition.z));
			
			if (moveDistance <= 2)
			{
				ForwardInfoGartelix(gameScene.truck.transform, "Truck");
				
				// Delivery moves all corn of the carried box into the truck and then empties the
				// box through InitCorn.
				if (isPick && gameScene.truck != null && PickBox != null)
				{
					gameScene.truck.AddCorn(this, PickBox.corn);
					
					PickBox.InitCorn();
				}
				
				m_WorkState = CORN.WAIT;
				
				UserAnimator.SetFloat("Speed_f", 0);
			}
			else
			{
				UserAnimator.SetFloat("Speed_f", 0.6f);
			}
			
			break;
		case CORN.GET:
			
			T.transform.localRotation = Quaternion.AngleAxis(-180, Vector3.up);
			
			if (useTool != null)
			{
				// The robots are told which plant is being picked in every frame of GET.
				if (RobotSystem != null)
				{
					RobotSystem.PickCorn(useCorn.name);
				}
				
				// The picking sound starts looping only once, and its id stays in playSFX until
				// WAIT or MOVE stops it.
				if (playSFX < 0)
				{
					playSFX = soundManager.PlaySFX("Sounds/pick_2", true);
					ShowStatusLabel("working...");
				}
				
				float rand = UnityEngine.Random.Range(1f, 2f);
				
				UserAnimator.SetInteger("Pick", (int)rand);
				
				if (useBox != null)
				{
					// Picking ends when the timer reaches the hour and min stored when it started,
					// one game hour later.
					if (gameScene.lightTime.simpleTimer.HourCount(hour, min))
					{
						m_WorkState = CORN.HAVE;
					}
				}
			}
			
			break;

		case CORN.HAVE:
			if (!m_HaveCorn)
			{
				m_HaveCorn = true;
			}
			
			// Yield per hour is 1 plus (HEALTH - 100 + IQ - 100) / 100: HEALTH 100 and IQ 100 give
			// 1, HEALTH 100 and IQ 200 give 2, and each robot adds 1 more.
			float corn = 1 + (HEALTH - 100 + (IQ - 100))/ 100;
			
			if (useBox != null)
			{
				if (RobotSystem != null)
				{
					useBox.AddCorn(corn + RobotSystem.RobotCount);
				}
				else
				{
					useBox.AddCorn(corn);
				}
			}
			
			m_WorkState = CORN.GOCORN;
			
			break;
		case CORN.NOBOX:
			if (useCorn != null)
			{
				useCorn.ShowStatusLabel(useCorn.arrStatusText[(int)GartelixCorn.StatusText.NEED_BOX]);
			}

			m_WorkState = CORN.WAIT;
			
			break;
		case CORN.NOTOOL:
			if (useCorn != null)
			{
				useCorn.ShowStatusLabel(useCorn.arrStatusText[(int)GartelixCorn.StatusText.NEED_TOOL]);
			}

			m_WorkState = CORN.WAIT;
			
			break;
		// WAIT ends the loop: clears the corn flag, stops the sound, releases the box, turns off
		// auto mode and returns the main state to WAIT for its full reset next frame.
		case CORN.WAIT:
			
			if (m_HaveCorn)
			{
				m_HaveCorn = false;
			}
			
			if (playSFX >= 0)
			{
				soundManager.StopSFX(playSFX);
				playSFX = -1;
			}
			
			if (useBox != null)
			{
				useBox.used_by = string.Empty;
			}
			
			isCornAuto = false;
			AroundBox = false;
			
			UserAnimator.SetInteger("Pick", 0);
			UserAnimator.SetInteger("Animation_int", 0);
			
			m_State = STATE.WAIT;
			
			break;
		}
		
		m_NavMeshAgent.SetDestination(m_TargetPosition);
	}

	/// <summary>
	/// Two phases while m_Talk is set: while the camera is not in FRONT view, once GameDelay(0.1f)
	/// passes, the popup for the NPC type is shown with its handlers and the camera switches to
	/// FRONT; in FRONT view, once GameDelay(0.15f) passes, m_Talk is cleared and time freezes with
	/// timeScale 0 until EndMeet sets it back to 1.
	/// </summary>
	void NpcTalk()
	{
		if(m_Talk)
		{
			if (gameScene.cameraView.CameraInfo != CameraView.VIEW.FRONT)
			{
				if (GameDelay(0.1f))
				{
					if (NpcType == NPCTYPE.MERCHANT)
					{
						gameSceneUI.npcPopup.Show("Talk", "buy", "Cancel");
						
						npcAction1 = (action1) => {
							gameSceneUI.talkPopup.Show();
							requestFirstSentence(talkTarget);
						};

						npcAction2 = (action1) => {
							gameSceneUI.robotBuyPopup.Show();
						};
						npcAction3 = (action1) => {
							EndMeet();
						};
					}
					else if (NpcType == NPCTYPE.WORKER)
					{
						gameSceneUI.npcPopup.Show("Talk", "Observe", "Cancel");
						
						npcAction1 = (action1) => {
							gameSceneUI.talkPopup.Show();
							requestFirstSentence(talkTarget);
						};
						npcAction2 = (action1) => {
							isObserver = true;
							gameScene.cameraView.SetTarget(talkTarget.transform);
							gameSceneUI.npcStatusPopup.Show(talkTarget);
							EndMeet();
						};
						npcAction3 = (action1) => {
							EndMeet();
						};
					}
					else if (NpcType ==NPCTYPE.INFO)
					{
						gameSceneUI.npcPopup.Show("Talk", string.Empty, "Cancel");
						
						// Talking to Aime advances the mission to STEP2 and to Charles to STEP4
						// before the dialogue starts.
						npcAction1 = (action1) => {
							if (talkTarget.object_name == "Aime")
							{
								gameScene.NextMission(GameScene.MISSION.STEP2);
							}
							else if (talkTarget.object_name == "Charles")
							{
								gameScene.NextMission(GameScene.MISSION.STEP4);
							}

							gameSceneUI.talkPopup.Show();
							requestFirstSentence(talkTarget);
						};
						npcAction2 = (action1) => {};
						npcAction3 = (action1) => {
							EndMeet();
						};
					}

					gameScene.cameraView.CameraInfo = CameraView.VIEW.FRONT;
				}
			}
			else
			{
				if(Time.timeScale != 0)
				{
					if (GameDelay(0.15f))
					{
						m_Talk = false;
						Time.timeScale = 0;
					}
				}
			}
		}
	}

	/// <summary>
	/// A robot costs 50. The robot system is created from the Resources prefab "Prefabs/MainSystem"
	/// under this player the first time the money check passes, and STEP6 is advanced whenever that
	/// check passes, even when the cap then refuses the purchase.
	/// </summary>
	public void btnRobotBuy()
	{
		if(MONEY >= 50)
		{
			gameScene.NextMission(GameScene.MISSION.STEP6);

			if (RobotSystem == null)
			{
				if (robotPrefab == null)
				{
					robotPrefab = Resources.Load("Prefabs/MainSystem") as GameObject;
				}
				
				GameObject go = (GameObject)Instantiate(robotPrefab, Vector3.zero, Quaternion.identity);
				go.transform.parent = T.transform;
				
				RobotSystem = go.GetComponent<MainController>();
				RobotSystem.name = "MainSystem";
			}

			if (RobotSystem != null)
			{
				// A robot is capped at three, and the 50 is taken only when one is added.
				if (RobotSystem.RobotCount < 3)
				{
					AddMONEY(-50);

					RobotSystem.AddRobot();
					
					RobotSystem.MainRobot = MainController.ROBOTSTATE.FOLLOW;
					RobotSystem.SetMasterInfo(m_State);
					
					ShowStatusLabel("Buy for $50");
				}
				else
				{
					ShowStatusLabel("I have 3 robots already. It's more than enough");
				}
			}
		}
		else
		{
			ShowStatusLabel("The Robot is too expensive! I don't have enough money.");
		}
	}

	/// <summary>
	/// Swaps a home furniture item for the prefab named name. The category is the first substring
	/// found in the order Chair, Couch, Desk, DoubleBed, Oven, Table, Tv; the result is false if
	/// none matches or the item in place already has that name. The new object takes the old one's
	/// parent, a reset local transform and the given name, and is stored back into Houseitem.
	/// </summary>
	public bool ChangeHouseItem(string name)
	{
		bool OK = false;
		GameObject go = null;
		GameObject newObj = null;
		
		if (name.Contains("Chair"))
		{
			if (Houseitem.Chair.name != name)
			{
				newObj = Houseitem.Chair;
				OK = true;
			}
		}
		else if (name.Contains("Couch"))
		{
			if (Houseitem.Couch.name != name)
			{
				newObj = Houseitem.Couch;
				OK = true;
			}
		}
		else if (name.Contains("Desk"))
		{
			if (Houseitem.Desk.name != name)
			{
				newObj = Houseitem.Desk;
				OK = true;
			}
		}
		else if (name.Contains("DoubleBed"))
		{
			if (Houseitem.Doublebed.name != name)
			{
				newObj = Houseitem.Doublebed;
				OK = true;
			}
		}
		else if (name.Contains("Oven"))
		{
			if (Houseitem.Oven.name != name)
			{
				newObj = Houseitem.Oven;
				OK = true;
			}
		}
		else if (name.Contains("Table"))
		{
			if (Houseitem.Table.name != name)
			{
				newObj = Houseitem.Table;
				OK = true;
			}
		}
		else if (name.Contains("Tv"))
		{
			if (Houseitem.Tv.name != name)
			{
				newObj = Houseitem.Tv;
				OK = true;
			}
		}
		
		if (OK)
		{
			go = newObj.transform.parent.gameObject;
			
			Destroy(newObj);
			
			newObj = (GameObject)Instantiate(gameScene.prefabHouseItems[name], Vector3.zero, Quaternion.identity);
			
			newObj.transform.parent = go.transform;
			newObj.transform.localPosition = Vector3.zero;
			newObj.transform.localRotation = Quaternion.Euler(0, 0, 0);
			newObj.transform.localScale = Vector3.one;
			
			newObj.name = name;
			
			if (name.Contains("Chair"))
			{
				Houseitem.Chair = newObj;
			}   
			else if (name.Contains("Couch"))
			{
				Houseitem.Couch = newObj;
			}   
			else if (name.Contains("Desk"))
			{
				Houseitem.Desk = newObj;
			}   
			else if (name.Contains("DoubleBed"))
			{
				Houseitem.Doublebed = newObj;
			}   
			else if (name.Contains("Oven"))
			{
				Houseitem.Oven = newObj;
			}   
			else if (name.Contains("Table"))
			{
				Houseitem.Table = newObj;
			}   
			else if (name.Contains("Tv"))
			{
				Houseitem.Tv = newObj;
			}   
		}
		
		return OK;
	}

	/// <summary>
	/// Teleports into an interior behind the black fade; Home is refused until a house is rented
	/// (isHired). Inside the fade callback the agent is off while the position is set, then on
	/// again. Each interior sits at z 174, with x 100 for the visitor centre, 200 for the gym, 300
	/// for the school and 0 for home, and its NPC is shown.
	/// </summary>
	private void InEnter(string _name)
	{
		if (_name == "Home" && !isHired)
		{
			return;
		}

		gameSceneUI.InOutBlackMask((result) => {
			
			useDoor = null;
			
			m_NavMeshAgent.enabled = false;

			if (gameSceneUI.GetMapBtn())
			{
				gameSceneUI.SetMapBtn();
				gameSceneUI.SetControllCameraBtn();
			}

			if (_name == "VisitorCenter")
			{
				gameScene.NextMission(GameScene.MISSION.STEP1);
				
				m_Area = AREA.CENTER;
				
				m_InsideNpc[(int)INSIDE.AIME].SetActive(true);
				m_InsideNpc[(int)INSIDE.AIME].GetComponent<GartelixNPC>().EndMeet();
				
				m_TargetPosition = new Vector3(100f, 0, 174f);
				T.localPosition = new Vector3(100f, 0, 174f);
			}
			else if (_name == "Gym")
			{
				m_Area = AREA.TRAING;
				m_InsideNpc[(int)INSIDE.BRUCE].SetActive(true);
				
				m_TargetPosition = new Vector3(200f, 0, 174f);
				T.localPosition = new Vector3(200f, 0, 174f);
			}
			else if (_name == "School")
			{
				m_Area = AREA.SCHOOL;
				m_InsideNpc[(int)INSIDE.ALAN].SetActive(true);
				
				m_TargetPosition = new Vector3(300f, 0, 174f);
				T.localPosition = new Vector3(300f, 0, 174f);
			}
			else if (_name == "Home")
			{
				m_Area = AREA.HOME;
				
				if (!gameSceneUI.GetLampBtn())
				{
					gameSceneUI.SetLampBtn();
				}
				
				m_TargetPosition = new Vector3(0f, 0, 174f);
				T.localPosition = new Vector3(0f, 0, 174f);
			}

			m_State = STATE.WAIT;
			m_MovePoint = PLAYERMOVEPOINT.NONE;
			
			m_NavMeshAgent.enabled = true;
		});	
	}
	
	/// <summary>
	/// Reverse of InEnter: after the fade it resets the zoom, calls the map and camera buttons if
	/// the map button is off, hides the interior's NPC and places the character at the matching
	/// MovePosition outside; leaving home also turns the lamp button off. An area with no branch
	/// only resets the state.
	/// </summary>
	private void OutEnter(AREA _name)
	{
		gameSceneUI.InOutBlackMask((result) => {
			
			ZoomOut();
			
			m_NavMeshAgent.enabled = false;
			
			if (!gameSceneUI.GetMapBtn())
			{
				gameSceneUI.SetMapBtn();
				gameSceneUI.SetControllCameraBtn();
			}
			
			if (_name == AREA.HOME)
			{
				if (gameSceneUI.GetLampBtn())
				{
					gameSceneUI.SetLampBtn();
				}
				
				m_TargetPosition = MovePosition[(int)PLAYERMOVEPOINT.HOME].transform.localPosition;
				T.localPosition = MovePosition[(int)PLAYERMOVEPOINT.HOME].transform.localPosition;
			}
			else if (_name == AREA.SCHOOL)
			{
				m_InsideNpc[(int)INSIDE.ALAN].SetActive(false);
				m_TargetPosition = MovePosition[(int)PLAYERMOVEPOINT.SCHOOL].transform.localPosition;
				T.localPosition = MovePosition[(int)PLAYERMOVEPOINT.SCHOOL].transform.localPosition;
			}
			else if (_name == AREA.CENTER)
			{
				m_InsideNpc[(int)INSIDE.AIME].SetActive(false);
				m_TargetPosition = MovePosition[(int)PLAYERMOVEPOINT.CENTER].transform.localPosition;
				T.localPosition = MovePosition[(int)PLAYERMOVEPOINT.CENTER].transform.localPosition;
			}
			else if (_name == AREA.TRAING)
			{
				m_InsideNpc[(int)INSIDE.BRUCE].SetActive(false);
				m_TargetPosition = MovePosition[(int)PLAYERMOVEPOINT.TRAING].transform.localPosition;
				T.localPosition = MovePosition[(int)PLAYERMOVEPOINT.TRAING].transform.localPosition;
			}
			
			m_State = STATE.WAIT;
			m_MovePoint = PLAYERMOVEPOINT.NONE;
			
			m_NavMeshAgent.enabled = true;
		});
	}
	
	/// <summary>
	/// Takes a tool only if its held_by is empty: parents it to the right hand joint at a fixed
	/// offset, rotation and 0.4 scale, and registers this player as holder through PickTool.
	/// </summary>
	void BackToolPick(GameObject go)
	{
		if (go != null && go.GetComponent<GartelixTool>().held_by == string.Empty)
		{
			m_WorkState = CORN.WAIT;
			
			BackTool = go;
			BackTool.transform.parent = BackToolParent.transform;
                    	BackTool.transform.localPosition = new Vector3(0.398f, 0.131f, 0.545f);
                    	BackTool.transform.localRotation = Quaternion.Euler(1.707553f, -143.87f, 0f);
                    	BackTool.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                    	BackTool.SetActive(true);
			
			useTool = BackTool.GetComponent<GartelixTool>();
			useTool.PickTool(BackTool.name, object_name);
		}
	}
	
	/// <summary>
	/// Lays the held tool under objTool one unit to the -x side of the player, calls DropTool and
	/// clears both references.
	/// </summary>
	void BackToolDrop()
	{
		if (BackTool != null)
		{
			if (m_WorkState != CORN.WAIT)
				m_WorkState = CORN.WAIT;
			
			BackTool.transform.parent = gameScene.objTool.transform;
			BackTool.transform.localPosition = new Vector3(T.transform.localPosition.x - 1, T.transform.localPosition.y, T.transform.localPosition.z);
			BackTool.transform.localRotation = Quaternion.Euler(0, 0, 0);
			
			useTool.DropTool();
			
			BackTool = null;
			useTool = null;
		}
	}
	
	public void BackToolPut()
	{
		StartCoroutine(_BackToolPut ());
	}
	
	/// <summary>
	/// Stores the held tool in useBox when the box has none: the tool moves under objTool, box and
	/// tool register each other, the hand references are cleared, and after 0.1 seconds the tool
	/// object is hidden. BackTool must be set whenever useTool is.
	/// </summary>
	IEnumerator _BackToolPut()
	{
		if (useBox != null)
		{
			if (useTool != null)
			{
				if (m_WorkState != CORN.WAIT)
					m_WorkState = CORN.WAIT;

				if (useBox.myTool == null)
				{
					useBox.myTool = BackTool.GetComponent<GartelixTool>();
					
					useBox.myTool.transform.parent = gameScene.objTool.transform;
					useBox.myTool.transform.localPosition = new Vector3(0, 0, 0);
					
					useBox.PutTool(useBox.myTool);					
					useBox.myTool.PutTool(useBox);
					
					BackTool = null;
					useTool = null;
					
					yield return new WaitForSeconds(0.1f);
					
					useBox.myTool.gameObject.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Sets the seat for m_Room and starts GOREST, whose arrival depends on the room. TV goes to
	/// the sofa seat; a computer, desk or chair in the home goes to the chair seat and becomes
	/// COMPUTER, so all three open the computer popup there. Elsewhere the furniture is marked used
	/// and reached directly; other rooms keep the current target.
	/// </summary>
	public void GoSit()
	{
		if (m_Room == INROOM.TV)
		{
			m_TargetPosition = SitModel[(int)FURNITURE.SOPA].transform.localPosition;
		}
		else if (m_Room == INROOM.COMPUTER || m_Room == INROOM.DESK || m_Room == INROOM.CHAIR)
		{
			if (m_Area == AREA.HOME)
			{
				m_TargetPosition = SitModel[(int)FURNITURE.CHAIR].transform.localPosition;
				m_Room = INROOM.COMPUTER;
			}
			else
			{
				m_Furniture.isUsed = true;
				m_TargetPosition = m_Furniture.transform.localPosition;
			}
		}
		
		m_State = STATE.GOREST;
	}
	
	public void GoRest()
	{
		m_State = STATE.GOREST;
	}
	
	/// <summary>
	/// At home the bed's position becomes the target; elsewhere the current target stays.
	/// </summary>
	public void GoSleep()
	{
		if (m_Area == AREA.HOME)
		{
			m_TargetPosition = m_Furniture.transform.localPosition;
		}
		
		m_State = STATE.GOSLEEP;
	}
	
	/// <summary>
	/// In the gym any running gauge is reset, and the equipment becomes the target and is marked
	/// used.
	/// </summary>
	public void GoExercise()
	{
		if (m_Area == AREA.TRAING)
		{
			if (gameSceneUI.GetGage())
			{
				UserAnimator.SetInteger("Traing", 0);
				gameSceneUI.SetGage();
			}
			
			m_TargetPosition = m_Furniture.transform.localPosition;
			m_Furniture.isUsed = true;
		}
		
		m_State = STATE.GOEXERCISE;
	}
	
	/// <summary>
	/// Without furniture the target is the current position, so the next frame arrives at once and
	/// the meal starts in place.
	/// </summary>
	public void GoEat()
	{
		if (m_Furniture != null)
		{
			if (m_Area == AREA.HOME)
			{
				m_TargetPosition = SitModel[(int)FURNITURE.TABLE].transform.localPosition;
			}
			else
			{
				m_TargetPosition = m_Furniture.transform.localPosition;
			}
		}
		else
		{
			m_TargetPosition = T.transform.localPosition;
		}
		
		m_State = STATE.GOEAT;
	}
	
	/// <summary>
	/// Picking up is refused while holding a tool and needs a box nobody holds or uses. The box is
	/// parented to the player 1.5 units ahead and turned 90 degrees, and PickBox remembers it for
	/// delivery and for HitColliderTag.
	/// </summary>
	public void BoxPick()
	{
		if (!isPick)
		{
			if (useTool != null)
			{
				ShowStatusLabel("I can't pick it up now");
			}
			else 
			{
				if (useBox != null)
				{
					if (useBox.held_by == string.Empty && useBox.used_by == string.Empty)
					{
						if (m_WorkState != CORN.WAIT)
							m_WorkState = CORN.WAIT;
						
						ShowStatusLabel("I'm picking the box");
						
						useBox.ChangeState(GartelixContainer.ContainerState.PICK, object_name);
						isPick = true;
						
						useBox.transform.parent = T.transform;
						useBox.transform.localRotation = Quaternion.AngleAxis(90, Vector3.up);
						
						useBox.transform.localPosition = new Vector3(0, 0, 1.5f);
						PickBox = useBox;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The forward probe refreshes useBox from a Box-tagged collider ahead; when one is found it
	/// goes back under objPosition and both box references are cleared, otherwise only the message
	/// is shown and isPick stays set.
	/// </summary>
	public void BoxDrop()
	{
		if (isPick)
		{
			ForwardInfoGartelix(T.transform, "Box");
			
			if (useBox != null)
			{
				if (m_WorkState != CORN.WAIT)
					m_WorkState = CORN.WAIT;
				
				ShowStatusLabel("I dropped the box");
				
				useBox.ChangeState(GartelixContainer.ContainerState.PUT, object_name);
				isPick = false;
				
				useBox.transform.parent = gameScene.objPosition.transform;
				
				useBox = null;
				PickBox = null;
				
				if (gameSceneUI.actionPopup.GetGrid(1))
					gameSceneUI.actionPopup.Close();
			}
			else
			{
				ShowStatusLabel("I need a box");
			}
		}
	}
	
	/// <summary>
	/// Opening needs the box not carried; the container popup shows the box's corn and the tools of
	/// box and player.
	/// </summary>
	public void BoxOpen()
	{
		if (!isPick)
		{
			if (useBox != null)
			{
				if (m_WorkState != CORN.WAIT)
					m_WorkState = CORN.WAIT;
				
				useBox.ChangeState(GartelixContainer.ContainerState.OPEN, object_name);
				gameSceneUI.containerStatusPopup.Show();
				gameSceneUI.containerStatusPopup.SetCorn(useBox.corn);
				gameSceneUI.containerStatusPopup.SetTool(useBox.myTool, useTool);
			}
		}
	}
	
	public void BoxClose()
	{
		if (!isPick)
		{
			if (useBox != null)
			{
				// Only a box whose state is OPEN is closed.
				if (useBox.currentState == GartelixContainer.ContainerState.OPEN)
				{
					m_WorkState = CORN.WAIT;
					useBox.ChangeState(GartelixContainer.ContainerState.CLOSE, object_name);
				}
			}
		}
	}
	
	/// <summary>
	/// Runs the stored autoAction when within 2 units of useBox during GOBOX; the loop body ends in
	/// yield break, so it runs at most once.
	/// </summary>
	IEnumerator CheckForward()
	{
		float distance = Vector3.Distance(new Vector3(T.localPosition.x, 0, T.localPosition.z), new Vector3(useBox.transform.localPosition.x, 0, useBox.transform.localPosition.z));
		
		while (distance < 2 && m_WorkState == CORN.GOBOX)
		{
			if (autoAction == "pick-up-box")
			{
				BoxPick();
			}
			else if (autoAction == "close")
			{
				BoxClose();
			}
			else if (autoAction == "open")
			{
				BoxOpen();
			}
			
			yield break;
		}
	}
	
	/// <summary>
	/// Starts a talk only with the NPC stored in talkNpcInfo by a tap or the probe, taking its
	/// type, turning to it, copying the rotation to the camera and stopping movement; any other NPC
	/// gets false.
	/// </summary>
	public bool Meet(GartelixNPC _talkTarget)
	{
		if (_talkTarget.object_name == talkNpcInfo.object_name)
		{
			m_Talk = true;
			talkTarget = talkNpcInfo;

			NpcType = talkTarget.NpcType;
			
			T.LookAt(talkTarget.transform.localPosition);
			gameScene.cameraView.LookAt = T.localRotation;
			
			m_TargetPosition = new Vector3(T.localPosition.x, 0, T.localPosition.z);
			UserAnimator.SetFloat("Speed_f", 0);
			
			if (gameSceneUI.GetMapBtn())
			{
				gameSceneUI.SetMapBtn();
				gameSceneUI.SetControllCameraBtn();
			}

			return true;
		}
		else
			return false;
	}
	
	/// <summary>
	/// Undoes a talk: restores the time scale, clears the NPC pick and type, tells the NPC, stops
	/// in place, closes the three popups and returns a FRONT camera to TOP.
	/// </summary>
	public void EndMeet()
	{
		if(Time.timeScale == 0)
		{
			Time.timeScale = 1;
		}
		
		gameScene.isNpcPick = false;

		m_State = STATE.WAIT;
		NpcType = NPCTYPE.NONE;
		
		if (talkTarget != null)
		{
			talkTarget.EndMeet();
			talkTarget = null;
		}
		
		m_TargetPosition = new Vector3(T.localPosition.x, 0, T.localPosition.z);
		
		gameSceneUI.alterPopup.Close();
		gameSceneUI.talkPopup.Close();
		gameSceneUI.npcPopup.Close();
		
		if (gameScene.cameraView.CameraInfo == CameraView.VIEW.FRONT)
		{
			gameScene.cameraView.CameraInfo = CameraView.VIEW.TOP;
		}
	}
	
	private void ZoomIn()
	{
		if (isZoom)
			return;
		
		StartCoroutine(_ZoomIn());
	}
	
	/// <summary>
	/// Narrows the top camera's field of view by 1 every 0.01 seconds; from 50 it takes 21 steps to
	/// reach 29, then it is set to 30, the player popup opens and this player becomes the scene's
	/// action object.
	/// </summary>
	IEnumerator _ZoomIn()
	{
		while (true)
		{
			if (gameScene.cameraView.TopCamera.fieldOfView >= 30)
			{
				gameScene.cameraView.TopCamera.fieldOfView -= 1;
				
				yield return new WaitForSeconds(0.01f);
			}
			else
			{
				gameScene.cameraView.TopCamera.fieldOfView = 30;

				gameScene.actionObj = this;
				gameSceneUI.playerPopup.Show();
				
				isZoom = true;
				
				yield break;
			}
		}
	}
	
	public void ZoomOut()
	{
		if (!isZoom)
			return;
		
		StartCoroutine(_ZoomOut());
	}
	
	/// <summary>
	/// Widens the field of view by the same steps; from 30 it takes 21 steps to reach 51, then it
	/// is set to 50 and the player popup closes.
	/// </summary>
	IEnumerator _ZoomOut()
	{
		while (true)
		{
			if (gameScene.cameraView.TopCamera.fieldOfView <= 50)
			{
				gameScene.cameraView.TopCamera.fieldOfView += 1;
				
				yield return new WaitForSeconds(0.01f);
			}
			else
			{
				gameScene.cameraView.TopCamera.fieldOfView = 50;

				gameSceneUI.playerPopup.Close();
				
				isZoom = false;
				
				yield break;
			}
		}
	}
	
	public override void AddIQ(float _iq)
	{
		base.AddIQ(_iq);
		
		gameSceneUI.SetUQ(UQ);
	}
	
	public override void AddSQ(float _sq)
	{
		base.AddSQ(_sq);
		
		gameSceneUI.SetUQ(UQ);
	}
	
	/// <summary>
	/// missionMoney sums only positive earnings; spending never lowers it. STEP5 is advanced when
	/// the sum first reaches 100, and later earnings are not counted: earnings of 60 then 50 reach
	/// 110 and trigger it on the second.
	/// </summary>
	private float missionMoney = 0;
	
	public override void AddMONEY(float _money)
	{
		base.AddMONEY (_money);

		if (missionMoney < 100 && _money > 0)
		{
			missionMoney += _money;
			
			if (missionMoney >= 100)
			{
				gameScene.NextMission(GameScene.MISSION.STEP5);
			}
		}
		
		gameSceneUI.SetMoney(MONEY);
	}
	
	public override void AddHUNGRY(float _hungry)
	{
		base.AddHUNGRY (_hungry);
		
		gameSceneUI.SetHungry(HUNGRY);
		gameSceneUI.SetHP(HEALTH);
		gameSceneUI.SetUQ(UQ);
	}
	
	public override void AddSTRENGTH(float _strength)
	{
		base.AddSTRENGTH (_strength);
		
		gameSceneUI.SetHP(HEALTH);
		gameSceneUI.SetUQ(UQ);
	}
	
	public override void AddTIRED(float _tired)
	{
		base.AddTIRED (_tired);
		gameSceneUI.SetTired(TIRED);
		
		gameSceneUI.SetHP(HEALTH);
		gameSceneUI.SetUQ(UQ);
	}

	public void btnSay()
	{
		plugin_Agent.RequestSR(this.object_name);
	}
	
	public void btnTalk(string conv = "")
	{
		talkToNPC(this.talkTarget, conv);
	}
	
	public void btnTalkClose()
	{
		EndMeet();
	}

	/// <summary>
	/// Matches the container popup's two tool choices against what box and hand hold: a box tool
	/// chosen while holding one puts the held tool in, a player tool chosen while empty-handed
	/// picks it up, then the box picks up or puts its own tool depending on whether boxTool is null
	/// and whether the box has one. useBox must be set.
	/// </summary>
	public void btnTool(GartelixTool boxTool, GartelixTool playerTool)
	{
		if (boxTool != null && BackTool != null)
		{
			BackToolPut();
		}

		if (playerTool != null && useTool == null)
		{
			BackToolPick(playerTool.gameObject);
		}

		if (boxTool == null && useBox.myTool != null)
		{
			useBox.PickUpTool();
		}
		else if (boxTool != null && useBox.myTool == null)
		{
			useBox.PutTool(boxTool);
		}
	}
	
	/// <summary>
	/// Teleports straight to the farm point with the agent off during the move and sets the area to
	/// FARM.
	/// </summary>
	public void btnSkip()
	{
		m_NavMeshAgent.enabled = false;

		m_TargetPosition = MovePosition[(int)PLAYERMOVEPOINT.FARM].transform.localPosition;
		T.localPosition = MovePosition[(int)PLAYERMOVEPOINT.FARM].transform.localPosition;

		m_State = STATE.WAIT;
		m_MovePoint = PLAYERMOVEPOINT.NONE;
		
		m_Area = AREA.FARM;
		
		m_NavMeshAgent.enabled = true;
	}

	/// <summary>
	/// Leaving the farm by map first stops the robots and drops box and tool. The name is matched
	/// against PLAYERMOVEPOINT names by stepping the enum from STARTPOSI, so "SCHOOL" stops at 5.
	/// FARM sets the FARM area; HOME, SCHOOL, TRAING and CENTER set TOWN; other points keep the
	/// area.
	/// </summary>
	public void btnMapMove(string name)
	{
		if (m_Area == AREA.FARM)
		{
			if (RobotSystem != null)
			{
				RobotSystem.OffRobot();				
			}
			BoxDrop ();
			BackToolDrop ();
		}

		if (name == PLAYERMOVEPOINT.FARM.ToString())
		{
			gameScene.NextMission(GameScene.MISSION.STEP3);
		}

		m_NavMeshAgent.enabled = false;

		PLAYERMOVEPOINT target = PLAYERMOVEPOINT.STARTPOSI;

		for (int i = 0; i < (int)PLAYERMOVEPOINT.MAX_COUNT; i++)
		{
			if (name == target.ToString())
			{
				break;
			}

			target++;
		}
		
		if (target == PLAYERMOVEPOINT.FARM)
		{
			m_Area = AREA.FARM;
		}
		else if (target == PLAYERMOVEPOINT.HOME || target == PLAYERMOVEPOINT.SCHOOL ||
		    	target == PLAYERMOVEPOINT.TRAING || target == PLAYERMOVEPOINT.CENTER)
		{
			m_Area = AREA.TOWN;			
		}
		
		m_TargetPosition = MovePosition[(int)target].transform.localPosition;
		T.localPosition = MovePosition[(int)target].transform.localPosition;
		
		m_State = STATE.WAIT;
		m_MovePoint = PLAYERMOVEPOINT.NONE;
		
		m_NavMeshAgent.enabled = true;
	}

	/// <summary>
	/// Each handler runs once and is cleared, so pressing the same button again does nothing until
	/// a popup sets it anew.
	/// </summary>
	public void btnNpcAction1()
	{
		if (npcAction1 != null)
		{
			npcAction1("success");
			npcAction1 = null;
		}
	}

	public void btnNpcAction2()
	{
		if (npcAction2 != null)
		{
			npcAction2("success");
			npcAction2 = null;
		}
	}

	public void btnNpcAction3()
	{
		if (npcAction3 != null)
		{
			npcAction3("success");
			npcAction3 = null;
		}
	}
	
	public void btnLamp()
	{
		if (!m_HomeLight.activeSelf)
		{
			m_HomeLight.SetActive(true);
		}
		else
		{
			m_HomeLight.SetActive(false);
		}
	}
	
	/// <summary>
	/// A box chosen in the box popup: if the choice came from AroundCheck (isBoxSelect), the
	/// pending command is replayed; otherwise it came from the corn loop and auto picking starts
	/// with this box.
	/// </summary>
	public void btnSelectBox(GartelixContainer box)
	{
		useBox = box;
		
		if (isBoxSelect)
		{
			receiveAction(autoAction);
		}
		else
		{			
			isCornAuto = true;
			m_State = STATE.WORK;
			m_WorkState = CORN.GOCORN;
		}
		
		gameSceneUI.boxPopup.Close();
	}
	
	/// <summary>
	/// Renting marks the house as hired, labels it with this player's name, enters the home, stops
	/// the robots and drops box and tool.
	/// </summary>
	public void btnRentHouse()
	{
		isHired = true;
		gameSceneUI.mapPopup.ShowHomePoint();
		gameScene.house.ChangeOutlineShader (true);
		gameScene.house.SetNameLabel(object_name + "'s House");
		
		InEnter ("Home");

		if (RobotSystem != null)
		{
			RobotSystem.OffRobot();				
		}
		
		BoxDrop ();
		BackToolDrop ();
	}
	
	public void btnActionPopupClose()
	{
		useBox = null;
	}
	
	/// <summary>
	/// Each time tick lowers strength by 0.1 and raises tiredness and hunger by 4.
	/// </summary>
	public void PassbyTime()
	{
		AddSTRENGTH (-0.1f);
		AddTIRED(4);
		AddHUNGRY (4);
	}
	
	/// <summary>
	/// Adding -TIRED brings tiredness to zero: TIRED 70 adds -70.
	/// </summary>
	private void Sleep()
	{
		AddTIRED(-TIRED);
	}
	
	private void Eat()
	{
		AddHUNGRY(-24);
	}
	
	private void TakeRest()
	{
		AddTIRED(-14);
	}
	
	private void Exercise()
	{
		ShowStatusLabel("STRENGTH +1");
		AddSTRENGTH(1);
	}
	
	private void Study()
	{
		ShowStatusLabel("IQ +1 ");
		AddIQ(1);
	}

	/// <summary>
	/// case_id is 2 for Charles, 1 for Aime and 0 for any other NPC; talkToNPC uses the same
	/// mapping.
	/// </summary>
	public override void requestFirstSentence (GartelixObject aiObject)
	{
		int case_id = 0;
		if( aiObject.object_name.Equals("Charles") )
		{
			case_id = 2;
		}
		else if(aiObject.object_name.Equals("Aime"))
		{
			case_id = 1;
		}

		plugin_Agent.RequestFirstSentence( object_name, aiObject.object_name, case_id );	
	}
	public override void talkToNPC (GartelixObject aiObject, string conv = "")
	{
		int case_id = 0;
		
		if( aiObject.object_name.Equals("Charles") )
		{
			case_id = 2;
		}
		else if(aiObject.object_name.Equals("Aime"))
		{
			case_id = 1;
		}

		plugin_Agent.TalkToNPC (object_name, aiObject.object_name, conv, case_id);	
	}

	#region STATUS_COMMUNICATION
	/// <summary>
	/// Builds the viewpoint record for the agent: position as "x,y,z" with invariant-culture
	/// numbers, the stats as strings, and carries as the held tool's object_name or empty.
	/// </summary>
	public override JSONNode GetVP ()
	{
		string position = transform.localPosition.x.ToString(CultureInfo.InvariantCulture) + "," + transform.localPosition.y.ToString(CultureInfo.InvariantCulture) + "," + transform.localPosition.z.ToString(CultureInfo.InvariantCulture);
		// The orientation holds only the x and z parts of the forward vector, its facing on the ground.
		string orientation = transform.forward.x.ToString(CultureInfo.InvariantCulture)+ ","+ transform.forward.z.ToString(CultureInfo.InvariantCulture);
		
		JSONNode viewpoint = new JSONClass();
		viewpoint.Add("object-name", object_name);
		viewpoint.Add("object-type", object_type);
		viewpoint.Add("position", position);
		viewpoint.Add("orientation", orientation);
		viewpoint.Add("carryable", CARRYABLE ? "true" : "false");
		viewpoint.Add("health", HEALTH.ToString());
		viewpoint.Add("iq", IQ.ToString());
		viewpoint.Add("sq", SQ.ToString());
		viewpoint.Add("uq", UQ.ToString());
		viewpoint.Add("money", MONEY.ToString());
		viewpoint.Add("hunger", HUNGRY.ToString());
		viewpoint.Add("strength", STRENGTH.ToString());
		viewpoint.Add("tired", TIRED.ToString());
		viewpoint.Add("carries", (useTool != null) ? useTool.object_name : string.Empty);

		return  viewpoint;
	}

	/// <summary>
	/// Message header: the sender's viewpoint, the receiver name and a content node whose dialog
	/// tree and node ids are both "0".
	/// </summary>
	protected override JSONNode GetHP(string receiver)
	{
		JSONNode hPrefix = new JSONClass();
		hPrefix.Add("sender", GetVP());
		hPrefix.Add("receiver", receiver);

		JSONNode hContext = new JSONClass();
		hContext.Add("dialog\u00AD-tree-\u00ADid", "0");
		hContext.Add("dialog-\u00ADnode-\u00ADid", "0");
		hPrefix.Add("content", hContext);
		
		return  hPrefix;
	}
	#endregion
	
	#region CONTROLCOMMUNICATION

	public override void SetUserName(string name)
	{
		gameSceneUI.talkPopup.SetName (name);
	}

	/// <summary>
	/// The string ",,," ends the dialogue: when the talk target's GameObject is named Charles and
	/// no house is rented, the rent popup opens and isHired is set, then the talk closes. Any other
	/// string is shown as the NPC's line.
	/// </summary>
	public override void TalkBack(string str)
	{
		if (str.Equals (",,,"))
		{
			if (talkTarget.name.Equals("Charles") && !isHired)
			{
				gameSceneUI.houseRentPopup.Show ();
				isHired = true;
			}
			
			btnTalkClose ();
		}
		else
		{
			gameSceneUI.talkPopup.SetContent(str);
		}
	}

	public override void firstSentence(string content)
	{
		TalkBack(content);
	}

	/// <summary>
	/// Runs a command from the agent: the first space-separated word is the command and is kept in
	/// autoAction so the box popup can replay it. Before the switch the talk is ended, the auto and
	/// probe flags cleared and the box released. study, pay, work-out and unknown words do nothing
	/// more.
	/// </summary>
	public override void receiveAction(string action)
	{
		string[] aAction = action.Split (' ');

		EndMeet();
		
		autoAction = aAction[0];
		
		isCornAuto = isRayCast = false;

		if (useBox != null)
		{
			useBox.used_by = string.Empty;
		}

		switch (aAction[0])
		{
		// move-to needs exactly two coordinates after the word; any other count is ignored. The
		// walk uses AIMOVE, which ends in WAIT on arrival like a tap move.
		case "move-to":
			if (aAction.Length == 3)
			{
				gameSceneUI.actionPopup.Close();
				
				// The height keeps the current target's y, so only x and z come from the agent.
				// The numbers are read in the invariant culture, with a dot for the decimal point.
				Vector3 target = new Vector3(float.Parse(aAction[1], CultureInfo.InvariantCulture), m_TargetPosition.y, float.Parse(aAction[2], CultureInfo.InvariantCulture));
				
				m_TargetPosition = target;
				
				m_MovePoint = PLAYERMOVEPOINT.NONE;
				
				if (m_WorkState != CORN.WAIT)
					m_WorkState = CORN.WAIT;
				
				m_State = STATE.AIMOVE;
			}
			break;
		case "take-rest":
			// Rest and eat are skipped while carrying a box with a tool held.
			if (isPick && useTool != null)
			{
				break;
			}
			
			GoRest();
			break;
		case "eat":
			if (isPick && useTool != null)
			{
				break;
			}
			
			GoEat();
			break;
		case "sleep":
			// Proximity commands check AroundCheck first, with radius 2 for bed, tool and corn and
			// 3 for box actions; a false result, including the first call that opens the box
			// choice, leaves the command undone.
			if (AroundCheck(T, 2.0f, "Bed"))
			{
				GoSleep();
			}
			break;
		case "open":
			if (AroundCheck(T, 3.0f, "Box"))
			{
				BoxOpen();
			}
			break;
		case "close":
			if (AroundCheck(T, 3.0f, "Box"))
			{
				BoxClose();
			}
			break;
		case "pick-up-box":
			if (AroundCheck(T, 3.0f, "Box"))
			{
				BoxPick();
			}
			break;
		case "pick-up-tool":
			if (AroundCheck(T, 2.0f, "Tool") && useTool != null)
			{
				BackToolPick(useTool.gameObject);
			}
			break;
		case "pick-corn":
			if (AroundCheck(T, 2.0f, "Corn") && !isPick)
			{
				m_WorkState = CORN.GOCORN;
				m_State = STATE.WORK;
			}
			break;
		case "drop-tool":
			BackToolDrop();
			break;
		case "drop-box":
			BoxDrop();
			break;
		case "put-tool":
			if (AroundCheck(T, 3.0f, "Box"))
			{
				BackToolPut();
			}
			break;
		case "study":
			break;
		case "pay":
			
			break;
		case "work-out":
			break;
		}
	}

	private void SetCameraToTop()
	{
		gameScene.cameraView.CameraInfo = CameraView.VIEW.TOP;
	}

	public override void receiveLog(string str)
	{
	}

	#endregion
	/// <summary>
	/// Writes the given text into the ipTalk input field, found by name, after logging it as an
	/// error.
	/// </summary>
	public override void setTextBarSR(string str )
	{
		Debug.LogError("setTextBarSR Init: "+str);
		UIInput tempInput = GameObject.Find("ipTalk").GetComponent<UIInput>();
		tempInput.value = str;
	}
}
