/*
 * The constructor does all the work: it loads the prefab at folder/name from Resources, makes i_Nb
 * inactive copies under the parent, then calls the callback synchronously. Clear destroys every
 * copy and empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Inactive copies of one Resources prefab, made in advance under a parent.
/// </summary>
public class ObjectPool
{
    public delegate void OnLoadComplete(string i_PrefabName);

    private List<GameObject> m_Objects = new List<GameObject>();

    public ObjectPool(string i_Folder, string i_Name, OnLoadComplete i_Callback, int i_Nb, Transform i_Parent)
    {
        GameObject _Prefab = Resources.Load(i_Folder + "/" + i_Name) as GameObject;
        // A missing prefab is only logged; the pool is left empty.
        if (_Prefab == null)
        {
            Debug.LogError("ObjectPool : no prefab " + i_Folder + "/" + i_Name);
        }
        else
        {
            for (int i = 0; i < i_Nb; i++)
            {
                GameObject _Object = Object.Instantiate(_Prefab) as GameObject;
                _Object.SetActive(false);
                _Object.transform.parent = i_Parent;
                m_Objects.Add(_Object);
            }
        }

        // The callback runs even when loading failed and receives only the name, so a failure
        // cannot be told apart from success through it.
        if (i_Callback != null)
        {
            i_Callback(i_Name);
        }
    }

    public void Clear()
    {
        foreach (GameObject _Object in m_Objects)
        {
            // Unity's Object.Destroy takes effect at the end of the frame, not at once.
            Object.Destroy(_Object);
        }
        m_Objects.Clear();
    }
}
