/*
 * Keeps a UI label pinned above a world object. Each LateUpdate projects the target's position
 * through its world camera into the UI camera's space and lifts the label 80 local units.
 */
using UnityEngine;

public class GartelixObjectName : MonoBehaviour
{
	private UILabel lblName;
	private GameObject target;
	
	private Camera worldCamera;
	private Camera uiCamera;
    
	public void Init(GameObject _target, GameScene gameScene)
	{
		lblName = GetComponent<UILabel>();
		target = _target;
        worldCamera = gameScene.cameraView.TopCamera;
		uiCamera = gameScene.cameraView.UICamera;

        // These lookups replace the cameras just taken from the scene, using the cameras that
        // render the target's layer and the label's layer.
        worldCamera = NGUITools.FindCameraForLayer(target.layer);
        uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
	}
	
	void LateUpdate()
	{
		if(worldCamera.gameObject.activeSelf == false)
		{
			if(lblName.enabled)
			{
				lblName.enabled = false;
			}
		}
		else
		{
			if(!lblName.enabled)
			{
				lblName.enabled = true;
			}
		}
		
		Vector3 pos = worldCamera.WorldToViewportPoint(target.transform.position);
		pos = uiCamera.ViewportToWorldPoint(pos);
		pos.z = 0f;
		
		transform.position = pos;
		
		pos = transform.localPosition;
		pos.y += 80f;
		transform.localPosition = pos;
	}
}
