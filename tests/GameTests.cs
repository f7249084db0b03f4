using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test launches the scene that example/ builds and lets the engine stand-in's frames run.
public class GameTests
{
    /// <summary>
    /// Read once per test, so a test that builds the scene again must fetch UIController.instance
    /// anew, as LaunchShowsTheSavedLevelAndLoadsIt does.
    /// </summary>
    UIController ui;

    public GameTests()
    {
        // Clearing the prefs first makes every test launch at level 1.
        PlayerPrefs.DeleteAll();
        Scene.Build();
        ui = UIController.instance;
    }

    /// <summary>Drags from the ball's position toward the index-th target of the loaded level, at full strength.</summary>
    static TargetBall ShootAt(int index)
    {
        // Targets come in creation order among active objects, so index 0 is the first surviving
        // target of the shown level; ElementAt throws if fewer remain.
        var target = Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<TargetBall>()).Where(t => t != null).ElementAt(index);
        Vector3 d = (target.transform.position - BallController.instance.transform.position).normalized * 200;
        // The drag ends 200 pixels away at (-d.z, d.x): a target at (5, 0, 0) seen from a ball at
        // the origin gives d = (200, 0, 0) and a drag to (0, 200).
        Scene.Drag(0, 0, -d.z, d.x);
        return target;
    }

    [Fact]
    public void LaunchShowsTheSavedLevelAndLoadsIt()
    {
        Assert.True(ui.menuPanel.activeSelf);
        Assert.Equal("LEVEL 1", ui.levelText.text);
        // Level 1 holds 1 + 1 % 3 = 2 targets; level 3, checked below, holds 1 + 3 % 3 = 1.
        Assert.Equal(2, LevelController.instance.GetCurrentBallCountByLevel());

        PlayerPrefs.SetInt("currentLevel", 3);
        Scene.Build();
        Assert.Equal("LEVEL 3", UIController.instance.levelText.text);
        Assert.Equal(1, LevelController.instance.GetCurrentBallCountByLevel());
    }

    [Fact]
    public void PlayShowsTheGameWithEveryShotAndIgnoresADragAtOnce()
    {
        ui.StartGame();
        Assert.True(ui.ingamePanel.activeSelf && ui.tutoPanel.activeSelf && !ui.menuPanel.activeSelf);
        // Level 1 has two targets and so gives 3 shots.
        Assert.Equal("x3", ui.shootCount.text);
        Assert.Equal(3, ui.ballCountClaimList.Count(s => s.gameObject.activeSelf && s.color.a == 1));

        // After only 0.3 s, a full drag still spends no shot and leaves the ball at the origin;
        // the other tests wait 0.5 s before aiming.
        Engine.Run(0.3f);
        Scene.Drag(0, 0, 0, 200);
        Assert.Equal("x3", ui.shootCount.text);
        Assert.Equal(Vector3.zero, BallController.instance.transform.position);
    }

    [Fact]
    public void AimShowsTheArrowAndATinyDragIsCancelled()
    {
        ui.StartGame();
        Engine.Run(0.5f);
        var arrow = BallController.instance.arrow;
        // A 10-pixel drag shows the arrow at length 0.3 while held and spends no shot on release;
        // a 300-pixel drag points it at -90 degrees with length 2 and spends one.
        Scene.Drag(0, 0, 10, 0, () => Assert.Equal(0.3f, arrow.localScale.x));
        Assert.False(arrow.gameObject.activeSelf);
        Assert.Equal("x3", ui.shootCount.text);

        Scene.Drag(0, 0, 300, 0, () =>
        {
            Assert.True(arrow.gameObject.activeSelf);
            Assert.Equal(-90, arrow.eulerAngles.y, 3);
            Assert.Equal(2, arrow.localScale.x);
        });
        Assert.Equal("x2", ui.shootCount.text);
    }

    [Fact]
    public void AShotUsesAShotAndAHitTargetTurnsRedAndGoes()
    {
        ui.StartGame();
        Engine.Run(0.5f);
        var ball = BallController.instance.GetComponent<Rigidbody>();
        var target = ShootAt(0);
        Assert.Equal("x2", ui.shootCount.text);
        // The spent slot is the last one, index 2, while index 1 stays lit.
        Assert.True(ui.ballCountClaimList[2].color.a < 1 && ui.ballCountClaimList[1].color.a == 1);
        Assert.False(ui.tutoPanel.activeSelf);

        Vector3 before = ball.velocity;
        // Keeps the velocity from the frame before the hit, so the checks can show the speed
        // falling to 85% and the ball heading back toward negative x.
        while (!target.willDestroy)
        {
            before = ball.velocity;
            Engine.Run(0.02f);
        }
        Assert.Equal(before.magnitude * 0.85f, ball.velocity.magnitude, 3);
        Assert.True(ball.velocity.x < 0);
        Assert.NotEqual(Vector3.zero, Camera.main.transform.eulerAngles);
        Assert.Equal(Color.red, target.GetComponent<MeshRenderer>().material.color);

        // A second contact, sent by hand, checks that the target goes only once: the count is
        // still 2 after 0.9 s and falls to 1 within 1.1 s.
        target.OnCollisionEnter(new Collision { gameObject = ball.gameObject });
        Engine.Run(0.9f);
        Assert.Equal(2, LevelController.instance.GetCurrentBallCountByLevel());
        Engine.Run(0.2f);
        Assert.Equal(1, LevelController.instance.GetCurrentBallCountByLevel());
        // With one target and two shots left the game goes on, so the menu stays hidden.
        Engine.Run(2);
        Assert.False(ui.menuPanel.activeSelf);

        // A second start skips the tutorial.
        ui.StartGame();
        Assert.False(ui.tutoPanel.activeSelf);
    }

    [Fact]
    public void ClearingEveryTargetPassesTheLevel()
    {
        ui.StartGame();
        Engine.Run(0.5f);
        // Each of level 1's two targets is index 0 in turn, since the first is gone when the
        // second shot is aimed; the 5 s wait lets the ball stop between shots.
        ShootAt(0);
        Engine.Run(5);
        ShootAt(0);
        Engine.Run(1.5f);
        Assert.True(ui.menuPanel.activeSelf);
        Assert.Equal("LEVEL 2", ui.levelText.text);
        Assert.Equal(2, PlayerPrefs.GetInt("currentLevel", 0));
        // Level 2 holds 1 + 2 % 3 = 3 targets, and the ball is back at the origin.
        Assert.Equal(3, LevelController.instance.GetCurrentBallCountByLevel());
        Assert.Equal(Vector3.zero, BallController.instance.transform.position);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void OutOfShotsOffersASecondChanceThenSkipOrAWatchedShotRetriesTheLevel(bool watch)
    {
        ui.StartGame();
        Engine.Run(0.5f);
        // One hit and two drags straight along screen x use all three shots, leaving one target.
        ShootAt(0);
        Engine.Run(4);
        for (int i = 0; i < 2; i++)
        {
            Scene.Drag(0, 0, 200, 0);
            Engine.Run(4);
        }
        Assert.True(ui.secondChancePanel.activeSelf && !ui.ingamePanel.activeSelf && !ui.menuPanel.activeSelf);
        if (watch)
        {
            // The closed-early video leaves the second chance open; the full video then grants one
            // shot, which is spent before the level retries.
            Heyzap.HZIncentivizedAd.closeEarly = true;
            AdManager.instance.ShowIncentivizedAdForContinue();
            Assert.True(ui.secondChancePanel.activeSelf);
            AdManager.instance.ShowIncentivizedAdForContinue();
            Assert.True(ui.ingamePanel.activeSelf && !ui.secondChancePanel.activeSelf);
            Assert.Equal("x1", ui.shootCount.text);
            Scene.Drag(0, 0, 200, 0);
            Assert.Equal("x0", ui.shootCount.text);
            Engine.Run(4);
        }
        else
        {
            ui.continueClicked();
        }
        // Both paths end at the menu with level 1 reloaded, its two targets back and the ball
        // reset.
        Assert.True(ui.menuPanel.activeSelf && !ui.secondChancePanel.activeSelf);
        Assert.Equal(GameState.Menu, GameController.instance.gameState);
        Assert.Equal("LEVEL 1", ui.levelText.text);
        Assert.Equal(2, LevelController.instance.GetCurrentBallCountByLevel());
        Assert.Equal(Vector3.zero, BallController.instance.transform.position);
    }

    [Fact]
    public void AdsKeepTheirCooldownsAndConsentIsNotGrantedUnasked()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        PlayerPrefs.DeleteAll();
        Scene.Build();
        // The ad stub prints its events, so the checks read the captured console; building twice
        // checks that a relaunch never prints a True consent.
        Scene.Build();
        Assert.DoesNotContain("GDPR consent: True", output.ToString());
        Assert.Contains("GDPR consent: False", output.ToString());
        Assert.Contains("banner shows at the bottom", output.ToString());

        var ads = AdManager.instance;
        // Counted from the launch, no interstitial is allowed at 19.5 s and one is allowed at 20.5
        // s. After it, none is allowed at 44 s and one is again by 46 s, and a rewarded video also
        // blocks interstitials.
        Engine.Run(19.5f);
        Assert.False(ads.canShowAd());
        Engine.Run(1);
        ads.showAd();
        Assert.Contains("interstitial shows", output.ToString());
        Assert.False(ads.canShowAd());
        Engine.Run(44);
        Assert.False(ads.canShowAd());
        Engine.Run(2);
        Assert.True(ads.canShowAd());
        ads.showIncentivizedAd();
        Assert.False(ads.canShowAd());
    }

    [Fact]
    public void KeyQClearsProgressAndKeyLPassesTheLevel()
    {
        Engine.Key(KeyCode.L);
        // L passes the level within 1.1 s, and Q then resets the saved level within one frame;
        // GetInt with default 0 can't tell a stored 0 from a removed key.
        Engine.Run(1.1f);
        Assert.Equal("LEVEL 2", ui.levelText.text);
        Assert.Equal(3, LevelController.instance.GetCurrentBallCountByLevel());

        Engine.Key(KeyCode.Q);
        Engine.Run(0.02f);
        Assert.Equal(0, PlayerPrefs.GetInt("currentLevel", 0));
    }

    [Fact]
    public void ChangeColorsRecoloursFrameAndFloor()
    {
        var platform = PlatformController.instance;
        var blue = new Color(0, 0, 1, 1);
        platform.ChangeColors(Color.red, blue);
        Assert.Equal(Color.red, platform.cerceveMat.color);
        Assert.Equal(blue, platform.zeminMat.color);
    }

    [Fact]
    public void LevelsFromTenAndPastTheListDrawFromThirtyUpAndRetriesKeepTheLevel()
    {
        var levels = LevelController.instance;
        // Levels 9 and 32 load their own entry, while 10, 29 and 40 draw index 29 or more, i.e.
        // levels 30 to 32, so even level 29 never gets its own entry at index 28. Past 32, a level
        // gets one shot fewer than its entry but at least 2, so 3 becomes 2.
        foreach (int level in new[] { 9, 10, 29, 32, 40 })
        {
            levels.currentLevel = level;
            for (int draw = 0; draw < 30; draw++)
            {
                levels.LoadCurrentLevel(true);
                int index = levels.levels.IndexOf(levels.currentInfo);
                Assert.True(level == 9 || level == 32 ? index == level - 1 : index >= 29, "level " + level + " loaded " + (index + 1));
                int shots = levels.currentInfo.shootCount;
                Assert.Equal(level > 32 ? Math.Max(2, shots - 1) : shots, levels.GetShootCountByLevel());
                // Reloading with false keeps the entry that was drawn.
                levels.LoadCurrentLevel(false);
                Assert.Equal(index, levels.levels.IndexOf(levels.currentInfo));
            }
        }
    }

    [Fact]
    public void TheFirstTouchShakesTheCameraByTheHitsStrength()
    {
        var cam = Camera.main.transform;
        // A 0.5 hit turns the camera by at most 0.3 degrees and leaves it at rest within 0.3 s; a
        // later, stronger hit does not move it, as only the first touch shakes.
        BallController.instance.shakeIfFirstTouch(0.5f);
        float most = 0;
        for (int i = 0; i < 15; i++)
        {
            most = Math.Max(most, Math.Max(Math.Abs(cam.eulerAngles.x), Math.Abs(cam.eulerAngles.y)));
            Engine.Run(0.02f);
        }
        Assert.InRange(most, 0.01f, 0.3f);
        Assert.Equal(Vector3.zero, cam.eulerAngles);
        BallController.instance.shakeIfFirstTouch(5);
        Assert.Equal(Vector3.zero, cam.eulerAngles);

        // A new scene shakes again, and 0.4 s later the camera is still turned.
        Scene.Build();
        BallController.instance.shakeIfFirstTouch(1);
        Engine.Run(0.4f);
        Assert.NotEqual(Vector3.zero, Camera.main.transform.eulerAngles);
    }
}
