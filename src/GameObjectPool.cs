/*
 * Keeps released scene objects in lists keyed by resource name so they can be reused instead of
 * reloaded. The Gc methods park an object and mark its entry unused, and the Allocate methods hand
 * back the first unused entry of the requested type and reactivate it. CacheObject tracks objects
 * that are already in use. Update destroys entries whose idle time has run out and unloads keys
 * left empty. OnLeaveScene forces entries still in use back into the pool, and ShutDown tears
 * everything down.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pools scene objects per resource key. Each entry carries a type tag: 1 fight actor, 2 region, 4
/// robot, 8 escort, 16 normal, 1024 map. Allocation only hands back an entry whose tag matches.
/// </summary>
public static class GameObjectPool
{
	/// <summary>
	/// Maps each resource key to every entry tracked for it, used or not; one list can hold entries
	/// with different type tags.
	/// </summary>
	private static Dictionary<string,List<GcGameObject>> pool;

	static GameObjectPool()
	{
		pool = new Dictionary<string, List<GcGameObject>>();
	}
	public static void Start()
	{
		// Registers the GOPList console command, which is handled by ListAll.
		CmdTable.RegisterCommand("GOPList", ListAll);
	}
	private static void ListAll(params string[] args)
	{
		Debugger.Log("Begin list GameObject in pool");
		// args[1], when present, filters by type, e.g. "GOPList 4"; -1 lists every type. A
		// non-numeric filter makes int.Parse throw.
		int type = -1;
		if(args.Length > 1)
		{
			type = int.Parse(args[1]);
		}
		foreach(var item in pool)
		{
			Debugger.Log("Key Res {0} exists", item.Key);
			foreach(var entry in item.Value)
			{
				if(type == -1 || entry.type == type)
				{
					// The printed time is the seconds left before expiry. A negative value means
					// the entry is already past it, which only matters while it is unused.
					Debugger.Log("GameObeject in pool is {0} type is {1} time is {2}", entry.go.name, entry.type, entry.time - FrameWork.Instance.ServerTime);
				}
			}
		}
	}

	/// <summary>
	/// Destroys every pooled object, unloads each key's resource, then empties the pool.
	/// </summary>
	public static void ShutDown()
	{
		foreach(var item in pool)
		{
			foreach(var entry in item.Value)
			{
				GameObject.Destroy(entry.go);
			}
			// Each key's resource is unloaded only after all of its objects are destroyed.
			DownLoad.UnLoad(item.Key);
		}
		pool.Clear();
	}

	/// <summary>
	/// An object already tracked under the key is only marked unused; a new one is appended. A key
	/// not yet pooled is accepted only if DownLoad.FileExists reports it. Otherwise the object is
	/// logged and left where it is, neither parented nor moved.
	/// </summary>
	private static void GcObject(GameObject obj, string key, int type)
	{
		List<GcGameObject> list;
		if(pool.TryGetValue(key,out list))
		{
			// Matching by reference stops a repeated release of the same object from adding a
			// second entry.
			var pooled = list.Find((p)=>{ return p.go == obj; });
			if(pooled == null)
			{
				GcGameObject gcObj = new GcGameObject(obj, type);
				list.Add(gcObj);
			}
			else
			{
				// UnUse also restarts the idle timer, so a re-released object gets its full expiry
				// time again.
				pooled.UnUse();
			}
		}
		else if(DownLoad.FileExists(key))
		{
			list = new List<GcGameObject>();
			GcGameObject gcObj = new GcGameObject(obj, type);
			pool[key] = list;
			list.Add(gcObj);
			Debugger.Log("GameObjectPool Add key {0}, obj {1}, type {2}", key, obj.name, type);
		}
		else
		{
			Debugger.LogError("GameObjectPool Add error key {0}, obj {1}, type {2}", key, obj.name, type);
			return;
		}
		// Parks the object under FrameWork at height 65536 so it sits far above the scene until
		// reused.
		obj.transform.parent = FrameWork.Instance.transform;
		obj.transform.position = new Vector3(0, 65536, 0);
	}

	public static void GcFightActor(GameObject obj, string key)
	{
		GcObject(obj, key, GOPoolType.FightActor);
		// Renderer.material gives each renderer its own material instance. Alpha is reset to 1 so
		// an actor faded out earlier comes back opaque.
		var renders = obj.GetComponentsInChildren<Renderer>();
		foreach(var item in renders)
		{
			if(item.material.shader.name == "Custom/TextureOpaque")
			{
				var col = item.material.GetColor("_Color");
				col.a = 1;
				item.material.SetColor("_Color", col);
			}
		}
		// Deactivation must follow GcObject, since AllocateFightActor only takes inactive objects.
		obj.SetActive(false);
	}

	public static void GcMap(GameObject obj, string key,bool scale)
	{
		GcObject(obj, key, GOPoolType.Map);
		// true resets the scale to one; false keeps whatever scale the map had.
		obj.transform.localScale = scale ? Vector3.one : obj.transform.localScale;
		obj.SetActive(false);
	}

	// other actor such as region and escort and robot
	public static void GcActor(GameObject obj, string key,int type)
	{
		GcObject(obj, key, type);
		// Unlike GcFightActor, there is no material reset here; the object is only pooled and
		// hidden.
		obj.SetActive(false);
	}

	/// <summary>
	/// Returns the first unused entry with the requested type, or null. If that entry's GameObject
	/// was destroyed elsewhere, the entry stays in the list with time 0 and null is returned, so
	/// the caller must create a fresh object.
	/// </summary>
	private static GameObject AllocateObject(string name, int type)
	{
		List<GcGameObject> list;
		GameObject obj = null;
		if(pool.TryGetValue(name,out list) && list.Count > 0)
		{
			// The first match in list order wins, so entries added earlier are reused before newer
			// ones.
			GcGameObject gcObj = list.Find((p) => { return p.type == type && p.use == false; });
			if(gcObj != null)
			{
				if(gcObj.go != null)
				{
					// ResetPos runs before ReUse and moves the object from the parking height back
					// to the position it had when first registered.
					gcObj.ResetPos();
					obj = gcObj.go;
					gcObj.ReUse();
				}
				else
				{
					gcObj.use = false;
					// With time 0, TimeOut is true once ServerTime is non-negative, so the next
					// Update removes this dead entry.
					gcObj.time = 0;
					Debugger.LogWarning("Gameobject in pool has been destroyed key is {0}, name is {1}, type is {2}", name, gcObj.name, gcObj.type);
				}
			}
		}
		return obj;
	}

	public static Actor AllocateFightActor(string name, ActorData data)
	{
		Actor actor = null;
		GameObject obj = AllocateObject(name, GOPoolType.FightActor);
		if(obj != null && !obj.activeSelf)
		{
			// Fight actors keep the FrameWork parent that GcObject set; only the robot, region,
			// escort and normal paths detach.
			obj.SetActive(true);
			actor = obj.GetComponent<Actor>();
			actor.ResetData(data);
		}
		return actor;
	}

	public static RobotPlayer AllocateRobotActor(string name, MapPlayer data)
	{
		RobotPlayer actor = null;
		GameObject obj = AllocateObject(name, GOPoolType.RobotActor);
		if(obj != null && !obj.activeSelf)
		{
			obj.SetActive(true);
			// Detaches from the FrameWork parent assigned when the object was pooled.
			obj.transform.parent = null;
			actor = obj.GetComponent<RobotPlayer>();
			// The rank name comes from RankSys using the player's wenId and wuId and is passed to
			// Reset with the name and poten.
			var rankName = RankSys.Instance.GetRankName(data.wenId,data.wuId);
			actor.Reset(data.name,data.poten,rankName);
		}
		return actor;
	}

	public static GameObject AllocateRegionActor(string name)
	{
		GameObject obj = AllocateObject(name, GOPoolType.RegionActor);
		if(obj != null)
		{
			obj.SetActive(true);
			obj.transform.parent = null;
			obj.name = name;
			var actor = obj.GetComponent<RegionalRole>();
			actor.Reset();
		}
		return obj;
	}

	public static EscortRole AllocateEscortActor(string name,bool isPlayer)
	{
		GameObject obj = AllocateObject(name, GOPoolType.EscortActor);
		EscortRole actor = null;
		if(obj != null)
		{
			obj.SetActive(true);
			obj.transform.parent = null;
			obj.name = name;
			actor = obj.GetComponent<EscortRole>();
			actor.Reset(isPlayer);
		}
		return actor;
	}

	public static GameObject AllocateNormalActor(string name)
	{
		GameObject obj = AllocateObject(name, GOPoolType.NormalActor);
		if(obj != null)
		{
			obj.SetActive(true);
			obj.transform.parent = null;
		}
		return obj;
	}

	public static GameObject AllocateMap(string name)
	{
		GameObject obj = AllocateObject(name, GOPoolType.Map);
		if(obj != null && !obj.activeSelf)
		{
			// Maps also stay under the FrameWork parent; allocation only makes them active again.
			obj.SetActive(true);
		}
		return obj;
	}

	/// <summary>
	/// Registers an object that is in use right now, without the FileExists check. Returns the new
	/// entry, or null when the object was already tracked and only marked reused.
	/// </summary>
	public static GcGameObject CacheObject(GameObject obj,string key, int type)
	{
		List<GcGameObject> list;
		GcGameObject gcObj = null;
		if(pool.TryGetValue(key,out list))
		{
			var pooled = list.Find((p)=>{ return p.go == obj; });
			if(pooled == null)
			{
				gcObj = new GcGameObject(obj, type);
				// New entries start in use, so they can be neither allocated nor expired until
				// released through a Gc method or OnLeaveScene.
				gcObj.use = true;
				list.Add(gcObj);
			}
			else
			{
				pooled.ReUse();
			}
		}
		else
		{
			list = new List<GcGameObject>();
			gcObj = new GcGameObject(obj, type);
			gcObj.use = true;
			pool[key] = list;
			list.Add(gcObj);
			// A brand-new key is always accepted here, while GcObject would reject it if
			// DownLoad.FileExists failed.
			Debugger.Log("GameObjectPool Cache key {0}, obj {1}, type {2}", key, obj.name, type);
		}
		return gcObj;
	}

	/// <summary>
	/// Expired entries are collected into temp before removal, because removing from a List while
	/// enumerating it throws. Emptied keys are removed after the loop for the same reason on the
	/// dictionary.
	/// </summary>
	public static void Update()
	{
		List<string> removeKeys = new List<string>();
		foreach(var item in pool)
		{
			// recycle resource
			List<GcGameObject> temp = new List<GcGameObject>();
			foreach(var entry in item.Value)
			{
				if(entry.TimeOut())
				{	
					temp.Add(entry);
				}
			}
			foreach(var entry in temp)
			{
				// The object is destroyed and its entry dropped, so it can never be allocated
				// again.
				GameObject.Destroy(entry.go);
				item.Value.Remove(entry);
			}
			// A list that has just been emptied marks its key for removal, and with it an unload
			// of the key's resource.
			if(item.Value.Count == 0)
			{
				removeKeys.Add(item.Key);
			}
		}
		if(removeKeys.Count > 0)
		{
			foreach(var item in removeKeys)
			{
				Debugger.Log("Remove key " + item);
				// RemoveKey also unloads the resource, so a later object under this key needs a
				// fresh load.
				RemoveKey(item);
			}
		}
	}

	public static void RemoveKey(string key)
	{
		pool.Remove(key);
		// Removing a key also unloads its resource, so later objects under that key need a fresh
		// load.
		DownLoad.UnLoad(key, true);
	}

	/// <summary>
	/// Any entry still marked in use is returned through the pooling method for its type. The
	/// object is already in this key's list, so GcObject only marks it unused and the enumerated
	/// list is not modified.
	/// </summary>
	public static void OnLeaveScene()
	{
		foreach(var item in pool)
		{
			foreach(var entry in item.Value)
			{
				if(entry.use)
				{
					// UnUse clears the flag first; the Gc call below then finds the same entry by
					// reference and calls UnUse again.
					entry.UnUse();
					if(entry.go == null)
					{
						Debugger.LogWarning("Gameobject has been destroyed not gc key is {0}, name is {1}, type is {2}", item.Key, entry.name, entry.type);
						// Setting time to zero lets the next Update drop the entry whose object is
						// gone.
						entry.time = 0;
					}
					else
					{
						Debugger.LogWarning("Gameobject does not gc key is {0}, name is {1}, type is {2}", item.Key, entry.name, entry.type);
						// Types outside the listed tags are only marked unused; they are not
						// parked or hidden.
						switch(entry.type)
						{
						    case GOPoolType.RegionActor:
						    case GOPoolType.RobotActor:
						    case GOPoolType.EscortActor:
						    case GOPoolType.NormalActor:
						        GcActor(entry.go, item.Key, entry.type);
						        break;
						    case GOPoolType.FightActor:
						        GcFightActor(entry.go, item.Key);
						        break;
						    case GOPoolType.Map:
						    	// scale map's localscale 
						    	bool scale = (Application.loadedLevel != (int)GameDefine.GameLevel.Fighting);
						        GcMap(entry.go, item.Key, scale);
						        break;
						}
					}
				}
			}
		}
	}
}
