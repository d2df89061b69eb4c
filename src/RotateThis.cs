/*
 * Rotates its object each frame by SpeedX/Y/Z degrees per second around local axes, only while
 * spawned, so it stops between despawn and respawn.
 */
using UnityEngine;

public class RotateThis : MonoBehaviour 
{
	public float SpeedY;
	public float SpeedZ;
	public float SpeedX = 90f;
	private bool beSpawned = true;
	
	void OnSpawned()
	{
		beSpawned = true;
	}
	
	void OnDespawned()
	{
		beSpawned = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(beSpawned)
		{
			transform.Rotate(new Vector3(SpeedX, SpeedY, SpeedZ) * Time.deltaTime);
		}
	}
}
