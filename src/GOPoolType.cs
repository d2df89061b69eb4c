/*
 * Wraps a pooled GameObject with a type tag, its first position, an in-use flag and an expiry
 * time. The tags are distinct powers of two compared by equality, and each state change refreshes
 * the expiry.
 */
using UnityEngine;

public class GOPoolType {
    public const int FightActor = 1;
    public const int RegionActor = 2;
    public const int RobotActor = 4;
    public const int EscortActor = 8;
    public const int NormalActor = 16;

    public const int Map = 1024;
}

public class GcGameObject {
    public GameObject go;
    public long time;
    public int type;
    public bool use;
    public string name;
    private Vector3 pos;
    public GcGameObject(GameObject go, int type) {
        this.go = go;
        this.type = type;
        // This is captured once, so ResetPos returns the object here and not to any later parking
        // spot.
        pos = go.transform.position;
        use = false;
        name = go.name;
        SetTime();
    }

    public void ResetPos() {
        go.transform.position = pos;
    }

    public bool TimeOut() {
        // Only unused entries expire. For example, a fight actor released at ServerTime 100 gets
        // time 140 and times out from 140 on.
        return (!use && FrameWork.Instance.ServerTime - time >= 0);
    }

    public void UnUse() {
        use = false;
        SetTime();
    }

    public void ReUse() {
        use = true;
        SetTime();
    }

    private void SetTime() {
        // The starting 20 is always overwritten: maps get 20 seconds, fight and robot actors 40,
        // and every other type 30.
        int sec = 20;
        switch (type) {
            case GOPoolType.Map:
                sec = 20;
                break;
            case GOPoolType.FightActor:
                sec = 40;
                break;
            case GOPoolType.RobotActor:
                sec = 40;
                break;
            default:
                sec = 30;
                break;
        }

        time = FrameWork.Instance.ServerTime + sec;
    }
}
