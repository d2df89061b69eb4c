// Replacement for NGUI's UICamera: the UI camera's event settings (which layers receive UI events).
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>Layers whose objects get UI events; 0 blocks all UI input.</summary>
    public LayerMask eventReceiverMask = -1;
}
