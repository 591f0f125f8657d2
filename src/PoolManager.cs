/*
 * Pools are kept in two dictionaries keyed only by prefab name, so the same name in a different
 * folder counts as a duplicate. All copies are parented under this manager's transform.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pools by prefab name. Static pools last for the whole session; the others are removed by name.
/// </summary>
public class PoolManager : Singleton<PoolManager>
{
    private Dictionary<string, ObjectPool> m_StaticPools = new Dictionary<string, ObjectPool>();
    private Dictionary<string, ObjectPool> m_Pools = new Dictionary<string, ObjectPool>();

    public void AddPrefabToStaticPool(string i_Folder, string i_Name, ObjectPool.OnLoadComplete i_Callback, int i_Nb)
    {
        // A name that is already pooled is ignored: no new copies are made, i_Nb is not applied
        // and the callback is not called.
        if (!m_StaticPools.ContainsKey(i_Name))
        {
            m_StaticPools.Add(i_Name, new ObjectPool(i_Folder, i_Name, i_Callback, i_Nb, transform));
        }
    }

    public void AddPrefabToPool(string i_Folder, string i_Name, ObjectPool.OnLoadComplete i_Callback, int i_Nb)
    {
        if (!m_Pools.ContainsKey(i_Name))
        {
            m_Pools.Add(i_Name, new ObjectPool(i_Folder, i_Name, i_Callback, i_Nb, transform));
        }
    }

    /// <summary>
    /// Only non-static pools are looked up; a static pool's name, or an unknown name, does nothing.
    /// </summary>
    public void RemovePrefabFromPool(string i_Name)
    {
        ObjectPool _Pool;
        if (m_Pools.TryGetValue(i_Name, out _Pool))
        {
            _Pool.Clear();
            m_Pools.Remove(i_Name);
        }
    }
}
