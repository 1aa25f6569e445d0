/*
 * Represents a door tied to a house ID and lets GetVP describe it as always open. The house ID
 * starts empty and is set by GetHouse, and Awake registers the optional model's renderers.
 */
using UnityEngine;

public class GartelixDoor : GartelixObject {
	
	[SerializeField]
	private GameObject model;
	
	private string house = string.Empty;
	
	public override void Awake()	{
		base.Awake();
		
		object_name = gameObject.name;
		object_type = "door";
		
		lblAiObjName.text = object_name;
		
		// The model is optional; without it SetRenderersList is skipped.
		if( model != null ) {
			SetRenderersList(model);
		}
	}
	
	public void GetHouse(string _house) {
		house = _house;
	}
	
	public void SetNameLabel(string _name) {
		// Clears the label whatever name is passed in.
		lblAiObjName.text = string.Empty;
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
		SimpleJSON.JSONClass VP = new SimpleJSON.JSONClass();
		
		VP.Add("object-type",object_type);
		VP.Add("object-name",object_name);
		VP.Add("isOpen","true");
		// Empty string until GetHouse has been called; no position is reported for doors.
		VP.Add("belongsToHouseID",house);
		VP.Add("carryable",CARRYABLE?"true":"false");
		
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
