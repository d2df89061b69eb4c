/*
 * Holds the labels, click proxies and colliders for one row of the mail list, for other code to
 * fill in.
 */
using UnityEngine;
public class MailBar : MonoBehaviour {
	   public UILabel type;
       public UILabel title;
       public UILabel sender;
       public UILabel time;
       public UIButtonIntProxy deleteNode;
       public UIButtonIntProxy mailNode;
       public BoxCollider deleteCollider;
       public BoxCollider mailCollider;
	   public Transform myTransform;
}
