/*
 * Shows a bobbing marker over a world object whose isPicker flag is set. The marker is placed by
 * projecting the object's position from its world camera into UI space.
 */
using UnityEngine;

public class GartelixObjectPicker : MonoBehaviour
{
    private UISprite spPicker;
    private GameObject target;
    private GartelixObject aioTarget;

    private Camera worldCamera;
    private Camera uiCamera;

    private float moveDelta = 0f;
    private float moveDir = 1f;

    public void Init(GameObject _target, GameScene gameScene) {
        spPicker = GetComponent<UISprite>();
        target = _target;
        aioTarget = _target.GetComponent<GartelixObject>();

        worldCamera = gameScene.cameraView.TopCamera;
        uiCamera = gameScene.cameraView.UICamera;

        worldCamera = NGUITools.FindCameraForLayer(target.layer);
        uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);

        gameObject.name = target.name;
    }

    void LateUpdate()
    {
        // While the target is not a picker or is inactive, the marker is hidden and is neither
        // moved nor animated.
        if (!aioTarget.isPicker || !target.activeSelf)
        {
            if (spPicker.enabled) {
                spPicker.enabled = false;
            }
            return;
        }
        if (worldCamera.gameObject.activeSelf == false) {
            if (spPicker.enabled) {
                spPicker.enabled = false;
            }
        } else {
            if (!spPicker.enabled) {
                spPicker.enabled = true;
            }
        }

        Vector3 pos = worldCamera.WorldToViewportPoint(target.transform.position);
        pos = uiCamera.ViewportToWorldPoint(pos);
        pos.z = 0f;

        transform.position = pos;
        
        // The bob moves at 20 units per second. Once its offset passes ±10, the direction flips
        // and the offset snaps back to ±10, so it sweeps 20 units about once a second.
        if (Mathf.Abs(moveDelta) <= 10) {
            moveDelta += Time.deltaTime * moveDir * 20f;
        } else {
            moveDir = moveDir * -1;
            if (moveDir > 0)
                moveDelta = -10;
            else
                moveDelta = 10;
        }

        pos = transform.localPosition;
        // The marker rests 40 to 60 units above the projected point.
        pos.y += moveDelta + 50;
        transform.localPosition = pos;
    }
}
