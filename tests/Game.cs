/*
 * Shared helpers that drive the whole game through EngineHost for the xUnit tests. Start gives
 * each run a fresh save folder, log writer and random seed before booting the launcher; the button
 * and tap helpers step frames so the game sees each input; RoomAt, Neighbours and Path read
 * LevelBuilder's room grid so WalkTo and Use can cross the maze by tapping. Log collects every
 * Debug line, and NewLog and PlaySimonzRound read it from a remembered offset. Test
 * parallelisation is disabled for the assembly because all this state is static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as the player program does: starts ApplicationLauncher, runs 30 frames per
/// second, presses window buttons and taps world points through the gameplay camera.
/// </summary>
static class Game
{
    /// <summary>
    /// 1/30 s, so Run(1f) steps 30 frames.
    /// </summary>
    public const float FRAME = 1f / 30f;
    /// <summary>
    /// SceneContent.Register runs once per test process, however many times Start is called.
    /// </summary>
    static bool s_Registered;
    public static StringWriter Log;
    /// <summary>
    /// A temporary folder exported as PERSISTENT_DATA_PATH, which Application.persistentDataPath
    /// reads first; a new one is made unless keepSave is set and one already exists.
    /// </summary>
    public static string DataPath;

    public static void Start(int seed = 1, bool keepSave = false)
    {
        if (!s_Registered)
        {
            SceneContent.Register();
            s_Registered = true;
        }
        if (!keepSave || DataPath == null)
        {
            // The "N" format gives 32 hex digits with no hyphens.
            DataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        }
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        Log = new StringWriter();
        // Debug.Log, LogWarning and LogError write to EngineHost.Log, so every logged line lands
        // in this writer.
        EngineHost.Log = Log;
        UnityEngine.Random.seed = seed;
        EngineHost.Start("ApplicationLauncher");
        // Sixty frames of start-up; EnterLevel then expects the main menu window to be open.
        Run(2f);
    }

    public static void Run(float seconds)
    {
        // Rounding keeps float error from dropping a frame: 2.5 s gives 75 steps even if the
        // division lands just under 75.
        for (int i = 0; i < (int)Math.Round(seconds / FRAME); i++)
        {
            EngineHost.Step(FRAME);
        }
    }

    public static T Window<T>(WindowID.ID id) where T : Window
    {
        return WindowsManager.Instance.GetWindow(id) as T;
    }

    public static void Press(WindowID.ID id, string button)
    {
        Window window = WindowsManager.Instance.GetWindow(id);
        Assert.True(window != null, "no open window " + id);
        // Inactive children are included; the first button with a matching name is pressed and one
        // frame is stepped so the game handles it.
        foreach (UIButton b in window.GetComponentsInChildren<UIButton>(true))
        {
            if (b.name == button)
            {
                b.Press();
                EngineHost.Step(FRAME);
                return;
            }
        }
        throw new Exception(id + " has no button " + button);
    }

    public static UIButton Button(WindowID.ID id, string button)
    {
        // Returns null when no button has that name and steps no frame.
        foreach (UIButton b in WindowsManager.Instance.GetWindow(id).GetComponentsInChildren<UIButton>(true))
        {
            if (b.name == button)
            {
                return b;
            }
        }
        return null;
    }

    public static void Tap(Vector3 world)
    {
        // Press in one frame and release in the next, since Input.BeginFrame derives button down
        // and up from the change between frames.
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        EngineHost.SetMouse(true, screen);
        EngineHost.Step(FRAME);
        EngineHost.SetMouse(false, screen);
        EngineHost.Step(FRAME);
    }

    /// <summary>Menu, Play, then the level's button; returns once the level is built and faded in.</summary>
    public static void EnterLevel(int level)
    {
        // Level indices are zero-based while buttons are not: level 0 presses "Level1".
        Press(WindowID.ID.MainMenu, "Play");
        Run(1f);
        Press(WindowID.ID.LevelSelector, "Level" + (level + 1));
        Run(2f);
    }

    public static PlayerController Player
    {
        get { return LevelBuilder.Instance.oPlayer; }
    }

    public static string NewLog(ref int from)
    {
        // from is a character offset into the whole log; the text after it is returned and from
        // moves to the end.
        string all = Log.ToString();
        string text = all.Substring(from);
        from = all.Length;
        return text;
    }

    public static List<T> All<T>() where T : Component
    {
        List<T> list = new List<T>();
        foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(T)))
        {
            list.Add((T)o);
        }
        return list;
    }

    public static Room RoomAt(Vector3 position)
    {
        float size = LevelBuilder.Instance.mRoomSize;
        // Grid cell by flooring world x and z over the room size, indexed [x][z]: with size 12, x
        // = 30 gives column 2; negative coordinates give index -1 and throw.
        return LevelBuilder.Instance.m_RoomRef[(int)Math.Floor(position.x / size)][(int)Math.Floor(position.z / size)];
    }

    static Vector3 Center(Room room)
    {
        float size = LevelBuilder.Instance.mRoomSize;
        // Room position 2 with size 12 gives a centre coordinate of 30.
        return new Vector3(room.m_PositionX * size + size / 2f, 0f, room.m_PositionY * size + size / 2f);
    }

    /// <summary>Rooms joined by an opening, found from the walls each room prefab has.</summary>
    public static List<Room> Neighbours(Room room)
    {
        List<Room> list = new List<Room>();
        Room[][] map = LevelBuilder.Instance.m_RoomRef;
        string[] sides = { "Left", "Up", "Right", "Down" };
        string[] facing = { "Right", "Down", "Left", "Up" };
        // Arrays pair by index: step (0, 1) checks this room's WallLeft and the neighbour's
        // WallRight, step (1, 0) WallUp and WallDown, and so on.
        int[,] steps = { { 0, 1 }, { 1, 0 }, { 0, -1 }, { -1, 0 } };
        for (int i = 0; i < 4; i++)
        {
            int x = room.m_PositionX + steps[i, 0];
            int y = room.m_PositionY + steps[i, 1];
            // Both coordinates are bounded by map.Length, the number of columns; empty cells are
            // skipped.
            if (x < 0 || y < 0 || x >= map.Length || y >= map.Length || map[x][y] == null)
            {
                continue;
            }
            // The rooms count as joined only when neither side has a wall there.
            if (room._transform.Find("Wall" + sides[i]) == null && map[x][y]._transform.Find("Wall" + facing[i]) == null)
            {
                list.Add(map[x][y]);
            }
        }
        return list;
    }

    public static List<Room> Path(Room from, Room to)
    {
        // Breadth-first search; previous maps each reached room to the room it was reached from,
        // and the start maps to null, which ends the walk back.
        Dictionary<Room, Room> previous = new Dictionary<Room, Room> { { from, null } };
        Queue<Room> queue = new Queue<Room>();
        queue.Enqueue(from);
        while (queue.Count > 0)
        {
            Room room = queue.Dequeue();
            foreach (Room next in Neighbours(room))
            {
                if (!previous.ContainsKey(next))
                {
                    previous[next] = room;
                    queue.Enqueue(next);
                }
            }
        }
        List<Room> path = new List<Room>();
        // Walks back from to; when to was never reached the loop does not run and the list is
        // empty, and from == to gives a single room.
        for (Room r = to; r != null && previous.ContainsKey(to); r = previous[r])
        {
            path.Insert(0, r);
        }
        return path;
    }

    /// <summary>Taps room centre after room centre to the room holding the point, then the point.</summary>
    public static void WalkTo(Vector3 target)
    {
        // The path includes the current room first, so the player first re-centres there, and ends
        // at the centre of the target's room.
        foreach (Room room in Path(RoomAt(Player.transform.position), RoomAt(target)))
        {
            TapUntilNear(Center(room), 1f);
        }
    }

    public static void TapUntilNear(Vector3 point, float distance)
    {
        // Up to four tries of 2.5 s each; after the fourth it returns without failing, even if the
        // player is still far away.
        for (int attempt = 0; attempt < 4; attempt++)
        {
            CloseTutorials();
            Tap(point);
            Run(2.5f);
            Vector3 p = Player.transform.position;
            // Distance is measured in the ground plane only, ignoring height.
            if (new Vector2(p.x - point.x, p.z - point.z).magnitude <= distance)
            {
                return;
            }
        }
    }

    public static void CloseTutorials()
    {
        // Waits 0.6 s before and after each OK, repeating while any tutorial popup remains.
        while (WindowsManager.Instance.GetWindow(WindowID.ID.TutorialPopup) != null)
        {
            Run(0.6f);
            Press(WindowID.ID.TutorialPopup, "OK");
            Run(0.6f);
        }
    }

    /// <summary>
    /// Log offset from which PlaySimonzRound counts gem sounds; Use sets it and each gem press
    /// moves it on.
    /// </summary>
    static int s_Watch;

    /// <summary>Taps a breakable or creature, walking to its room first, and lets the interaction run.</summary>
    public static void Use(Component target, float seconds = 3f)
    {
        s_Watch = Log.ToString().Length;
        WalkTo(target.transform.position);
        CloseTutorials();
        // Taps half a metre above the target's origin.
        Tap(target.transform.position + new Vector3(0f, 0.5f, 0f));
        Run(seconds);
    }

    /// <summary>Watches a Simonz round through its gem sounds, then presses the gems back.</summary>
    public static void PlaySimonzRound(int gems, bool wrong = false)
    {
        UISprite shown = SimonzManager.Instance.m_ShownGem;
        MatchCollection gemsShown = null;
        for (int frame = 0; frame < 600; frame++)
        {
            EngineHost.Step(FRAME);
            // Gem numbers are captured from the sounds logged since s_Watch; the wait ends once at
            // least gems sounds are seen and no gem sprite is shown.
            gemsShown = Regex.Matches(Log.ToString().Substring(s_Watch), @"play mi_pmp_mg_gem0(\d) 2D");
            if (gemsShown.Count >= gems && shown.spriteName == string.Empty)
            {
                break;
            }
        }
        // Presses every gem matched, which can be more than gems.
        for (int i = 0; i < gemsShown.Count; i++)
        {
            int gem = int.Parse(gemsShown[i].Groups[1].Value);
            if (wrong && i == gemsShown.Count - 1)
            {
                // A wrong answer swaps only the last gem: 1 becomes 2 and any other gem becomes 1.
                gem = gem == 1 ? 2 : 1;
            }
            Button(WindowID.ID.Hud, "Gem" + gem).Press();
            s_Watch = Log.ToString().Length;
            EngineHost.Step(FRAME);
        }
    }

    public static Breakable KeyBreakable(float maxIndex)
    {
        foreach (Breakable b in All<Breakable>())
        {
            // First breakable holding a key, with a collider, in a room whose index is below
            // maxIndex; null when none matches.
            if (b.oContain == Breakable.Contain.key && b.collider != null && RoomAt(b.transform.position).m_Index < maxIndex)
            {
                return b;
            }
        }
        return null;
    }
}
