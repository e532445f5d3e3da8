// Stands in for Path-o-logical PoolManager: the table of spawn pools by name (global namespace, as the callers use it).
using System.Collections.Generic;

public static class PoolManager {
	// A SpawnPool adds itself here under its poolName when it awakes; a missing name throws.
	public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
}
