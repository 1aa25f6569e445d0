/*
 * Tracks corn delivered to a carriage, pays the delivering object for it and shows up to three
 * dummy boxes as the load grows. AddCorn is the only place corn and money change here. GetVP and
 * GetSelf turn the carriage into JSON records keyed by its parent's position, while the talk and
 * log hooks do nothing.
 */
using UnityEngine;
using System.Globalization;

public class GartelixCarriage : GartelixObject {
	public float corn = 0.0f;
	public GameObject[] dummybox;
	
	public override void Awake()	{
		base.Awake();

		// Requires at least one entry or this throws; with exactly three entries this hides the
		// box that AddCorn shows once corn passes 20.
		dummybox[dummybox.Length-1].SetActive(false);
		
		object_name = gameObject.name;
		object_type = "carriage";
		lblAiObjName.text = object_name;
	}
	
	
	
	public void AddCorn(GartelixObject ob, float count) {
		// Payment scales with the deliverer's SQ: SQ 80 and count 2 give 0.8 * 2 * 5 = 8 money.
		float money = (ob.SQ/100f) * count * 5;
		ob.AddMONEY(money);
		
		corn += count;
		
		// Boxes are only switched on, never off, so a later negative count leaves them shown;
		// indexes 0 to 2 need at least three entries.
		if( corn > 0 ) {
			dummybox[0].SetActive(true);
		}
		if( corn > 10 ) {
			dummybox[1].SetActive(true);
		}
		if( corn > 20 ) {
			dummybox[2].SetActive(true);
		}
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
		
		// Reads the parent's position, so the carriage must sit under a parent transform.
		string pos = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", transform.parent.position.x, transform.parent.position.y, transform.parent.position.z);
		SimpleJSON.JSONClass VP = new SimpleJSON.JSONClass();
		
		VP.Add("object-type",object_type);
		VP.Add("object-name",object_name);
		VP.Add("position",pos);
		VP.Add("carryable",CARRYABLE?"true":"false");
		
		return VP;
	}
	
	// Self Function 
	public override SimpleJSON.JSONNode GetSelf()
	{
		
		string pos = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", transform.parent.position.x, transform.parent.position.y, transform.parent.position.z);
		// Orientation holds only the x and z of the forward vector, its facing on the ground.
		string ori = transform.forward.x.ToString(CultureInfo.InvariantCulture) + ",";
		ori += transform.forward.z.ToString(CultureInfo.InvariantCulture);
		SimpleJSON.JSONClass Self = new SimpleJSON.JSONClass();

		Self.Add("object-type",object_type);
		Self.Add("object-name",object_name);
		Self.Add("position",pos);
		Self.Add("orientation",ori);
		Self.Add("carryable",CARRYABLE?"true":"false");
		Self.Add("health",HEALTH.ToString());
		Self.Add("iq",IQ.ToString());
		Self.Add("sq",SQ.ToString());
		Self.Add("uq",UQ.ToString());
		Self.Add("money",MONEY.ToString());
		Self.Add("hunger",HUNGRY.ToString());
		Self.Add("strength",STRENGTH.ToString());
		Self.Add("tired",TIRED.ToString());
		Self.Add("carries",CARRIES);
		
		return Self;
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
