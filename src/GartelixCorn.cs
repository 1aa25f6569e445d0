/*
 * Describes a corn object with a type number and a fixed set of status messages. It reports only
 * its type, name, position and carryability through GetVP, and its talk and log hooks are empty.
 */
using UnityEngine;
using System.Globalization;

public class GartelixCorn : GartelixObject {
	
	/// <summary>
	/// Entries follow the order of arrStatusText, so NEED_TOOL is index 0 and MAX_BOX index 2;
	/// reordering either one breaks the match.
	/// </summary>
	public enum StatusText {
		NEED_TOOL,
		NEED_BOX,
		MAX_BOX,
	};
	
	public int Type;
	
	public string[] arrStatusText = new string[] {
		"I need a tool to pick corns",
		"I need my container to put the corn in",
		"Max Box"
	};
	
	public override void Awake()	{
		base.Awake();
		
		// The name label is left untouched here.
		object_name = gameObject.name;
		object_type = "corn";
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
		VP.Add("position",pos);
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
