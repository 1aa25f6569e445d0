using UnityEngine;
using System.Collections;

/// <summary>
/// Drives the car around the child points of MovePosition in a loop.
/// </summary>
public class CarObject : MonoBehaviour
{
    [SerializeField]
    GameObject MovePosition;
    [SerializeField]
    int Count = 0;
    [SerializeField]
    float Distance = 0f;
    GameObject[] Position;
    GameObject[] Tire;
    NavMeshAgent Nav;
    Animator Ani;
    Vector3 PrePosition;
    Vector3 NowPosition;

    void Awake()
    {
        Nav = GetComponent<NavMeshAgent>();
        Nav.enabled = false;
        GetChildObj();
        Nav.enabled = true;

        // Index 0 is MovePosition itself, since GetComponentsInChildren includes the parent, so
        // the route starts at 1.
        Count = 1;

        StartCoroutine(_Update());
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "NPC" || other.tag == "Player")
        {
            // Stops the agent while a person or the player is inside the trigger and resumes on
            // exit.
            Nav.enabled = false;
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.tag == "NPC" || other.tag == "Player")
        {
            Nav.enabled = true;
        }
    }
    IEnumerator _Update()
    {
        while (true)
        {
            // Horizontal distance only, so height differences between car and waypoint do not
            // block arrival.
            Distance = Vector3.Distance(new Vector3(transform.localPosition.x, 0f, transform.localPosition.z), new Vector3(Position[Count].transform.localPosition.x, 0f, Position[Count].transform.localPosition.z));
            if (Distance <= 0.1f)
            {
                Count++;
                // Wraps back to 1, not 0, to skip the parent transform.
                if (Count > Position.Length - 1) { Count = 1; }
            }
            if (Nav.enabled)
            {
                // Uses local positions as destinations, which match world positions only if car
                // and route share an untransformed parent.
                Nav.SetDestination(Position[Count].transform.localPosition);
                
            }
            yield return new WaitForSeconds(0.01f);
        }
    }
    void GetChildObj()
    {
        Transform[] childList = MovePosition.GetComponentsInChildren<Transform>();
        Position = new GameObject[childList.Length];
        for (int i = 0; i < childList.Length; i++) { Position[i] = childList[i].gameObject; }
    }


}
