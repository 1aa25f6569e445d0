/*
 * Pins the status label above its world object each LateUpdate by projecting through the world and
 * UI cameras. It sits 120 local units up, above the 80-unit name label, and hides while the world
 * camera is inactive.
 */
using UnityEngine;

public class GartelixStatus : MonoBehaviour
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

        // The layer lookups override the scene cameras assigned just above.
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
		pos.y += 120f;
		transform.localPosition = pos;
	}
}
