/*
 * Builds the splash, menu and gameplay scenes by registering a builder for each name with the
 * engine, then plays them from lines read on standard input. Each line becomes one or more frames
 * of 1/30 s. After each frame, the host prints only what changed on screen. The map `shown`
 * carries each visible object's last printed description from frame to frame, and a scene load
 * empties it. `begin` must run before `play`: it only asks for the splash scene, which is built at
 * the start of the first frame that `play` runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the three scenes as their scene files would hold them, and plays them
/// from frames typed on standard input. Each line is a frame of 1/30 s holding the keys named on it
/// (KeyCode names, separated by spaces); a lone number N is N frames with no key. After each frame
/// it prints what a player would see, as far as it changed.
/// </summary>
public static class Program
{
    /// <summary>
    /// Last printed description of each active, visible object, from the previous frame; `show`
    /// diffs against it so unchanged objects print nothing, and `loaded` empties it on every scene
    /// load.
    /// </summary>
    private static Dictionary<GameObject, string> shown = new Dictionary<GameObject, string>();

    public static void Main()
    {
        begin();
        string line;
        // ReadLine is tested first, so end of input stops the loop without playing, and a false
        // from `play` (the game has quit) stops it before the next line is read.
        while ((line = System.Console.ReadLine()) != null && play(line))
        {
        }
    }

    public static void begin()
    {
        // Each key must match the name that `LoadScene` is called with; `loadPending` looks the
        // builder up by that name, and the tests look for "scene machine_menu" and "scene
        // machine_gameplay".
        Engine.scenes["splash"] = splash;
        Engine.scenes["machine_menu"] = menu;
        Engine.scenes["machine_gameplay"] = gameplay;
        // Removing before adding keeps exactly one handler when `begin` runs more than once, as
        // each test instance does, so a load logs "scene" once; removing a handler that is not
        // attached does nothing.
        SceneManager.sceneLoaded -= loaded;
        SceneManager.sceneLoaded += loaded;
        // This only marks the scene as pending; its objects are built by `loadPending` at the
        // start of the first `RunFrame`, so nothing exists until `play` has run once.
        SceneManager.LoadScene("splash");
    }

    /// <summary>
    /// Plays one line of input; false once the game has quit.
    /// </summary>
    public static bool play(string line)
    {
        List<KeyCode> keys = new List<KeyCode>();
        // A line that parses as an integer is that many frames with no key held: "50" gives 50
        // empty frames, and "0" or a negative number gives none. Anything else, including an empty
        // line, is a single frame.
        if (!int.TryParse(line, out int frames))
        {
            frames = 1;
            // "Space A" holds Space and A together for one frame; repeated spaces are dropped by
            // RemoveEmptyEntries.
            foreach (string name in line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries))
            {
                // Case is ignored, so "space" works; an unknown name is logged and skipped, and
                // the frame still runs with the remaining keys.
                if (System.Enum.TryParse(name, true, out KeyCode key))
                {
                    keys.Add(key);
                }
                else
                {
                    Debug.Log("no key " + name);
                }
            }
        }
        // A key line runs one frame, so its keys are held for that frame only and released by the
        // next line unless it names them again. A quit partway through a count stops the remaining
        // frames.
        for (int i = 0; i < frames && !Application.hasQuit; i++)
        {
            // A fixed step, so 30 frames are exactly one second of game time; the tests count
            // frames on that basis.
            Engine.RunFrame(keys, 1 / 30f);
            show();
        }
        return !Application.hasQuit;
    }

    /// <summary>
    /// Called from `loadPending`, which runs at the start and end of `RunFrame`, before `show`.
    /// Clearing makes every object of the new scene print in full, and keeps the old scene's
    /// objects from being reported as gone.
    /// </summary>
    private static void loaded(Scene scene, LoadSceneMode mode)
    {
        Debug.Log("scene " + scene.name);
        shown.Clear();
    }

    private static void show()
    {
        // Only active objects with a non-empty description are kept, so an object that is switched
        // off or has nothing visible left drops out and is printed as gone.
        Dictionary<GameObject, string> now = new Dictionary<GameObject, string>();
        foreach (GameObject o in Engine.objects.Where(o => o.activeInHierarchy))
        {
            string view = describe(o);
            if (view.Length > 0)
            {
                now[o] = view;
            }
        }
        // Gone lines are printed before new or changed ones.
        foreach (GameObject gone in shown.Keys.Except(now.Keys))
        {
            Debug.Log(path(gone) + " gone");
        }
        foreach (KeyValuePair<GameObject, string> line in now)
        {
            // Prints objects that are new in this frame, or whose description differs in any
            // character from the last one printed.
            if (!shown.TryGetValue(line.Key, out string before) || before != line.Value)
            {
                Debug.Log(path(line.Key) + line.Value);
            }
        }
        // Replaced rather than merged, so an object is reported gone once and not again in later
        // frames.
        shown = now;
    }

    /// <summary>
    /// The description concatenates an enabled Text in quotes, the transform when the object
    /// renders or is a camera, each material colour when it renders, and an enabled Light's
    /// intensity. The gameplay's left screen, for example, reads " pos (-2.00, 2.00, 0.00) rot
    /// (0.00, 0.00, 0.00) scale (1.00, 1.00, 1.00) _EmissionColor (1.00, 0.80, 0.00, 1.00)".
    /// </summary>
    private static string describe(GameObject o)
    {
        string view = "";
        Text text = o.GetComponent<Text>();
        if (text != null && text.enabled)
        {
            // An enabled Text with no words still gives ` ""`, so the object stays listed rather
            // than being reported gone.
            view += " \"" + text.text + "\"";
        }
        Renderer renderer = o.GetComponent<Renderer>();
        bool rendered = renderer != null && renderer.enabled;
        // A camera has no Renderer, so it is named here to get its pose printed as it eases
        // between poses.
        if (rendered || o.GetComponent<Camera>() != null)
        {
            view += " pos " + show(o.transform.position) + " rot " + show(o.transform.rotation.eulerAngles) + " scale " + show(o.transform.localScale);
        }
        if (rendered)
        {
            foreach (KeyValuePair<string, Color> color in renderer.material.colors)
            {
                // Each channel is printed to two decimals in r, g, b, a order, so Color(1, 0.8f,
                // 0) prints as (1.00, 0.80, 0.00, 1.00).
                view += " " + color.Key + " (" + string.Join(", ", new[] { color.Value.r, color.Value.g, color.Value.b, color.Value.a }.Select(c => c.ToString("0.00"))) + ")";
            }
        }
        Light light = o.GetComponent<Light>();
        if (light != null && light.enabled)
        {
            view += " light " + light.intensity.ToString("0.00");
        }
        return view;
    }

    private static string show(Vector3 v)
    {
        // Vector3(0, 3, -8) prints as "(0.00, 3.00, -8.00)".
        return "(" + v.x.ToString("0.00") + ", " + v.y.ToString("0.00") + ", " + v.z.ToString("0.00") + ")";
    }

    /// <summary>
    /// Names from the root down; a name that its siblings share gets its place behind it.
    /// </summary>
    private static string path(GameObject o)
    {
        // The path recurses to the root. Among siblings with the same name, the index counts all
        // children from zero, so the third child of leftTape prints as "leftTape/tile(Clone)#2". A
        // unique name like "menuCanvas/title" gets no index.
        Transform parent = o.transform.parent;
        if (parent == null)
        {
            return o.name;
        }
        List<Transform> siblings = parent.Cast<Transform>().ToList();
        bool shared = siblings.Count(s => s.gameObject.name == o.name) > 1;
        return path(parent.gameObject) + "/" + o.name + (shared ? "#" + siblings.IndexOf(o.transform) : "");
    }

    /// <summary>
    /// The position is local to the parent, and world position when the parent is null. The order
    /// of `make` calls is the order of Engine.objects, and so the order in which each frame wakes,
    /// starts and updates the scripts.
    /// </summary>
    private static GameObject make(string name, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        GameObject o = new GameObject(name);
        o.transform.parent = parent;
        o.transform.localPosition = new Vector3(x, y, z);
        return o;
    }

    private static Text text(string name, Transform parent, string words)
    {
        Text text = make(name, parent).AddComponent<Text>();
        text.text = words;
        return text;
    }

    private static AudioSource sound(string name, Transform parent)
    {
        return make(name, parent).AddComponent<AudioSource>();
    }

    /// <summary>
    /// Holds a splashScreen script and the prompt text; the tests show any key pressed here loads
    /// the menu.
    /// </summary>
    private static void splash()
    {
        make("splash", null).AddComponent<splashScreen>();
        text("pressAnyKey", null, "tapeTamer: press any key");
    }

    /// <summary>
    /// The start pose is passed in, and the menu and play poses are fixed here. Each scene passes
    /// its own pose, so the camera starts where the controller would ease it. The Camera sits on
    /// the controller's own object.
    /// </summary>
    private static CameraController camera(Vector3 position, Vector3 rotation)
    {
        GameObject o = make("camera", null, position.x, position.y, position.z);
        o.transform.rotation = Quaternion.Euler(rotation);
        CameraController controller = o.AddComponent<CameraController>();
        controller.mainCamera = o.AddComponent<Camera>();
        controller.posSmoothTime = 0.3f;
        controller.rotSmoothTime = 4;
        controller.menuPosition = new Vector3(0, 3, -8);
        controller.menuRotation = new Vector3(15, 0, 0);
        controller.playPosition = new Vector3(0, 1, -5);
        controller.playRotation = new Vector3(30, 0, 0);
        return controller;
    }

    /// <summary>
    /// Both scripts get the same canvas, so either one can hide the title; after P the tests expect
    /// "menuCanvas/title gone".
    /// </summary>
    private static void menu()
    {
        CameraController cameraController = camera(new Vector3(0, 3, -8), new Vector3(15, 0, 0));
        GameObject canvas = make("menuCanvas", null);
        text("title", canvas.transform, "tapeTamer: P play, E exit");
        PlayScript play = make("play", null).AddComponent<PlayScript>();
        play.camController = cameraController;
        play.menuCanvas = canvas;
        menuController menu = make("menu", null).AddComponent<menuController>();
        menu.menuCanvas = canvas;
        menu.Controller = cameraController.mainCamera;
    }

    private static void gameplay()
    {
        camera(new Vector3(0, 1, -5), new Vector3(30, 0, 0));

        metronome metro = make("metronome", null).AddComponent<metronome>();
        metro.bpm = 100;
        metro.audioSource = sound("tick", metro.transform);
        // Two blinkers at x = -4 and x = 4, both 4 units up.
        metro.lights = new[] { blinker("lightLeft", -4), blinker("lightRight", 4) };

        KeyGenerator key = make("key", null, 0, 2, 0).AddComponent<KeyGenerator>();
        // The key letters start empty, and their animators sit on the letter objects, so a trigger
        // prints as, for example, "keyLeft Shuffle".
        key.firstLetter = text("keyLeft", key.transform, "");
        key.secondLetter = text("keyRight", key.transform, "");
        key.leftAnimator = key.firstLetter.gameObject.AddComponent<Animator>();
        key.rightAnimator = key.secondLetter.gameObject.AddComponent<Animator>();
        key.flipflap = sound("flipflap", key.transform);
        key.animationTime = 0.5f;

        GameObject game = make("game", null);
        gameController control = game.AddComponent<gameController>();
        control.normalLetterScore = 10;
        control.keyComboScore = 100;
        control.timingMultiplier = 2;
        control.timingWindow = 0.1f;
        control.tensionEasingNormalLetter = 0.05f;
        control.tensionEasingCombo = 0.2f;
        control.tensionIncreaseMiss = 0.1f;
        // The controller holds the meter's GameObject, not the TensionMeter; callers reach the
        // meter through GetComponent.
        control.leftTensionMeter = tensionMeter("leftTension", -3);
        control.rightTensionMeter = tensionMeter("rightTension", 3);
        control.perfectSFX = sound("perfectSFX", game.transform);
        control.comboSFX = sound("comboSFX", game.transform);
        control.correctSFXleft = sound("correctSFXleft", game.transform);
        control.correctSFXright = sound("correctSFXright", game.transform);
        control.wrongSFXleft = sound("wrongSFXleft", game.transform);
        control.wrongSFXright = sound("wrongSFXright", game.transform);
        control.tapeAlarmSFX = sound("tapeAlarmSFX", game.transform);
        control.normalColorScreen = new Color(0.1f, 0.1f, 0.1f);
        control.highLightColorScreen = new Color(1, 0.8f, 0);
        // The screens get MeshRenderers so that `describe` prints their emission colour.
        control.leftScreenRenderer = make("leftScreen", null, -2, 2, 0).AddComponent<MeshRenderer>();
        control.rightScreenRenderer = make("rightScreen", null, 2, 2, 0).AddComponent<MeshRenderer>();
        control.comboWindow = 1;
        control.comboLightLeft = make("comboLightLeft", null, -2, 3, 0);
        control.comboLightLeft.AddComponent<Light>();
        control.comboLightRight = make("comboLightRight", null, 2, 3, 0);
        control.comboLightRight.AddComponent<Light>();
        control.MappeButtonz = make("mappe", null).AddComponent<mappeButtons>();
        control.MappeButtonz.restartText = text("restart", control.MappeButtonz.transform, "R: restart");
        control.MappeButtonz.returnToMenuText = text("menu", control.MappeButtonz.transform, "M: menu");
        // Inactive from the start, so none of its children are printed, and its scripts do not
        // wake until it is activated.
        control.MappeButtonz.gameObject.SetActive(false);

        // The tile is fully configured before it leaves Engine.objects, so its clones carry these
        // values. It is itself never woken, updated or printed, and its clones print as
        // "tile(Clone)".
        GameObject tile = make("tile", null);
        letterTile letter = tile.AddComponent<letterTile>();
        letter.tileLetter = tile.AddComponent<Text>();
        tile.AddComponent<MeshRenderer>();
        letter.yCutOff = 0.5f;
        letter.normalColor = new Color(0, 0, 0);
        letter.highlightColor = new Color(1, 0.8f, 0);
        letter.specialColor = new Color(1, 0, 0);
        // A prefab is an asset, not a scene object.
        Engine.objects.Remove(tile);

        prototypeScript tapes = make("tapes", null).AddComponent<prototypeScript>();
        tapes.tapeSpawnLeft = make("spawnLeft", null, -2).transform;
        tapes.tapeSpawnRight = make("spawnRight", null, 2).transform;
        tapes.tilePrefab = tile;
        tapes.leftTapeContainer = make("leftTape", null, -2);
        tapes.rightTapeContainer = make("rightTape", null, 2);
        // The tests expect 40 letters on each tape drawn from these sets. The pair strings start
        // empty, and the tests find them holding the letters at positions 0, 10, 20 and 30 once
        // the round runs.
        tapes.possibleLeftLetters = "ASDF";
        tapes.possibleRightLetters = "HJKL";
        tapes.numberOfLetters = 40;
        tapes.numberOfLetterPairs = 4;
        tapes.letterPairLeft = "";
        tapes.letterPairRight = "";
        tapes.preShownTiles = 5;
        tapes.stepLength = 1;
        tapes.tileScale = new Vector3(0.9f, 0.9f, 0.9f);
        // Each roll gets the tape script, so its shrinker can follow that side's progress, and a
        // flag telling it which side it is.
        tapes.tapeLeft = roll("leftRoll", -2, tapes, true);
        tapes.tapeRight = roll("rightRoll", 2, tapes, false);
        tapes.smoothAmount = 0.7f;
        tapes.fastForwardIntervall = 0.2f;

        spoolPlayer spool = make("spool", null).AddComponent<spoolPlayer>();
        spool.source = spool.gameObject.AddComponent<AudioSource>();

        // The folder starts at its hidden position, (0, -10, 0), so nothing moves until the
        // summary is called up.
        GameObject folder = make("summary", null, 0, -10, 0);
        folder.AddComponent<MeshRenderer>();
        RoundSummary summary = folder.AddComponent<RoundSummary>();
        summary.hiddenPosition = new Vector3(0, -10, 0);
        summary.targetPosition = new Vector3(0, 0, -1);
        summary.smoothTime = 0.3f;
        summary.gameControl = control;
        summary.processed = text("processed", folder.transform, "");
        summary.cracked = text("cracked", folder.transform, "");
        summary.total = text("total", folder.transform, "");
        summary.rank = text("rank", folder.transform, "");
        summary.folderAnimator = folder.AddComponent<Animator>();
        // The tests read these as lower bounds: 49 ranks F, 50 ranks E, 100 ranks D, 399 ranks B,
        // 699 ranks S and 700 ranks SS.
        summary.ELimit = 50;
        summary.DLimit = 100;
        summary.CLimit = 200;
        summary.BLimit = 300;
        summary.ALimit = 400;
        summary.SLimit = 500;
        summary.SsLimit = 700;

        PointScreen points = make("points", null, 0, 3, 0).AddComponent<PointScreen>();
        points.pointField = points.gameObject.AddComponent<Text>();
        // With a single space between digits, zero points prints as "0 0 0 0 0 0".
        points.space = " ";
        points.smoothTime = 0.3f;
    }

    private static LightBlinker blinker(string name, float x)
    {
        GameObject o = make(name, null, x, 4, 0);
        o.AddComponent<Light>();
        LightBlinker blinker = o.AddComponent<LightBlinker>();
        blinker.constantLight = true;
        blinker.smoothTime = 0.2f;
        return blinker;
    }

    /// <summary>
    /// The needle turns from 10 to 100 degrees, 10 + 90 × tension. With totalTensionTime 60, the
    /// tests see tension rise by 1/60 over 30 frames, one second.
    /// </summary>
    private static GameObject tensionMeter(string name, float x)
    {
        GameObject o = make(name, null, x, 1, 0);
        TensionMeter meter = o.AddComponent<TensionMeter>();
        meter.totalTensionTime = 60;
        meter.ObjectToRotate = make("needle", o.transform);
        meter.ObjectToRotate.AddComponent<MeshRenderer>();
        meter.minRotation = 10;
        meter.maxRotation = 100;
        meter.rotationSpeed = 2;
        return o;
    }

    /// <summary>
    /// The turner turns its own object, 30 degrees per step, and the shrinker on the same object
    /// scales it.
    /// </summary>
    private static GameObject roll(string name, float x, prototypeScript tapes, bool left)
    {
        GameObject o = make(name, null, x, -3, 0);
        o.AddComponent<MeshRenderer>();
        SpoolTurner turner = o.AddComponent<SpoolTurner>();
        turner.spoolToTurn = o;
        turner.degreesPerStep = 30;
        turner.smoothAmount = 0.3f;
        spoolShrinker shrinker = o.AddComponent<spoolShrinker>();
        shrinker.tapeManager = tapes;
        shrinker.isLeftSpool = left;
        shrinker.smoothAmount = 0.9f;
        return o;
    }
}
