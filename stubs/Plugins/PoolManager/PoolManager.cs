// Replacement for PoolManager's PoolManager: the table of named SpawnPools.
using System.Collections.Generic;

namespace PathologicalGames
{
    public static class PoolManager
    {
        /// <summary>Every live SpawnPool by its poolName; a pool adds itself on Awake and leaves on destroy.</summary>
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict : Dictionary<string, SpawnPool>
    {
    }
}
