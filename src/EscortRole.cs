/*
 * Holds scene references for an escort figure and turns its model to one of two fixed local
 * rotations.
 */
using UnityEngine;

public class EscortRole : MonoBehaviour {
    public PlayMakerFSM fsm;
    public Transform players;
    public Transform actorName;
    public Transform shadow;

	void Start () 
	{
	
	}
    /// <summary>
    /// For a player only the model is rotated; otherwise the shadow is turned as well.
    /// </summary>
    public void Reset(bool isPlayer)
	{
        if (isPlayer == true)
        {
            players.localRotation = new Quaternion(-0.18f, 0.68f, -0.18f, 0.68f);
            
        }
        else
        {
            players.localRotation = new Quaternion(0.14f, 0.74f, -0.2f, -0.62f);
            shadow.localRotation = new Quaternion(-0.13f, -0.63f, -0.1f, 0.75f);
        }
             
    }
  	
}
