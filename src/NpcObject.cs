/*
 * Walks an NPC's NavMeshAgent round the child transforms of MovePosition in a loop. It sets the
 * Animator's Speed_f from how far the NPC moved since the previous tick. Awake gathers the
 * waypoints and starts a coroutine that, on a short timer, updates the animation, advances the
 * waypoint index on arrival and re-issues the destination. Unlike CarObject, it has no pause.
 */
using UnityEngine;
using System.Collections;

public class NpcObject : MonoBehaviour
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
        Ani = GetComponent<Animator>();
        Nav.enabled = false;
        GetChildObj();
        Nav.enabled = true;

        // Index 0 of Position is MovePosition's own Transform, so the loop runs over indices 1 to
        // Length-1 and wraps back to 1.
        Count = 1;

        StartCoroutine(_Update());

    }

    /// <summary>
    /// Compares the XZ localPosition with the value from the previous call: any horizontal movement
    /// gives 0.6 and none gives 0. PrePosition starts at zero, so the first call reports moving
    /// unless the NPC starts at the origin. A call from elsewhere also shifts the baseline for the
    /// next tick.
    /// </summary>
    public void AnimatorCheck(Transform t, ref Animator ani)
    {
        NowPosition = t.transform.localPosition;
        float _Distance = Vector3.Distance(new Vector3(NowPosition.x, 0f, NowPosition.z), new Vector3(PrePosition.x, 0f, PrePosition.z));
        if (_Distance <= 0f) { ani.SetFloat("Speed_f", 0f); }
        else { ani.SetFloat("Speed_f", 0.6f); }
        PrePosition = NowPosition;

    }

    IEnumerator _Update()
    {
        while (true)
        {

            AnimatorCheck(this.transform, ref Ani);
            Distance = Vector3.Distance(new Vector3(transform.position.x, 0f, transform.position.z), new Vector3(Position[Count].transform.position.x, 0f, Position[Count].transform.position.z));
            if (Distance <= 0.1f)
            {
                Count++;
                if (Count > Position.Length - 1) { Count = 1; }
            }
            Nav.SetDestination(Position[Count].transform.position);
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
