/*
 * Drives a NavMeshAgent round a loop of waypoints taken from the child transforms of MovePosition.
 * It pauses the agent while any NPC- or Player-tagged collider is inside its trigger. A coroutine
 * started in Awake checks the distance to the current waypoint on a short timer, advances the
 * index on arrival, and re-issues the destination while the agent is enabled.
 */
using UnityEngine;
using System.Collections;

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
    int Inside;

    void Awake()
    {
        Nav = GetComponent<NavMeshAgent>();
        Nav.enabled = false;
        GetChildObj();
        Nav.enabled = true;

        // GetComponentsInChildren puts MovePosition's own Transform at index 0, so the loop starts
        // at 1 and never targets the parent.
        Count = 1;

        StartCoroutine(_Update());
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "NPC" || other.tag == "Player")
        {
            // Stops the agent while a person or the player is inside the trigger and resumes once
            // the last one has left.
            Inside++;
            Nav.enabled = false;
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.tag == "NPC" || other.tag == "Player")
        {
            if (--Inside == 0) Nav.enabled = true;
        }
    }
    IEnumerator _Update()
    {
        while (true)
        {
            // Distance is measured on the XZ plane, so a height difference between car and
            // waypoint does not stop arrival.
            Distance = Vector3.Distance(new Vector3(transform.position.x, 0f, transform.position.z), new Vector3(Position[Count].transform.position.x, 0f, Position[Count].transform.position.z));
            if (Distance <= 0.1f)
            {
                Count++;
                // Example: a parent with three child points gives Position length 4, and Count
                // cycles 1, 2, 3, 1.
                if (Count > Position.Length - 1) { Count = 1; }
            }
            // While paused by the trigger no destination is set, and the first tick after the
            // agent is re-enabled sets it again.
            if (Nav.enabled)
            {
                Nav.SetDestination(Position[Count].transform.position);
                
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
