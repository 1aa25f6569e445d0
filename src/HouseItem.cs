/*
 * Holds inspector-assigned references to seven furniture objects and has no behaviour of its own.
 */
using SimpleJSON;
using UnityEngine;

public class HouseItem : MonoBehaviour
{
    public GameObject Chair;
    public GameObject Couch;
    public GameObject Desk;
    public GameObject Doublebed;
    public GameObject Oven;
    public GameObject Table;
    public GameObject Tv;

}
