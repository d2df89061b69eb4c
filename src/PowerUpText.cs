/*
 * Floating 3D label that names a combat effect by type and, for some types, shakes the camera.
 * Awake finds the camera root's PlayMaker state machine and the "shake" setting; SetType then sets
 * the text and color and sends the shake event.
 */
using System;
using UnityEngine;

public class PowerUpText : UILabel3D
{
    private const int both = 3;
    public int type;

    private PlayMakerFSM fsm;
    private CVar shake;

    /// <summary>
    /// Types 0 to 2 index this array and the color array in step.
    /// </summary>
    private readonly string[] detail = {"闪避", "暴击", "破击"};

    private readonly Color[] clrs =
    {
        new Color(0.98f, 0.416f, 0.04f, 1),
        new Color(0.97f, 0.204f, 0.204f, 1),
        new Color(0.94f, 1f, 0.153f, 1)
    };


    void Awake()
    {
        base.Awake();
        // Requires an object tagged CameraRoot carrying a PlayMakerFSM.
        GameObject obj =  GameObject.FindGameObjectWithTag("CameraRoot");
        fsm =  obj.GetComponent<PlayMakerFSM>();
        shake = CVar.GetSafeCvar("shake",true);

    }

    public void SetType(int type)
    {
        // Type 3 shows two words at once using NGUI color tags, so encoding is switched on; other
        // types use a single word with a plain label color.
        if (type == both)
        {
            label.supportEncoding = true;
            label.text = "[F73333]暴击[-] [EFFF27]破击[-]";
        }
        else
        {
            label.supportEncoding = false;
            label.text = detail[type];
            label.color = clrs[type];
        }
        // Odd types (1 and 3) shake the camera, only when the shake setting is on.
        if ((type & 1) != 0 && shake.Boolean)
        {
            fsm.SendEvent("ShakeCamera");
        }
    }
}
