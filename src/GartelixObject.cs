/*
 * Base component for agents and items in the game scene. Awake connects it to the game manager,
 * the sound manager, the Android plugin and the current scene, creates its floating name label,
 * status label and picker marker, and starts a repeating outline fade. addPercept builds a JSON
 * percept and hands it to Plugin_Agent. The percept holds the game time, whether the last action
 * ended, the object's own state, and the visible-object descriptions that subclasses supply
 * through GetVP. Subclasses also supply the conversation and action callbacks, while this base
 * keeps the shared stats and the status-label handling.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using SimpleJSON;

public abstract class GartelixObject : MonoBehaviour
{
	protected GameManager gameManager;
	protected SoundManager soundManager;
	protected Plugin_Agent plugin_Agent;
	protected GameScene gameScene;
	protected GameSceneUI gameSceneUI;
	
	protected UILabel lblAiObjName;
    protected UILabel lblAiObjStatus;
	protected UISprite spAiObjPicker;

	protected JSONNode VP 	= new JSONNode();
	protected JSONNode HP 	= new JSONNode();
	
	public enum STATE
	{
		WAIT,
		GOSLEEP,
		SLEEP,
		WORK,
		GOEXERCISE,
		EXERCISE,
		GOSTUDY,
		STUDY,
    	GOEAT,
    	EAT,
		GOREST,
		REST,
		SIT,
		IDLE,
		MOVE,
		AIMOVE,
		HOME,
		TRAING,
		CENTER,
		SCHOOL
	}
	
	public enum CORN
    {
        GOCORN,
        GOBOX,
        GOTRUCK,
        NOTOOL,
        NOBOX,
        GET,
        HAVE,
        WAIT
    }
	
	public enum AREA
	{
		TOWN,
		HOME,
		SCHOOL,
		FARM,
		CENTER,
		TRAING
	}
	
	public enum FARM
    {
		CORN,
        TRUCK,
        BOX
    }

    public enum NPCTYPE
    {
        MERCHANT,
        WORKER,
        OWNER,
        INFO,
        NONE
    }
    
	public enum MOVEPOINT
	{
		STARTPOSI,
		HOME,
		TRAING,
		CENTER,
		SCHOOL,
		FARM,
		CHAIR
	}
	
	public string object_name = string.Empty;
    public string object_type = string.Empty;
    [System.NonSerialized]
    public float HUNGRY = 0f;
	[System.NonSerialized]
    public float IQ = 100f;
    [System.NonSerialized]
    public float SQ = 100f;
    [System.NonSerialized]
    public float MONEY = 10f;
    [System.NonSerialized]
    public float STRENGTH = 100f;
    [System.NonSerialized]
    public float TIRED = 0f;
    public bool CARRYABLE = false;
	public string CARRIES = string.Empty;
	
	public bool ACTION_ENDED = true;
	public string action = string.Empty;
	public string location = string.Empty;

    public bool isPicker = false;
    public bool isHired = true;

    protected bool AroundBox;
    protected NavMeshAgent m_NavMeshAgent;
    protected bool isPick = false;
    protected bool isCornAuto = false;
    protected STATE m_State;
    protected CORN m_WorkState;
    protected AREA m_Area;
    protected string autoAction = string.Empty;

    protected int hour = 0;
    protected int min = 0;

    [SerializeField]
    protected Vector3 m_TargetPosition;
    
    private float m_GameDelayTime;
    
    protected Vector3 PrePosition;
    protected Vector3 NowPosition;
    public NPCTYPE NpcType;
    
    protected int playSFX = -1;
    
    /// <summary>
    /// Example: STRENGTH 100, TIRED 20 and HUNGRY 40 give 1 × (80 + 60) / 2 = 70; the int cast
    /// drops any fraction.
    /// </summary>
    public float HEALTH { get { return (int) ((STRENGTH / 100) * ((100 - TIRED) + (100 - HUNGRY)) / 2); } } // For UQ
	/// <summary>
	/// With SQ 100, IQ 100 and HEALTH 70 this gives 270 / 3 = 90.
	/// </summary>
	public float UQ { get { return (int) ((SQ + IQ + HEALTH)/3); } }

    [SerializeField]
	protected List<Renderer> renderersList = new List<Renderer>();
    protected Shader defaultShader;
    protected Shader outlineShader;
	
	/// <summary>
	/// The keys are created in Awake so _addPercept can assign values through the indexer on every
	/// call.
	/// </summary>
	private JSONClass addPerceptNode = new JSONClass();
    	
	public virtual void Awake()
	{
		// Requires the GameManager singleton and a current scene of type GameScene; the cast fails
		// for any other scene type.
		gameManager = Singleton<GameManager>.Instance;
        soundManager = Singleton<GameManager>.Instance.bdFramework.soundManager;
        plugin_Agent = Singleton<GameManager>.Instance.bdFramework.plugin_Agent;
		
		gameScene = (GameScene) Singleton<SceneManager>.Instance.currentScene;
        gameSceneUI = gameScene.gameSceneUI;

        // Each widget is created under the scene UI's label or picker container and bound to this
        // object, so it follows the object on screen.
        lblAiObjName = NGUITools.AddChild(gameSceneUI.gartelixObjectLabel, gameSceneUI.aonPrefab).GetComponent<UILabel>();
        lblAiObjName.GetComponent<GartelixObjectName>().Init(gameObject, gameScene);
        lblAiObjStatus = NGUITools.AddChild(gameSceneUI.gartelixObjectLabel, gameSceneUI.acsPrefab).GetComponent<UILabel>();
        lblAiObjStatus.GetComponent<GartelixStatus>().Init(gameObject, gameScene);
		spAiObjPicker = NGUITools.AddChild(gameSceneUI.gartelixObjectPicker, gameSceneUI.aopPrefab).GetComponent<UISprite>();
        spAiObjPicker.GetComponent<GartelixObjectPicker>().Init(gameObject, gameScene);
        
        addPerceptNode.Add("gametime", string.Empty);
        addPerceptNode.Add("actionEnded", string.Empty);
        addPerceptNode.Add("self", string.Empty);
        addPerceptNode.Add("vp", string.Empty);
        addPerceptNode.Add("hp", string.Empty);

        SetRenderersList(gameObject);

        defaultShader = Shader.Find("Legacy Shaders/Diffuse");
        outlineShader = Shader.Find("Custom/Outline3");
       
        // The method is looked up by its string name, so renaming FadeInOutShader stops the fade
        // without a compile error.
        InvokeRepeating("FadeInOutShader", 0.1f, 0.1f);
	}
	
	public abstract void requestFirstSentence(GartelixObject aiObject);
	public abstract void talkToNPC(GartelixObject aiObject, string conv = "");
	public abstract JSONNode GetVP();
	protected abstract JSONNode GetHP(string receiver);
	
	public abstract void SetUserName(string name);
	public abstract void TalkBack(string str);
	public abstract void firstSentence(string content);
	public abstract void receiveAction(string str);
	public abstract void receiveLog(string str);
	public abstract void setTextBarSR(string str);
    
    /// <summary>
    /// Only horizontal movement counts. A change in x or z since the previous call sets Speed_f to
    /// 0.6, and no change sets it to 0, so the method must be called every frame to compare
    /// consecutive positions.
    /// </summary>
    public virtual void AnimatorCheck(Transform t, ref Animator ani)
	{
        NowPosition = t.transform.localPosition;
        float delta = Vector3.Distance(new Vector3(NowPosition.x, 0f, NowPosition.z), new Vector3(PrePosition.x, 0f, PrePosition.z));
        if (delta <= 0f)
        {
            ani.SetFloat("Speed_f", 0.0f);
        }
        else
        {
            ani.SetFloat("Speed_f", 0.6f);
        }
        PrePosition = NowPosition;
	}

	/// <summary>
	/// One accumulator serves all callers, so GameDelay(2) returns true once after about two
	/// seconds of calls and then restarts from zero.
	/// </summary>
	public virtual bool GameDelay(float time)
	{
		m_GameDelayTime += Time.deltaTime;
		if (m_GameDelayTime >= time)
		{
			m_GameDelayTime = 0f;
			return true;
		}
		return false;
	}

	public virtual void addPercept(List<GartelixObject> aiObjects)
	{
		StartCoroutine(_addPercept(aiObjects));
	}
	
	private IEnumerator _addPercept(List<GartelixObject> aiObjects)
	{
		// Game time is sent as minutes since midnight, so 13:25 becomes "805".
		addPerceptNode["gametime"].Value = gameScene.lightTime.simpleTimer.Hour * 60 + gameScene.lightTime.simpleTimer.Mins + string.Empty;
		addPerceptNode["actionEnded"].AsBool = ACTION_ENDED;
		addPerceptNode["self"].Value = GetSelf().ToString();

		JSONArray array = new JSONArray();
		// A carried object is looked up by its GameObject name and listed first.
		if (CARRIES != string.Empty)
		{
			array.Add(GameObject.Find(CARRIES).GetComponent<GartelixObject>().GetVP());
		}

        foreach (GartelixObject aiObject in aiObjects)
        {
            // A closed container holding a tool also contributes that tool's description. Both
            // checks skip any entry whose serialized text already appears in the array.
            if (typeof(GartelixContainer) == aiObject.GetType() && ((GartelixContainer)aiObject).currentState == GartelixContainer.ContainerState.CLOSE && ((GartelixContainer)aiObject).myTool != null && !array.ToString().Contains(((GartelixContainer)aiObject).myTool.GetVP().ToString()))
            {
                array.Add(((GartelixContainer)aiObject).myTool.GetVP());
            }

            if (!array.ToString().Contains(aiObject.GetVP().ToString()))
            {
                array.Add(aiObject.GetVP());
            }
        }
        
        addPerceptNode["vp"].Value = array.ToString();
        addPerceptNode.Add("hp", "[]");
		
        // The percept is passed to the Android plugin as one JSON string under this object's name.
        plugin_Agent.AddPercept(object_name, addPerceptNode.ToString());
		yield break;
	}
	
	public virtual JSONNode GetSelf()
	{
		// Components are joined with commas in the invariant float format, so the comma never
		// stands for a decimal point.
		string position 	= string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", transform.position.x, transform.position.y, transform.position.z);
		string orientation 	= string.Format(CultureInfo.InvariantCulture, "{0},{1}", transform.forward.x, transform.forward.z);
	
		JSONNode self = new JSONClass();
		self.Add("object-type", object_type);
		self.Add("object-name", object_name);
		self.Add("position", position);
		self.Add("orientation", orientation);
		self.Add("carryable", (CARRYABLE ? "true":"false"));
		// HEALTH and UQ are already truncated, so these two fields are whole numbers.
		self.Add("health", HEALTH.ToString());
		self.Add("iq", IQ.ToString());
		self.Add("sq", SQ.ToString());
		self.Add("uq", UQ.ToString());
		self.Add("money", MONEY.ToString());
		self.Add("hunger", HUNGRY.ToString());
		self.Add("strength", STRENGTH.ToString());
		self.Add("tired", TIRED.ToString());
		self.Add("carries", CARRIES);

        return self;
	}
	
	public virtual void AddIQ(float _iq)
	{
		IQ += _iq;
	}

	public virtual void AddSQ(float _sq) {
	    SQ += _sq;
    }

    /// <summary>
    /// Plays a coin sound and shows the amount truncated: 12.7 shows "money 12", while the full
    /// 12.7 is added.
    /// </summary>
    public virtual void AddMONEY(float _money) {
        soundManager.PlaySFX("Sounds/coin", false);
        ShowStatusLabel("money " + (int)_money);
        MONEY += _money;
    }

	/// <summary>
	/// The result is clamped to 0..100, so adding 30 at 90 leaves 100. AddIQ, AddSQ and AddSTRENGTH
	/// have no such limit.
	/// </summary>
	public virtual void AddHUNGRY(float _hungry)
	{
		HUNGRY += _hungry;
		if(HUNGRY >= 100f) {
            HUNGRY = 100f;
        } else if(HUNGRY <= 0f) {
            HUNGRY = 0f;
        }
	}
	
	public virtual void AddSTRENGTH(float _strength) {
	    STRENGTH += _strength;
	}

    /// <summary>
    /// Clamped to 0..100 the same way as hunger.
    /// </summary>
    public virtual void AddTIRED(float _tired) {
        TIRED += _tired;
        if (TIRED >= 100f) {
            TIRED = 100f;
        } else if (TIRED <= 0f) {
            TIRED = 0f;
        }
    }

    public void ChangeAction(string _action) {
        action = _action;
    }

	public virtual void ShowStatusLabel(string _text) {
        lblAiObjStatus.text= _text;
        // A newer text cancels the clear scheduled for the earlier one and gets its own 3 s.
        CancelInvoke("CloseStatusLabel");
        Invoke("CloseStatusLabel", 3.0f);
    }

    /// <summary>
    /// Invoked by name from ShowStatusLabel three seconds after the latest text.
    /// </summary>
    public virtual void CloseStatusLabel() {
        lblAiObjStatus.text = string.Empty;
    }

    /// <summary>
    /// Collects renderers from the given object and from this transform's children and
    /// grandchildren. Deeper levels are not visited, and repeated calls add the entries again.
    /// </summary>
    public void SetRenderersList(GameObject goRenderer) {
        Renderer r = goRenderer.GetComponent<Renderer>();
        if(r != null) {
            renderersList.Add(r);
        }
        
        for(int i=0;i<transform.childCount;i++) {
            r = transform.GetChild(i).GetComponent<Renderer>();
            if (r != null) {
                renderersList.Add(r);
            }
            Transform t = transform.GetChild(i);
            for(int j = 0; j<t.childCount; j++) {
                Renderer r2 = t.GetChild(j).GetComponent<Renderer>();
                if(r2 != null){
                    renderersList.Add(r2);
                }
            }
        }
    }

    /// <summary>
    /// Swaps the shader on every collected renderer; reading .material gives each renderer its own
    /// material instance.
    /// </summary>
    public void ChangeOutlineShader(bool isOutline) {
        for(int i= 0;i< renderersList.Count;i++) {
            renderersList[i].material.shader = (isOutline == true ? outlineShader : defaultShader);
        }
    }

    /// <summary>
    /// Runs every 0.1 s and turns the in-game minute into a triangle wave. Minute 15 gives alpha
    /// 0.5, 30 gives 1, and 45 gives 15/30 = 0.5, so the outline peaks at the half hour.
    /// </summary>
    void FadeInOutShader() {
        float time = gameScene.lightTime.simpleTimer.Mins;
        if(time >= 0 && time < 30) {
            
        } else if(time >=30 && time < 60) {
            time = 60 - time;
        }
        
        for(int i = 0; i < renderersList.Count; i++) {
            if(renderersList[i] == null) continue;
            // Only renderers currently using the outline shader are faded; the rest keep their
            // colour.
            if(renderersList[i].material.shader.name != "Custom/Outline3") continue;
            Color c = renderersList[i].material.GetColor("_OutlineColor");
            c.a = time/30f;
            renderersList[i].material.SetColor("_OutlineColor", c);
        }
    }
}
