/*
 * Keeps one SaveData in memory and moves it to and from save.xml under
 * Application.persistentDataPath with an XmlSerializer. Load replaces it from the file when one
 * exists. Save rebuilds it from GameControl's static fields and writes it. GetSave hands out the
 * current instance.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public static class SaveLoad
{
    private static readonly XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
    private static SaveData save = new SaveData();

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "save.xml"); }
    }

    /// <summary>
    /// Reads the save file. With none, the save keeps a Lvl of 0.
    /// </summary>
    public static void Load()
    {
        if (!File.Exists(FilePath)) return;
        using (FileStream file = File.OpenRead(FilePath))
            save = (SaveData)serializer.Deserialize(file);
    }

    /// <summary>
    /// Writes GameControl's current values to the save file.
    /// </summary>
    public static void Save()
    {
        save = new SaveData
        {
            Lvl = GameControl.lvl,
            HighScore = GameControl.highScore,
            HighScoreInfinite = GameControl.highScoreInfinite,
            Coins = GameControl.coins,
            SoundOn = GameControl.soundOn,
            VibrationOn = GameControl.vibrationOn,
            RandomLvl = GameControl.randomLvl,
            SkysBought = GameControl.skysBought,
            SkySelected = GameControl.skySelected,
            NoAds = GameControl.noAds,
        };
        // File.Create truncates any earlier save before the whole object is written.
        using (FileStream file = File.Create(FilePath))
            serializer.Serialize(file, save);
    }

    public static SaveData GetSave()
    {
        // Returns the live instance, so changes made through it show in later reads.
        return save;
    }
}
