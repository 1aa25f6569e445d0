/*
 * Marks a piece of furniture with a usage flag and a type number, hides its name label and reports
 * only type, name and carryability through GetVP.
 */
using UnityEngine;

public class GartelixFurniture : GartelixObject {

	public bool isUsed = false;

	public int type;

	public override void Awake()	{
		base.Awake();
		
		// Overrides any value set in the inspector, so every piece starts unused.
		isUsed = false;
		
		object_name = gameObject.name;
		object_type = "furniture";
		
		// Furniture shows a blank name label rather than its object name.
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
