using UnityEngine;

/// <summary>
/// One rival slot of the arena window: model node, labels and the challenge button.
/// </summary>
[System.Serializable]
public class PlayerNode
{
    public Transform node;
    public UILabel power;
    public UILabel actorName;
    public UILabel team;
    public UIButtonIntProxy msg;
    public BoxCollider boxCollider;
}
