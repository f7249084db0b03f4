// The host's part that Unity plays: builds the scene in code, then reads the player's actions
// from standard input, lets the frames run and prints what the screen shows after each.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Printed when a command is unknown, has the wrong number of words, or holds a number that
// float.Parse rejects; in those cases the screen is not reprinted.
const string actions = "actions: play | drag X1 Y1 X2 Y2 | wait S | watch | close | skip | key Q|L";
Scene.Build();
Show();
string line;
// Reads until standard input ends, so each accepted command is applied and then followed by
// exactly one status line.
while ((line = Console.ReadLine()) != null)
{
    var ui = UIController.instance;
    var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        switch (w.FirstOrDefault())
        {
            case "play": Press(ui.menuPanel, ui.StartGame); break;
            case "watch": Press(ui.secondChancePanel, AdManager.instance.ShowIncentivizedAdForContinue); break;
            case "close":
                // The ad stub clears this flag once a rewarded video plays; if the panel is
                // hidden, nothing plays and the flag stays set for the next video.
                Heyzap.HZIncentivizedAd.closeEarly = true;
                Press(ui.secondChancePanel, AdManager.instance.ShowIncentivizedAdForContinue);
                break;
            case "skip": Press(ui.secondChancePanel, ui.continueClicked); break;
            case "drag" when w.Length == 5:
                // float.Parse uses the current culture, and a bad number throws the
                // FormatException caught below.
                var p = w.Skip(1).Select(float.Parse).ToArray();
                Scene.Drag(p[0], p[1], p[2], p[3], Show);
                break;
            case "wait" when w.Length == 2: Engine.Run(float.Parse(w[1])); break;
            // Enum.TryParse also accepts a number, so "key 1" names the second key, L.
            case "key" when w.Length == 2 && Enum.TryParse(w[1], out KeyCode key):
                Engine.Key(key);
                // Key marks the next frame, and Input.GetKeyDown is true only during that frame,
                // so one frame must run for the scripts to see the key.
                Engine.Run(Time.fixedDeltaTime);
                break;
            // continue skips Show, so a rejected command prints only the list.
            default: Console.WriteLine(actions); continue;
        }
    }
    catch (FormatException)
    {
        Console.WriteLine(actions);
        continue;
    }
    Show();
}

// Stands in for a click: the action runs only while its panel is active, since a hidden panel's
// button can't be pressed.
static void Press(GameObject panel, Action button)
{
    if (panel.activeSelf) button();
    else Console.WriteLine("that button's panel (" + panel.name + ") is hidden");
}

static void Show()
{
    var ui = UIController.instance;
    // Names only the active panels among the four, e.g. [ingame, tutorial] right after play.
    var panels = new[] { ui.menuPanel, ui.ingamePanel, ui.tutoPanel, ui.secondChancePanel }.Where(p => p.activeSelf).Select(p => p.name);
    var slots = ui.ballCountClaimList.Where(s => s.gameObject.activeSelf).ToList();
    // A shown slot counts as lit only at full alpha; any lower alpha counts as spent, so lit plus
    // spent is the number of visible slots.
    int lit = slots.Count(s => s.color.a == 1);
    var arrow = BallController.instance.arrow;
    // The arrow's angle is its y rotation in whole degrees and its length is its x scale; the
    // ball's position prints with two decimals through Vector3.ToString.
    Console.WriteLine("[" + string.Join(", ", panels) + "] " + ui.levelText.text + " | shots " + ui.shootCount.text + " lit " + lit + " spent " + (slots.Count - lit)
        + " | arrow " + (arrow.gameObject.activeSelf ? $"{arrow.eulerAngles.y:F0} deg, length {arrow.localScale.x:F2}" : "hidden")
        + " | ball " + BallController.instance.transform.position + " | targets " + LevelController.instance.GetCurrentBallCountByLevel());
}

public static class Scene
{
    /// <summary>The game's scene as a fresh engine holds it after the launch frame.</summary>
    public static void Build()
    {
        // Reset empties the engine's object list first, so a second Build replaces the scene
        // instead of adding to it.
        Engine.Reset();
        // Camera.main finds the camera by this tag.
        var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var ball = new GameObject("Ball") { tag = "Ball" };
        var body = ball.AddComponent<Rigidbody>();
        // While kinematic, the ball reads zero velocity and the physics step does not move it.
        body.isKinematic = true;
        body.drag = 1.5f;
        ball.AddComponent<MeshRenderer>();
        var shooter = ball.AddComponent<BallController>();
        shooter.force = 200;
        shooter.arrow = new GameObject("Arrow").transform;
        shooter.cam = cam;

        var game = new GameObject("Game");
        game.AddComponent<GameController>();
        var levels = game.AddComponent<LevelController>();
        var ui = game.AddComponent<UIController>();
        game.AddComponent<AdManager>();
        var platform = game.AddComponent<PlatformController>();
        platform.cerceveMat = new Material();
        platform.zeminMat = new Material();

        // Every panel starts inactive and only the menu is switched on, which matches the launch
        // screen.
        ui.menuPanel = Panel("menu");
        ui.menuPanel.SetActive(true);
        ui.levelText = Child<Text>(ui.menuPanel, "Level Text");
        ui.ingamePanel = Panel("ingame");
        ui.shootCount = Child<Text>(ui.ingamePanel, "Shoot Count");
        // Five slots, one more than the most shots any built level gives (4).
        ui.ballCountClaimList = Enumerable.Range(0, 5).Select(i => Child<Image>(ui.ingamePanel, "Slot")).ToList();
        ui.tutoPanel = Panel("tutorial");
        ui.secondChancePanel = Panel("second chance");

        levels.levels = new List<LevelInfo>();
        for (int n = 1; n <= 32; n++)
        {
            // Each level's panel starts inactive, so its targets stay out of the frame loop and
            // physics until the panel is switched on.
            var level = Panel("Level " + n);
            // Targets per level cycle 2, 3, 1: n = 1 gives 1 + 1 % 3 = 2, n = 2 gives 3 and n = 3
            // gives 1. Each level gets one more shot than it has targets.
            int count = 1 + n % 3;
            for (int i = 0; i < count; i++)
            {
                var target = Child<TargetBall>(level, "Target");
                target.gameObject.tag = "Ball";
                target.gameObject.AddComponent<Rigidbody>();
                target.gameObject.AddComponent<MeshRenderer>();
                // Targets stand in a row at x = 5, two units apart and centred on z = 0: for count
                // 3 they sit at z = -2, 0 and 2.
                target.transform.position = new Vector3(5, 0, 2 * i - (count - 1));
            }
            levels.levels.Add(new LevelInfo { level = level, shootCount = count + 1 });
        }
        // One frame runs every active behaviour's Awake and Start, giving the launch state.
        Engine.Run(Time.fixedDeltaTime);
    }

    /// <summary>Presses the mouse at one screen point, moves it over five frames to another and lets go.</summary>
    public static void Drag(float x1, float y1, float x2, float y2, Action whileHeld = null)
    {
        // Runs six held frames, i = 0 to 5, with evenly spaced points: the first press sets the
        // down frame, and 0 0 300 0 moves x through 0, 60, 120, 180, 240 and 300.
        for (int i = 0; i <= 5; i++)
        {
            Engine.Mouse(x1 + (x2 - x1) * i / 5, y1 + (y2 - y1) * i / 5, true);
            Engine.Run(Time.fixedDeltaTime);
        }
        // Runs after the last held frame and before the release, so the caller sees the aim in
        // progress, as the drag command does through Show.
        whileHeld?.Invoke();
        // Scripts see the release on the following frame, through Input.GetMouseButtonUp.
        Engine.Mouse(x2, y2, false);
        Engine.Run(Time.fixedDeltaTime);
    }

    static GameObject Panel(string name)
    {
        var panel = new GameObject(name);
        panel.SetActive(false);
        return panel;
    }

    /// <summary>
    /// The child is parented to this panel, so it is active in the hierarchy only while the panel
    /// is.
    /// </summary>
    static T Child<T>(GameObject parent, string name) where T : Component, new()
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child.AddComponent<T>();
    }
}
