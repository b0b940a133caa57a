/*
 * xUnit tests that drive a Player through text commands and check game rules against what it
 * reports: per-level obstacles, bullets, moving platforms and rockets, the saved variant past
 * level seventy, infinite mode, scoring, game-over coins, store refusals, the swipe threshold and
 * absent buttons. Most tests build a save with Player.Save, start play through Playing, then match
 * text in Screen, Send's reply or SaveFile.
 */
using System.Text.RegularExpressions;
using Xunit;

// The rules that the jobs rest on.
public class RuleTests
{
    /// <summary>
    /// Builds the game from a save at the given level and variant, then taps once to leave the home
    /// screen and start play, so every check sees a running level.
    /// </summary>
    private static Player Playing(int lvl, int randomLvl = 0)
    {
        Player game = new Player(save: Player.Save(lvl: lvl, randomLvl: randomLvl));
        game.Send("tap");
        return game;
    }

    /// <summary>
    /// The plus is escaped because it is a regex quantifier; each match is one bullet line in the
    /// screen text.
    /// </summary>
    private static int Bullets(Player game) => Regex.Matches(game.Screen, @"\+bullet").Count;

    // Whether the platform leaves the middle while the ball bounces beside its obstacles.
    private static bool Moves(Player game)
    {
        // Landing at 0 first centres the platform; Any stops at the first reply without the
        // marker, so at most three waits (about 0.39 s) are sent.
        game.Land(0);
        return Enumerable.Range(0, 3).Any(_ => !game.Send("wait 0.13").Contains("x 0.00: breakable"));
    }

    [Fact]
    public void ObstacleCountsFollowTheLevel()
    {
        // Each tuple is a level and the inclusive range its obstacle count must fall in.
        foreach ((int lvl, int min, int max) in new[] { (1, 2, 3), (4, 3, 3), (8, 3, 4) })
        {
            using Player game = Playing(lvl);
            Assert.InRange(game.Obstacles.Length, min, max);
        }
    }

    [Fact]
    public void BulletsFollowTheLevel()
    {
        // Level fifty expects zero because bullets are cleared there, as
        // LevelFiftyClearsTheBullets also checks.
        foreach ((int lvl, int bullets) in new[] { (14, 0), (15, 1), (25, 2), (45, 3), (50, 0) })
        {
            using Player game = Playing(lvl);
            Assert.Equal(bullets, Bullets(game));
        }
    }

    [Fact]
    public void PlatformsMoveFromLevelSevenToFourteenAndSixtyToSixtyNine()
    {
        // Levels 7 and 60 open the moving ranges; 6, 15 and 50 sit just outside them.
        foreach ((int lvl, bool moving) in new[] { (6, false), (7, true), (15, false), (60, true), (50, false) })
        {
            using Player game = Playing(lvl);
            Assert.Equal(moving, Moves(game));
        }
    }

    [Fact]
    public void RocketsComeFromLevelFifty()
    {
        using (Player game = Playing(49)) Assert.DoesNotContain("rocket arrow", game.Screen);
        using (Player game = Playing(50)) Assert.Contains("rocket arrow", game.Screen);
    }

    [Fact]
    public void PastSeventyTheSavedVariantDecides()
    {
        // Variant 1 gives rockets, no bullets and motion; variant 2 the reverse with three
        // bullets; variant 3 rockets on still platforms, bullets unchecked.
        using (Player game = Playing(71, randomLvl: 1))
        {
            Assert.Contains("rocket arrow", game.Screen);
            Assert.Equal(0, Bullets(game));
            Assert.True(Moves(game));
        }
        using (Player game = Playing(71, randomLvl: 2))
        {
            Assert.DoesNotContain("rocket arrow", game.Screen);
            Assert.Equal(3, Bullets(game));
            Assert.False(Moves(game));
        }
        using (Player game = Playing(71, randomLvl: 3))
        {
            Assert.Contains("rocket arrow", game.Screen);
            Assert.False(Moves(game));
        }
    }

    [Fact]
    public void InfiniteModeHasNoBulletsRocketsOrMovingPlatforms()
    {
        foreach (int lvl in new[] { 35, 60 })
        {
            using Player game = new Player(save: Player.Save(lvl: lvl));
            // A 100-pixel swipe is past the forty-pixel tap limit, so it changes mode instead of
            // starting play; the tap then starts it.
            game.Send("swipe -100");
            game.Send("tap");
            Assert.Equal(0, Bullets(game));
            Assert.DoesNotContain("rocket arrow", game.Screen);
            Assert.InRange(game.Obstacles.Length, 3, 4);
            Assert.False(Moves(game));
        }
    }

    [Fact]
    public void BreaksScoreByModeAndMultiplierUpToThree()
    {
        // Gains of 3, 3, 6, 9 are the level-3 base times multipliers 1, 1, 2, 3; the fourth break
        // stays at three.
        using (Player game = Playing(3))
            Assert.Equal(new[] { 3, 6, 12, 21 }, Enumerable.Range(0, 4).Select(_ => ScoreAfterBreak(game)));
        using Player infinite = new Player();
        infinite.Send("swipe -100");
        infinite.Send("tap");
        // Infinite mode uses a base of 10: gains 10, 10, 20, 30.
        Assert.Equal(new[] { 10, 20, 40, 70 }, Enumerable.Range(0, 4).Select(_ => ScoreAfterBreak(infinite)));
    }

    private static int ScoreAfterBreak(Player game)
    {
        // Score is cumulative, so each call returns the running total after one more break.
        game.Break();
        return game.Score;
    }

    [Fact]
    public void GameOverWinsTheScoreByLevelPlusTheBestStreak()
    {
        using Player game = Playing(3);
        for (int i = 0; i < 3; i++) game.Break();
        // The streak shown is three, so this landing keeps the next break from extending the first
        // run.
        game.Land(0);
        game.Break();
        // Landing on the first obstacle's position ends the game, and the won coins must reach
        // both the screen and the save file.
        game.Land(game.Obstacles[0]);
        Assert.Contains("Stats/Coins: 8", game.Screen);
        Assert.Contains("Stats/Streak: 3x", game.Screen);
        Assert.Contains("<Coins>8</Coins>", game.SaveFile);
    }

    [Fact]
    public void LevelFiftyClearsTheBullets()
    {
        using Player game = Playing(49);
        Assert.Equal(3, Bullets(game));
        // Fifteen breaks from level 49 are expected to reach level 50.
        for (int i = 0; i < 15; i++) game.Break();
        Assert.Contains("Level/Text: 50", game.Screen);
        // A bullet whose replacement falls due in that very frame still leaves one behind.
        Assert.InRange(Bullets(game), 0, 1);
    }

    [Fact]
    public void TooFewCoinsBuyNothing()
    {
        using Player game = new Player(save: Player.Save(coins: 50));
        game.Send("store");
        // Fifty coins cannot pay the hundred for sky 2, so coins and the bought record stay as
        // saved.
        Assert.Contains("alert: Insufficient Coins", game.Send("sky 2"));
        Assert.Contains("Header/Coins: 50", game.Screen);
        Assert.Contains("Sky2/Price: 100", game.Screen);
        Assert.Contains("<SkysBought>100000000000</SkysBought>", game.SaveFile);
    }

    [Fact]
    public void ASwipeOfFortyPixelsOrLessIsATap()
    {
        using Player game = new Player();
        // Forty pixels is still within the tap limit, so play starts at level 1.
        game.Send("swipe -40");
        Assert.Contains("screen: PlayingLayout", game.Screen);
        Assert.Contains("Level/Text: 1", game.Screen);
    }

    [Fact]
    public void AButtonNotOnTheScreenDoesNothing()
    {
        using Player game = new Player();
        // Send replies with a message for a button that is absent and leaves the screen as it was.
        Assert.Contains("RestartButton is not on the screen", game.Send("restart"));
        Assert.Contains("screen: HomeLayout", game.Screen);
        game.Send("tap");
        Assert.Contains("StoreButton is not on the screen", game.Send("store"));
        Assert.Contains("screen: PlayingLayout", game.Screen);
    }
}
