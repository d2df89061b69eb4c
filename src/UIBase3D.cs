using UnityEngine;

/// <summary>
/// A UI element (name, health bar, damage number, bubble) drawn by the UI camera over a node of the
/// 3D scene: it sits where followNode plus deltaPos shows through the main camera. The position is
/// worked out again only when the node has moved or beUpdate asks for it.
/// </summary>
public class UIBase3D : UIBase
{
    public Transform followNode;
    public Vector3 deltaPos = Vector3.zero;
    [System.NonSerialized]
    public bool beUpdate = true;

    protected Camera mainCamera;
    protected Camera uiCamera;
    private Vector3 lastPos;

    protected void Awake()
    {
        FindCameras();
        beUpdate = true;
    }

    protected void Update()
    {
        if (CheckPosChanage())
        {
            UpdatePos();
        }
    }

    private void FindCameras()
    {
        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }
        if (uiCamera == null)
        {
            GameObject go = GameObject.FindGameObjectWithTag("GUI Camera");
            if (go != null)
            {
                uiCamera = go.GetComponent<Camera>();
            }
        }
    }

    /// <summary>
    /// True when there is a node to follow and it moved, or an update was asked for.
    /// </summary>
    public bool CheckPosChanage()
    {
        if (followNode == null)
        {
            return false;
        }
        Vector3 pos = followNode.position + deltaPos;
        return beUpdate || pos != lastPos;
    }

    public void UpdatePos()
    {
        if (followNode == null)
        {
            return;
        }
        FindCameras();
        Vector3 target = followNode.position + deltaPos;
        lastPos = target;
        beUpdate = false;

        Vector3 pos = target;
        if (mainCamera != null && uiCamera != null)
        {
            pos = uiCamera.ViewportToWorldPoint(mainCamera.WorldToViewportPoint(target));
        }
        pos.z = transform.position.z;
        transform.position = pos;
    }

    /// <summary>
    /// Maps a point of the UI camera's world into the main camera's world.
    /// </summary>
    public Vector3 UICameraToMain(Vector3 pos)
    {
        FindCameras();
        if (mainCamera == null || uiCamera == null)
        {
            return pos;
        }
        return mainCamera.ViewportToWorldPoint(uiCamera.WorldToViewportPoint(pos));
    }
}
