using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// Plays the start program as a player does: commands on its standard input, the screen read back.
sealed class Player : IDisposable
{
    private readonly Process process;
    private readonly StringBuilder all = new StringBuilder();
    public readonly string Folder;
    public string Screen = "";

    public Player(string folder = null, string save = null)
    {
        Folder = folder ?? Directory.CreateTempSubdirectory("game").FullName;
        if (save != null) File.WriteAllText(Path.Combine(Folder, "save.xml"), save);
        ProcessStartInfo start = new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "Game.dll"), Folder })
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        process = Process.Start(start);
        Screen = Read();
    }

    // A save with these values and the defaults for the rest.
    public static string Save(int lvl = 1, int coins = 0, bool noAds = false, int randomLvl = 0) =>
        $"<SaveData><Lvl>{lvl}</Lvl><HighScore>0</HighScore><HighScoreInfinite>0</HighScoreInfinite><Coins>{coins}</Coins>" +
        $"<SoundOn>true</SoundOn><VibrationOn>true</VibrationOn><RandomLvl>{randomLvl}</RandomLvl>" +
        $"<SkysBought>100000000000</SkysBought><SkySelected>Sky</SkySelected><NoAds>{noAds.ToString().ToLower()}</NoAds></SaveData>";

    // What the command printed, up to the end of the screen after it.
    public string Send(string command)
    {
        process.StandardInput.WriteLine(command);
        return Screen = Read();
    }

    private string Read()
    {
        StringBuilder text = new StringBuilder();
        for (string line; (line = process.StandardOutput.ReadLine()) != null;)
        {
            text.AppendLine(line);
            if (line.StartsWith("  volume")) break;
        }
        all.Append(text);
        return text.ToString();
    }

    public int Number(string pattern) => int.Parse(Regex.Match(Screen, pattern).Groups[1].Value);
    public int BallX => Number(@"x (-?\d+) px; effects");
    public int Platform => Number(@"platform (\d)");
    public int Score => Number(@"Score: (\d+)");
    private string[] ObstacleTexts => Regex.Match(Screen, @"obstacles x ([^p]*) px").Groups[1].Value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    public int[] Obstacles => ObstacleTexts.Select(o => int.Parse(o.Split('+')[0])).ToArray();
    // Whether every bullet shown stands at its obstacle's screen x.
    public bool BulletsAtTheirObstacles => ObstacleTexts.All(o => o.Split('+').Skip(1).All(b => b == "bullet(" + o.Split('+')[0] + ")"));

    // Drags the ball over the current platform's breakable point and waits for it to break.
    public string Break()
    {
        int platform = Platform;
        Send("drag " + (Number(@"breakable point x (-?\d+)") - BallX));
        return Until(() => !Screen.Contains("ball at") || Platform != platform);
    }

    // Drags the ball to screen x px and waits until it lands.
    public string Land(int px)
    {
        Send("drag " + (px - BallX));
        return Until(() => !Screen.Contains("ball at") || Screen.Contains("slime"));
    }

    // Starts a run, breaks one platform and lands on an obstacle of the next.
    public string ScoreOnceAndDie()
    {
        Send("tap");
        Break();
        return Land(Obstacles[0]);
    }

    private string Until(Func<bool> landed)
    {
        for (int i = 0; i < 40 && !landed(); i++) Send("wait 0.05");
        return Screen;
    }

    public string SaveFile => File.ReadAllText(Path.Combine(Folder, "save.xml"));

    // Quits the game and returns all that it printed; no run may print an exception.
    public string Quit()
    {
        process.StandardInput.Close();
        all.Append(process.StandardOutput.ReadToEnd());
        process.WaitForExit();
        Assert.DoesNotContain("Exception", all.ToString());
        return all.ToString();
    }

    public void Dispose()
    {
        if (!process.HasExited) Quit();
    }
}
