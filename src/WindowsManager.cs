/*
 * Keeps open windows in a list in push order. A window counts as covered while a "Popups" entry on
 * its display comes after it. PushWindow loads, parents and records a window, and RemoveWindow
 * destroys the newest match. Both walk the list by display index to move focus between windows
 * that were pushed with callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Opens windows from the prefabs "&lt;layer&gt;/&lt;WindowID&gt;" under its UI root, which is kept
/// across scene loads. A window pushed with a callback gets WindowOnFocus at once,
/// WindowLostFocus when a "Popups" window opens after it on its display, and WindowOnFocus again
/// when the last of those popups is removed. A WindowID is open at most once per display: pushing
/// it again takes the old one away.
/// </summary>
public class WindowsManager : Singleton<WindowsManager>
{
    public enum WindowEvent
    {
        WindowOnFocus,
        WindowLostFocus
    }

    public delegate void WindowCallback(WindowEvent i_Event, WindowID.ID i_ID, int i_Param, GameObject i_Window);

    /// <summary>
    /// m_HasFocus is set only for windows pushed with a callback, so only those get focus events.
    /// </summary>
    private class OpenWindow
    {
        public uint m_UID;
        public WindowID.ID m_ID;
        public int m_Param;
        public string m_Layer;
        public int m_DisplayIndex;
        public Window m_Window;
        public WindowCallback m_Callback;
        public bool m_HasFocus;
    }

    public GameObject m_UIRoot;

    private List<OpenWindow> m_OpenWindows = new List<OpenWindow>();
    private uint m_LastUID;

    public uint PushWindow(WindowID.ID i_ID, int i_Param, WindowCallback i_Callback, string i_Layer, int i_DisplayIndex = 0)
    {
        // The path is the layer name, a slash and the enum name. If no prefab loads, 0 is
        // returned, which no window gets since UIDs start at 1.
        GameObject _Prefab = Resources.Load(i_Layer + "/" + i_ID) as GameObject;
        if (_Prefab == null)
        {
            Debug.LogError("WindowsManager : no prefab " + i_Layer + "/" + i_ID);
            return 0;
        }
        // Removing the old copy first may refocus windows below it, and the popup step then takes
        // that focus back.
        RemoveWindow(i_ID, i_DisplayIndex);

        GameObject _WindowObj = Instantiate(_Prefab) as GameObject;
        // The layer must be a direct child of the UI root with that name, or the window gets no
        // parent.
        _WindowObj.transform.parent = m_UIRoot.transform.Find(i_Layer);

        OpenWindow _Open = new OpenWindow();
        _Open.m_UID = ++m_LastUID;
        _Open.m_ID = i_ID;
        _Open.m_Param = i_Param;
        _Open.m_Layer = i_Layer;
        _Open.m_DisplayIndex = i_DisplayIndex;
        _Open.m_Window = _WindowObj.GetComponent<Window>();
        _Open.m_Window.SetWindowInfo(i_ID, i_DisplayIndex);
        _Open.m_Callback = i_Callback;
        m_OpenWindows.Add(_Open);

        if (i_Layer == "Popups")
        {
            // Walks a copy, so a callback that pushes or removes windows does not change the list
            // being iterated.
            foreach (OpenWindow _Below in m_OpenWindows.ToArray())
            {
                if (_Below != _Open && _Below.m_DisplayIndex == i_DisplayIndex && _Below.m_HasFocus)
                {
                    _Below.m_HasFocus = false;
                    _Below.m_Callback(WindowEvent.WindowLostFocus, _Below.m_ID, _Below.m_Param, _Below.m_Window.gameObject);
                }
            }
        }

        if (i_Callback != null)
        {
            // On a non-popup layer, the new window takes focus while windows below it keep theirs.
            _Open.m_HasFocus = true;
            i_Callback(WindowEvent.WindowOnFocus, i_ID, i_Param, _WindowObj);
        }

        return _Open.m_UID;
    }

    public void RemoveWindow(WindowID.ID i_ID, int i_DisplayIndex = 0)
    {
        OpenWindow _Open = m_OpenWindows.FindLast(w => w.m_ID == i_ID && w.m_DisplayIndex == i_DisplayIndex);
        if (_Open == null)
        {
            return;
        }

        int _Index = m_OpenWindows.IndexOf(_Open);
        m_OpenWindows.RemoveAt(_Index);
        Destroy(_Open.m_Window.gameObject);

        // Only windows pushed before the removed one are checked. Each is refocused once no popup
        // follows it on that display: with A, popup P1 and popup P2 open, removing P2 leaves A
        // unfocused, and removing P1 refocuses it.
        foreach (OpenWindow _Below in m_OpenWindows.GetRange(0, _Index))
        {
            if (_Below.m_Callback != null && !_Below.m_HasFocus && _Below.m_DisplayIndex == i_DisplayIndex && !HasPopupAbove(_Below))
            {
                _Below.m_HasFocus = true;
                _Below.m_Callback(WindowEvent.WindowOnFocus, _Below.m_ID, _Below.m_Param, _Below.m_Window.gameObject);
            }
        }
    }

    private bool HasPopupAbove(OpenWindow i_Window)
    {
        for (int i = m_OpenWindows.IndexOf(i_Window) + 1; i < m_OpenWindows.Count; i++)
        {
            if (m_OpenWindows[i].m_Layer == "Popups" && m_OpenWindows[i].m_DisplayIndex == i_Window.m_DisplayIndex)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Changes the drawing order only: the window is drawn last within its layer.
    /// </summary>
    public void PushToFront(WindowID.ID i_ID, int i_DisplayIndex)
    {
        OpenWindow _Open = m_OpenWindows.FindLast(w => w.m_ID == i_ID && w.m_DisplayIndex == i_DisplayIndex);
        if (_Open != null)
        {
            _Open.m_Window.transform.SetAsLastSibling();
        }
    }

    public Window GetWindow(WindowID.ID i_ID)
    {
        // Matches on any display and returns the newest window with that id.
        OpenWindow _Open = m_OpenWindows.FindLast(w => w.m_ID == i_ID);
        return _Open == null ? null : _Open.m_Window;
    }

    public Window GetWindow(uint i_UID, int i_DisplayIndex = 0)
    {
        // The display index must match as well, so a window on another display needs its index
        // passed.
        OpenWindow _Open = m_OpenWindows.Find(w => w.m_UID == i_UID && w.m_DisplayIndex == i_DisplayIndex);
        return _Open == null ? null : _Open.m_Window;
    }
}
