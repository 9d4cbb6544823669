using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game through text commands sent to Player and checks menus, settings, rebinding,
/// networking, spawning, movement and camera against what appears on screen, in the scene and in
/// console output.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Collects everything written to the console during a test, so tests can check log lines such
    /// as the sign-in message or join failures.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test. The console is
    /// redirected before Player.Boot so that messages printed while booting land in this test's
    /// output.
    /// </summary>
    public GameTests()
    {
        Console.SetOut(output);
        Console.SetError(output);
        Player.Boot();
    }

    /// <summary>
    /// Sends each command to Player in the given order, so later steps see the state left by
    /// earlier ones, such as a held key staying down until its release command.
    /// </summary>
    static void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Player.Command(command);
        }
    }

    static string Text(string name) => Player.Find<TMP_Text>(name).text;
    static Movement_Controller Body => Player.Find<Movement_Controller>("Body");
    /// <summary>
    /// Looks up the entry for the body's currentState index in its states list and returns that
    /// entry's state value.
    /// </summary>
    static PlayerStateValues.PlayerState State(Movement_Controller m) => m.states[m.currentState].state;
    /// <summary>
    /// Gathers the Movement_Controller of every engine object that has one, skipping objects
    /// without it.
    /// </summary>
    static Movement_Controller[] Bodies => Engine.objects.Select(g => g.GetComponent<Movement_Controller>()).Where(m => m != null).ToArray();
    /// <summary>
    /// Goes from the main menu to a hosted game with a spawned player, waiting after hosting and
    /// after spawning so the scene and the body are ready.
    /// </summary>
    static void Spawned() => Run("click Play", "click Host", "wait 5", "click Spawn", "wait 20");

    [Fact]
    public void StartSignsInAndOpensMainMenu()
    {
        // Passes only because the constructor captured output before booting.
        Assert.Contains("Signed in anonymously", output.ToString());
        Assert.Equal("MainMenu", Player.scene);
    }

    [Fact]
    public void MenusChangeGlideFadeAndGoBack()
    {
        var camera = Player.Find<MainMenu_Camera>("MenuCamera").transform;
        // The background material is read through reflection because backgroundMat is a private
        // instance field.
        var material = (Material)typeof(MainMenu_ColorController).GetField("backgroundMat", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Player.Find<MainMenu_ColorController>("Background"));
        // Waits before taking the portrait's starting position, so the later comparison measures
        // the mouse move and not startup motion.
        Run("wait 150");
        var portrait = Player.Find<PortraitParallax>("Portrait").transform.localPosition;
        Run("click Play", "mouse 300 200", "wait 100");
        Assert.Equal("Play", MainMenu_Controller.singleton.currentMenu.name);
        // After 100 waits the menu camera must be within 0.1 of (10, 1, -10), and the background
        // colour must have moved to red above 0.29 and blue below 0.11.
        Assert.True(Vector3.Distance(camera.position, new Vector3(10, 1, -10)) < 0.1f);
        Assert.True(material.color.r > 0.29f && material.color.b < 0.11f);
        Assert.True(Math.Abs(portrait.x - Player.Find<PortraitParallax>("Portrait").transform.localPosition.x) > 0.1f);
        Run("press Escape");
        Assert.Equal("Main", MainMenu_Controller.singleton.currentMenu.name);
    }

    [Fact]
    public void MenuRules()
    {
        var menu = MainMenu_Controller.singleton;
        // ChangeMenu is called with indexes 3 and -1; the test expects both to leave the current
        // menu on Main.
        menu.ChangeMenu(3);
        menu.ChangeMenu(-1);
        Assert.Equal("Main", menu.currentMenu.name);
        Run("click Settings");
        Assert.Equal("Settings", menu.currentMenu.name);
        // The first Escape returns from Settings to Main; the second, pressed on Main, must leave
        // it there.
        Run("press Escape", "press Escape");
        Assert.Equal("Main", menu.currentMenu.name);
    }

    [Fact]
    public void SettingsShowTheirValues()
    {
        // A sensitivity slider at 50 must display "0.5", and a volume slider at 70 must display
        // "70%".
        Run("slide Sensitivity 50", "slide Volume 70", "click Medium");
        Assert.Equal("0.5", Text("SensitivityValue"));
        Assert.Equal("70%", Text("VolumeValue"));
        Assert.Equal("- medium -", Text("Graphics"));
    }

    [Fact]
    public void ReboundKeyDrivesThePlayer()
    {
        Run("click RebindJump");
        Assert.NotNull(Player.Find<Transform>("RebindPopUp"));
        Run("press Q");
        Assert.Equal("Q", Text("Jump"));
        Assert.Null(Player.Find<Transform>("RebindPopUp"));
        Spawned();
        // After Jump is rebound to Q, Space must leave the body Walking, and Q must make it
        // Airborne.
        Run("press Space", "wait 5");
        Assert.Equal(PlayerStateValues.PlayerState.Walking, State(Body));
        Run("press Q", "wait 5");
        Assert.Equal(PlayerStateValues.PlayerState.Airborne, State(Body));
    }

    [Fact]
    public void RebindRules()
    {
        // Escape closes the rebind pop-up without leaving Settings. The second rebind attempt with
        // W is expected to leave Jump on Space.
        Run("click Settings", "click RebindJump", "press Escape", "click RebindJump", "press W");
        Assert.Equal("Space", Text("Jump"));
        Assert.Equal("Settings", MainMenu_Controller.singleton.currentMenu.name);
        Run("click RebindSprint", "press LeftButton", "click RebindLeft", "press J");
        // LeftButton is already bound to Sprint at this point, so binding it to Jump is refused
        // and Jump keeps Space.
        Run("click RebindJump", "press LeftButton");
        Assert.Equal("LMB", Text("Sprint"));
        Assert.Equal("Space", Text("Jump"));
        Assert.Equal("J", Text("Left"));
        Assert.Equal("D", Text("Right"));
    }

    [Fact]
    public void HostOpensTheMapWithTheNetworkObject()
    {
        Run("click Play");
        // Invokes the button directly, with no wait, so the loading bar can be read at 0.9 before
        // the scene switch finishes.
        Player.Find<Button>("Host").onClick.Invoke();
        Assert.Equal(0.9f, Player.Find<Slider>("LoadingBar").value);
        Run("wait 3");
        Assert.Equal("Map_idk", Player.scene);
        Assert.Equal(6, Level_Controller.singleton.roomCode.Length);
        Assert.True(NetworkManager.Singleton.IsHost);
        Assert.True(InGameNetwork.singleton.GetComponent<NetworkObject>().IsSpawned);
    }

    [Fact]
    public void JoinOpensTheMapWithThatRoomCode()
    {
        Run("click Play", "click Host");
        var code = Level_Controller.singleton.roomCode;
        // Booting again starts a second session; the host's room code survives in a local variable
        // and is typed into the join field.
        Player.Boot();
        Run("click Play", "type JoinCode " + code, "click Join", "wait 3");
        Assert.Equal("Map_idk", Player.scene);
        Assert.Equal(code, Level_Controller.singleton.roomCode);
        Assert.True(NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer);
    }

    [Fact]
    public void JoinFailuresShowTheMenuAgain()
    {
        // An empty code and an unknown code must both fail. The output is cleared at the start of
        // each pass, so every assertion only sees that pass's messages.
        foreach (var code in new[] { "", "NOCODE" })
        {
            output.GetStringBuilder().Clear();
            Run("click Play", "type JoinCode " + code, "click Join", "wait 2");
            Assert.Contains("OnRelayJoinFailed", output.ToString());
            Assert.NotNull(Player.Find<Button>("Join"));
            Assert.Null(Player.Find<Transform>("LoadingUI"));
            Assert.Equal("MainMenu", Player.scene);
        }
    }

    [Fact]
    public void ClassChoiceWrapsBothWaysAndMainMenuGoesBack()
    {
        Run("click Play", "click Host", "wait 3", "click ClassRight");
        Assert.Equal("Sniper", Text("ClassName"));
        // One step right and then one step left must both show Sniper, and the chosen class is
        // kept in UserSettings.
        Run("click ClassLeft");
        Assert.Equal(Classes.Sniper, UserSettings.playerClass);
        Assert.Equal("Sniper", Text("ClassName"));
        Run("click MainMenu", "wait 3");
        Assert.Equal("MainMenu", Player.scene);
    }

    [Fact]
    public void SpawnPlacesThePlayerAndHidesTheMenu()
    {
        Spawned();
        var position = Body.transform.position;
        Assert.Contains(InGameManager.singleton.spawnPoints, p => Vector3.Distance(p.position, position) < 0.01f);
        Assert.False(Body.rb.isKinematic);
        Assert.Null(Player.Find<Button>("Spawn"));
        Assert.Null(Player.Find<Camera>("MenuCamera"));
        Assert.Equal(Level_Controller.singleton.roomCode, Text("RoomCode"));
    }

    [Fact]
    public void SpawnPrefersAFreePointElseTheFurthestFromPlayers()
    {
        Run("click Play", "click Host", "wait 3");
        var points = InGameManager.singleton.spawnPoints;
        // Makes one "Other" object for each spawn point on layer 8, but only the first three get
        // colliders. Their x offsets are 1 + i % 2 * 2, which gives 1, 3 and 1, so point 1 has the
        // furthest nearby player.
        var players = points.Select((p, i) => new GameObject("Other") { layer = 8 }).ToArray();
        for (int i = 0; i < 3; i++)
        {
            players[i].AddComponent<Collider>();
            players[i].transform.position = points[i].position + new Vector3(1 + i % 2 * 2, 0, 0);
        }
        // With no free point expected, the point whose nearby player is furthest away, at 3 units,
        // must be chosen.
        Assert.Same(points[1], InGameNetwork.singleton.FindSafeSpawnPoint());
        // Destroying the third player frees point 2, which must then win over point 1 even though
        // point 1 has the furthest player.
        GameObject.Destroy(players[2]);
        Assert.Same(points[2], InGameNetwork.singleton.FindSafeSpawnPoint());
    }

    [Fact]
    public void PlayerWalksSprintsJumpsAndRunsOnTheWall()
    {
        Spawned();
        var start = Body.transform.position;
        Run("hold W", "wait 30");
        Assert.True(Body.transform.position.z - start.z > 1 && State(Body) == PlayerStateValues.PlayerState.Walking);
        Run("hold LeftShift", "wait 20");
        Assert.Equal(PlayerStateValues.PlayerState.Sprinting, State(Body));
        // Strafing right for 60 waits brings the body to a wall, and a jump there starts the wall
        // run. Jumping off the wall must push the body along negative x and upward.
        Run("release LeftShift", "release W", "hold D", "wait 60", "release D", "press Space", "wait 10");
        Assert.Equal(PlayerStateValues.PlayerState.Wallrunning, State(Body));
        Run("press Space", "wait 2");
        Assert.Equal(PlayerStateValues.PlayerState.Airborne, State(Body));
        Assert.True(Body.rb.velocity.x < -5 && Body.rb.velocity.y > 0);
    }

    [Fact]
    public void MovementRules()
    {
        Spawned();
        // Each round checks that a second jump in the air lifts the body while a third does not.
        // The 60-wait pause lands the body, so the second round checks that landing restores the
        // jumps.
        for (int round = 0; round < 2; round++)
        {
            Run("press Space", "wait 10", "press Space", "wait 2");
            Assert.True(Body.rb.velocity.y > 4);
            Run("wait 10", "press Space", "wait 2");
            Assert.True(Body.rb.velocity.y < 3);
            Run("wait 60");
        }
        Run("hold D", "wait 60", "release D", "press Space", "wait 10", "hold A", "wait 2");
        Assert.Equal(PlayerStateValues.PlayerState.Airborne, State(Body));
        Run("release A");
        // Adds a second body with id 5. Only the local body follows the held W key and the mouse
        // move; the other one must stay at (0, 1, 0) with its camera, audio listener and camera
        // controller off.
        InGameNetwork.singleton.SpawnPlayer(5);
        Run("wait 20", "hold W", "mouse 100 50", "wait 20");
        var other = Bodies.Single(m => !m.isEnabled);
        Assert.Equal(new Vector3(0, 1, 0), other.transform.position);
        var camera = other.transform.parent.GetComponentInChildren<Camera_Controller>();
        Assert.False(camera.camera.enabled || camera.GetComponent<AudioListener>().enabled || camera.enabled);
        Assert.Equal(Quaternion.identity, camera.transform.rotation);
        // Leaving the map and then pressing Space checks that input no longer reaches destroyed
        // player objects.
        Level_Controller.singleton.LoadScene("MainMenu");
        Run("wait 3", "press Space");
        Assert.DoesNotContain("MissingReferenceException", output.ToString());
    }

    [Fact]
    public void CameraFollowsTheMouseAndTheMovement()
    {
        Spawned();
        var camera = Player.Find<Camera_Controller>("Camera");
        // A 900-unit horizontal move turns the body to face +x, and a huge downward move must be
        // clamped to looking straight down.
        Run("mouse 900 0", "mouse 0 -100000");
        Assert.True(Body.orientation.forward.x > 0.99f);
        Assert.True(camera.transform.forward.y < -0.99f);
        Run("mouse -900 900", "hold W", "hold LeftShift", "wait 30");
        Assert.True(camera.camera.fieldOfView > 92);
        // Samples the camera's local x over ten frames; head bob must swing to both sides of zero.
        var bob = Enumerable.Range(0, 10).Select(_ =>
        {
            Run("wait 1");
            return camera.transform.localPosition.x;
        }).ToArray();
        Assert.True(bob.Min() < 0 && bob.Max() > 0);
        Assert.NotEqual(0, camera.rotationMod.y);
        // The camera holder must sit exactly 0.7 units above the body.
        Assert.Equal(Body.transform.position + new Vector3(0, 0.7f, 0), Player.Find<Camera_Holder>("CameraHolder").transform.position);
        Run("release W", "release LeftShift", "hold D", "wait 60", "release D", "press Space", "wait 20");
        // While wall running the camera must tilt, lifting its right vector above 0.1 in y.
        Assert.True(camera.transform.right.y > 0.1f);
    }

    [Fact]
    public void GameModeIsStoredAndLogged()
    {
        Run("click GameMode");
        Assert.Equal(GameModes.Deathmatch, Level_Controller.singleton.gameMode);
        Assert.Contains("Deathmatch", output.ToString());
    }

    [Fact]
    public void SimpleChangeSceneLoadsWithProgress()
    {
        // The progress value reads 0.9 right after the call and returns to 0 once the new scene
        // has loaded.
        MainMenu_Controller.singleton.SimpleChangeScene("Map_idk");
        Assert.Equal(0.9f, Level_Controller.singleton.progressValue);
        Run("wait 2");
        Assert.Equal("Map_idk", Player.scene);
        Assert.Equal(0, Level_Controller.singleton.progressValue);
    }

    [Fact]
    public void QuitEndsTheGame()
    {
        Run("click Quit");
        Assert.False(Player.running);
    }

    [Fact]
    public void MenusCompareByNameIgnoringCaseAndKeybindsNameTheirAction()
    {
        var comparer = new MenuNameIComparer();
        // Names are compared ignoring case, so "play" equals "PLAY" and "main" sorts before
        // "Play".
        Assert.Equal(0, comparer.Compare(new Menu { name = "play" }, new Menu { name = "PLAY" }));
        Assert.True(comparer.Compare(new Menu { name = "main" }, new Menu { name = "Play" }) < 0);
        // A keybind widget's ToString gives its action under the UserKeybinds prefix.
        Assert.Equal("UserKeybinds/Jump", Player.Find<KeybindUI>("Jump").ToString());
    }
}
