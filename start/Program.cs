// The start program: it does the engine's part for the game's scripts. It builds the scene's objects
// that the scripts look up, registers blank placeholder resources, runs the frames, turns the commands
// read from standard input into touches and clicks, and prints what the screen shows after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    // What each command clicks, and what the click does.
    private static readonly Dictionary<string, (GameObject target, Action click)> buttons = new Dictionary<string, (GameObject, Action)>();
    /// <summary>
    /// Set by Build and read by the click handlers: gameControl is the GameControl component and ui
    /// the Buttons component on the same object.
    /// </summary>
    private static GameControl gameControl;
    private static Buttons ui;
    /// <summary>
    /// Canvas and StoreLayout are kept so that Print can read the screen without looking them up.
    /// </summary>
    private static Transform canvas, store;

    public static void Main(string[] args)
    {
        // Invariant culture makes the command's number parse with a decimal point and makes
        // printed numbers use one, whatever the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        // The first argument picks the folder for the save file, resolved to a full path and
        // created if missing; with no argument the current folder is used.
        Application.persistentDataPath = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
        Directory.CreateDirectory(Application.persistentDataPath);
        // Build must come before the first frame, which sends Awake and Start to the scene's
        // behaviours; the screen is then printed once before any command.
        Build();
        Engine.Frame();
        Print();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines are skipped without an echo; every other line is echoed trimmed, so each
            // output block follows its command.
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            if (words[0] == "quit") break;
            // The number defaults to 0 when it is missing or unreadable: a bare "wait" runs no
            // frame, and a bare "sky" becomes "sky0", which matches no button.
            float value = 0f;
            if (words.Length > 1) float.TryParse(words[1], out value);
            Run(words[0], value);
            Print();
        }
        // End of input and "quit" both reach here, so OnApplicationQuit is sent and PlayerPrefs
        // saved either way.
        Engine.Quit();
    }

    /// <summary>
    /// Commands that need more than one click are handled in the switch. Those that return run
    /// their own frames, while resume and sky break out to the shared click path below.
    /// </summary>
    private static void Run(string command, float value)
    {
        switch (command)
        {
            case "swipe":
            case "drag":
                // A swipe needs the home screen's Tap target to be shown; a drag works on any
                // screen.
                if (command == "swipe" && !Shown("tap")) return;
                // One frame sees a Moved touch of value pixels sideways, and the next frame an
                // Ended touch.
                Input.touches = new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(value, 0f) } };
                Engine.Frame();
                Input.touches = new[] { new Touch { phase = TouchPhase.Ended } };
                // For a swipe, the Tap click, which starts play, runs after the move frame and
                // before the release frame.
                if (command == "swipe") buttons["tap"].click();
                Engine.Frame();
                // Cleared so that later frames see no touch.
                Input.touches = new Touch[0];
                return;
            case "wait":
                // The value counts seconds at 60 frames each, rounded: wait 0.5 runs 30 frames and
                // wait 0.01 runs one.
                for (int i = 0; i < Math.Round(value * 60); i++) Engine.Frame();
                return;
            case "pause":
                // Pause only broadcasts and runs no frame; resume also broadcasts, then falls
                // through to click the Paused target if it is shown.
                Engine.Broadcast("OnApplicationPause", true);
                return;
            case "resume":
                Engine.Broadcast("OnApplicationPause", false);
                break;
            case "sky":
                // Appends the truncated number: sky 3 gives sky3, the third store item (named
                // Sky3), and sky 1 gives the item named Sky.
                command += (int)value;
                break;
            case "dialog":
                Action[] open = AndroidNativePopups.callbacks;
                // The value is the 1-based number of a button in the open alert; with no alert
                // open, or a number out of range, nothing is pressed.
                if (open == null || value < 1 || value > open.Length)
                {
                    Console.WriteLine("no such alert button");
                    return;
                }
                // Cleared before the callback runs, so an alert that the callback opens stays open
                // for the next dialog command. A button with no callback only gets the frame.
                AndroidNativePopups.callbacks = null;
                open[(int)value - 1]?.Invoke();
                Engine.Frame();
                return;
        }
        if (!buttons.ContainsKey(command))
        {
            Console.WriteLine("unknown command: commands are tap, swipe DX, drag DX, wait S, pause, resume, restart, continue, " +
                              "store, sky N, close, settings, sound, vibration, playstore, leaderboard, dialog N, quit");
            return;
        }
        // A click on a target that is not on the screen prints a message and does nothing else.
        if (!Shown(command)) return;
        buttons[command].click();
        // One frame after each click lets Start, Update and due timers react before the screen is
        // printed.
        Engine.Frame();
    }

    private static bool Shown(string command)
    {
        // activeInHierarchy is false when the target or any of its parents is inactive, so a
        // button inside a hidden layout counts as not shown.
        GameObject target = buttons[command].target;
        if (!target.activeInHierarchy) Console.WriteLine(target.name + " is not on the screen: nothing happens");
        return target.activeInHierarchy;
    }

    private static void Print()
    {
        // First the canvas's top-level layouts that are switched on by their own flag, then every
        // visible Text, printed as parent/name: text.
        Console.WriteLine("screen: " + string.Join(", ", Children(canvas).Where(l => l.gameObject.activeSelf).Select(l => l.name)));
        foreach (Text text in canvas.gameObject.GetComponentsInChildren<Text>().Where(t => t.gameObject.activeInHierarchy))
            Console.WriteLine("  " + text.transform.parent.name + "/" + text.name + ": " + text.text);
        // Found by position: HomeLayout, then its Header, then SettingsPanel, which is Header's
        // fourth child in the order Build adds them. The panel line gives the Animator's Open flag
        // and each toggle's state.
        Transform panel = canvas.GetChild(0).GetChild(1).GetChild(3);
        if (panel.gameObject.activeInHierarchy)
            Console.WriteLine("  settings " + (panel.GetComponent<Animator>().GetBool("Open") ? "open" : "closed") + "; " +
                              string.Join("; ", Children(panel).Select(t => t.name + " " + (t.GetComponent<Toggle>().isOn ? "on" : "off"))));
        // Lists the commands whose target is on the screen, leaving out the twelve sky items.
        Console.WriteLine("  buttons: " + string.Join(", ", buttons.Where(b => !b.Key.StartsWith("sky") && b.Value.target.activeInHierarchy).Select(b => b.Key)));
        if (store.gameObject.activeSelf)
            Console.WriteLine("  ticked: " + string.Join(", ", Children(store.GetChild(0).GetChild(0)).Where(s => s.GetChild(1).gameObject.activeSelf).Select(s => s.name)));
        // Play details are printed only while GameControl.playing is set.
        if (GameControl.playing) PrintPlay();
        // The last line of every screen.
        Console.WriteLine("  volume " + AudioListener.volume + "; skybox " + RenderSettings.skybox?.name);
    }

    private static void PrintPlay()
    {
        BallBehaviour ball = GameControl.ball;
        // PlayingLayout's children follow Build's order: Score, Progress, Paused, Smoke, Fire,
        // RocketArrow. The Smoke and Fire badges are the ones printed as x2-badge and x3-badge.
        Transform playing = canvas.GetChild(1);
        Vector3 at = ball.transform.position;
        string effects = (ball.smoke.isPlaying ? " smoke" : "") + (ball.fire.isPlaying ? " fire" : "") +
                         (ball.slime.isPlaying ? " slime" : "") + (ball.GetComponent<Renderer>().enabled ? "" : " hidden") +
                         (playing.GetChild(3).gameObject.activeSelf ? " x2-badge" : "") + (playing.GetChild(4).gameObject.activeSelf ? " x3-badge" : "");
        // The progress is the Fill image's anchorMax.x, with two decimals; positions are in world
        // units, and x is also given in screen pixels.
        Console.WriteLine("  level " + GameControl.lvl + ", progress bar " + playing.GetChild(1).GetChild(0).GetComponent<RectTransform>().anchorMax.x.ToString("F2") +
                          "; ball at (" + at.x.ToString("F2") + ", " + at.y.ToString("F2") + "), x " + Px(at) + " px; effects:" + (effects == "" ? " none" : effects));
        Transform platform = GameControl.platforms[GameControl.actualPlatform].transform;
        // PutObstaclesAndBreakable adds the breakable point after the obstacles, so the last child
        // is taken as the breakable point and the rest as obstacles, each with its bullets as
        // children.
        List<Transform> obstacles = Children(platform);
        Transform breakable = obstacles.Last();
        obstacles.Remove(breakable);
        Console.WriteLine("  platform " + GameControl.actualPlatform + " at y " + platform.position.y.ToString("F2") + ", x " +
                          platform.position.x.ToString("F2") + ": breakable point x " + Px(breakable.position) + " px; obstacles x " +
                          string.Join(" ", obstacles.Select(o => Px(o.position) + string.Concat(Children(o).Select(b => "+bullet(" + Px(b.position) + ")")))) + " px");
        // Any child of the GameControl object is taken to be shattered pieces, which
        // PlatformBehaviour.Destroy removes after a second.
        if (gameControl.transform.childCount > 0) Console.WriteLine("  shattered pieces falling");
        // RocketArrow is PlayingLayout's sixth child; its position is cut to whole numbers.
        Transform arrow = playing.GetChild(5);
        if (arrow.gameObject.activeSelf)
            Console.WriteLine("  rocket arrow at (" + (int)arrow.position.x + ", " + (int)arrow.position.y + ") px, turned " + arrow.eulerAngles.z);
    }

    /// <summary>
    /// Returns a list snapshot, so callers may remove entries without touching the hierarchy.
    /// </summary>
    private static List<Transform> Children(Transform parent) => Enumerable.Range(0, parent.childCount).Select(parent.GetChild).ToList();
    /// <summary>
    /// Gives a world point's screen x through the main camera, rounded to whole pixels.
    /// </summary>
    private static int Px(Vector3 position) => (int)Math.Round(Camera.main.WorldToScreenPoint(position).x);

    private static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject obj = new GameObject(name, components);
        if (parent != null) obj.transform.SetParent(parent);
        return obj;
    }

    private static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        return Make(name, parent, components.Append(typeof(RectTransform)).ToArray());
    }

    private static GameObject Label(string name, Transform parent, string text)
    {
        GameObject obj = Ui(name, parent, typeof(Text));
        obj.GetComponent<Text>().text = text;
        return obj;
    }

    /// <summary>
    /// A later registration under the same command replaces the earlier one.
    /// </summary>
    private static void Click(string command, GameObject target, Action click) => buttons[command] = (target, click);

    /// <summary>
    /// isOn is set before the handler is attached, so the starting state does not call it; the
    /// command flips the toggle, and changed receives the toggle itself.
    /// </summary>
    private static void Switch(string command, GameObject target, bool on, Action<Toggle> changed)
    {
        Toggle toggle = target.GetComponent<Toggle>();
        toggle.isOn = on;
        toggle.onValueChanged = _ => changed(toggle);
        Click(command, target, () => toggle.isOn = !toggle.isOn);
    }

    /// <summary>
    /// Made without a parent and registered in Resources under path/name.
    /// </summary>
    private static GameObject Prefab(string path, string name, params Type[] components)
    {
        GameObject prefab = Make(name, null, components);
        Resources.Add(path + "/" + name, prefab);
        return prefab;
    }

    /// <summary>
    /// Order matters: the camera is made first, so Camera.main is this one, because the stub's
    /// Camera takes the first one constructed.
    /// </summary>
    private static void Build()
    {
        Make("Main Camera", null, typeof(Camera)).transform.position = new Vector3(0f, 5f, -10f);
        GameObject control = Make("GameControl", null, typeof(GameControl), typeof(GoogleAds), typeof(FirebaseBehaviour), typeof(Buttons));
        gameControl = control.GetComponent<GameControl>();
        ui = control.GetComponent<Buttons>();

        GameObject ball = Make("Ball", null, typeof(BallBehaviour), typeof(MeshFilter), typeof(Renderer), typeof(TrailRenderer),
                               typeof(ParticleSystem), typeof(AudioSource));
        ball.transform.position = new Vector3(0f, 7.380881f, 0.5f);
        ball.GetComponent<MeshFilter>().mesh.bounds = new Bounds(Vector3.zero, new Vector3(1f, 1f, 1f));
        Make("Smoke", ball.transform, typeof(ParticleSystem));
        Make("Slime", ball.transform, typeof(ParticleSystem), typeof(Renderer));

        // Four platforms at y 4, 1, -2 and -5, all at z 0.5 on layer 9. PlatformsBehaviour's Awake
        // records these heights as its slots, and each PlatformBehaviour's Awake takes its sibling
        // index, 0 to 3.
        Transform platforms = Make("Platforms", null, typeof(PlatformsBehaviour)).transform;
        for (int i = 0; i < 4; i++)
        {
            GameObject platform = Make("Platform" + i, platforms, typeof(PlatformBehaviour), typeof(Renderer), typeof(BoxCollider), typeof(Rigidbody));
            platform.transform.position = new Vector3(0f, 4f - 3f * i, 0.5f);
            platform.GetComponent<BoxCollider>().size = new Vector3(7f, 0.5f, 1f);
            platform.layer = 9;
        }

        // Print and PrintPlay find canvas children by index, so adding or reordering children
        // under Canvas, HomeLayout, Header, PlayingLayout or StoreLayout changes what they read.
        canvas = Ui("Canvas", null).transform;
        Transform home = Ui("HomeLayout", canvas).transform;
        Click("tap", Ui("Tap", home), () => gameControl.Play());
        Transform header = Ui("Header", home).transform;
        Label("Best", header, "best: 0");
        Click("store", Ui("StoreButton", header), ui.OnStoreButton);
        Click("leaderboard", Ui("LeaderboardButton", header), ui.OnLeaderbeardsButton);
        GameObject panel = Ui("SettingsPanel", header, typeof(Animator));
        // Settings and sound start off and vibration starts on; the settings handler receives the
        // panel, not the toggle.
        Switch("settings", Ui("SettingsToggle", panel.transform, typeof(Toggle)), false, _ => ui.OnSettingsButton(panel));
        Switch("sound", Ui("SoundToggle", panel.transform, typeof(Toggle)), false, ui.OnSoundsButton);
        Switch("vibration", Ui("VibrateToggle", panel.transform, typeof(Toggle)), true, ui.OnVibrationButton);
        Click("playstore", Ui("PlayStoreButton", header), ui.OnPLayStoreButton);
        Ui("Title", header);
        Label("Mode", header, "normal mode");
        Transform modeSwitch = Ui("ModeSwitch", header).transform;
        Ui("Label", modeSwitch);
        Ui("Arrow", modeSwitch);

        Transform playing = Ui("PlayingLayout", canvas).transform;
        Label("Score", playing, "0");
        Transform progress = Ui("Progress", playing).transform;
        Ui("Fill", progress, typeof(Image));
        foreach (string level in new[] { "Level", "NextLevel" })
        {
            Transform badge = Ui(level, progress, typeof(RawImage)).transform;
            Label("Text", badge, "");
            Ui("RawImage", badge, typeof(RawImage));
        }
        // Resume clicks the Paused object, so it counts as shown only while that overlay is
        // active.
        Click("resume", Ui("Paused", playing), gameControl.OnApplicationResume);
        foreach (string effect in new[] { "Smoke", "Fire" })
        {
            GameObject badge = Ui(effect, playing, typeof(Image));
            Ui("Image", badge.transform, typeof(Image));
            badge.SetActive(false);
        }
        Ui("RocketArrow", playing, typeof(Image)).GetComponent<RectTransform>().rect.height = 100f;

        Transform over = Ui("GameOverLayout", canvas).transform;
        Label("Score", over, "0");
        Click("restart", Ui("RestartButton", over), gameControl.Restart);
        Click("continue", Ui("ExtraLifeButton", over), GameControl.ExtraLife);
        Transform stats = Ui("Stats", over).transform;
        foreach (string stat in new[] { "Coins", "Progress", "Streak" }) Label(stat, stats, "");

        store = Ui("StoreLayout", canvas).transform;
        Transform content = Ui("Content", Ui("Scroll", store).transform).transform;
        // Twelve sky items: the first named Sky, then Sky2 to Sky12. Each is priced at 100 times
        // its index (0 to 1100) and gets a hidden Done image, a sky1 to sky12 command and a skybox
        // material of the same name.
        for (int i = 0; i < 12; i++)
        {
            string sky = i == 0 ? "Sky" : "Sky" + (i + 1);
            GameObject item = Ui(sky, content);
            Label("Price", item.transform, (i * 100).ToString());
            Ui("Done", item.transform, typeof(Image)).SetActive(false);
            // item is declared inside the loop, so each closure keeps its own item.
            Click("sky" + (i + 1), item, () => ui.OnSkySelect(item));
            Resources.Add("Skybox/Materials/" + sky, new Material(sky));
        }
        Transform storeHeader = Ui("Header", store).transform;
        Click("close", Ui("CloseButton", storeHeader), ui.OnStoreCloseButton);
        Label("Coins", storeHeader, "");

        // Blank placeholders for the game's art, only what the scripts load.
        for (int i = 0; i < 6; i++) Resources.Add("Models/Colors/Color" + i, new Material("Color" + i));
        // Layers matter to Physics.Raycast masks: obstacles are on 11, the breakable point on 12
        // and platforms on 9.
        GameObject obstacle = Prefab("Prefabs/Obstacles", "Obstacle", typeof(Renderer), typeof(BoxCollider));
        obstacle.layer = 11;
        Prefab("Prefabs/Obstacles", "Bullet", typeof(Renderer), typeof(Animator), typeof(BulletBehaviour)).tag = "Bullet";
        GameObject rocket = Prefab("Prefabs/Obstacles", "Rocket");
        rocket.transform.position = new Vector3(-8f, 6f, 0.5f);
        for (int i = 0; i < 2; i++) Make("Part" + i, rocket.transform, typeof(Renderer));
        GameObject pieces = Prefab("Prefabs", "Shattered PLatform (1)");
        for (int i = 0; i < 3; i++) Make("Piece" + i, pieces.transform, typeof(Renderer));
        GameObject breakable = Prefab("Prefabs", "Breakable Point", typeof(Renderer), typeof(BoxCollider));
        // 1.2 wide, the same as the spacing between PlatformBehaviour's places.
        breakable.GetComponent<BoxCollider>().size = new Vector3(1.2f, 0.6f, 1f);
        breakable.layer = 12;
    }
}
