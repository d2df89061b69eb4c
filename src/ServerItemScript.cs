/*
 * Holds the label, ServerItem data and three marker objects of one server list entry.
 */
using UnityEngine;

public class ServerItemScript : MonoBehaviour
{
    public UILabel itemName;
    public ServerItem item;
    public GameObject fullObj;
    public GameObject hotObj;
    public GameObject newObj;
}
