/*
 * Runs the game without a player window, driven by a script of text commands read from the file
 * named in the first argument, or from standard input when there is none. Content is registered
 * before EngineHost.Start, and one frame is stepped before the first command so the launcher scene
 * runs once. Each remaining line is echoed and dispatched by Run, which turns it into fixed-length
 * frame steps, simulated touches, mouse or button input, or printed scene state. The run ends at
 * end of input or at quit, and both paths return 0.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// What Unity's player does for the game: loads ApplicationLauncher, runs frames at 30 per second
/// and turns typed commands into time passing, touches and button presses.
/// </summary>
public static class Program
{
    /// <summary>
    /// One simulated frame of 1/30 s. Every EngineHost.Step in this class uses this fixed delta, so
    /// game time advances only in whole frames.
    /// </summary>
    const float FRAME = 1f / 30f;

    public static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        SceneContent.Register();
        EngineHost.Start("ApplicationLauncher");
        EngineHost.Step(FRAME);

        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are script comments; they are neither echoed
            // nor run.
            if (line == string.Empty || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            // Only a bad number from float.Parse is reported and skipped; any other exception
            // leaves Main.
            try
            {
                // Splitting on spaces with empty entries removed lets "wait   2" still give two
                // words, and skipping blank lines above guarantees at least one word. Run returns
                // false only for quit, which has already called EngineHost.Quit, so this return
                // skips the second Quit below.
                if (!Run(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)))
                {
                    return 0;
                }
            }
            catch (FormatException)
            {
                Console.WriteLine("? a number was expected: " + line);
            }
        }
        EngineHost.Quit();
        return 0;
    }

    static float Number(string text)
    {
        // The invariant culture makes "0.5" parse on any machine locale; "0,5" throws
        // FormatException, which Main catches.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static void Frames(float seconds)
    {
        // The step count is the number of frames in the given time, rounded, with a minimum of
        // one: wait 1 gives 30 steps, wait 0.1 gives 3, and wait 0 or a negative time gives 1.
        for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / FRAME)); i++)
        {
            EngineHost.Step(FRAME);
        }
    }

    static bool Run(string[] words)
    {
        // The key joins the command word and the word count, so "tap 3 4" becomes "tap/3"; a known
        // command with the wrong number of arguments falls through to the usage message.
        switch (words[0] + "/" + words.Length)
        {
            case "wait/2":
                Frames(Number(words[1]));
                break;
            case "press/3":
                Press(words[1], words[2]);
                break;
            case "tap/3":
                Tap(Number(words[1]), Number(words[2]));
                break;
            case "pinch/2":
                float d = Number(words[1]);
                // Both touches lie on the line y = 360, centred on x = 640, spaced 200 plus any
                // positive d, and each moves half of d in opposite directions. For d = 100 they
                // sit at 490 and 790 with deltas -50 and +50, so they spread apart. For d = -100
                // they stay 200 apart with deltas +50 and -50, so they close in.
                float apart = 200f + Math.Max(d, 0f);
                EngineHost.SetTouches(
                    new Touch { position = new Vector2(640f - apart / 2f, 360f), deltaPosition = new Vector2(-d / 2f, 0f) },
                    new Touch { position = new Vector2(640f + apart / 2f, 360f), deltaPosition = new Vector2(d / 2f, 0f) });
                // The touches are held for exactly one frame; calling SetTouches with no arguments
                // clears them so later frames see no touch.
                EngineHost.Step(FRAME);
                EngineHost.SetTouches();
                break;
            case "find/2":
                Find(words[1]);
                break;
            case "show/1":
                Show();
                break;
            case "seed/2":
                // The parsed float is cast to int, so "seed 3.7" seeds 3.
                UnityEngine.Random.seed = (int)Number(words[1]);
                break;
            case "quit/1":
                EngineHost.Quit();
                return false;
            default:
                Console.WriteLine("? commands: wait SECONDS | press WINDOW BUTTON | tap X Z | pinch PIXELS | find COMPONENT | show | seed N | quit");
                break;
        }
        return true;
    }

    static void Press(string windowName, string buttonName)
    {
        WindowID.ID id;
        // The name must match a WindowID.ID member exactly, because Enum.TryParse is
        // case-sensitive here, and the window manager must exist; a null result from GetWindow
        // means that window is not open.
        Window window = Enum.TryParse(windowName, out id) && WindowsManager.Instance != null ? WindowsManager.Instance.GetWindow(id) : null;
        if (window == null)
        {
            Console.WriteLine("? no open window " + windowName);
            return;
        }
        // Passing true includes inactive children, so a button under a hidden object is still
        // found and Press decides whether it reacts. Only the first button with a matching name is
        // used.
        foreach (UIButton button in window.GetComponentsInChildren<UIButton>(true))
        {
            if (button.name == buttonName)
            {
                if (!button.Press())
                {
                    Console.WriteLine("? button " + buttonName + " is hidden or disabled");
                }
                // A frame is stepped whether or not the press took effect, so the click is
                // processed before the next command.
                EngineHost.Step(FRAME);
                return;
            }
        }
        Console.WriteLine("? window " + windowName + " has no button " + buttonName);
    }

    static void Tap(float x, float z)
    {
        if (Camera.main == null)
        {
            Console.WriteLine("? no gameplay camera");
            return;
        }
        // X and Z are ground-plane coordinates at y = 0, projected through the main camera. The
        // mouse is held down for one frame and released on the next, so a tap costs two frames.
        Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(x, 0f, z));
        EngineHost.SetMouse(true, screen);
        EngineHost.Step(FRAME);
        EngineHost.SetMouse(false, screen);
        EngineHost.Step(FRAME);
    }

    static void Find(string componentName)
    {
        // Lookup order is the game's assembly by exact name, then "UnityEngine." plus the name,
        // then the name as given in Unity's assembly, so "Camera" finds UnityEngine.Camera unless
        // the game defines a type named Camera.
        Type type = typeof(SceneContent).Assembly.GetType(componentName) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + componentName) ?? typeof(GameObject).Assembly.GetType(componentName);
        // Non-Component types are rejected so the cast to Component in the loop holds.
        if (type == null || !typeof(Component).IsAssignableFrom(type))
        {
            Console.WriteLine("? no component " + componentName);
            return;
        }
        foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(type))
        {
            Component c = (Component)found;
            Console.WriteLine("  " + c.name + " at " + c.transform.position);
        }
    }

    static void Show()
    {
        Console.WriteLine("  scene " + EngineHost.CurrentScene);
        foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(typeof(Window)))
        {
            Console.WriteLine("  window " + found.name);
        }
        if (EquipmentManager.Instance != null)
        {
            // The level number is printed one-based, so m_CurrentLevel 0 shows as level 1.
            Console.WriteLine("  gold " + EquipmentManager.Instance.Gold + ", level " + (ProgressionManager.Instance.m_CurrentLevel + 1));
        }
        PlayerController player = LevelBuilder.Instance != null ? LevelBuilder.Instance.oPlayer : null;
        if (player != null)
        {
            // The keys are printed in the order blue, red, yellow, green, purple, matching the HUD
            // labels.
            Console.WriteLine("  player " + player.CurrentState + " at " + player.transform.position + ", HP " + player.m_HP + "/" + player.m_MaxHP
                + ", keys " + player.KeyBlue + " " + player.KeyRed + " " + player.KeyYellow + " " + player.KeyGreen + " " + player.KeyPurple
                + ", enchantables left " + LevelBuilder.Instance.m_Enchantable.Count);
        }
    }
}
