/*
 * Resets the arrow's local scale to one on each axis when the object starts.
 */
using UnityEngine;

public class GuideArrow : MonoBehaviour {
    void Start() {
        transform.localScale = new Vector3(1.0f,1.0f,1.0f);
    }
}
