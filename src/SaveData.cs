/// <summary>
/// What a save holds: the values that GameControl reads back at launch. A Lvl of 0 means no save yet.
/// </summary>
public class SaveData
{
    public int Lvl { get; set; }
    public int HighScore { get; set; }
    public int HighScoreInfinite { get; set; }
    public int Coins { get; set; }
    public bool SoundOn { get; set; }
    public bool VibrationOn { get; set; }
    public int RandomLvl { get; set; }
    public string SkysBought { get; set; }
    public string SkySelected { get; set; }
    public bool NoAds { get; set; }
}
