/*
 * Drives one character in the scene. INFO NPCs only react when the player comes near, while WORKER
 * NPCs run a per-frame state machine that walks them with a NavMeshAgent, carries boxes and tools,
 * picks corn into boxes, loads a truck and uses gym equipment or school desks. Commands arrive as
 * text through receiveAction, which only sets m_State, m_WorkState, m_TargetPosition and
 * ACTION_ENDED and then returns. Each frame Update calls Move and State, and State advances
 * walking, WorkState or a timed activity until it falls into WAIT. WAIT marks the action ended
 * and, after a short delay, SendAddPercept reports the objects gathered by the trigger callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;

public class GartelixNPC : GartelixObject {
	private Transform T;
	/// <summary>
	/// Set by Update when the player is within 3 units and Meet accepts, cleared beyond 5 units or
	/// by EndMeet. The band between 3 and 5 stops the flag from flickering at the edge.
	/// </summary>
	private bool isMeet;
	// Check if player has met the NPC
	[SerializeField] GameObject[] MovePosition;
	/// <summary>
	/// Starts at STARTPOSI and is switched to FARM by the first Move call, so the start-up
	/// transition runs once.
	/// </summary>
	GartelixObject.MOVEPOINT m_MovePoint;
	/// <summary>
	/// Box the NPC is acting on. Commands, BoxCheck and ForwardInfo set it, and BoxDrop clears it,
	/// so it can be non-null without the box being carried.
	/// </summary>
	GartelixContainer useBox;
	GartelixCorn useCorn;
	GartelixTool useTool;
	/// <summary>
	/// Reserved gym equipment or school desk, marked isUsed while held and released in the WAIT
	/// state or by a move-to.
	/// </summary>
	GartelixFurniture m_Furniture;
	/// <summary>
	/// Name of the building trigger the NPC currently stands in, or empty; pay and arrival handling
	/// in State read it.
	/// </summary>
	string TriggerString;
	/// <summary>
	/// Tool GameObject attached under BackToolParent (the right-hand joint) while held.
	/// </summary>
	GameObject BackTool;
	GameObject BackToolParent;

	bool isRayCast;
	Animator npcAnimator;

	/// <summary>
	/// Final destination saved by OutDoorMove while the NPC first has to leave a building;
	/// OutSideMove restores it as the target.
	/// </summary>
	Vector3 PreTaget;
	/// <summary>
	/// True while walking to a building's interior exit spot; on arrival State calls OutSideMove to
	/// teleport outside.
	/// </summary>
	bool isOut;
	/// <summary>
	/// Makes the death sequence in Update start only once.
	/// </summary>
	bool isOver;
	bool isPickNPutAction;
	/// <summary>
	/// True from the start of CORN.GET until CORN.HAVE; while set, the WAIT state returns early and
	/// does not end the action.
	/// </summary>
	bool isPickingCorn;
	/// <summary>
	/// Collider of the last tool or box picked up. It is disabled while carried and re-enabled by
	/// the drop and put methods.
	/// </summary>
	BoxCollider boxCollider;

	static Dictionary<string,int> ma;
	static Dictionary<string,int> mc;

	/// <summary>
	/// Objects currently inside this NPC's trigger, excluding doors and furniture and any box being
	/// carried; sent by SendAddPercept.
	/// </summary>
	List<GartelixObject> action_vp_targets = new List<GartelixObject>();
	/// <summary>
	/// Created once with fixed keys in Awake; GetVP overwrites the values and returns this same
	/// instance every time.
	/// </summary>
	SimpleJSON.JSONNode vpNode = new SimpleJSON.JSONClass();
	/// <summary>
	/// Cleared by the first receiveAction; until then SendAddPercept sends nothing.
	/// </summary>
	bool isFirstSendPercept = true;

	public override void Awake()
	{
		base.Awake();
		T = transform;

		object_name = gameObject.name;
		object_type = "npc";
		lblAiObjName.text = object_name;
		npcAnimator = T.GetComponent<Animator>();

		// The INFO NPC with this particular name starts seated and turned to a fixed angle, and
		// EndMeet restores the same pose.
		if( NpcType == NPCTYPE.INFO && object_name == "Aime" )
		{
			T.transform.localRotation = Quaternion.AngleAxis(148f, Vector3.up);
			npcAnimator.SetInteger("Sit",1);
		}

		if( NpcType == NPCTYPE.WORKER )
		{
			m_Area = AREA.FARM;
			// Ensures the worker is active so its Update and state machine run.
			if( !gameObject.activeSelf )
			{
				gameObject.SetActive(true);
			}
			isOver = false;
			isRayCast = false;
			isOut = false;
			TriggerString = string.Empty;

			m_MovePoint = MOVEPOINT.STARTPOSI;
			// With a save present, position comes from the PlayerPrefs keys
			// name+"initx/inity/initz"; a missing key reads as 0, which places the NPC at the
			// origin.
			if( PlayerPrefs.GetInt("saveExist") != 1 )
			{
				m_TargetPosition = MovePosition[(int)m_MovePoint].transform.localPosition;
				T.transform.localPosition = MovePosition[(int)m_MovePoint].transform.localPosition;
			}
			else
			{
				m_TargetPosition = new Vector3(PlayerPrefs.GetFloat(gameObject.name+"initx"), PlayerPrefs.GetFloat(gameObject.name+"inity"), PlayerPrefs.GetFloat(gameObject.name+"initz"));
				T.localPosition = new Vector3(PlayerPrefs.GetFloat(gameObject.name+"initx"), PlayerPrefs.GetFloat(gameObject.name+"inity"), PlayerPrefs.GetFloat(gameObject.name+"initz"));
			}

			// The NPC hierarchy must contain a child with this name, because tools are parented to
			// it when picked up.
			BackToolParent = DefineClass.FindChildOfName(T, "Hand_Right_jnt").gameObject;
			m_NavMeshAgent = T.GetComponent<NavMeshAgent>();
			m_NavMeshAgent.enabled = true;
		}

		// Keys are added once here so GetVP can assign values by key without building a new node
		// on every call.
		vpNode.Add("object-type", string.Empty);
		vpNode.Add("object-name", string.Empty);
		vpNode.Add("position", string.Empty);
		vpNode.Add("orientation", string.Empty);
		vpNode.Add("carryable", string.Empty);
		vpNode.Add("health", string.Empty);
		vpNode.Add("iq", string.Empty);
		vpNode.Add("sq", string.Empty);
		vpNode.Add("uq", string.Empty);
		vpNode.Add("money", string.Empty);
		vpNode.Add("hunger", string.Empty);
		vpNode.Add("strength", string.Empty);
		vpNode.Add("tired", string.Empty);
		vpNode.Add("carries", string.Empty);
	}

	void Update()
	{
		// Player proximity is checked only while gameScene allows NPC picking.
		if(gameScene.isNpcPick)
		{
			// check player meeting NPC or not
			Transform player = gameScene.player.transform;
			// Height is ignored. An NPC at (0,5,0) and a player at (3,0,4) are 5 apart, which
			// neither meets (≤3) nor leaves (>5).
			float dis = Vector3.Distance(new Vector3(T.position.x, 0f, T.position.z), new Vector3(player.position.x, 0f, player.position.z));
			if (dis <= 3.0f) 
			{
				if (!isMeet) {
					// Meet may refuse, in which case isMeet stays false and the check repeats next
					// frame.
					if (gameScene.player.Meet(this)) {
						if( NpcType == NPCTYPE.INFO && object_name == "Aime" )
						{
							npcAnimator.SetInteger("Sit",0);
						}
						T.transform.LookAt( player );
						isMeet = true;
						ChangeOutlineShader(false);
					}
				}
			}
			else if (dis > 5.0f) 
			{
				if (isMeet) {
					isMeet = false;
					ChangeOutlineShader(true);
				}
			}
		}
		if( NpcType == NPCTYPE.WORKER )
		{
			// Only an exact HEALTH of 0 stops the state machine and starts death; Die runs 5
			// seconds later so the Death_b animation can play.
			if( HEALTH != 0.0f )
			{
				Move();
				State();
			}
			else
			{
				if( !isOver )
				{
					isOver = true;
					npcAnimator.SetBool("Death_b", true);
					m_NavMeshAgent.enabled = false;
					Invoke("Die", 5f);
				}
			}

			// NPC Input test
			if( Input.GetKeyDown(KeyCode.Q))
			{
				if( object_name == "John" )
				{
					receiveAction( "move-to -191.59 -93.56" );
				}
				if( object_name == "Gordon" )
				{
					receiveAction( "move-to -183.2 -93.6" );
				}
				if( object_name == "Irene" )
				{
					receiveAction( "move-to -175.4 -93.63" );
				}
				if( object_name == "Daniel" )
				{
					receiveAction( "move-to -187.59 -93.63" );
				}
				if( object_name == "Jasper" )
				{
					receiveAction( "move-to -179.13 -93.63" );
				}
				if( object_name == "Wilfred" )
				{
					receiveAction( "move-to -201.4 -97.025" );
				}
			}
			if( Input.GetKeyDown(KeyCode.W))
			{
				if( object_name == "John" )
				{
					receiveAction( "pick-up-box Box2" );
				}
				if( object_name == "Gordon" )
				{
					receiveAction( "pick-up-box Box3" );
				}
				if( object_name == "Irene" )
				{
					receiveAction( "pick-up-box Box4" );
				}
				if( object_name == "Daniel" )
				{
					receiveAction( "pick-up-box Box5" );
				}
				if( object_name == "Jasper" )
				{
					receiveAction( "pick-up-box Box6" );
				}
				if( object_name == "Wilfred" )
				{
					receiveAction( "pick-up-box Box1" );
				}
			}
			if( Input.GetKeyDown(KeyCode.E))
			{
				if( object_name == "John" )
				{
					receiveAction( "move-to -193 -105.58" );
				}
				if( object_name == "Gordon" )
				{
					receiveAction( "move-to -181.41 -102.05" );
				}
				if( object_name == "Irene" )
				{
					receiveAction( "move-to -171.66 -101.8" );
				}
				if( object_name == "Daniel" )
				{
					receiveAction( "move-to -164.12 -101.8" );
				}
				if( object_name == "Jasper" )
				{
					receiveAction( "move-to -193 -110.87" );
				}
				if( object_name == "Wilfred" )
				{
					receiveAction( "move-to -193 -117.62" );
				}
			}
			if( Input.GetKeyDown(KeyCode.R))
			{
				receiveAction( "drop-box" );
			}
			if( Input.GetKeyDown(KeyCode.T))
			{
				if( object_name == "John" )
				{
					receiveAction( "open Box2" );
				}
				if( object_name == "Gordon" )
				{
					receiveAction( "open Box3" );
				}
				if( object_name == "Irene" )
				{
					receiveAction( "open Box4" );
				}
				if( object_name == "Daniel" )
				{
					receiveAction( "open Box5" );
				}
				if( object_name == "Jasper" )
				{
					receiveAction( "open Box6" );
				}
				if( object_name == "Wilfred" )
				{
					receiveAction( "open Box1" );
				}
			}
			if( Input.GetKeyDown(KeyCode.Y))
			{
				if( object_name == "John" )
				{
					receiveAction( "pick-up-tool Tool2" );
				}
				if( object_name == "Gordon" )
				{
					receiveAction( "pick-up-tool Tool3" );
				}
				if( object_name == "Irene" )
				{
					receiveAction( "pick-up-tool Tool4" );
				}
				if( object_name == "Daniel" )
				{
					receiveAction( "pick-up-tool Tool5" );
				}
				if( object_name == "Jasper" )
				{
					receiveAction( "pick-up-tool Tool6" );
				}
				if( object_name == "Wilfred" )
				{
					receiveAction( "pick-up-tool Tool1" );
				}
			}
			if( Input.GetKeyDown(KeyCode.U))
			{
				if( object_name == "John" )
				{
					receiveAction( "close Box2" );
				}
				if( object_name == "Gordon" )
				{
					receiveAction( "close Box3" );
				}
				if( object_name == "Irene" )
				{
					receiveAction( "close Box4" );
				}
				if( object_name == "Daniel" )
				{
					receiveAction( "close Box5" );
				}
				if( object_name == "Jasper" )
				{
					receiveAction( "close Box6" );
				}
				if( object_name == "Wilfred" )
				{
					receiveAction( "close Box1" );
				}
			}
			if( Input.GetKeyDown(KeyCode.I))
			{
				if( object_name == "John" )
				{
					receiveAction( "pick-corn Box2" );
				}
				if( object_name == "Gordon" )
				{
					receiveAction( "pick-corn Box3" );
				}
				if( object_name == "Irene" )
				{
					receiveAction( "pick-corn Box4" );
				}
				if( object_name == "Daniel" )
				{
					receiveAction( "pick-corn Box5" );
				}
				if( object_name == "Jasper" )
				{
					receiveAction( "pick-corn Box6" );
				}
				if( object_name == "Wilfred" )
				{
					receiveAction( "pick-corn Box1" );
				}
			}
			if( Input.GetKeyDown(KeyCode.L))
			{
				if( object_name == "John" )
				{
					receiveAction( "put-tool Box2" );
				}
				if( object_name == "Gordon" )
				{
					receiveAction( "put-tool Box3" );
				}
				if( object_name == "Irene" )
				{
					receiveAction( "put-tool Box4" );
				}
				if( object_name == "Daniel" )
				{
					receiveAction( "put-tool Box5" );
				}
				if( object_name == "Jasper" )
				{
					receiveAction( "put-tool Box6" );
				}
				if( object_name == "Wilfred" )
				{
					receiveAction( "put-tool Box1" );
				}
			}
			if( Input.GetKeyDown(KeyCode.O))
			{
				if( object_name == "John" || object_name == "Gordon" || object_name == "Irene" || object_name == "Daniel" || object_name == "Jasper" || object_name == "Wilfred" )
				{
					receiveAction( "move-to -199.9718 -87.57" );
				}
			}
			if( Input.GetKeyDown(KeyCode.P))
			{
				receiveAction( "eat" );
			}
			if( Input.GetKeyDown(KeyCode.A))
			{
				receiveAction( "take-rest" );
			}
			if( Input.GetKeyDown(KeyCode.S))
			{
				receiveAction( "move-to 96.73 82.46" );
			}
			if( Input.GetKeyDown(KeyCode.D))
			{
				receiveAction( "pay" );
			}
			if( Input.GetKeyDown(KeyCode.F))
			{
				receiveAction( "work-out" );
			}
			if( Input.GetKeyDown(KeyCode.X))
			{
				receiveAction( "move-to -117.962 -31.81" );
			}
			if( Input.GetKeyDown(KeyCode.Z))
			{
				receiveAction( "move-to -157.91 -57.15" );
			}
			if( Input.GetKeyDown(KeyCode.M))
			{
				receiveAction( "drop-tool" );
			}
			if( Input.GetKeyDown(KeyCode.F1))
			{
				receiveAction( "move-to -191.59 -93.56" );
			}
			if( Input.GetKeyDown(KeyCode.F2))
			{
				receiveAction( "pick-up-tool Tool2" );
			}
			if( Input.GetKeyDown(KeyCode.F3))
			{
				receiveAction( "move-to -177.86 -102.2" );
			}
			if( Input.GetKeyDown(KeyCode.F4))
			{
				receiveAction( "drop-tool" );
			}
			if( Input.GetKeyDown(KeyCode.F5))
			{
				receiveAction( "move-to -191.59 -93.56" );
			}
			if( Input.GetKeyDown(KeyCode.F6))
			{
				receiveAction( "pick-up-box Box2" );
			}
			if( Input.GetKeyDown(KeyCode.F7))
			{
				receiveAction( "move-to -177.86 -102.2" );
			}
		}
	}

	void Die()
	{
		// Stops pending _receiveAction and _PutTool coroutines before the object is disabled.
		StopAllCoroutines();
		gameObject.SetActive(false);
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Only these four building trigger names are recorded; OnTriggerExit clears TriggerString
		// when leaving any of them.
		if( other.name == "Gym" || other.name == "VisitorCenter" || other.name == "School" || other.name == "NpcHouse" )
		{
			TriggerString = other.name;
		}

		if( NpcType == NPCTYPE.WORKER )
		{
			// On leaving the farm the NPC puts down whatever it holds. DropTool and BoxDrop each
			// check their own state, so calling both is harmless when only one item is held.
			if( other.tag == "OutFarm" )
			{
				if( isPick || useTool != null )
				{
					DropTool();
					BoxDrop();
				}
				if( m_Area == AREA.FARM )
				{
					m_Area = AREA.TOWN;
				}
			}
			
			if( other.tag == "InFarm" )
			{
				if( m_Area != AREA.FARM )
				{
					m_Area = AREA.FARM;
				}
			}
		}
		
		// The corn component may sit on the trigger collider itself or on its parent.
		if( other.tag == "CornPosi" )
		{
			useCorn = other.GetComponent<GartelixCorn>();
			if( useCorn == null )
			{
				useCorn = other.transform.parent.GetComponent<GartelixCorn>();
			}
		}

		GartelixObject ao = other.GetComponent<GartelixObject>();

		if (ao != null) {
			// doors and furniture are not tracked
			if ( (typeof(GartelixDoor) == (ao.GetType())) || (typeof(GartelixFurniture) == (ao.GetType())) ) {
			} else {
				// An object with several colliders can enter more than once, so the Contains check
				// keeps the list free of duplicates.
				if( !action_vp_targets.Contains( ao ) )
				{
					action_vp_targets.Add( ao );
				}
			}
			
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if( other.name == "Gym" || other.name == "VisitorCenter" || other.name == "School" || other.name == "NpcHouse" )
		{
			TriggerString = string.Empty;
		}
		

		GartelixObject ao = other.GetComponent<GartelixObject>();
		
		if (ao != null) {
			
			// A single exit removes the object even if another of its colliders is still inside.
			if( action_vp_targets.Contains( ao ) )
			{
				action_vp_targets.Remove( ao );
			}
			
		}
	}

	public void EndMeet(){
		// Player has ended the conversation, set isMeet back to false, highlight off
		isMeet = false;
		ChangeOutlineShader(true);
		if( NpcType == NPCTYPE.INFO && object_name == "Aime" )
		{
			T.transform.localRotation = Quaternion.AngleAxis(148f, Vector3.up);
			npcAnimator.SetInteger("Sit",1);
		}
	}

	/// <summary>
	/// Teleports the NPC into a building interior. The NavMeshAgent is disabled around the direct
	/// position write so it does not pull the NPC back. Gym and School cost 10 money; with MONEY 25
	/// the NPC pays 10, keeps 15 and is placed at (200,0,174). With less than 10 nothing moves, but
	/// the agent is still re-enabled.
	/// </summary>
	void InsideMove( string name )
	{
		if( name == "Gym" || name == "VisitorCenter" || name == "School" || name == "NpcHouse" )
		{
			m_NavMeshAgent.enabled = false;
			
			switch( name )
			{
			case "Gym":
				if( MONEY >= 10f )
				{
					AddMONEY(-10f);
					m_Area = AREA.TRAING;
					m_TargetPosition = new Vector3(200f, 0f, 174f);
					T.localPosition = new Vector3(200f, 0f, 174f);
				}
				m_NavMeshAgent.enabled = true;
				break;
			case "VisitorCenter":
				m_Area = AREA.CENTER;
				m_TargetPosition = new Vector3(100f, 0f, 174f);
				T.localPosition = new Vector3(100f, 0f, 174f);
				m_NavMeshAgent.enabled = true;
				break;
			case "School":
				if( MONEY >= 10f )
				{
					AddMONEY(-10f);
					m_Area = AREA.SCHOOL;
					m_TargetPosition = new Vector3(300f, 0f, 174f);
					T.localPosition = new Vector3(300f, 0f, 174f);
				}
				m_NavMeshAgent.enabled = true;
				break;
			case "NpcHouse":
				m_Area = AREA.HOME;
				m_TargetPosition = new Vector3(-20f, 0f, 100f);
				T.localPosition = new Vector3(-20f, 0f, 100f);
				m_NavMeshAgent.enabled = true;
				break;
			}
		}
	}
	
	/// <summary>
	/// Reverses InsideMove by placing the NPC at the building's outdoor spot, the MovePosition entry
	/// of the building's MOVEPOINT. After that the stored PreTaget becomes the walking goal again.
	/// </summary>
	void OutSideMove(AREA name)
	{
		if( name == AREA.TRAING || name == AREA.CENTER || name == AREA.SCHOOL || name == AREA.HOME )
		{
			// The agent is off during the teleport for the same reason as in InsideMove.
			m_NavMeshAgent.enabled = false;
			
			switch( name )
			{
			case AREA.TRAING:
				m_Area = AREA.TOWN;
				m_TargetPosition = MovePosition[(int)MOVEPOINT.TRAING].transform.localPosition;
				T.transform.localPosition = MovePosition[(int)MOVEPOINT.TRAING].transform.localPosition;
				break;
			case AREA.CENTER:
				m_Area = AREA.TOWN;
				m_TargetPosition = MovePosition[(int)MOVEPOINT.CENTER].transform.localPosition;
				T.transform.localPosition = MovePosition[(int)MOVEPOINT.CENTER].transform.localPosition;
				break;
			case AREA.SCHOOL:
				m_Area = AREA.TOWN;
				m_TargetPosition = MovePosition[(int)MOVEPOINT.SCHOOL].transform.localPosition;
				T.transform.localPosition = MovePosition[(int)MOVEPOINT.SCHOOL].transform.localPosition;
				break;
			case AREA.HOME:
				m_Area = AREA.TOWN;
				m_TargetPosition = MovePosition[(int)MOVEPOINT.HOME].transform.localPosition;
				T.transform.localPosition = MovePosition[(int)MOVEPOINT.HOME].transform.localPosition;
				break;
			}

			m_NavMeshAgent.enabled = true;
			isOut = false;
			m_TargetPosition = PreTaget;
		}
	}

	/// <summary>
	/// Returns true for the first overlapping collider with the tag and turns the NPC toward it at
	/// its own height; false if none match.
	/// </summary>
	bool AroundCheck( Transform t, float radius, string tag )
	{
		Collider[] hitColliders = Physics.OverlapSphere(t.transform.localPosition, radius);
		
		for(int i =0; i< hitColliders.Length; i++)
		{
			if(hitColliders[i].tag == tag)
			{
				T.LookAt(new Vector3(hitColliders[i].transform.localPosition.x, T.transform.localPosition.y, hitColliders[i].transform.localPosition.z));
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Walks the overlapping colliders and stops at the first "Box" that no one holds and that is
	/// unused or used by this NPC. useBox is reassigned for every Box collider seen, so on failure
	/// it points at the last one examined, or keeps its old value if none was found.
	/// </summary>
	bool BoxCheck( Transform t, float radius )
	{
		AroundBox = false;
		Collider[] hitColliders = Physics.OverlapSphere(t.transform.localPosition, radius);
		
		for(int i =0; i< hitColliders.Length; i++)
		{
			if(hitColliders[i].tag == "Box")
			{
				useBox = hitColliders[i].GetComponent<GartelixContainer>();
				if( useBox.held_by == string.Empty && useBox.used_by == string.Empty )
				{
					AroundBox = true;
					break;
				}
				else if( useBox.held_by == string.Empty && useBox.used_by == gameObject.name )
				{
					AroundBox = true;
					break;
				}
			}
		}
		return AroundBox;
	}

	/// <summary>
	/// Picks the box with the smallest horizontal distance, starting from 10, so only boxes closer
	/// than 10 count. With boxes at 3 and 7 the label names the one at 3; with none it shows an
	/// empty name.
	/// </summary>
	void GetNearestBox( Transform t, float radius )
	{
		double dis = 10;
		string name = string.Empty;
		Collider[] hitColliders = Physics.OverlapSphere(t.transform.localPosition, radius);
		
		for(int i =0; i< hitColliders.Length; i++)
		{
			if(hitColliders[i].tag == "Box")
			{
				double dis_ = System.Math.Sqrt( (t.position.x-hitColliders[i].gameObject.transform.position.x)*(t.position.x-hitColliders[i].gameObject.transform.position.x) + (t.position.z-hitColliders[i].gameObject.transform.position.z)*(t.position.z-hitColliders[i].gameObject.transform.position.z));
				if( dis > dis_ )
				{
					dis = dis_;
					name = hitColliders[i].gameObject.name;
				}
			}
		}
		ShowStatusLabel("The nearestBox is... "+name);
	}

	/// <summary>
	/// From HOME the NPC teleports out at once, and OutSideMove restores PreTaget. From CENTER,
	/// TRAING or SCHOOL it first walks to the interior spot InsideMove used, with isOut set, and
	/// State's arrival branch teleports it outside. In TOWN or FARM it walks straight to the
	/// target.
	/// </summary>
	void OutDoorMove(Vector3 target)
	{
		PreTaget = target;
		if( m_Area == AREA.HOME )
		{
			isOut = true;
			OutSideMove(m_Area);
		}
		else if( m_Area != AREA.TOWN && m_Area != AREA.FARM && m_Area != AREA.HOME )
		{
			isOut = true;
			if( m_Area == AREA.CENTER )
			{
				m_TargetPosition = new Vector3(100f, 0f, 174f);
			}
			else if( m_Area == AREA.TRAING )
			{
				m_TargetPosition = new Vector3(200f, 0f, 174f);
			}
			else if( m_Area == AREA.SCHOOL )
			{
				m_TargetPosition = new Vector3(300f, 0f, 174f);
			}
		}
		else
		{
			m_TargetPosition = target;
		}
		m_State = STATE.MOVE;
	}

	/// <summary>
	/// Faces the target, then casts a 5-unit ray forward from 1 unit above the feet. Every hit is
	/// processed in order, so a later hit can override the work state set by an earlier one. Free
	/// hands and a box switch to GOBOX, carrying and a truck switch to GOTRUCK, a tool and corn
	/// switch to GOCORN, and a Tool hit stops the NPC where it stands.
	/// </summary>
	void ForwardInfo(Vector3 Position)
	{
		T.LookAt(new Vector3(Position.x, T.transform.localPosition.y, Position.z));
		RaycastHit[] hit =  Physics.RaycastAll(new Vector3(T.transform.position.x, T.transform.position.y+1f, T.transform.position.z), T.transform.localRotation * Vector3.forward, 5f); 
		// Visual aid in the editor only; it is drawn 10 units long, while the cast itself is 5
		// units.
		Debug.DrawRay(new Vector3(T.transform.position.x, T.transform.position.y+1f, T.transform.position.z), T.transform.localRotation * Vector3.forward * 10, Color.yellow, 5f);

		if( hit.Length > 0 )
		{
			for(int i=0 ; i< hit.Length ; i++ )
			{
				if(hit[i].collider.tag == "Box" && !isPick )
				{
					useBox = hit[i].collider.GetComponent<GartelixContainer>();
					m_WorkState = CORN.GOBOX;
					m_State = STATE.WORK;
				}
				else if(hit[i].collider.tag == "Truck" && isPick )
				{
					m_WorkState = CORN.GOTRUCK;
					m_State = STATE.WORK;
				}
				else if(hit[i].collider.tag == "Corn" && useTool != null && !isPick )
				{
					useCorn = hit[i].collider.GetComponent<GartelixCorn>();
					m_WorkState = CORN.GOCORN;
					m_State = STATE.WORK;
				}
				else if(hit[i].collider.tag == "Tool" )
				{
					m_TargetPosition = new Vector3(T.transform.localPosition.x, 0f, T.transform.localPosition.z);
					T.LookAt(new Vector3(Position.x, hit[i].collider.transform.localPosition.y, Position.z));
				}
			}
		}
	}

	void Move()
	{
		// Tiredness slows the agent by TIRED/20. TIRED 40 gives a speed of 10 - 2 = 8.
		m_NavMeshAgent.speed = 10f-(TIRED/2)/10f;
		switch( m_MovePoint )
		{
		case MOVEPOINT.STARTPOSI:
			// A pending study or exercise walk keeps its state; otherwise the first frame enters
			// MOVE.
			if( m_State != STATE.GOSTUDY && m_State != STATE.GOEXERCISE )
			{
				m_State = STATE.MOVE;
			}
			m_MovePoint = MOVEPOINT.FARM;
			break;
		}
	}

	void State()
	{
		AnimatorCheck( T, ref npcAnimator );
		
		switch( m_State )
		{
		case STATE.SLEEP:
			// Sleep ends only when the timer reports morning.
			if( gameScene.lightTime.simpleTimer.Morning() )
			{
				m_State = STATE.WAIT;
			}
			break;
		case STATE.EXERCISE:
		case STATE.STUDY:
		case STATE.EAT:
		case STATE.REST:
			// Timed activities end when the timer reaches the hour and minute stored when they
			// started.
			if( gameScene.lightTime.simpleTimer.HourCount(hour, min) )
			{
				m_State = STATE.WAIT;
			}
			break;
		case STATE.WAIT:
			// Holding here keeps the NPC in WAIT without marking the action ended while a corn
			// pick is still in progress.
			if( isPickingCorn )
			{
				return;
			}
			npcAnimator.SetInteger("Eat",0);
			npcAnimator.SetInteger("Pick",0);
			npcAnimator.SetInteger("Traing",0);
			npcAnimator.SetInteger("Sit",0);
			npcAnimator.SetInteger("Sleep",0);
			npcAnimator.SetInteger("Animation_int",0);
			// Stops the NPC where it is, resets every activity animation and frees any reserved
			// furniture. It then marks the action ended and schedules the percept, and IDLE holds
			// until the next accepted command.
			m_TargetPosition = new Vector3(T.transform.localPosition.x, 0f, T.transform.localPosition.z);
			if( m_NavMeshAgent.enabled )
			{
				m_NavMeshAgent.SetDestination(m_TargetPosition);
			}
			if( m_Furniture != null )
			{
				m_Furniture.isUsed = false;
			}
			ACTION_ENDED = true;
			StartCoroutine( _receiveAction() );
			m_State = STATE.IDLE;
			break;
		case STATE.WORK:
			WorkState();
			break;
		case STATE.MOVE:
			npcAnimator.SetInteger("Eat",0);
			npcAnimator.SetInteger("Pick",0);
			npcAnimator.SetInteger("Traing",0);
			npcAnimator.SetInteger("Sit",0);
			npcAnimator.SetInteger("Sleep",0);
			npcAnimator.SetInteger("Animation_int",0);
			break;
		case STATE.IDLE:
			break;
		}

		// Walking states compare horizontal distance to the target. At 0.1 units or less the NPC
		// has arrived; up to 1 unit a MOVE ends once the animator reaches Movement.Idle; up to 2.5
		// units ForwardInfo runs every frame and may switch to WORK; beyond that the walk
		// animation plays.
		if( m_State == STATE.MOVE || m_State == STATE.GOSTUDY || m_State == STATE.GOEXERCISE )
		{
			float dis = Vector3.Distance(new Vector3(T.localPosition.x, 0f, T.localPosition.z), new Vector3(m_TargetPosition.x, 0f, m_TargetPosition.z));
			if (dis <= 0.1f) {
				m_TargetPosition = new Vector3(T.transform.localPosition.x, 0f, T.transform.localPosition.z);
				npcAnimator.SetFloat("Speed_f",0f);
				if( m_State == STATE.GOSTUDY )
				{
					AddIQ(1f);
					// The activity lasts one timer hour from arrival, ending at the same minute of
					// the next hour.
					hour = gameScene.lightTime.simpleTimer.Hour + 1;
					min = gameScene.lightTime.simpleTimer.Mins;
					npcAnimator.SetInteger("Sit",1);
					T.transform.localRotation = Quaternion.AngleAxis(0f, Vector3.up);
					m_State = STATE.STUDY;
				}
				else if( m_State == STATE.GOEXERCISE )
				{
					AddSTRENGTH(1f);
					if( m_Furniture != null )
					{
						npcAnimator.SetInteger("Traing", m_Furniture.type);
					}
					// The facing angle depends on the equipment type, and an unlisted type keeps
					// the current rotation.
					if( m_Furniture.type == 2 )
					{
						T.transform.localRotation = Quaternion.AngleAxis(-60f, Vector3.up);
					}
					else if( m_Furniture.type == 4 || m_Furniture.type == 3 )
					{
						T.transform.localRotation = Quaternion.AngleAxis(0f, Vector3.up);
					}
					else if( m_Furniture.type == 5 || m_Furniture.type == 1 )
					{
						T.transform.localRotation = Quaternion.AngleAxis(90f, Vector3.up);
					}
					hour = gameScene.lightTime.simpleTimer.Hour + 1;
					min = gameScene.lightTime.simpleTimer.Mins;
					m_State = STATE.EXERCISE;
				}
				else if( isOut )
				{
					OutSideMove( m_Area );
				}
				else if( m_Area != AREA.HOME && TriggerString == "NpcHouse" )
				{
					InsideMove( TriggerString );
				}
				else
				{
					m_State = STATE.WAIT;
				}
			}
			else if (dis <= 1f) 
			{
				if( m_State == STATE.MOVE )
				{
					if( npcAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Movement.Idle") )
					{
						m_State = STATE.WAIT;
					}
				}
			}
			else if(dis <= 2.5f)
			{
				ForwardInfo( m_TargetPosition );
			}
			else 
			{
				npcAnimator.SetFloat("Speed_f",0.6f);
			}
			
			if( m_NavMeshAgent.enabled )
			{
				m_NavMeshAgent.SetDestination(m_TargetPosition);
			}
		}
	}
	
	/// <summary>
	/// Runs one step of the corn/box/truck sub-state machine each frame while m_State is WORK.
	/// Every path ends in CORN.WAIT, which hands control back to State through STATE.WAIT. The
	/// NavMeshAgent destination is refreshed after each step.
	/// </summary>
	void WorkState()
	{
		float dis = 0f;
		switch( m_WorkState )
		{
		case CORN.GOCORN:
			if( useCorn != null )
			{
				m_TargetPosition = new Vector3(T.transform.localPosition.x, 0f, T.transform.localPosition.z);
				npcAnimator.SetFloat("Speed_f",0f);
				// isCornAuto is set only by a pick-corn command, so corn reached by walking past
				// it ends the work without picking.
				if( isCornAuto )
				{
					// BoxCheck may replace the box named in the command with any usable box within
					// 2 units.
					if( !BoxCheck( T.transform, 2f ) )
					{
						ShowStatusLabel("I can't find a box");
						m_WorkState = CORN.WAIT;
					}
					else if( useTool == null )
					{
						ShowStatusLabel("I don't have a tool");
						m_WorkState = CORN.WAIT;
					}
					else
					{
						if( useBox != null )
						{
							// A box holding 10 or more corn is treated as full.
							if( useBox.corn >= 10 )
							{
								m_WorkState = CORN.WAIT;
							}
							else if( useTool != null )
							{
								isPickingCorn = true;
								hour = gameScene.lightTime.simpleTimer.Hour + 1;
								min = gameScene.lightTime.simpleTimer.Mins;
								m_WorkState = CORN.GET;
								// Marks the box as used by this NPC so other NPCs' BoxCheck and
								// BoxPick skip it until CORN.WAIT clears the mark.
								useBox.used_by = gameObject.name;
							}
							else
							{
								m_WorkState = CORN.WAIT;
							}
						}
						else
						{
							m_WorkState = CORN.WAIT;
						}
					}
				}
				else
				{
					m_WorkState = CORN.WAIT;
				}
			}
			else
			{
				m_WorkState = CORN.WAIT;
			}
			break;
		case CORN.GOBOX:
			m_TargetPosition = new Vector3(useBox.transform.localPosition.x, 0f, useBox.transform.localPosition.z);
			dis = Vector3.Distance(new Vector3(T.localPosition.x, 0f, T.localPosition.z), new Vector3(m_TargetPosition.x, 0f, m_TargetPosition.z));
			// Also ends at once if the NPC is already carrying a box.
			if (dis <= 2f || isPick) {
				m_WorkState = CORN.WAIT;
				npcAnimator.SetFloat("Speed_f",0f);
			}
			else
			{
				npcAnimator.SetFloat("Speed_f",0.6f);
			}
			break;
		case CORN.GOTRUCK:
			// The truck's target is its parent's position, flattened to the ground.
			Vector3 vec = gameScene.truck.transform.parent.transform.localPosition;
			m_TargetPosition = new Vector3(vec.x, 0f, vec.z);
			dis = Vector3.Distance(new Vector3(T.localPosition.x, 0f, T.localPosition.z), new Vector3(m_TargetPosition.x, 0f, m_TargetPosition.z));
			if (dis <= 2f) {
				// Only a carried box is emptied into the truck, and InitCorn resets the box's
				// count.
				if( isPick && gameScene.truck != null && useBox != null )
				{
					gameScene.truck.AddCorn(this, useBox.corn);
					useBox.InitCorn();

				}
				m_WorkState = CORN.WAIT;
				npcAnimator.SetFloat("Speed_f",0f);
			}
			else
			{
				npcAnimator.SetFloat("Speed_f",0.6f);
			}
			break;
		case CORN.GET:
			// The float Range is cast to int, giving 1 or 2 in practice, so one of two pick
			// animations plays.
			float ranInt = UnityEngine.Random.Range(1f, 3f);
			npcAnimator.SetInteger("Pick",(int)ranInt);
			if( useCorn.Type == 1 )
			{
				T.transform.localRotation = Quaternion.AngleAxis(-180f, Vector3.up);
			}
			else if( useCorn.Type == 2 )
			{
				T.transform.localRotation = Quaternion.AngleAxis(90f, Vector3.up);
			}
			else if( useCorn.Type == 3 )
			{
				T.transform.localRotation = Quaternion.AngleAxis(145f, Vector3.up);
			}
			// Picking continues until the hour stored in GOCORN has passed.
			if( useBox != null && gameScene.lightTime.simpleTimer.HourCount(hour, min) )
			{
				m_WorkState = CORN.HAVE;
			}
			break;
		case CORN.HAVE:
			// Yield is 1 plus the combined excess of HEALTH and IQ over 100, divided by 100.
			// HEALTH 100 and IQ 150 gives 1.5; HEALTH 80 and IQ 120 gives 1.
			float corn = 1f+((HEALTH-100+IQ-100)/100);
			if( useBox != null )
			{
				useBox.AddCorn(corn);
			}
			m_WorkState = CORN.WAIT;
			isPickingCorn = false;
			ACTION_ENDED = true;
			break;
		case CORN.WAIT:
			if( useBox != null )
			{
				// Releases the used_by mark so other NPCs can use the box again.
				useBox.used_by = string.Empty;
			}
			npcAnimator.SetInteger("Pick",0);
			npcAnimator.SetInteger("Animation_int",0);
			m_TargetPosition = new Vector3(T.transform.localPosition.x, 0f, T.transform.localPosition.z);
			m_State = STATE.WAIT;
			break;
		default:
			m_WorkState = CORN.WAIT;
			break;
		}

		if( m_NavMeshAgent.enabled )
		{
			m_NavMeshAgent.SetDestination(m_TargetPosition);
		}
	}

	/// <summary>
	/// The other NPC's name and the fixed value 2 are passed to plugin_Agent.
	/// </summary>
	public override void requestFirstSentence(GartelixObject aiObject)
	{
		plugin_Agent.RequestFirstSentence(object_name, aiObject.object_name, 2);
	}
	
	/// <summary>
	/// The conv argument is ignored, and a fixed "yes" is sent instead.
	/// </summary>
	public override void talkToNPC(GartelixObject aiObject, string conv = "")
	{
		plugin_Agent.TalkToNPC(object_name, aiObject.object_name, "yes", 2);
	}
	
	public override SimpleJSON.JSONNode GetVP(){

		// Invariant culture keeps a period as the decimal separator whatever the machine locale.
		string position = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", transform.position.x, transform.position.y, transform.position.z);
		// Orientation is the horizontal x and z of the forward vector.
		string orientation = string.Format(CultureInfo.InvariantCulture, "{0},{1}", transform.forward.x, transform.forward.z);
			
		vpNode ["object-type"].Value = object_type;
		vpNode ["object-name"].Value = object_name;
		vpNode ["position"].Value = position;
		vpNode ["orientation"].Value = orientation;
		vpNode ["carryable"].Value = CARRYABLE ? "true" : "false";
		vpNode ["health"].AsFloat = HEALTH;
		vpNode ["iq"].AsFloat = IQ;
		vpNode ["sq"].AsFloat = SQ;
		vpNode ["uq"].AsFloat = UQ;
		vpNode ["money"].AsFloat = MONEY;
		vpNode ["hunger"].AsFloat = HUNGRY;
		vpNode ["strength"].AsFloat = STRENGTH;
		vpNode ["tired"].AsFloat = TIRED;

		// A held tool takes precedence; otherwise any box in useBox is reported, even one only
		// targeted by a command.
		if (useTool != null) {
			vpNode ["carries"].Value = useTool.object_name;
		} else if( useBox != null ) {
			vpNode["carries"].Value = useBox.object_name;
		} else {
			vpNode ["carries"].Value = string.Empty;
		}
		
		return vpNode;
	}
	
	/// <summary>
	/// Returns a new empty object on every call.
	/// </summary>
	protected override SimpleJSON.JSONNode GetHP(string receiver){

		SimpleJSON.JSONNode jsonNode = new SimpleJSON.JSONClass();
		return jsonNode;
	}
	
	public override void SetUserName(string name)
	{
		
	}
	
	public override void TalkBack(string str)
	{
		
	}
	
	public override void firstSentence(string str)
	{
		
	}
	
	public override void setTextBarSR(string str)
	{
		
	}
	
	/// <summary>
	/// Only the first word selects the action. isFirstSendPercept is cleared even when the command
	/// is then rejected because the previous action has not ended. Commands that read a name use
	/// actStrings[1] without a length check, so a bare "open" throws.
	/// </summary>
	public override void receiveAction( string action )
	{
		isFirstSendPercept = false;
		if( !ACTION_ENDED ) return;
		string[] actStrings = action.Split(' ');
		autoAction = actStrings[0];
		isCornAuto = false;
		// Clears the previous box's used_by mark before any new command, which can interrupt corn
		// picking.
		if( useBox != null ) useBox.used_by = string.Empty;
		switch( actStrings[0] )
		{
		case "move-to":
			ACTION_ENDED = false;
			if( m_Furniture != null )
			{
				m_Furniture.isUsed = false;
				m_Furniture = null;
			}
			// A move-to without exactly two coordinates still leaves ACTION_ENDED false, so no
			// later command is accepted until something else sets it back. float.Parse reads the
			// invariant culture and throws on text that is not a number.
			if( actStrings.Length == 3 )
			{
				Vector3 target = new Vector3( float.Parse(actStrings[1], CultureInfo.InvariantCulture), 0f, float.Parse(actStrings[2], CultureInfo.InvariantCulture)); 
				OutDoorMove(target);
			}
			break;
		case "take-rest":
			// The command is refused only when the NPC carries a box and holds a tool at the same
			// time.
			if( !isPick || useTool == null )
			{
				ACTION_ENDED = false;
				ActionTakeRest();
			}
			break;
		case "eat":
			if( !isPick || useTool == null )
			{
				ACTION_ENDED = false;
				ActionEat();
			}
			break;
		case "sleep":
			if( !isPick || useTool == null )
			{
				ACTION_ENDED = false;
				ActionSleep();
			}
			break;
		case "open":
			// BoxCheck may replace the named box with another usable box nearby, and if it finds
			// none the box stays shut and no percept is scheduled.
			useBox = gameScene.FindBoxOfName(actStrings[1]);
			if( BoxCheck( T.transform, 2f ) )
			{
				BoxOpen();
				// Instant actions leave ACTION_ENDED true and report percepts 0.1 s later instead
				// of going through WAIT.
				StartCoroutine( _receiveAction() );
			}
			break;
		case "close":
			useBox = gameScene.FindBoxOfName(actStrings[1]);
			BoxClose();
			StartCoroutine( _receiveAction() );
			break;
		case "pick-up-box":
			isPickNPutAction = true;
			useBox = gameScene.FindBoxOfName(actStrings[1]);
			BoxPick();
			StartCoroutine( _receiveAction() );
			break;
		case "pick-up-tool":
			// Run first so useBox refers to a usable box within 2 units, which PickUpTool needs
			// when taking a tool out of a box.
			BoxCheck( T.transform, 2f );
			isPickNPutAction = true;
			useTool = gameScene.FindToolOfName(actStrings[1]);
			PickUpTool();
			StartCoroutine( _receiveAction() );
			break;
		case "pick-corn":
			useBox = gameScene.FindBoxOfName(actStrings[1]);
			// Refused while carrying a box; it then walks the GOCORN path of WorkState.
			if( !isPick )
			{
				ACTION_ENDED = false;
				isCornAuto = true;
				m_WorkState = CORN.GOCORN;
				m_State = STATE.WORK;
			}
			break;
		case "drop-tool":
			isPickNPutAction = true;
			DropTool();
			StartCoroutine( _receiveAction() );
			break;
		case "drop-box":
			isPickNPutAction = true;
			BoxDrop();
			StartCoroutine( _receiveAction() );
			break;
		case "put-tool":
			isPickNPutAction = true;
			useBox = gameScene.FindBoxOfName(actStrings[1]);
			PutTool();
			StartCoroutine( _receiveAction() );
			break;
		case "study":
			if( m_Area == AREA.SCHOOL )
			{
				ACTION_ENDED = false;
				ActionStudy();
			}
			break;
		case "pay":
			// Applies in any area except FARM. InsideMove acts only when TriggerString holds one
			// of the four building names, so the NPC must be standing in that building's trigger.
			if( m_Area == AREA.TOWN || m_Area != AREA.FARM )
			{
				InsideMove(TriggerString);
			}
			break;
		case "work-out":
			if( m_Area == AREA.TRAING )
			{
				ACTION_ENDED = false;
				ActionExercise();
			}
			break;
		case "no-op":
			ActionNo_op();
			break;
		default:
			ActionNo_op();
			break;
		}
	}

	/// <summary>
	/// The 0.1 s delay lets the state changes of the command settle before percepts are sent.
	/// </summary>
	IEnumerator _receiveAction()
	{
		yield return new WaitForSeconds(0.1f);
		SendAddPercept();
	}

	public override void receiveLog(string str)
	{
	}

	public void SendAddPercept()
	{
		// Percepts go out only when the action has ended, gameScene has sent its initial percept
		// and a command has already been received.
		if( !ACTION_ENDED ) return;
		if( gameScene.isInitialPerceptSent && !isFirstSendPercept  )
		{
			addPercept( action_vp_targets );
		}
	}

	public void PickUpTool()
	{
		if( useTool != null )
		{
			// A tool lying on the ground is attached directly. One in a box needs that box open,
			// not carried and holding a tool, and the box's own tool is taken and its name copied
			// onto useTool.
			if( useTool.inBoxObject == null )
			{
				GroundPickTool( useTool.gameObject );
				CARRIES = useTool.gameObject.name;
			}
			else  // move tool from box to npc hand
			{
				if( useBox != null && !isPick &&  useBox.myTool != null && useBox.currentState == GartelixContainer.ContainerState.OPEN  )
				{
					GroundPickTool( useBox.myTool.gameObject );
					BackTool.name = useBox.myTool.object_name;
					useTool.object_name = useBox.myTool.object_name;
					useBox.PickUpTool();
				}
			}
		}
	}

	/// <summary>
	/// Attaches the tool only if no one holds it. The tool is placed at a fixed offset, rotation
	/// and scale under the hand joint, and its collider is disabled while carried.
	/// </summary>
	void GroundPickTool( GameObject go )
	{
		if(go.GetComponent<GartelixTool>().held_by == string.Empty) // pickup tool
		{
			BackTool = go;
			BackTool.transform.parent = BackToolParent.transform;
			BackTool.transform.localPosition = new Vector3(0.398f, 0.131f, 0.545f);
			BackTool.transform.localRotation = Quaternion.Euler(1.707553f, -143.87f, 0f); 
			BackTool.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			BackTool.SetActive(true);
			useTool = BackTool.GetComponent<GartelixTool>();
			useTool.PickTool(BackTool.name, object_name);
			boxCollider = useTool.gameObject.GetComponent<BoxCollider>();
			boxCollider.enabled = false;
			CARRIES = useTool.name;
		}
	}

	public void DropTool()
	{
		// The two blocks are independent: the first re-parents the held object under objTool, and
		// the second tells the tool it was dropped and forgets it.
		if( BackTool != null )
		{
			boxCollider.enabled = true;
			if( m_WorkState != CORN.WAIT )
			{
				m_WorkState = CORN.WAIT;
			}
			BackTool.transform.parent = gameScene.objTool.transform;
			BackTool.transform.localPosition = new Vector3(T.transform.localPosition.x, T.transform.localPosition.y, T.transform.localPosition.z);
			BackTool.transform.localRotation = Quaternion.Euler(0f, 0f, 0f); 
			CARRIES = string.Empty;
		}
		if( useTool != null )
		{
			boxCollider.enabled = true;
			useTool.DropTool();
			useTool = null;
		}
	}

	public void PutTool()
	{
		StartCoroutine(_PutTool());
	}
	
	/// <summary>
	/// The box must be open. The tool is handed to the box, and the NPC's references to it are
	/// cleared.
	/// </summary>
	IEnumerator _PutTool()	// Tool put in the Box
	{
		if( useBox != null && useTool != null )
		{
			if( m_WorkState != CORN.WAIT )
			{
				m_WorkState = CORN.WAIT;
			}
			if( useBox.currentState == GartelixContainer.ContainerState.OPEN )
			{
				boxCollider.enabled = true;
				useBox.myTool = BackTool.GetComponent<GartelixTool>();
				useBox.myTool.transform.parent = gameScene.objTool.transform;
				useBox.PutTool(useBox.myTool);
				useBox.myTool.PutTool( useBox );
				BackTool = null;
				useTool = null;
				CARRIES = string.Empty;
				// Waiting zero seconds still defers to the next frame, so the re-parent under the
				// box and the hiding of the tool happen after the box has processed PutTool.
				yield return new WaitForSeconds(0f);
				useBox.myTool.gameObject.transform.SetParent(useBox.gameObject.transform);
				useBox.myTool.gameObject.SetActive(false);
			}
		}
		yield break;
	}
	
	/// <summary>
	/// Does nothing unless a box is carried. Setting transform.parent keeps the world pose, so the
	/// box stays where it was held and re-enables its collider.
	/// </summary>
	public void BoxDrop()
	{
		if( isPick )
		{
			if( useBox != null )
			{
				if( m_WorkState != CORN.WAIT )
				{
					m_WorkState = CORN.WAIT;
				}
				ShowStatusLabel("I dropped the box");
				useBox.ChangeState(GartelixContainer.ContainerState.PUT, object_name);
				isPick = false;
				useBox.transform.parent = gameScene.objPosition.transform;
				useBox = null;
				CARRIES = string.Empty;
			}
			else
			{
				ShowStatusLabel("I don't have a box");
			}
			boxCollider.enabled = true;
		}
	}
	
	/// <summary>
	/// Refused while holding a tool, and the box must be neither held nor marked used. The box is
	/// parented 1.5 units ahead of the NPC and removed from the percept targets while carried.
	/// </summary>
	public void BoxPick()
	{
		if( !isPick )
		{
			if( useTool != null )
			{
				ShowStatusLabel("I can't pick it up now");
			}
			else if( useBox != null && useBox.held_by == string.Empty && useBox.used_by == string.Empty )
			{
				if( m_WorkState != CORN.WAIT )
				{
					m_WorkState = CORN.WAIT;
				}
				ShowStatusLabel("I'm holding a box");
				CARRIES = useBox.gameObject.name;
				useBox.ChangeState( GartelixContainer.ContainerState.PICK, object_name );
				isPick = true;
				useBox.transform.parent = T.transform;
				useBox.transform.localRotation = Quaternion.AngleAxis(90f, Vector3.up);
				useBox.transform.localPosition = new Vector3(0f, 0f, 1.5f);
				if( action_vp_targets.Contains( useBox ) )
				{
					action_vp_targets.Remove( useBox );
				}
				boxCollider = useBox.gameObject.GetComponent<BoxCollider>();
				boxCollider.enabled = false;
			}
		}
	}
	
	public void BoxOpen()
	{
		// Opening is allowed only from CLOSE and only with free hands.
		if( !isPick && useBox != null && useBox.currentState == GartelixContainer.ContainerState.CLOSE )
		{
			useBox.ChangeState( GartelixContainer.ContainerState.OPEN, object_name );
			if( m_WorkState != CORN.WAIT )
			{
				m_WorkState = CORN.WAIT;
			}
		}
	}

	public void BoxClose()
	{
		// Closing is allowed only from OPEN, and it always resets the work state.
		if( !isPick && useBox != null && useBox.currentState == GartelixContainer.ContainerState.OPEN )
		{
			useBox.ChangeState( GartelixContainer.ContainerState.CLOSE, object_name );
			m_WorkState = CORN.WAIT;
		}
	}

	/// <summary>
	/// Measures the distance once, so the loop runs at most one pass. When within 2 units during
	/// GOBOX, it applies the last command word to the box.
	/// </summary>
	IEnumerator CheckForward()
	{
		float dis = Vector3.Distance(new Vector3(T.position.x, 0f, T.position.z), new Vector3(useBox.transform.localPosition.x, 0f, useBox.transform.localPosition.z));
		while( dis < 2f && m_WorkState == CORN.GOBOX )
		{
			if(autoAction == "pick-up-box")
			{
				BoxPick();
			}
			else if(autoAction == "close")
			{
				BoxClose();
			}
			else if(autoAction == "open")
			{
				BoxOpen();
			}
			yield break;
		}
		yield break;
	}
	
	void ActionTakeRest()
	{
		m_TargetPosition = new Vector3(T.transform.localPosition.x, 0f, T.transform.localPosition.z);
		// Rest lowers TIRED by 14 and lasts until the stored time, which is the current hour with
		// 30 added to the minutes.
		AddTIRED(-14f);
		m_WorkState = CORN.WAIT;
		hour = gameScene.lightTime.simpleTimer.Hour;
		min = gameScene.lightTime.simpleTimer.Mins+30;
		m_State = STATE.REST;
		npcAnimator.SetInteger("Animation_int",9);
	}
	
	void ActionNo_op()
	{
		StartCoroutine( _receiveAction() );
	}
	
	void ActionEat()
	{
		// Eating costs 5 money and lowers hunger by 24. Without enough money the state goes
		// straight to WAIT, so the action ends on the next frame.
		if( MONEY >= 5f )
		{
			AddMONEY(-5f);
			m_TargetPosition = new Vector3(T.transform.localPosition.x, 0f, T.transform.localPosition.z);;
			AddHUNGRY(-24f);
			ShowStatusLabel("Eating...");
			m_WorkState = CORN.WAIT;
			hour = gameScene.lightTime.simpleTimer.Hour;
			min = gameScene.lightTime.simpleTimer.Mins+30;
			m_State = STATE.EAT;
			float ranInt = UnityEngine.Random.Range(1f, 3f);
			npcAnimator.SetInteger("Eat",(int)ranInt);
		}
		else
		{
			ShowStatusLabel("I don't have money even for 1 food...");
			m_State = STATE.WAIT;
		}
	}
	
	void ActionSleep()
	{
		m_TargetPosition = new Vector3(T.transform.localPosition.x, 0f, T.transform.localPosition.z);
		// Adding -TIRED sets tiredness to zero, and the NPC sleeps until the timer reports
		// morning.
		AddTIRED(-TIRED);
		m_WorkState = CORN.WAIT;
		m_State = STATE.SLEEP;
	}
	
	public void PassbyTime()
	{
	}
	void ActionExercise()
	{
		m_WorkState = CORN.WAIT;
		// Reserves the first free equipment and walks to it; if none is free the action ends
		// through WAIT.
		if( ExerciseSeach() )
		{
			m_State = STATE.GOEXERCISE;
			m_Furniture.isUsed = true;
		}
		else
		{
			m_State = STATE.WAIT;
		}
	}
	
	void ActionStudy()
	{
		m_WorkState = CORN.WAIT;
		if( StudySeach() )
		{
			m_State = STATE.GOSTUDY;
			m_Furniture.isUsed = true;
		}
		else
		{
			m_State = STATE.WAIT;
		}
	}
	
	/// <summary>
	/// Scans in array order and takes the first entry not marked isUsed, setting it as m_Furniture
	/// and as the walking target. It returns false and leaves both unchanged if every entry is in
	/// use or the array is empty.
	/// </summary>
	bool ExerciseSeach()
	{
		bool result = false;
		for(int i=0 ; i<gameScene.Equipment.Length ; i++ )
		{
			if( !gameScene.Equipment[i].isUsed )
			{
				result = true;
				m_Furniture = gameScene.Equipment[i];
				m_TargetPosition = m_Furniture.transform.localPosition;
				break;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Same first-free scan as ExerciseSeach, over gameScene.SchoolDesk.
	/// </summary>
	bool StudySeach()
	{
		bool result = false;
		for(int i=0 ; i<gameScene.SchoolDesk.Length ; i++ )
		{
			if( !gameScene.SchoolDesk[i].isUsed )
			{
				result = true;
				m_Furniture = gameScene.SchoolDesk[i];
				m_TargetPosition = gameScene.SchoolDesk[i].transform.localPosition;
				break;
			}
		}
		return result;
	}
}
