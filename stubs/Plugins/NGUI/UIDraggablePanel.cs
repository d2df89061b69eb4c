// Replacement for NGUI's UIDraggablePanel: a clipped panel moved by dragging its contents.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
    public delegate void OnDragFinished();

    /// <summary>Called when a drag ends.</summary>
    public OnDragFinished onDragFinished;
    /// <summary>Axes the drag moves along (1 on the x axis: horizontal only).</summary>
    public Vector3 scale = new Vector3(1f, 0f, 0f);

    private bool mPressed;

    public void Press(bool pressed)
    {
        if (mPressed && !pressed && onDragFinished != null)
            onDragFinished();
        mPressed = pressed;
    }

    public void Drag(Vector2 delta)
    {
        MoveRelative(new Vector3(delta.x * scale.x, delta.y * scale.y, 0f));
    }

    /// <summary>Moves the panel's contents while its clipping rectangle stays in place.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            Vector4 cr = panel.clipRange;
            cr.x -= relative.x;
            cr.y -= relative.y;
            panel.clipRange = cr;
        }
    }
}
