/*
 * Models a carryable box that holds at most one tool and up to 10 units of corn, and keeps an
 * on-screen status label in step with that content. Every mutator ends with UpdateStatusLabel.
 * ChangeState both switches between the open and closed child models and records who holds the
 * box. GetVP reports contents only while the box is open.
 */
using UnityEngine;
using System.Globalization;

public class GartelixContainer : GartelixObject {
	
	public string Master;
	
	public enum ContainerState {
		OPEN,
		CLOSE,
		PICK,
		PUT,
	};
	
	UILabel lblStatus;
	
	private GameObject openModel;
	private GameObject closeModel;
	
	public ContainerState currentState;
	public GartelixTool myTool;
	
	public float corn = 0.0f;
	
	public string held_by = string.Empty;
	public string used_by = string.Empty;
	
	public override void Awake()	{
		base.Awake();
		
		Master = string.Empty;
		
		object_name = gameObject.name;
		object_type = "box";
		
		lblAiObjName.text = object_name;
		
		// Needs children named Open and Close; their visibility is not matched to currentState
		// here, only later by ChangeState.
		openModel = transform.FindChild("Open").gameObject;
		closeModel = transform.FindChild("Close").gameObject;
		
		CARRYABLE = true;
		
		UpdateStatusLabel();
	}
	
	public void UpdateStatusLabel() {
		lblAiObjStatus.text = string.Empty;
		
		// Contents are shown only while open; the newline is added only when both a tool and corn
		// are present.
		if( currentState == ContainerState.OPEN ) {
			if( myTool != null ) {
				lblAiObjStatus.text = "tool : " + myTool.object_name;
			}
			if( myTool != null && corn > 0 ) {
				lblAiObjStatus.text += "\n";
			}
			if( corn > 0 ) {
				// Corn is capped at 10, so times 10 reads as a percentage, truncated: 3.25 becomes
				// 32%.
				lblAiObjStatus.text += "corn : " + (int)(corn * 10f) + "%";
			}
		}
	}

	public void ChangeState(ContainerState state, string active_name) {
		switch( state ) {
		case ContainerState.OPEN : 
				currentState=state;
				openModel.SetActive(true);
				closeModel.SetActive(false);
				break;
				
		case ContainerState.CLOSE : 
				currentState=state;
				openModel.SetActive(false);
				closeModel.SetActive(true);
				break;

		// PICK and PUT leave currentState and the models unchanged; PUT also clears used_by.
		case ContainerState.PICK : 
				held_by = active_name;
				break;
		
		case ContainerState.PUT : 
				held_by = string.Empty;
				used_by = string.Empty;
				break;
		};
		
		UpdateStatusLabel();
	}
	
	
	public void PutTool(GartelixTool tool) {
		myTool = tool;
		
		UpdateStatusLabel();
	}
	
	public void PickUpTool() {
		myTool = null;
		
		UpdateStatusLabel();
	}
	
	public void AddCorn(float count) {
		corn += count;
		// Clamps only the top; a negative count can lower corn below zero.
		if( corn > 10 )
			corn = 10;
		
		UpdateStatusLabel();
	}
	
	public void InitCorn() {
		corn = 0.0f;
		
		UpdateStatusLabel();
	}
	
	#region GarteLix API
	public override void requestFirstSentence(GartelixObject aiObject)
	{
		
	}
	
	public override void talkToNPC(GartelixObject aiObject, string conv="")
	{
		
	}
	#endregion

	//ViewPort Function
	public override SimpleJSON.JSONNode GetVP()
	{
		
		string pos = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", transform.position.x, transform.position.y, transform.position.z);
		SimpleJSON.JSONClass VP = new SimpleJSON.JSONClass();
		
		VP.Add("object-type",object_type);
		VP.Add("object-name",object_name);
		VP.Add("isOpen",(currentState == ContainerState.OPEN) ? "true" : "false" );
		
		// isEmpty looks only at the tool, so a box holding corn but no tool still reads true; when
		// closed, this and the contents fields are empty strings.
		VP.Add("isEmpty",(currentState == ContainerState.OPEN) ? (myTool == null)?"true" :"false" : string.Empty);
		
		VP.Add("used-by",used_by);
		VP.Add("held-by",held_by);
		VP.Add("position",pos);
		VP.Add("carryable",CARRYABLE?"true":"false");
		VP.Add ("contains", (currentState == ContainerState.OPEN)?((myTool!=null)?myTool.object_name:string.Empty):string.Empty);
		VP.Add("amountOfCorn", (currentState == ContainerState.OPEN)?corn.ToString():string.Empty);
		
		return VP;
	}
	
	protected override SimpleJSON.JSONNode GetHP(string receiver)
	{
		SimpleJSON.JSONClass HP = new SimpleJSON.JSONClass();

		return HP;
	}
	
	public override void SetUserName(string name) {
		
	}
	
	public override void TalkBack(string str) {
		
	}
	public override void firstSentence( string str) {
		
	}
	
	public override void receiveAction(string str)
	{
	}
	
	public override void receiveLog(string str)
	{
	}
	
	public override void setTextBarSR(string str) {
	}
}
