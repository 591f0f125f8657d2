/*
 * Checks WindowsManager's window stack on separate displays: focus callbacks, handles returned by
 * PushWindow and lookups by handle or by id. Each PushWindow passes an id, a parameter, an
 * optional callback, a layer name and a display index. Pushing the same id again on one display
 * replaces the earlier window there.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WindowsManagerTests
{
    [Fact]
    public void FocusFollowsPopupsOnTheSameDisplay()
    {
        Game.Start();
        List<string> events = new List<string>();
        // Besides event, id and parameter, the callback records whether a one-button popup is open
        // when it fires, which separates the lost-focus event from the regained one.
        WindowsManager.WindowCallback callback = delegate (WindowsManager.WindowEvent e, WindowID.ID id, int param, GameObject window)
        {
            events.Add(e + " " + id + " " + param + (WindowsManager.Instance.GetWindow(WindowID.ID.OneButtonPopup) != null ? " popup" : ""));
        };
        WindowsManager.Instance.PushWindow(WindowID.ID.Credits, 7, callback, "Windows", 0);
        // A popup on display 1 leaves Credits on display 0 focused, so it adds no event.
        WindowsManager.Instance.PushWindow(WindowID.ID.TwoButtonPopup, 0, null, "Popups", 1);
        WindowsManager.Instance.PushWindow(WindowID.ID.OneButtonPopup, 0, null, "Popups", 0);
        // Credits has already lost focus, so HelpPopup adds no event; only removing the last popup
        // on display 0 restores focus, and the repeated removal adds nothing.
        WindowsManager.Instance.PushWindow(WindowID.ID.HelpPopup, 0, null, "Popups", 0);
        WindowsManager.Instance.RemoveWindow(WindowID.ID.HelpPopup, 0);
        WindowsManager.Instance.RemoveWindow(WindowID.ID.TwoButtonPopup, 1);
        WindowsManager.Instance.RemoveWindow(WindowID.ID.OneButtonPopup, 0);
        WindowsManager.Instance.RemoveWindow(WindowID.ID.OneButtonPopup, 0);

        Assert.Equal(new[] { "WindowOnFocus Credits 7", "WindowLostFocus Credits 7 popup", "WindowOnFocus Credits 7" }, events);
    }

    [Fact]
    public void AWindowIsOpenOncePerDisplayAndGetFindsTheTopMost()
    {
        Game.Start();
        uint first = WindowsManager.Instance.PushWindow(WindowID.ID.OneButtonPopup, 0, null, "Popups", 0);
        Window firstWindow = WindowsManager.Instance.GetWindow(first, 0);
        uint other = WindowsManager.Instance.PushWindow(WindowID.ID.OneButtonPopup, 0, null, "Popups", 1);
        uint second = WindowsManager.Instance.PushWindow(WindowID.ID.OneButtonPopup, 0, null, "Popups", 0);
        Assert.True(first != second && second != other);
        // The handle other lives on display 1, so looking it up on display 0 gives null; first is
        // gone because second replaced it.
        Assert.Null(WindowsManager.Instance.GetWindow(other, 0));
        Assert.Null(WindowsManager.Instance.GetWindow(first, 0));
        // A lookup by id alone returns the top-most window.
        Assert.Same(WindowsManager.Instance.GetWindow(second, 0), WindowsManager.Instance.GetWindow(WindowID.ID.OneButtonPopup));

        WindowsManager.Instance.RemoveWindow(WindowID.ID.OneButtonPopup, 0);
        WindowsManager.Instance.RemoveWindow(WindowID.ID.Credits, 0);
        // One frame lets the removed window be destroyed; Unity's == then reports it as null while
        // the display-1 copy remains.
        Game.Run(Game.FRAME);
        Assert.True(firstWindow == null);
        Assert.True(WindowsManager.Instance.GetWindow(second, 0) == null);
        Assert.True(WindowsManager.Instance.GetWindow(other, 1) != null);
        Assert.Equal(0u, WindowsManager.Instance.PushWindow(WindowID.ID.WorldMap, 0, null, "Windows"));
    }
}
