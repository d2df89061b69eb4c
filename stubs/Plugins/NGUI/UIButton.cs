// Replacement for NGUI's UIButton: marks a clickable widget (the game only holds a reference to it).
using UnityEngine;

public class UIButton : MonoBehaviour
{
}
