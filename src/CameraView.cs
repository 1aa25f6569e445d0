/*
 * Drives a camera rig in two modes, chosen each frame by the scene's isControllCamera flag. With
 * control on, one touch pans the rig over the XZ plane and two touches pinch-zoom the top camera's
 * field of view. With control off, the rig follows the transform given to SetTarget and, after
 * CameraInfo is assigned, switches which of four cameras is active. Init must run before the first
 * Update, since Update reads the scene it stores.
 */
using UnityEngine;

public class CameraView : MonoBehaviour
{
    private GameScene gameScene;

    public Camera TopCamera;
    public Camera FrontCamera;
    public Camera UICamera;
    public Camera RobotCamera;
    public Camera CornFieldCamera;
    private Transform target;

    private Quaternion m_Lookat;
    /// <summary>
    /// Setting this through CameraInfo flags a pending switch, while Init sets it directly so no
    /// switch is pending.
    /// </summary>
    private VIEW m_Camera;
    private bool m_ChangeCam;
    private bool isDragging = false;

    private Vector3 oldDraggingPos = Vector3.zero;
    /// <summary>
    /// Pointer position at press in viewport coordinates, 0 to 1 across the screen.
    /// </summary>
    private Vector3 panDraggingOrigin;

    private float nowZoomDist = 0f;
    private float oldZoomDist = 0f;

    private float draggingSpeed = 15f;
    private float zoomSpeed = 0.5f;
    private float tempDistance = -1f;

    /// <summary>
    /// Field-of-view limits in degrees for the pinch zoom.
    /// </summary>
    private float maxZoom = 75f;
    private float minZoom = 25f;

    public Quaternion LookAt
    {
        get { return m_Lookat; }
        set { m_Lookat = value; }
    }

    public VIEW CameraInfo
    {
        get { return m_Camera; }
        set
        {
            m_ChangeCam = true;
            m_Camera = value;
        }
    }

    public void Init(GameScene _gameScene)
    {
        gameScene = _gameScene;
        m_Camera = VIEW.TOP;
        m_ChangeCam = false;
    }
    
    void Update()
    {
        if (gameScene.isControllCamera)
        {
            if (Input.touchCount == 1)// One Touch
            {
                if (Input.GetMouseButtonDown(0))
                {
                    isDragging = true;
                    // Panning is measured from the rig position and pointer captured at press, not
                    // accumulated per frame, so the rig tracks the finger without drift.
                    oldDraggingPos = transform.position;
                    panDraggingOrigin = TopCamera.ScreenToViewportPoint(Input.mousePosition);
                }
                if (Input.GetMouseButton(0))
                {
                    var difDragging = TopCamera.ScreenToViewportPoint(Input.mousePosition) - panDraggingOrigin;
                    var position_X_Z = Vector3.zero;

                    if (difDragging.x > 0f)
                    {
                        position_X_Z.x = difDragging.x;
                    }
                    else if (difDragging.x < 0f)
                    {
                        position_X_Z.x = difDragging.x;
                    }
                    if (difDragging.y > 0f)
                    {
                        position_X_Z.z = difDragging.y;
                    }
                    else if (difDragging.y < 0f)
                    {
                        position_X_Z.z = difDragging.y;
                    }
                    // Example: dragging 0.2 of the screen width to the right gives difDragging.x
                    // 0.2, so the rig sits 3 units (-0.2 × 15) left of where it was at press.
                    // Viewport y maps to world z.
                    transform.position = oldDraggingPos + (-position_X_Z * draggingSpeed);
                }
                if (Input.GetMouseButtonUp(0))
                {
                    isDragging = false;
                }
            }
            else if (Input.touchCount == 2)
            {
                // The first two-finger frame only records the baseline spacing, so the zoom starts
                // changing from the next frame.
                if (oldZoomDist == 0)
                    oldZoomDist = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
                else
                {
                    nowZoomDist = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
                    if (Mathf.Abs(oldZoomDist - nowZoomDist) > 0)
                    {
                        tempDistance = TopCamera.fieldOfView;

                        // Fingers spreading makes the difference negative and narrows the view.
                        // Example: spacing grows 100 pixels in a 0.02 second frame, so the field
                        // of view drops by 100 × 0.5 × 0.02 = 1 degree.
                        tempDistance = tempDistance + ((oldZoomDist - nowZoomDist) * zoomSpeed * Time.deltaTime);

                        if (tempDistance < minZoom)
                        {
                            tempDistance = minZoom;
                        }
                        else if (tempDistance > maxZoom)
                        {
                            tempDistance = maxZoom;
                        }

                        TopCamera.fieldOfView = tempDistance;
                    }

                    oldZoomDist = nowZoomDist;
                }
            }
            else
            {
                // Clearing the baseline whenever there are not exactly two touches makes the next
                // pinch start fresh instead of jumping from an old spacing.
                oldZoomDist = 0;
                tempDistance = 5f;
            }
        }
        else
        {
            if (target != null)
            {
                // A pending switch waits until a target is set. All four cameras are turned off
                // first so exactly one ends up on, and UICamera is never touched. LookAt is
                // applied only to the front camera.
                if (m_ChangeCam)
                {
                    TopCamera.gameObject.SetActive(false);
                    FrontCamera.gameObject.SetActive(false);
                    RobotCamera.gameObject.SetActive(false);
                    CornFieldCamera.gameObject.SetActive(false);


                    switch (m_Camera)
                    {
                        case VIEW.TOP:
                            TopCamera.gameObject.SetActive(true);
                            break;
                        case VIEW.FRONT:
                            FrontCamera.gameObject.transform.localRotation = m_Lookat;
                            FrontCamera.gameObject.SetActive(true);
                            break;
                        case VIEW.ROBOTFACTORY:
                            RobotCamera.gameObject.SetActive(true);
                            break;
                        case VIEW.CORNFIELD:
                            CornFieldCamera.gameObject.SetActive(true);
                            break;
                    }

                    m_ChangeCam = false;
                }

                // This copies local position, so the rig matches the target exactly only when both
                // share the same parent space.
                transform.localPosition = target.localPosition;
            }
        }
    }

    public void SetTarget(Transform _target)
    {
        target = _target.GetComponent<Transform>();
    }

    public enum VIEW
    {
        TOP,
        FRONT,
        ROBOTFACTORY,
        CORNFIELD
    }
}
