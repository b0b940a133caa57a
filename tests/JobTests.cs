/*
 * Each test plays one feature of the game from end to end. The test starts its own Player, which
 * launches the game in a new temporary folder or in a folder it is given, sends commands such as
 * tap, drag, wait, swipe and store, and checks the text screen printed back. Player.Save can seed
 * the level, the coins or the no-ads flag before launch. A new Player on an old folder shows what
 * save.xml and PlayerPrefs.txt kept between launches. Break, Land and ScoreOnceAndDie drag the
 * ball by screen pixels, then step time in waits of 0.05 seconds until the landing they want
 * shows.
 */
using System.Text.RegularExpressions;
using Xunit;

// One test a job of the game, played through the start program.
public class JobTests
{
    [Fact]
    public void LaunchShowsTheHomeScreenAndWritesTheSave()
    {
        using Player game = new Player();
        Assert.Contains("screen: HomeLayout", game.Screen);
        Assert.Contains("Header/Best: best: 0", game.Screen);
        Assert.Contains("Header/Mode: normal mode", game.Screen);
        Assert.Contains("settings closed; SettingsToggle off; SoundToggle off; VibrateToggle on", game.Screen);
        Assert.Contains("volume 1; skybox Sky", game.Screen);
        // Quit closes standard input and returns all that was printed since launch, so lines
        // printed at shutdown are searched too.
        Assert.Contains("Firebase: dependencies checked", game.Quit());
        Assert.Contains("<Lvl>1</Lvl>", game.SaveFile);
        // One launch so far gives an Open Times count of 1.
        Assert.Contains("Open Times=1", File.ReadAllText(Path.Combine(game.Folder, "PlayerPrefs.txt")));
    }

    [Fact]
    public void TapStartsANormalRun()
    {
        using Player game = new Player();
        game.Send("tap");
        Assert.Contains("screen: PlayingLayout", game.Screen);
        Assert.Contains("Score: 0", game.Screen);
        Assert.Contains("Level/Text: 1", game.Screen);
        Assert.Contains("NextLevel/Text: 2", game.Screen);
        Assert.Contains("progress bar 0.00", game.Screen);
        Assert.DoesNotContain("rocket arrow", game.Screen);
        // Level 1 is expected to lay out two or three obstacles, against three or four in infinite
        // mode.
        Assert.InRange(game.Obstacles.Length, 2, 3);
    }

    [Fact]
    public void DragSteersTheBallInsideTheScreenWhileItFalls()
    {
        using Player game = new Player();
        game.Send("tap");
        game.Send("drag 100");
        // The screen is 1080 px wide, so a drag of 100 px from the centre, 540, gives 640.
        Assert.Equal(640, game.BallX);
        game.Send("drag -5000");
        // A drag of 5000 px to the left stops at the edge, px 0, which the next check places at
        // world x -3.41.
        Assert.Equal(0, game.BallX);
        Assert.Contains("ball at (-3.41, 7.", game.Screen);
        game.Send("wait 0.1");
        // A tenth of a second later x holds but the height drops from 7.x to 6.x, so the ball
        // keeps falling while it is steered.
        Assert.Contains("ball at (-3.41, 6.", game.Screen);
    }

    [Fact]
    public void LandingOnTheBreakablePointBreaksThePlatform()
    {
        using Player game = new Player();
        game.Send("tap");
        // Break drags the ball over the breakable point shown on screen, then steps time until the
        // platform number changes or the ball is gone.
        game.Break();
        Assert.Contains("Score: 1", game.Screen);
        Assert.Contains("shattered pieces falling", game.Screen);
        // A level takes fifteen breaks, so one break is 1/15 = 0.067, printed as 0.07.
        Assert.Contains("progress bar 0.07", game.Screen);
        Assert.Equal(1, game.Platform);
        game.Send("wait 0.5");
        // The next platform settles at y 4.00 within half a second, the same height platform 0 has
        // when a run starts.
        Assert.Contains("platform 1 at y 4.00", game.Screen);
    }

    [Fact]
    public void LandingOnThePlatformBouncesWithTheSlime()
    {
        using Player game = new Player();
        game.Send("tap");
        // A landing at screen x 0 is expected to bounce: the ball sound plays, slime shows, and
        // neither the score nor the platform changes.
        string landing = game.Land(0);
        Assert.Contains("(sound of Ball)", landing);
        Assert.Contains("effects: slime", game.Screen);
        Assert.Contains("Score: 0", game.Screen);
        Assert.Equal(0, game.Platform);
    }

    [Fact]
    public void BreaksInARowLightSmokeThenFireAndABouncePutsThemOut()
    {
        using Player game = new Player();
        game.Send("tap");
        game.Break();
        Assert.Contains("effects: none", game.Screen);
        game.Break();
        // One break shows no effect; two in a row add smoke and an x2 badge.
        Assert.Contains("effects: smoke x2-badge", game.Screen);
        string third = game.Break();
        Assert.Contains("(vibrate)", third);
        // The third break in a row adds fire and vibrates, and the bounce that follows is expected
        // to bring back plain slime.
        Assert.Contains("effects: smoke fire hidden x3-badge", game.Screen);
        game.Land(0);
        Assert.Contains("effects: slime", game.Screen);
    }

    [Fact]
    public void FifteenBreaksRaiseTheLevelAndSaveIt()
    {
        using Player game = new Player(save: Player.Save(lvl: 35));
        game.Send("tap");
        for (int i = 0; i < 15; i++) game.Break();
        Assert.Contains("Level/Text: 36", game.Screen);
        Assert.Contains("NextLevel/Text: 37", game.Screen);
        Assert.Contains("progress bar 0.00", game.Screen);
        Assert.Contains("+bullet", game.Screen);
        Assert.True(game.BulletsAtTheirObstacles);
        // The new level is written to the save as soon as it is reached, with no quit needed.
        Assert.Contains("<Lvl>36</Lvl>", game.SaveFile);
    }

    [Fact]
    public void LevelGivesBulletsThatAreLaunchedAndReplaced()
    {
        using Player game = new Player(save: Player.Save(lvl: 35));
        game.Send("tap");
        // At level 35, three obstacles each list a bullet right after their own x.
        Assert.Equal(3, Regex.Matches(game.Screen, @"\d\+bullet").Count);
        Assert.True(game.BulletsAtTheirObstacles);
        game.Land(0);
        game.Send("wait 2");
        // After a bounce and two seconds, the pattern counts a bullet listed right after another
        // bullet's closing bracket, three times.
        Assert.Equal(3, Regex.Matches(game.Screen, @"\)\+bullet").Count);
        Assert.True(game.BulletsAtTheirObstacles);
    }

    [Fact]
    public void RocketArrowShowsOnTheRocketsSideAtItsHeight()
    {
        using Player game = new Player(save: Player.Save(lvl: 50));
        game.Send("tap");
        // At level 50 the arrow is expected 50 px from the left edge at a height of 1118 px,
        // turned 90, and still in that place a tenth of a second later.
        Assert.Contains("rocket arrow at (50, 1118) px, turned 90", game.Screen);
        game.Send("wait 0.1");
        Assert.Contains("rocket arrow at (50, 1118) px", game.Screen);
    }

    [Fact]
    public void LandingOnAnObstacleEndsTheRun()
    {
        using Player game = new Player();
        // ScoreOnceAndDie scores one break, then lands on the screen x of the first obstacle
        // listed.
        string over = game.ScoreOnceAndDie();
        Assert.Contains("screen: GameOverLayout", game.Screen);
        Assert.Contains("GameOverLayout/Score: 1", game.Screen);
        Assert.Contains("Stats/Coins: 2", game.Screen);
        // One break of fifteen is 6.67 percent, and the stats are expected to show 6%.
        Assert.Contains("Stats/Progress: 6%", game.Screen);
        Assert.Contains("Stats/Streak: 1x", game.Screen);
        Assert.Contains("buttons: restart, continue", game.Screen);
        Assert.Contains("score reported to best score: 1", over);
        // A run shorter than a minute shows no interstitial; the next test covers the longer case.
        Assert.DoesNotContain("interstitial", over);
        // The coins earned are already in the save at game over.
        Assert.Contains("<Coins>2</Coins>", game.SaveFile);
    }

    [Fact]
    public void AGameOverAfterAMinuteShowsAnInterstitialUnlessNoAdsIsOwned()
    {
        using Player game = new Player();
        // Sixty-one seconds of waiting before the tap take the game past the one minute that the
        // test name gives.
        game.Send("wait 61");
        game.Send("tap");
        Assert.Contains("interstitial ad shown", game.Land(game.Obstacles[0]));

        using Player paid = new Player(save: Player.Save(noAds: true));
        paid.Send("wait 61");
        paid.Send("tap");
        Assert.DoesNotContain("interstitial", paid.Land(paid.Obstacles[0]));
    }

    [Fact]
    public void RestartGoesBackHomeForAFreshRun()
    {
        using Player game = new Player();
        game.ScoreOnceAndDie();
        game.Send("restart");
        Assert.Contains("screen: HomeLayout", game.Screen);
        Assert.Contains("best: 1", game.Screen);
        game.Send("tap");
        Assert.Contains("Score: 0", game.Screen);
        // Restart resets the score, puts platform 0 back at y 4.00 and puts the ball back at x
        // 0.00.
        Assert.Contains("platform 0 at y 4.00", game.Screen);
        Assert.Contains("ball at (0.00, 7.", game.Screen);
    }

    [Fact]
    public void AnExtraLifeContinuesTheRunOnce()
    {
        using Player game = new Player();
        game.ScoreOnceAndDie();
        game.Send("continue");
        // Continue shows both layouts and no best line, and the run keeps its score of 1.
        Assert.Contains("screen: HomeLayout, PlayingLayout", game.Screen);
        Assert.DoesNotContain("best:", game.Screen);
        game.Send("tap");
        Assert.Contains("Score: 1", game.Screen);
        game.Land(game.Obstacles[0]);
        // The second game over of the run offers only restart, so the extra life is used up; \r is
        // removed so the check holds with either line ending.
        Assert.Contains("buttons: restart\n", game.Screen.Replace("\r", ""));
    }

    [Fact]
    public void SwipingLeftSwitchesToInfiniteModeAndRightBack()
    {
        using Player game = new Player();
        // A swipe of 100 px to the left on the home screen picks infinite mode, and a swipe to the
        // right goes back.
        game.Send("swipe -100");
        Assert.Contains("Header/Mode: infinite mode", game.Screen);
        game.Send("tap");
        Assert.DoesNotContain("Level/Text", game.Screen);
        Assert.InRange(game.Obstacles.Length, 3, 4);
        game.Break();
        // In infinite mode one break scores 10, against 1 in normal mode.
        Assert.Contains("Score: 10", game.Screen);
        game.Land(game.Obstacles[0]);
        game.Send("restart");
        Assert.Contains("best: 10", game.Screen);
        // Each mode keeps its own best: infinite has 10 saved under HighScoreInfinite, while
        // normal still shows 0.
        Assert.Contains("<HighScoreInfinite>10</HighScoreInfinite>", game.SaveFile);
        game.Send("swipe 100");
        Assert.Contains("Header/Mode: normal mode", game.Screen);
        Assert.Contains("best: 0", game.Screen);
    }

    [Fact]
    public void LeavingTheAppPausesAndThePauseScreenResumes()
    {
        using Player game = new Player();
        game.Send("tap");
        game.Send("pause");
        Assert.Contains("buttons: resume", game.Screen);
        // While paused, a second of waiting prints no line with the ball on it.
        Assert.DoesNotContain("ball at", game.Send("wait 1"));
        game.Send("resume");
        // After resume the ball is back near y 7.3 and the buttons line is empty.
        Assert.Contains("ball at (0.00, 7.3", game.Screen);
        Assert.Contains("buttons: \n", game.Screen.Replace("\r", ""));
    }

    [Fact]
    public void StoreBuysAndChoosesSkies()
    {
        using Player game = new Player(save: Player.Save(coins: 300));
        game.Send("store");
        Assert.Contains("Header/Coins: 300", game.Screen);
        // Sky 3 costs 200 of the 300 coins. SkysBought holds one flag per sky, so its third
        // character turns from 0 to 1, and the price label goes.
        game.Send("sky 3");
        Assert.Contains("Header/Coins: 100", game.Screen);
        Assert.DoesNotContain("Sky3/Price", game.Screen);
        Assert.Contains("<SkysBought>101000000000</SkysBought>", game.SaveFile);
        // A second tap on a bought sky picks it: it is ticked, set as the skybox and saved as
        // SkySelected.
        game.Send("sky 3");
        Assert.Contains("ticked: Sky3", game.Screen);
        Assert.Contains("skybox Sky3", game.Screen);
        Assert.Contains("<SkySelected>Sky3</SkySelected>", game.SaveFile);
        game.Send("sky 1");
        // Sky 1 is the one named plain Sky.
        Assert.Contains("ticked: Sky\n", game.Screen.Replace("\r", ""));
        game.Send("close");
        Assert.Contains("screen: HomeLayout", game.Screen);
    }

    [Fact]
    public void SettingsOpenAndTurnSoundAndVibrationOffAndOn()
    {
        using Player game = new Player();
        Assert.Contains("settings open", game.Send("settings"));
        // Turning SoundToggle on mutes the game to volume 0, and a second tap brings back volume
        // 1.
        Assert.Contains("SoundToggle on; VibrateToggle on\n  buttons", game.Send("sound").Replace("\r", ""));
        Assert.Contains("volume 0;", game.Screen);
        Assert.Contains("volume 1;", game.Send("sound"));
        Assert.Contains("VibrateToggle off", game.Send("vibration"));
        Assert.Contains("settings closed", game.Send("settings"));
        game.Send("tap");
        for (int i = 0; i < 3; i++) game.Break();
        // With VibrateToggle off, three breaks in a row print no vibration over the whole run.
        Assert.DoesNotContain("(vibrate)", game.Quit());
    }

    [Fact]
    public void RatingOpensTheStorePageAndThePromptAsksFromTheThirdLaunch()
    {
        using Player first = new Player();
        // The first launch opens the store page when asked and shows no rating alert.
        Assert.Contains("open URL: market://details?id=com.Melnonor.destroyit", first.Send("playstore"));
        Assert.DoesNotContain("alert", first.Quit());
        // The second launch is only quit, so the prompt is expected from the third launch on.
        new Player(first.Folder).Quit();
        using Player third = new Player(first.Folder);
        Assert.Contains("alert: Do You Like The Game?", third.Screen);
        // Button 1 of the prompt opens the store page.
        Assert.Contains("open URL: market://", third.Send("dialog 1"));
        third.Quit();
        // A fourth launch shows no alert.
        Assert.DoesNotContain("alert", new Player(first.Folder).Quit());
    }

    [Fact]
    public void LeaderboardListsTheReportedBest()
    {
        using Player game = new Player();
        game.ScoreOnceAndDie();
        game.Send("restart");
        // The best of 1 reported at game over is what the leaderboard lists.
        Assert.Contains("leaderboard: best score: 1", game.Send("leaderboard"));
    }

    [Fact]
    public void ProgressIsBackOnTheNextLaunch()
    {
        using Player game = new Player(save: Player.Save(lvl: 4));
        game.ScoreOnceAndDie();
        game.Quit();
        using Player next = new Player(game.Folder);
        // A run at level 4 that scored once is expected to show best 4 on the next launch, 2 coins
        // in the store header, and level 4 again on tap.
        Assert.Contains("best: 4", next.Screen);
        next.Send("store");
        Assert.Contains("Header/Coins: 2", next.Screen);
        next.Send("close");
        next.Send("tap");
        Assert.Contains("Level/Text: 4", next.Screen);
    }

    [Fact]
    public void QuittingSavesTheSettings()
    {
        using Player game = new Player();
        game.Send("sound");
        game.Send("vibration");
        game.Quit();
        using Player next = new Player(game.Folder);
        // Sound turned on and vibration turned off before quitting come back on the next launch,
        // with volume 0.
        Assert.Contains("SoundToggle on; VibrateToggle off", next.Screen);
        Assert.Contains("volume 0;", next.Screen);
    }
}
