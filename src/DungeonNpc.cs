/*
 * MonoBehaviour holding a model Transform, with an empty Start.
 */
using UnityEngine;

public class DungeonNpc : MonoBehaviour {

    public Transform model;

    void Start()
    {

    }
}
