// The start: does the Unity player's part. Builds each scene in code by name, runs the frames and takes typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static PlayerStateValues.PlayerState;

public static class Player
{
    /// <summary>
    /// Layer numbers shared by objects and the masks built from them. Ground and Wall feed the
    /// movement controller's ground and wallrun masks, and Body marks player bodies and the spawn
    /// check mask, so 1 &lt;&lt; Body is 256.
    /// </summary>
    const int Ground = 6, Wall = 7, Body = 8;

    /// <summary>
    /// Boot sets this and Quit clears it when Application.quitting fires; Main stops reading once
    /// it is false.
    /// </summary>
    public static bool running { get; private set; }
    public static string scene { get; private set; }

    public static void Main()
    {
        Boot();
        string line;
        // Ends at end of input or after a quit. A quit raised by a command takes effect before the
        // next line is read.
        while (running && (line = Console.ReadLine()) != null)
        {
            Command(line);
        }
    }

    public static void Boot()
    {
        Engine.Clear();
        Keyboard.current = new Keyboard();
        Mouse.current = new Mouse();
        running = true;
        // Removing before adding keeps each handler registered only once when Boot runs more than
        // once in the same process.
        Application.quitting -= Quit;
        Application.quitting += Quit;
        ServicesSetup.OnServicesSignedIn -= SignedIn;
        ServicesSetup.OnServicesSignedIn += SignedIn;
        // Build has a case for each name listed here.
        SceneManager.scenesInBuild = new[] { "Boot", "MainMenu", "Map_idk" };
        SceneManager.build = Build;
        SceneManager.LoadScene("Boot");
        // Steps four frames before the first command is read, so the Boot scene's components have
        // had their first updates.
        Frames(4);
    }

    static void Quit() => running = false;
    static void SignedIn() => Debug.Log("Signed in anonymously");

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Returns the first active object with this name that has a T, in Engine.objects order. With
    /// duplicate names, such as the three SpawnPoint objects, an earlier match without a T is
    /// skipped, and null comes back when none has one.
    /// </summary>
    public static T Find<T>(string name) where T : Component =>
        Engine.objects.Where(g => g.name == name && g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

    public static void Command(string line)
    {
        // Splits into at most three parts, so the last one keeps its spaces: "type JoinCode AB CD"
        // gives a[2] = "AB CD".
        var a = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // Frames stepped after the action: one by default, N for wait, and zero for press, which
        // steps its own frame.
        int frames = 1;
        Engine.Run(() =>
        {
            switch (a.FirstOrDefault())
            {
                case "click":
                    Use<Button>(a[1], b => b.onClick.Invoke());
                    break;
                case "type":
                    Use<TMP_InputField>(a[1], f => f.text = a.Length > 2 ? a[2] : "");
                    break;
                case "slide":
                    Use<Slider>(a[1], s => s.value = float.Parse(a[2], CultureInfo.InvariantCulture));
                    break;
                case "hold":
                case "release":
                case "press":
                    // The mouse path is tried first, so "press leftButton" finds the mouse button
                    // and "press space" falls back to the keyboard.
                    var control = InputSystem.FindControl("<Mouse>/" + a[1]) ?? InputSystem.FindControl("<Keyboard>/" + a[1]);
                    if (control == null)
                    {
                        Console.WriteLine("No key " + a[1]);
                        break;
                    }
                    // hold and press set the control down, and release sets it up.
                    control.Set(a[0] != "release");
                    // press keeps the control down for one frame, stepped inside the action, then
                    // lets it go. With frames at 0, the release is first seen in the frames of the
                    // next command.
                    if (a[0] == "press")
                    {
                        Frames(1);
                        control.Set(false);
                        frames = 0;
                    }
                    break;
                case "mouse":
                    // The delta lasts only for this command's frames, while the position adds up,
                    // so "mouse 5 -2" moves it by (5, -2, 0).
                    Mouse.current.delta = new Vector2(float.Parse(a[1], CultureInfo.InvariantCulture), float.Parse(a[2], CultureInfo.InvariantCulture));
                    Input.mousePosition += new Vector3(Mouse.current.delta.x, Mouse.current.delta.y);
                    break;
                case "wait":
                    frames = int.Parse(a[1]);
                    break;
                case "show":
                    Show();
                    break;
                // An empty or blank line splits to nothing but still steps one frame.
                case null:
                    break;
                default:
                    Console.WriteLine("Unknown command: " + a[0]);
                    break;
            }
        });
        Frames(frames);
        // Clearing the delta keeps a mouse move from being seen again in later commands.
        Mouse.current.delta = default;
    }

    /// <summary>
    /// When no active object with this name has a T, prints a message and does nothing instead of
    /// throwing.
    /// </summary>
    static void Use<T>(string name, Action<T> use) where T : Component
    {
        var c = Find<T>(name);
        if (c == null)
        {
            Console.WriteLine("No " + typeof(T).Name + " " + name);
            return;
        }
        use(c);
    }

    /// <summary>
    /// Prints the scene, then for each active object its text, slider value, menu camera or player
    /// line. An object with several of these prints one line for each.
    /// </summary>
    static void Show()
    {
        Console.WriteLine("Scene: " + scene);
        foreach (var g in Engine.objects.Where(g => g.activeInHierarchy).ToArray())
        {
            if (g.GetComponent<TMP_Text>() is TMP_Text t)
            {
                Console.WriteLine(g.name + ": " + t.text);
            }
            if (g.GetComponent<Slider>() is Slider s)
            {
                Console.WriteLine(g.name + ": " + s.value.ToString(CultureInfo.InvariantCulture));
            }
            if (g.GetComponent<MainMenu_Camera>() is MainMenu_Camera c)
            {
                Console.WriteLine("Menu: " + MainMenu_Controller.singleton.currentMenu.name + ", camera at " + c.transform.position);
            }
            if (g.GetComponent<Movement_Controller>() is Movement_Controller m)
            {
                // Finds the camera from the body's parent. For a player built by PlayerPrefab,
                // that parent is the root, whose CameraHolder child holds the Camera.
                var fov = m.transform.parent.GetComponentInChildren<Camera>().fieldOfView.ToString("F1", CultureInfo.InvariantCulture);
                Console.WriteLine("Player: position " + m.transform.position + " state " + m.states[m.currentState] + " velocity " + m.rb.velocity + " fov " + fov);
            }
        }
    }

    /// <summary>
    /// Parents with worldPositionStays false, so position is taken as local to the parent; a
    /// missing scale gives (1, 1, 1).
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, Vector3 position = default, Vector3? scale = null, int layer = 0)
    {
        var g = new GameObject(name) { layer = layer };
        g.transform.SetParent(parent, false);
        g.transform.localPosition = position;
        g.transform.localScale = scale ?? Vector3.one;
        return g;
    }

    /// <summary>
    /// Adds T, then sets its fields by reflection from name/value pairs, private fields included.
    /// For example, Add&lt;Slider&gt;(g, "current", 100f) writes the slider's private field without
    /// raising onValueChanged. GetField on typeof(T) cannot see private fields declared in a base
    /// class, and an unknown name ends in a NullReferenceException. On an active object outside
    /// loading, AddComponent enables the component before these fields are set.
    /// </summary>
    static T Add<T>(GameObject g, params object[] fields) where T : Component, new()
    {
        var c = g.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
        {
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(c, fields[i + 1]);
        }
        return c;
    }

    /// <summary>
    /// A null call leaves the button with no listener; Host and Join are made this way and handed
    /// to MenuNetwork_Controller.
    /// </summary>
    static Button Button(string name, Transform parent, UnityAction call)
    {
        var button = Add<Button>(Obj(name, parent));
        if (call != null)
        {
            button.onClick.AddListener(call);
        }
        return button;
    }

    static TMP_Text Text(string name, Transform parent) => Add<TMP_Text>(Obj(name, parent));

    /// <summary>
    /// Records and logs the name first, so a name with no case still becomes the current scene,
    /// with no objects made.
    /// </summary>
    static void Build(string name)
    {
        scene = name;
        Debug.Log("Scene " + name + " loaded");
        switch (name)
        {
            case "Boot":
                Add<ServicesSetup>(Obj("ServicesSetup"));
                Add<UserSettings>(Obj("UserSettings"), "sensitivity", 1f, "gameVolume", 100f);
                Add<Level_Controller>(Obj("Level_Controller"));
                var network = Obj("NetworkManager");
                Add<NetworkManager>(network);
                Add<UnityTransport>(network);
                break;
            case "MainMenu":
                MainMenu();
                break;
            case "Map_idk":
                Map();
                break;
        }
    }

    static void MainMenu()
    {
        var settings = UserSettings.singleton;
        // Menus by index: 0 Main, 1 Play, 2 Settings. A prevMenuID of 0 makes Main the way back
        // from the other two.
        var menus = new List<Menu>
        {
            new Menu { name = "Main", position = new Vector3(0, 1, -10), rotation = Quaternion.identity, color = new Color(0.1f, 0.1f, 0.3f) },
            new Menu { name = "Play", position = new Vector3(10, 1, -10), rotation = Quaternion.Euler(0, 40, 0), color = new Color(0.3f, 0.1f, 0.1f), prevMenuID = 0 },
            new Menu { name = "Settings", position = new Vector3(-10, 1, -10), rotation = Quaternion.Euler(0, -40, 0), color = new Color(0.1f, 0.3f, 0.1f), prevMenuID = 0 },
        };
        var controller = Add<MainMenu_Controller>(Obj("MainMenu"), "menus", menus);
        Add<MainMenu_Camera>(Obj("MenuCamera", null, menus[0].position), "rotationSpeed", 4f, "positionSpeed", 4f);
        Add<MainMenu_ColorController>(Obj("Background"), "backgroundMat", new Material());
        Add<PortraitParallax>(Obj("Portrait"), "pow", new Vector2(1, 1));

        var canvas = Obj("Canvas");
        var ui = Obj("MenuUI", canvas.transform).transform;
        var loading = Obj("LoadingUI", canvas.transform);
        var bar = Obj("LoadingBar", loading.transform);
        var popUp = Obj("RebindPopUp", canvas.transform);
        Button("Play", ui, () => controller.ChangeMenu(1));
        Button("Settings", ui, () => controller.ChangeMenu("Settings"));
        Button("Quit", ui, controller.QuitGame);
        Button("GameMode", ui, () => Level_Controller.singleton.GetGamemode(0));
        Button("Low", ui, () => settings.ChangeGraphicsLevel(0));
        Button("Medium", ui, () => settings.ChangeGraphicsLevel(1));
        Button("High", ui, () => settings.ChangeGraphicsLevel(2));
        // Starts the slider at 100 through its private field before the listener is added, so no
        // settings call happens while the scene is built.
        var sensitivity = Add<Slider>(Obj("Sensitivity", ui), "current", 100f);
        sensitivity.onValueChanged.AddListener(_ => settings.GetMouseSensitivityValue(sensitivity));
        var volume = Add<Slider>(Obj("Volume", ui), "current", 100f);
        volume.onValueChanged.AddListener(_ => settings.GetGameVolumeValue(volume));
        var project = new InputActions();
        // Each row holds a label, an input action and whether it is the negative binding. Forward
        // and Backward share Vertical, and Left and Right share Horizontal.
        foreach (var (label, action, negative) in new[] { ("Forward", "Vertical", false), ("Backward", "Vertical", true), ("Left", "Horizontal", true), ("Right", "Horizontal", false), ("Jump", "Jump", false), ("Sprint", "Sprint", false) })
        {
            var key = Obj(label, ui);
            key.tag = "KeybindUI";
            // The row's label text sits on the row object itself, and the reference wraps an
            // action from a fresh InputActions.
            var keybind = Add<KeybindUI>(key, "txt", Add<TMP_Text>(key), "actionRef", InputActionReference.Create(project.FindAction(action)), "isNegativeBinding", negative);
            Button("Rebind" + label, key.transform, () => settings.StartRebind(keybind));
        }
        Add<MainMenu_VisualController>(canvas, "currentGraphicsSetting", Text("Graphics", ui), "mouseSensitivity", Text("SensitivityValue", ui), "gameVolume", Text("VolumeValue", ui),
            "rebindPopUp", popUp, "loadLevelSliderUI", bar, "loadingLevelUI", loading, "MenuUI", ui.gameObject, "levelLoadingBar", Add<Slider>(bar));
        Add<MenuNetwork_Controller>(canvas, "host_Button", Button("Host", ui, null), "client_Button", Button("Join", ui, null), "joinCode_Field", Add<TMP_InputField>(Obj("JoinCode", ui)));
        // Hidden only after their references are handed out. LoadingBar is also inactive on its
        // own, so showing it needs both it and LoadingUI set active.
        loading.SetActive(false);
        bar.SetActive(false);
        popUp.SetActive(false);
    }

    static void Map()
    {
        // Ground box: scale (60, 1, 100) around (0, -0.5, 20) spans x -30..30, y -1..0 and z
        // -30..70, so its top is at y 0.
        Add<Collider>(Obj("Ground", null, new Vector3(0, -0.5f, 20), new Vector3(60, 1, 100), Ground));
        // The wall spans x 4.5..5.5, y 0..6 and z -10..50, standing on the ground on the layer the
        // wallrun mask uses.
        Add<Collider>(Obj("Wall", null, new Vector3(5, 3, 20), new Vector3(1, 6, 60), Wall));
        // Three spawn points at z 10, 20 and 30, one unit above the ground top, all with the same
        // name.
        var spawnPoints = new[] { 10, 20, 30 }.Select(z => Obj("SpawnPoint", null, new Vector3(0, 1, z)).transform).ToArray();
        var menuCamera = Obj("MenuCamera", null, new Vector3(0, 10, -10));
        Add<Camera>(menuCamera);

        var menu = Obj("Menu");
        var selection = Add<Class_Selection>(menu, "classNameText", Text("ClassName", menu.transform));
        Button("ClassLeft", menu.transform, () => selection.ChangeClass(false));
        Button("ClassRight", menu.transform, () => selection.ChangeClass(true));
        Button("MainMenu", menu.transform, selection.ReturnToMainMenu);
        var roomCode = Text("RoomCode", null);
        roomCode.gameObject.SetActive(false);

        var prefabs = Obj("Prefabs");
        // The holder is inactive, so the templates under it stay inactive. A copy made by
        // Instantiate has no parent and keeps the template root's own active flag, so it comes out
        // active.
        prefabs.SetActive(false);
        var networkPrefab = Obj("InGameNetwork", prefabs.transform);
        Add<NetworkObject>(networkPrefab);
        Add<InGameNetwork>(networkPrefab, "spawnCheckRadius", 5f, "spawnCheckMask", (LayerMask)(1 << Body));
        var playerPrefabs = Enum.GetNames(typeof(Classes)).Select(c => PlayerPrefab(c, prefabs.transform)).ToArray();

        var manager = Add<InGameManager>(Obj("InGameManager"), "menu", menu, "menuCamera", menuCamera, "roomCode", roomCode, "networkPrefab", networkPrefab,
            "playerPrefabs", playerPrefabs, "spawnPoints", spawnPoints);
        Button("Spawn", menu.transform, manager.SpawnPlayer);
    }

    /// <summary>
    /// Builds one player template. The root holds the NetworkObject and Player_Handler, Body holds
    /// physics and movement, and CameraHolder targets Body with a 0.7 upward offset and carries the
    /// camera.
    /// </summary>
    static GameObject PlayerPrefab(string name, Transform holder)
    {
        var root = Obj("Player_" + name, holder);
        Add<NetworkObject>(root);
        // Body sits 1 above the root, and its 1 x 2 x 1 box spans y 0..2, so the box bottom is
        // level with the root.
        var body = Obj("Body", root.transform, new Vector3(0, 1, 0), null, Body);
        // Kinematic, so Physics.Simulate skips it and AddForce does nothing while it stays so.
        Add<Rigidbody>(body, "isKinematic", true);
        Add<Collider>(body, "size", new Vector3(1, 2, 1));
        // Each state sets bobbing, speed, drag and jump. Sprinting has speed 40 against Walking's
        // 25, and Airborne has speed 1 with no bobbing.
        var states = new[] { State(Walking, true, 25, 5, 8), State(Sprinting, true, 40, 5, 8), State(Airborne, false, 1, 6, 8), State(Wallrunning, false, 40, 4, 8) };
        var movement = Add<Movement_Controller>(body, "orientation", Obj("Orientation", body.transform).transform, "states", states, "layerMask", (LayerMask)(1 << Ground),
            "wallrunMask", (LayerMask)(1 << Wall), "maxWallDistance", 1f, "targetWallrunHeight", 0.1f, "startWallrunGrav", -3f, "cooldownTime", 0.3f,
            "springVars", new Movement_Controller.SpringVars { frequency = 200, dampening = 10 }, "gravity", 20f);
        Add<MovementDirectionCalculation>(body);
        var holderObject = Obj("CameraHolder", root.transform);
        Add<Camera_Holder>(holderObject, "target", body.transform, "offset", new Vector3(0, 0.7f, 0));
        var camera = Obj("Camera", holderObject.transform);
        var controller = Add<Camera_Controller>(camera, "camera", Add<Camera>(camera), "mc", movement);
        Add<AudioListener>(camera);
        Add<Camera_Bobbing>(camera, "cc", controller, "amplitude", new Vector2(1, 1), "speed", 10f, "smooth", 10f);
        Add<Player_Handler>(root, "body", body, "camera", camera);
        return root;
    }

    static PlayerStateValues State(PlayerStateValues.PlayerState state, bool bobbing, float speed, float drag, float jump) =>
        new PlayerStateValues { state = state, isBobbingEnabled = bobbing, speed = speed, drag = drag, jump = jump };
}
