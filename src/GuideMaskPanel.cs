/*
 * Drives one step of the tutorial guide. It marks the target object held by GuideManager, blocks
 * other clicks with a screen-sized mask, and keeps an arrow next to the target. AddMessageToObject
 * is the per-step entry: it attaches a button proxy carrying the guide id, which routes clicks
 * through TriggerGuideEvent to GuideManager.OnGuideBtnClick. It then creates the mask, moves the
 * target's collider in z and places the arrow. ResetColliderPos restores the collider from
 * savedPos and removes the proxy. All step state (savedObject, savedTran, guideArrow,
 * curGuideInfo) is shared through GuideManager.Instance.
 */
using UnityEngine;

public class GuideMaskPanel : MonoBehaviour {

    public GameObject maskObj;
    public int guideIndex;
    public UIButtonIntProxy message;
    /// <summary>
    /// The target collider's center z is set to this value, 10 beyond maskZ (-260), so the target's
    /// collider lies further along negative z than the mask's.
    /// </summary>
    private const float canTriggerZOrder = -270.0f;
    private const float arrowWidth = 15.0f;                     // 箭头的宽
    private const float arrowHeight = 20.0f;                    // 箭头的高
    /// <summary>
    /// Indexed by direction minus one, so directions 1 to 4 map to these rotations in degrees about
    /// z.
    /// </summary>
    public float[] arrowAngle = { 0.0f, 95.0f, 180.0f, 270.0f };      //箭头控件的四个朝向

    /// <summary>
    /// Holds the target collider's original center, or the target's local position when it has no
    /// collider. ResetColliderPos writes this value back.
    /// </summary>
    public Vector3 savedPos = new Vector3();
    public float zPos = -50.0f;
    public float maskZ = -260.0f;
    /// <summary>
    /// SetArrowPosition recomputes this as half the screen height and divides pixel-sized offsets
    /// by it before adding them to world positions.
    /// </summary>
    private float camRatio = 240.0f;

    void Start() {
    }

    /// <summary>
    /// Creates the mask only once; later steps reuse maskObj. The mask's collider is sized to the
    /// screen, and its clicks are routed to DoNothingWithCollider, so a tap on the mask does
    /// nothing.
    /// </summary>
    void CreateMaskCollider() {
        if (maskObj != null) {
            return;
        }
        maskObj = UnGfx.CreateGameObjectFromPrefab("Prefabs/UI/UIMask");
        maskObj.name = "myMaskObj";
        Vector3 pos = maskObj.transform.localPosition;
        pos.x = 0;
        pos.z = maskZ;
        maskObj.transform.localPosition = pos;

        BoxCollider collider = maskObj.GetComponent<BoxCollider>();
        // This sets the same transform again, this time with y also zeroed.
        collider.transform.localPosition = new Vector3() { z = maskZ };
        collider.size = new Vector3(Screen.width, Screen.height, 0);

        UIButtonMessage btnMessage = UnGfx.GetSafeComponent<UIButtonMessage>(maskObj);
        btnMessage.target = gameObject;
        btnMessage.functionName = "DoNothingWithCollider";
        UnGfx.Attach(transform, maskObj.transform);
    }

    void DoNothingWithCollider() {
        
    }

	/// <summary>
	/// With no saved target the guide is started again. Otherwise the arrow is placed every frame,
	/// so it follows a moving target, while a step is current (the last step's arrow lives until
	/// the end of its frame).
	/// </summary>
	void Update () {
        if (GuideManager.Instance.savedTran == null) {
            GuideManager.Instance.StartGuide();
        } else if (GuideManager.Instance.guideArrow != null && GuideManager.Instance.curGuideInfo != null) {
            SetArrowPosition();
        }		
	}

    public void AddMessageToObject(GameObject go) {
        message = go.AddComponent<UIButtonIntProxy>();
        // The proxy hands guideId to TriggerGuideEvent as its data, so curGuideInfo must already
        // be set when this runs.
        message.data = GuideManager.Instance.curGuideInfo.guideId;
        message.target = gameObject;
        message.functionName = "TriggerGuideEvent";
        CreateMaskCollider();
        // Saves the collider's center before changing it; ResetColliderPos relies on that saved
        // value to undo the change.
        GetColliderByObject();
        SetArrowPosition();
    }

    void RemoveMessage() {
        if (message != null) {
            // Destroys only the proxy component, not the target object it was added to.
            Destroy(message);
        }
    }

    void SetArrowPosition() {
        // Example: on a 480-pixel-high screen camRatio is 240, so the default offset of 30 + 15
        // pixels moves the arrow 0.1875 units.
        camRatio = Screen.height / 2.0f;
        GuideInfo tempInfo = GuideManager.Instance.curGuideInfo;
        GameObject arrow = GuideManager.Instance.guideArrow;
        GameObject saveObj = GuideManager.Instance.savedObject;
        BoxCollider collider = GuideManager.Instance.savedObject.GetComponent<BoxCollider>();
        // Half the collider's size is used as the offset. With no collider, or a half-size under
        // 2, the offset falls back to 30.
        float wid = collider != null ? 0.5f * collider.size.x : 0f;
        float len = collider != null ? 0.5f * collider.size.y : 0f;
        if (wid < 2)
        {
            wid = 30;
        }
        if (len < 2)
        {
            len = 30;
        }
        // A target whose name matches a HUD menu command gets a horizontal offset of 80; null menu
        // slots are skipped.
        for (int i = 0; i < FrameWork.Instance.hudModel.menuOrder.Length; i++) {
            if(FrameWork.Instance.hudModel.menuOrder[i] == null){
                continue;
            }
            string cmd = FrameWork.Instance.hudModel.menuOrder[i].menuData.cmd;
            if (GuideManager.Instance.curGuideInfo.targetName == cmd)
            {
                wid = 80;
                break;
            }
        }
        // This target is forced back to 30 by 30, even after the menu check.
        if (tempInfo.targetName == "TaskEnterButton")
        {
            wid = 30;
            len = 30;
        }
        int dir = 1;
        dir = tempInfo.direction;
        // Direction 1 places the arrow at x minus, y plus relative to the target; 2 at x minus, y
        // minus; 3 at x plus, y minus; 4 at x plus, y plus. Any other value leaves the arrow where
        // it was. Every case adds maskZ / camRatio to z.
        switch (dir) {
            case 1:
                arrow.transform.position = new Vector3() {
                    x = saveObj.transform.position.x - (wid + arrowWidth) / camRatio,
                    y = (saveObj.transform.position.y + (len + arrowHeight) / camRatio),
                    z = saveObj.transform.position.z + maskZ / camRatio
                };
                // Rotation is overwritten before Rotate because Rotate is relative to the current
                // rotation. Since this runs every frame, the angle would otherwise keep adding up.
                arrow.transform.rotation = new Quaternion(0, 0, 0, 0);
                arrow.transform.Rotate(new Vector3(0,0,arrowAngle[dir-1]));
                break;
            case 2:
                arrow.transform.position = new Vector3() {
                    x = saveObj.transform.position.x - (wid + arrowWidth) / camRatio,
                    y = (saveObj.transform.position.y - (len + arrowHeight) / camRatio),
                    z = saveObj.transform.position.z + maskZ / camRatio
                };
                arrow.transform.rotation = new Quaternion(0, 0, 0, 0);
                arrow.transform.Rotate(new Vector3(0, 0, arrowAngle[dir - 1]));
                break;
            case 3:
                arrow.transform.position = new Vector3() {
                    x = saveObj.transform.position.x + (wid + arrowWidth) / camRatio,
                    y = saveObj.transform.position.y - (len + arrowHeight)  /camRatio,
                    z = saveObj.transform.position.z + maskZ / camRatio
                };
                arrow.transform.rotation = new Quaternion(0, 0, 0, 0);
                arrow.transform.Rotate(new Vector3(0, 0,arrowAngle[dir-1]));
                break;
            case 4:
                arrow.transform.position = new Vector3() {
                    x = saveObj.transform.position.x + (wid + arrowWidth) / camRatio,
                    y = saveObj.transform.position.y + (len + arrowHeight) / camRatio,
                    z = saveObj.transform.position.z + maskZ / camRatio
                };
                arrow.transform.rotation = new Quaternion(0, 0, 0, 0);
                arrow.transform.Rotate(new Vector3(0,0,arrowAngle[dir-1]));
                break;
        }	
    }

    /// <summary>
    /// Saves the target's collider center into savedPos and moves the center to z =
    /// canTriggerZOrder; two named targets get their own z of -5 and -470 instead. Without a
    /// collider, it only saves the local position and changes nothing.
    /// </summary>
    void GetColliderByObject() {
        BoxCollider collider = GuideManager.Instance.savedObject.GetComponent<BoxCollider>();
        if (collider != null) { 
            savedPos = collider.center;        
        } else {
            savedPos.x = GuideManager.Instance.savedObject.transform.localPosition.x;
            savedPos.y = GuideManager.Instance.savedObject.transform.localPosition.y;
            savedPos.z = GuideManager.Instance.savedObject.transform.localPosition.z;
            return;
        }
        collider.center = new Vector3(savedPos.x, savedPos.y, canTriggerZOrder);
        if(GuideManager.Instance.savedObject.name == GuideManager.Instance.KDropSureBtn){
            collider.center = new Vector3(savedPos.x, savedPos.y, -5);
        }
        if (GuideManager.Instance.savedObject.name == GuideManager.Instance.KAutoOnLine) {
            collider.center = new Vector3(savedPos.x, savedPos.y, -470);
        }
    }

    void TriggerGuideEvent(object sender) {
        GuideManager.Instance.OnGuideBtnClick((int)sender);
    }

    public void ResetColliderPos() {
        if (GuideManager.Instance != null)
        {
            if (GuideManager.Instance.savedObject != null)
            {
                BoxCollider collider = GuideManager.Instance.savedObject.GetComponent<BoxCollider>();
                if ( collider != null)
                {
                    collider.center = savedPos;
                }
                RemoveMessage();
            }
        }
    }
}
