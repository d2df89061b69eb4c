/*
 * Moves its object each frame along local axes at SpeedX/Y/Z units per second while spawned. If
 * resetTime is positive at Awake, it snaps back to its Awake position every resetTime seconds and
 * restarts that countdown on each respawn.
 */
using UnityEngine;

public class MoveThis : MonoBehaviour 
{
	public float SpeedX;
	public float SpeedY = 1f;
	public float SpeedZ;
	public float resetTime = -1;
	private bool beSpawned = true;
	private bool beReset;
	private Vector3 begin = Vector3.zero;
	private float resetBak;
	
	void Awake () 
	{
		if(resetTime > 0)
		{
			beReset = true;
			begin = this.transform.position;
			resetBak = resetTime;
		}
	}

	void OnSpawned()
	{
		// Without a reset, begin stays Vector3.zero, so respawning places the object at the world
		// origin.
		this.transform.position = begin;
		beSpawned = true;
		if(beReset)
		{
			resetTime = resetBak;
		}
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
			transform.Translate(new Vector3(SpeedX, SpeedY, SpeedZ) * Time.deltaTime);
			if(beReset)
			{
				resetTime -= Time.deltaTime;
				if(resetTime <= 0)
				{
					// Example: resetTime 2 and SpeedY 1 make the object rise about two units, then
					// jump back and repeat.
					resetTime = resetBak;
					transform.position = begin;
				}
			}
		}
	}
}
