using UnityEngine;
using System.Collections.Generic;

public class PoolManagerInfo : MonoBehaviour 
{
	[System.Serializable]
	public class PoolInfo 
	{
		public PoolInfo()
		{
			m_PrefabFolder = string.Empty;
			m_PrefabName = string.Empty;
			m_GameObject = null;
			// Defaults to one instance so a newly added entry still preloads a copy.
			m_Nb = 1;
			m_Selected = false;
			m_Persistent = false;
		}

		public GameObject m_GameObject;							// Useful in Editor
		public string m_PrefabFolder;							// Folder where the prefab is
		public string m_PrefabName;								// Name of the prefab in the resource folder
		public int m_Nb;										// Number of instances
		public bool m_Selected;									// Use in Editor to display the Prefab info
		public bool m_Persistent;								// If TRUE the pool will never be destroyed
	}


	public List<PoolInfo> m_ObjectPoolInfo;						// Info of all the objects in the pool

	void Awake() 
	{
	}

	void Start ()
	{
		// Runs in Start rather than Awake, so the pool manager gets its own Awake first.
		foreach(PoolInfo oPoolInfo in m_ObjectPoolInfo)
		{
			if(oPoolInfo.m_Persistent)
			{
				Singleton<PoolManager>.Instance.AddPrefabToStaticPool(oPoolInfo.m_PrefabFolder, oPoolInfo.m_PrefabName, null, oPoolInfo.m_Nb);
			}
			else
			{
				// The cast to ObjectPool.OnLoadComplete picks which AddPrefabToPool overload a
				// bare null binds to.
				Singleton<PoolManager>.Instance.AddPrefabToPool(oPoolInfo.m_PrefabFolder, oPoolInfo.m_PrefabName, (ObjectPool.OnLoadComplete)null, oPoolInfo.m_Nb);
			}
		}
	}

	void OnDestroy()
	{
		foreach(PoolInfo oPoolInfo in m_ObjectPoolInfo)
		{
			// Checks Instance for null because the pool manager may already be destroyed during
			// scene or application teardown. Persistent entries are skipped so they stay pooled
			// for the whole session.
			if(oPoolInfo.m_Persistent == false && Singleton<PoolManager>.Instance != null)
			{
				Singleton<PoolManager>.Instance.RemovePrefabFromPool(oPoolInfo.m_PrefabName);
			}
		}
	}

	void Update () 
	{
	}
}
