/*
 * A carryable item that is either held by an agent, sitting in a container, or lying free. Pick,
 * put and drop update held_by and inBoxObject and show or hide the name label and outline to
 * match. GetVP reports that state in the percept description.
 */
using UnityEngine;
using System.Globalization;
using SimpleJSON;

public class GartelixTool : GartelixObject {
    public string held_by = string.Empty;
    public GartelixContainer inBoxObject;

    public override void Awake() {
        base.Awake();

        object_name = gameObject.name;
        object_type = "tool";

        CARRYABLE = true;
        // Deactivated right after the base setup, so its labels and marker exist but the tool
        // stays hidden until something activates it.
        gameObject.SetActive(false);
    }

    public void PickTool(string name, string active_name) {
        held_by = active_name;
        inBoxObject = null;
        lblAiObjName.text = string.Empty;
        ChangeOutlineShader(false);
    }

    public void PutTool(GartelixContainer box) {
        held_by = string.Empty;
        inBoxObject = box;
        lblAiObjName.text = string.Empty;
        ChangeOutlineShader(false);
    }

    /// <summary>
    /// A dropped tool gets its name label and outline back; inBoxObject is left unchanged.
    /// </summary>
    public void DropTool() {       
        held_by = string.Empty;
        lblAiObjName.text = object_name;
        ChangeOutlineShader(true);
    }

	public override void requestFirstSentence(GartelixObject aiObject)
	{

	}

	public override void talkToNPC(GartelixObject aiObject, string conv = "")
    {

    }

	public override JSONNode GetVP()
	{
		string position = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", transform.position.x, transform.position.y, transform.position.z);
		string pIn = string.Empty;
		// The container name is reported only while the container is closed; an open container
		// leaves containedBy empty.
		if(inBoxObject != null && inBoxObject.currentState == GartelixContainer.ContainerState.CLOSE) {
		    pIn = inBoxObject.object_name;   
	    }
		JSONNode vp = new JSONClass();
		vp.Add("object-type", object_type);
		vp.Add("object-name", object_name);
		
		vp.Add("position", position);
		vp.Add("carryable", (CARRYABLE ? "true":"false"));
		vp.Add("held-by", held_by);
		vp.Add("containedBy", pIn);
		
		return vp;
	}

	protected override JSONNode GetHP(string receiver)
	{
		JSONNode hp = new JSONClass();
        return hp;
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

	public override void receiveAction(string str)
	{

	}

	public override void receiveLog(string str)
	{

	}

	public override void setTextBarSR(string str)
	{

	}
}
