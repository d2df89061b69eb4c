/*
 * Plans and drives automatic travel to a target position that may lie on another map, treating
 * each map with teleports as a graph node. SearchBestPath resets state, rebuilds the nodes from
 * the map table and, for a cross-map target, runs a depth-first FindPath that writes one leg per
 * map change into path. Walking then goes leg by leg: SetContrail starts the first leg, and
 * because SetContrailValue is subscribed to WorldMgr's teleport event, each arrival sends the role
 * toward the next teleport until the target map is reached. Stop or arrival clears the auto-search
 * flag, after which teleport events move nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathSearch : ISystem
{
	/// <summary>
	/// Rebuilt for each search; the visited flags persist across the restarts inside one FindPath
	/// run, which is what makes each restart try a different exit.
	/// </summary>
	public List<PathNode> pathNodeList = new List<PathNode>(); 
	public Dictionary<int,MapData> mapDataDic;
	public Dictionary<int,NpcMapPos> npcMapPosDic;
	public Dictionary<int,MapRes> mapResDic;
	/// <summary>
	/// Position ids carry their map as id / 100, so 10305 lies on map 103.
	/// </summary>
	public int endNpcPos;
	public int startNpcPos;
	private bool ifAutoPathSearch = false;
	public int contrailIndex = 0;
	public int pathIndex;
	/// <summary>
	/// Filled only by ContinueFind, from the destination backwards.
	/// </summary>
	public BasePathData[] pathData = new BasePathData[400];
	/// <summary>
	/// Forward route: entry k holds the map left and the map entered; pathIndex counts the filled
	/// entries, with room for 30 legs.
	/// </summary>
	public BasePathData[] path = new BasePathData[30];
	
	public PathSearch()
	{
		PathSearch.Instance = this;
	}

	public static PathSearch Instance{ get ; private set; }
	
	public void Start()
	{
		npcMapPosDic = TableMgr.Instance.GetConfig<NpcMapPos>();
		mapDataDic = TableMgr.Instance.GetConfig<MapData>();
		mapResDic = TableMgr.Instance.GetConfig<MapRes>();
		WorldMgr.Instance.OnTelport += SetContrailValue;
	}

	/// <summary>
	/// For a cross-map target this only fills path; the role does not move until SetContrail is
	/// called.
	/// </summary>
	public void SearchBestPath(int startPosID,int endPosID)
	{
		ClearPathDataArray();
		InitPathNodeList();
		int startMapId = startPosID /100;
		int endMapId = endPosID /100;
		startNpcPos = startPosID;
		endNpcPos = endPosID;
		pathIndex=0;

		if(endMapId == startMapId)
		{
			RegionalRole.Instance.SetCameraFollow(true);
			RegionalRole.Instance.MoveTo(endPosID.ToString());
		}
		else
		{
			ifAutoPathSearch = true;
			FindPath(startMapId,endMapId);
		}
	}

	public void Stop()
	{
		ifAutoPathSearch = false;

		if(RegionalRole.Instance)
		{
			RegionalRole.Instance.Stop();
		}
	}

	private void InitPathNodeList()
	{
		pathNodeList.Clear();
		
		foreach (var temp in mapResDic.Values)
		{
			if(temp.teleport == null)
				continue;

			PathNode node = new PathNode();
			node.mapId = temp.id;
			node.nextNode = temp.teleport;
			node.visitedInfo = new bool[temp.teleport.Length];
			for(int i=0;i<temp.teleport.Length;i++)
			{
				node.visitedInfo[i] = false;
			}

			pathNodeList.Add(node);
		}
	}

	/// <summary>
	/// Backward search: finds a node whose exit into endMapId is not yet visited, records that leg,
	/// then recurses with that node's map as the new target until the start map is reached, where
	/// the start map is appended with startNpcPos.
	/// </summary>
	private void ContinueFind(int startMapId,int endMapId)
	{
		if(endMapId != startMapId)
		{
			foreach(PathNode node in pathNodeList)
			{
				int[] teleportArray = node.nextNode;
				for(int i=0;i<teleportArray.Length;i++)
				{
					int tp = teleportArray[i];
					if(tp == endMapId)
					{
						BasePathData pathdata = new BasePathData();
						pathData[pathIndex] = pathdata;
						if(ExistSamePathNodeOrNot(node,tp))
							continue;
				
						node.visitedInfo[i] = true;
						pathData[pathIndex].mapId = node.mapId;
						pathData[pathIndex].teleport = teleportArray[i];
						endMapId = node.mapId;
						pathIndex++;

						ContinueFind(startMapId,endMapId);
						return;
					}
				}
			}
		}

		if(startMapId == endMapId)
		{
			BasePathData pathdata = new BasePathData();
			pathData[pathIndex] = pathdata;
			pathData[pathIndex].mapId = startMapId;
			pathData[pathIndex].teleport = startNpcPos;
		}
	}

	//正方向搜索路径，可以确保起始点的准确性
	private void FindPath(int startMapId,int endMapId)
	{
		if(startMapId != endMapId)
		{
			PathNode startNode = pathNodeList.Find(temp =>{return temp.mapId == startMapId;});
			// A start map with no teleports is not a node, so no path leads out of it.
			if(startNode == null)
			{
				ifAutoPathSearch = false;
				Debugger.Log("Path Search Failed!!");
				return;
			}
			for(int i=0;i<startNode.nextNode.Length;i++)
			{
				if(startNode.visitedInfo[i] == false)
				{
					BasePathData pathdata = new BasePathData();
					path[pathIndex] = pathdata;
					PathNode nextPathNode = pathNodeList.Find(next =>{return next.mapId == startNode.nextNode[i];});
					// A map with no node is accepted only if it is the target; a map with a node
					// is rejected if the route already left from it. Example: start 1 exits to
					// [2,3], map 2 exits to [1,4], target 4 has no teleports: path[0] is 1→2, then
					// from 2 exit 1 is rejected as revisited and 4 is accepted, so path[1] is 2→4.
					if(nextPathNode == null ? startNode.nextNode[i] != endMapId : ExistSameMapId(nextPathNode))
					{
						path[pathIndex] = null;
						continue;
					}
					pathdata.mapId = startMapId;
					pathdata.teleport = startNode.nextNode[i];

					pathIndex++;
					startMapId = startNode.nextNode[i];
					startNode.visitedInfo[i] = true;
					FindPath(startMapId,endMapId);
					return;
				}
			}

			// Dead end: the arrays are cleared and the walk restarts from the original start map,
			// keeping the visited flags so the next try picks a different exit; once the start map
			// itself has no exit left, the search gives up.
			ClearPathDataArray();
			if(startMapId == startNpcPos/100)
			{
				ifAutoPathSearch = false;
				Debugger.Log("Path Search Failed!!");
				return;
			}
			FindPath(startNpcPos/100,endMapId);
		}
		else
		{
			Debugger.Log("Path Search Success!!");
		}
	}

    /// <summary>
    /// 判断是否存在重复的地图
    /// </summary>
    /// <returns><c>true</c>, if same map identifier was existed, <c>false</c> otherwise.</returns>
    /// <param name="node">Node.</param>
	private bool ExistSameMapId(PathNode node)
	{
		for(int i=0;i<pathIndex;i++)
		{	
			if(path[i] != null && path[i].mapId == node.mapId)
			{
				return true;
			}
		}

		return false;
	}

    /// <summary>
    /// 判断是否存在重复访问的传送口
    /// </summary>
    /// <returns><c>true</c>, if same path node or not was existed, <c>false</c> otherwise.</returns>
    /// <param name="node">Node.</param>
    /// <param name="port">Port.</param>
	private bool ExistSamePathNodeOrNot(PathNode node,int port)
	{
		for(int i=0;i<node.nextNode.Length;i++)
		{	
			if(node.nextNode[i] == port && node.visitedInfo[i] == true)
			{
				return true;
			}
		}

		return false;
	}

	public void SetContrail()
	{
		contrailIndex = 0;
		int startMapId = startNpcPos /100;
		SetContrailValue(startMapId);
	}

	/// <summary>
	/// Called by SetContrail for the first leg and by the teleport event for each later one, so
	/// contrailIndex advances once per map entered and picks path entry k on the k-th map.
	/// </summary>
	private void SetContrailValue(int mapId)
	{
		if(!ifAutoPathSearch)
			return;

		int i = contrailIndex;
		int toMapId = endNpcPos /100;
		string toPos = string.Empty;
		BasePathData data = new BasePathData();
		// Past the filled entries, data stays a new empty entry.
		if(i <=pathIndex)
		{
			data = path[i];
		}
		if(mapId == toMapId)
		{
			toPos = endNpcPos.ToString();
			ifAutoPathSearch = false;
		}
		else
		{
			toPos = "teleport:"+data.teleport;
		}

		RegionalRole.Instance.SetCameraFollow(true);
		RegionalRole.Instance.MoveTo(toPos);


		contrailIndex ++;
	}

	/// <summary>
	/// Visited flags in pathNodeList are left untouched.
	/// </summary>
	private void ClearPathDataArray()
	{
		pathIndex = 0;
		for(int i = 0;i<pathData.Length-1;i++)
		{
			pathData[i] = null;
		}

		for(int i = 0;i<path.Length-1;i++)
		{
			path[i] = null;
		}

	}

	public void ShutDown()
    {
    }

	public void RegisterAbr(){}
}
