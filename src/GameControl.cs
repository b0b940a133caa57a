using System;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the game's main loop and UI for a ball game with four platforms, in a normal mode with
/// numbered levels and an infinite mode with a fixed setup. Awake finds the scene objects and
/// prefabs, loads the save and sets the difficulty. Score then drives the level-ups: every 15
/// points of progress it calls SetDifficulty, ChangeColor, SpawnRockets and SetLevel in that order.
/// Nearly all state is static and shared with the ball and platform scripts. The save is written
/// through SaveLoad at level-ups, game over, new infinite bests and quit.
/// </summary>
public class GameControl : MonoBehaviour
{
    /// <summary>
    /// Levels start at 1, and a loaded save only replaces this when its Lvl is nonzero, so the
    /// division score / lvl in GameOver never sees zero.
    /// </summary>
    public static int lvl = 1;
    public static int highScore = 0;
    public static int highScoreInfinite = 0;
    public static int coins = 0;
    public static bool soundOn = true;
    public static bool vibrationOn = true;
    public static int randomLvl = 0;
    private static bool randomLvlLoaded = false;
    /// <summary>
    /// Holds one character per store sky item, 12 in all. LoadSave hides an item's first child
    /// where the character is '1', and TranslateSkysData rebuilds the string from those same
    /// children.
    /// </summary>
    public static string skysBought = "100000000000";
    public static string skySelected = "Sky";
    public static bool noAds = false;

    public static BallBehaviour ball;
    public static PlatformBehaviour[] platforms;
    public static GameObject shatteredPlatform;
    public static GameObject[] obstacles;
    public static GameObject rocket;
    public static GameObject breakablePoint;
    public static Transform thisTransform;

    /// <summary>
    /// Declared, but the code shown never reads it.
    /// </summary>
    private const float bulletRate = 1;
    private static GameObject gameOverLayout, playLayout, homeLayout, storeLayout;

    private static bool normalMode = true;
    /// <summary>
    /// Cleared after a mode swipe. The next Play call then only sets it back to true instead of
    /// starting a run.
    /// </summary>
    private static bool canPlay = true;
    /// <summary>
    /// multiplier is mtlp capped by SetMultiplier's &lt; 4 check. streak keeps the highest mtlp
    /// reached in the run. lvlProgression counts scores toward the next level, from 0 to 14.
    /// </summary>
    private static int score = 0, lvlProgression = 0,
                        multiplier = 0,
                        mtlp = 0, streak = 0, coinsWon = 0;
    /// <summary>
    /// Index 0 to 3 of the platform after the current one, set by SetActualPlatform.
    /// </summary>
    public static int actualPlatform = 0;

    //Number of obstacles
    public static int obstaclesNumberMin, obstaclesNumberMax, bulletNumber;
    public static float bulletSpeed;
    public static bool isDiffVels, isRocket, isMoveable;
    /// <summary>
    /// True until the one extra life of a run is used. While false, the mode swipe is ignored and
    /// the game-over screen hides its extra-life button.
    /// </summary>
    private static bool extraLife = true;

    /// <summary>
    /// Replaced in Awake by every material under Models/Colors. It is indexed by the same
    /// color1/color2 numbers as the colors table below.
    /// </summary>
    private static Material[] materials = new Material[6];

    private static readonly Color32[] colors = {
        new Color32(196, 0, 0, 255),    //0
        new Color32(255, 105, 0, 255),  //1
        new Color32(254, 203, 0, 255),  //2
        new Color32(0, 96, 255, 255),   //3
        new Color32(112, 39, 195, 255), //4
        new Color32(248, 24, 148, 255), //5
    };

    /// <summary>
    /// Each entry supplies the color1 and color2 indices that ChangeColor looks up in both
    /// materials and colors. actualColorCombination steps through the entries in order and wraps.
    /// </summary>
    private static readonly LevelCombination[] levelCombinations = {
        new LevelCombination(5, 3),
        new LevelCombination(0, 3),
        new LevelCombination(1, 3),
        new LevelCombination(2, 5),
        new LevelCombination(3, 5),
        new LevelCombination(4, 5),
    };
    /// <summary>
    /// Seconds since launch or since the last interstitial ad. It is used both for the one-time
    /// environment update and for the 60-second ad interval in GameOver.
    /// </summary>
    private float time;

    private static int actualColorCombination = 0;
    public static bool gameover = false, playing = false;
    private static bool gameLoaded = false;
    /// <summary>
    /// Set true when a rocket spawns and cleared once the rocket first appears on screen, after
    /// which the edge arrow stays hidden.
    /// </summary>
    private static bool rocketIndicator = true;

    private void Awake()
    {
        ball = GameObject.Find("Ball").GetComponent<BallBehaviour>();
        // Scales the ball by screen aspect relative to 0.5625. At 1080x1920 the factor is 1, and
        // at 1080x2400 it is 0.45 / 0.5625 = 0.8, so narrower screens get a smaller ball.
        ball.transform.localScale *= ((float)Screen.width / Screen.height) / 0.5625f;
        platforms = new PlatformBehaviour[4];
        // Takes the first four children of "Platforms" in hierarchy order. SetActualPlatform
        // assumes indices 0 to 3.
        for (int i = 0; i < platforms.Length; i++) platforms[i] = GameObject.Find("Platforms").transform.GetChild(i).GetComponent<PlatformBehaviour>();
        shatteredPlatform = (GameObject)Resources.Load("Prefabs/Shattered PLatform (1)", typeof(GameObject));
        breakablePoint = (GameObject)Resources.Load("Prefabs/Breakable Point", typeof(GameObject));
        obstacles = Resources.LoadAll<GameObject>("Prefabs/Obstacles");
        materials = Resources.LoadAll<Material>("Models/Colors");
        thisTransform = GameObject.Find("GameControl").transform;
        gameOverLayout = GameObject.Find("GameOverLayout");
        gameOverLayout.SetActive(false);
        playLayout = GameObject.Find("PlayingLayout");
        playLayout.SetActive(false);
        homeLayout = GameObject.Find("HomeLayout");
        storeLayout = GameObject.Find("StoreLayout");
        storeLayout.SetActive(false);

        // Must run after homeLayout and storeLayout are found, because LoadSave writes to their
        // toggles and store items. SetDifficulty needs the loaded lvl and the filled platforms
        // array.
        LoadSave();
        SetDifficulty();
        SaveLoad.Save();
    }

    void Start()
    {
        homeLayout.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "best: " + highScore.ToString();

        // actualColorCombination is still 0 here, so this picks a random entry. ChangeColor then
        // advances it by one.
        ChangeColor(UnityEngine.Random.Range(0, levelCombinations.Length));
        // Shows the rating prompt from the third launch on, until either Rate or Never stores 2
        // under ShowRateButton. Later stores nothing, so the prompt returns on the next launch.
        if (PlayerPrefs.GetInt("Open Times") > 2 && PlayerPrefs.GetInt("ShowRateButton") != 2)
            AndroidNativePopups.OpenAlertDialog("Do You Like The Game?", "Rate the game prove it!", "Rate", "Never", "Later",
                                                delegate { OnRateButton(); },
                                                delegate { OnNeverRateButton(); },
                                                null);
    }

    void Update()
    {
        time += Time.deltaTime;
        // Refreshes the environment lighting once, after at least half a second and after global
        // illumination has converged.
        if (!gameLoaded && DynamicGI.isConverged && time > 0.5f)
        {
            gameLoaded = true;
            DynamicGI.UpdateEnvironment();
        }
        if (playing && rocket != null) MoveRocketIndicator();

        // The mode swipe is only read on the home screen, when no run is active, the run is not
        // over and the extra life is unused.
        if (!playing && !gameover && extraLife) if (Input.touchCount > 0)
        {
            //Move Toggle Only With Touch
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Moved)
            {
                // A horizontal drag of more than 40 pixels in one frame switches mode: leftward
                // goes to infinite, rightward back to normal. Each switch recolors, rotates the
                // toggle's arrow by 180 degrees, reapplies difficulty and rebuilds the obstacles.
                float xPos = Input.GetTouch(0).deltaPosition.x;
                if (normalMode)
                {
                    if (xPos < -40)
                    {
                        normalMode = false;
                        ChangeColor();
                        homeLayout.transform.GetChild(1).GetChild(6).GetComponent<Text>().text = "infinite mode";
                        homeLayout.transform.GetChild(1).GetChild(7).GetComponent<RectTransform>().localPosition = new Vector3(-463, 0, 0);
                        homeLayout.transform.GetChild(1).GetChild(7).GetChild(1).GetComponent<RectTransform>().Rotate(0, 0, 180);
                        SetDifficulty();
                        canPlay = false;
                        homeLayout.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "best: " + highScoreInfinite.ToString();
                        // Infinite mode sets isRocket false, so any rocket already spawned is
                        // removed here.
                        Destroy(rocket);
                        foreach (PlatformBehaviour obj in platforms) obj.PutObstaclesAndBreakable();
                    }
                }
                else
                if (xPos > 40)
                {
                    normalMode = true;
                    ChangeColor();
                    homeLayout.transform.GetChild(1).GetChild(6).GetComponent<Text>().text = "normal mode";
                    homeLayout.transform.GetChild(1).GetChild(7).GetComponent<RectTransform>().localPosition = new Vector3(463, 0, 0);
                    homeLayout.transform.GetChild(1).GetChild(7).GetChild(1).GetComponent<RectTransform>().Rotate(0, 0, 180);
                    SetDifficulty();
                    canPlay = false;
                    homeLayout.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "best: " + highScore.ToString();
                    foreach (PlatformBehaviour obj in platforms) obj.PutObstaclesAndBreakable();
                }
            }
        }
    }

    private void LoadSave()
    {
        SaveLoad.Load();
        // Lvl 0 in the loaded save means nothing was saved yet, so the defaults above are written
        // out instead of being read.
        if (SaveLoad.GetSave().Lvl != 0)
        {
            lvl = SaveLoad.GetSave().Lvl;
            highScore = SaveLoad.GetSave().HighScore;
            highScoreInfinite = SaveLoad.GetSave().HighScoreInfinite;
            coins = SaveLoad.GetSave().Coins;
            soundOn = SaveLoad.GetSave().SoundOn;
            vibrationOn = SaveLoad.GetSave().VibrationOn;
            randomLvl = SaveLoad.GetSave().RandomLvl;
            // Lets the next SetDifficulty reuse the saved randomLvl once instead of rolling a new
            // one.
            randomLvlLoaded = true;
            skysBought = SaveLoad.GetSave().SkysBought;
            skySelected = SaveLoad.GetSave().SkySelected;
            noAds = SaveLoad.GetSave().NoAds;
            if (!soundOn) AudioListener.volume = 0;
            homeLayout.transform.GetChild(1).GetChild(3).GetChild(1).GetComponent<Toggle>().isOn = !soundOn;
            homeLayout.transform.GetChild(1).GetChild(3).GetChild(2).GetComponent<Toggle>().isOn = vibrationOn;
        }
        else SaveLoad.Save();
        // Sized for 12 items to match skysBought. The loops assume the store has at least as many
        // children as the string has characters.
        Transform[] skysArray = new Transform[12];
        for (int i = 0; i < storeLayout.GetComponent<RectTransform>().GetChild(0).GetChild(0).childCount; i++)
        {
            skysArray[i] = storeLayout.GetComponent<RectTransform>().GetChild(0).GetChild(0).GetChild(i);
        }
        for (int i = 0; i < skysBought.Length; i++)
        {
            if (skysBought[i] == '1')
                skysArray[i].GetChild(0).gameObject.SetActive(false);
            else
                skysArray[i].GetChild(0).gameObject.SetActive(true);
            if (skysArray[i].name == skySelected)
                skysArray[i].GetChild(1).gameObject.SetActive(true);
        }
        RenderSettings.skybox = (Material)Resources.Load("Skybox/Materials/" + skySelected, typeof(Material));

        // Counts launches in PlayerPrefs. Start compares this count with 2 to decide whether to
        // prompt for a rating.
        if (PlayerPrefs.HasKey("Open Times"))
        {
            PlayerPrefs.SetInt("Open Times", PlayerPrefs.GetInt("Open Times") + 1);
        }
        else
            PlayerPrefs.SetInt("Open Times", 1);
        PlayerPrefs.Save();
    }

    void OnRateButton()
    {
        Application.OpenURL("market://details?id=com.Melnonor.destroyit");
        // The value 2 is the one Start checks to stop showing the rating dialog.
        PlayerPrefs.SetInt("ShowRateButton", 2);
    }

    void OnNeverRateButton()
    {
        PlayerPrefs.SetInt("ShowRateButton", 2);
    }

    static void ChangeColor(int startColor = 0)
    {
        // Start passes a random offset. Other calls pass 0 and just use the current entry. Entry 5
        // is (4, 5), after which the counter wraps back to 0.
        actualColorCombination += startColor;
        //Get materials
        Material primaryMaterial = materials[levelCombinations[actualColorCombination].color1];
        Material secondaryMaterial = materials[levelCombinations[actualColorCombination].color2];

        //Change color UI
        Color32 primaryColor = colors[levelCombinations[actualColorCombination].color1];
        Color32 secondaryColor = colors[levelCombinations[actualColorCombination].color2];

        //Change color ball and border
        ball.GetComponent<Renderer>().material = primaryMaterial;
        ball.trail.material = primaryMaterial;
        ball.slime.GetComponent<Renderer>().material = primaryMaterial;

        //Change color UI
        playLayout.transform.GetChild(1).GetChild(0).GetComponent<Image>().color = secondaryColor;
        playLayout.transform.GetChild(1).GetChild(1).GetChild(1).GetComponent<RawImage>().color = secondaryColor;
        playLayout.transform.GetChild(1).GetChild(2).GetChild(1).GetComponent<RawImage>().color = secondaryColor;
        homeLayout.transform.GetChild(1).GetChild(0).GetComponent<Text>().color = secondaryColor;
        playLayout.GetComponentInChildren<Text>().color = secondaryColor;
        playLayout.transform.GetChild(5).GetComponent<Image>().color = secondaryColor;
        playLayout.transform.GetChild(3).GetComponent<Image>().color = secondaryColor;
        playLayout.transform.GetChild(3).GetChild(0).GetComponent<Image>().color = primaryColor;
        playLayout.transform.GetChild(4).GetComponent<Image>().color = secondaryColor;
        playLayout.transform.GetChild(4).GetChild(0).GetComponent<Image>().color = primaryColor;

        // Recolors every obstacle prefab except the last one loaded. The two-part prefab at index
        // 2, the one SpawnRockets instantiates, then gets secondary on child 1 and primary on
        // child 0.
        for (int i = 0; i < obstacles.Length - 1; i++)
            obstacles[i].GetComponent<Renderer>().material = secondaryMaterial;
        obstacles[2].transform.GetChild(1).GetComponent<Renderer>().material = secondaryMaterial;
        obstacles[2].transform.GetChild(0).GetComponent<Renderer>().material = primaryMaterial;

        GameObject[] bullets = GameObject.FindGameObjectsWithTag("Bullet");
        foreach (GameObject bullet in bullets)
        {
            // Each bullet is replaced by a fresh instance of the prefab, which now has the new
            // material, at its place under the same parent. From level 60 on they are only removed.
            if (lvl < 60) Instantiate(obstacles[1], bullet.transform.position, bullet.transform.rotation, bullet.transform.parent);
            Destroy(bullet);
        }
        // Any rocket in play is removed here. This is why Score calls SpawnRockets after
        // ChangeColor.
        Destroy(rocket);
        foreach (PlatformBehaviour platform in platforms)
        {
            platform.GetComponent<Renderer>().material = primaryMaterial;
            // Every child except the last of each platform takes the secondary material.
            for (int i = 0; i < platform.transform.childCount - 1; i++)
                platform.transform.GetChild(i).GetComponent<Renderer>().material = secondaryMaterial;
        }
        Renderer[] renderers = shatteredPlatform.GetComponentsInChildren<Renderer>();

        foreach (Renderer rend in renderers) rend.material = primaryMaterial;
        playLayout.transform.GetChild(1).GetChild(1).GetComponent<RawImage>().color = primaryColor;
        playLayout.transform.GetChild(1).GetChild(2).GetComponent<RawImage>().color = primaryColor;
        // Advances to the next combination after applying the current one, wrapping past the last
        // entry.
        actualColorCombination++;
        if (actualColorCombination > levelCombinations.Length - 1)
            actualColorCombination = 0;
    }

    private void SetLevel()
    {
        // Fills the progress bar's two end labels with the current and next level numbers.
        playLayout.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text = lvl.ToString();
        playLayout.transform.GetChild(1).GetChild(2).GetChild(0).GetComponent<Text>().text = (lvl + 1).ToString();
    }

    private void SetDifficulty()
    {
        // Levels below 70 follow formulas. For example, level 1 gives max ceil(2.25) = 3 and min
        // ceil(1.33) = 2, while level 7 and above reach the caps of 4 and 3.
        if (lvl < 70)
        {
            obstaclesNumberMax = (int)Math.Ceiling(Math.Min((lvl / 4.0f + 2), 4));
            obstaclesNumberMin = (int)Math.Ceiling(Math.Min((lvl / 3.0f + 1), 3));
            // Platforms move only on levels 7 to 14 and 60 to 69, and on levels 70 and up when
            // randomLvl is 1.
            if (lvl >= 7 && lvl < 15)
                isMoveable = true;
            else
                isMoveable = false;
            if (lvl < 50)
            {
                // Integer division truncates toward zero, so levels 1 to 14 give 0 bullets, 15 to
                // 24 give 1, 25 to 34 give 2, and 35 to 49 are capped at 3.
                bulletNumber = Math.Min((lvl - 5) / 10, 3);
                // Speed cycles every 10 levels and restarts at levels ending in 5. Level 15 gives
                // (0 + 0.1) / 1.5 + 0.3 = 0.367, and level 14 gives (0.9 + 0.1) / 1.5 + 0.3 =
                // 0.967, the top of the cycle. Levels 45 to 49 are pinned at that top value with
                // mixed velocities.
                bulletSpeed = ((((lvl + 5) % 10) / 10.0f) + 0.1f) / 1.5f + .3f;
                isDiffVels = false;
                if (lvl >= 45)
                {
                    bulletSpeed = 0.9666667f;
                    isDiffVels = true;
                }
            }
            else
            {
                // From 50 the cycle restarts at levels ending in 0, so level 50 gives 0.367 and
                // level 59 gives 0.967.
                bulletSpeed = (((lvl % 10) / 10.0f) + 0.1f) / 1.5f + .3f;
                if (lvl >= 60 && lvl < 70)
                {
                    bulletNumber = 0;
                    isMoveable = true;
                }
                else
                {
                    bulletNumber = 0;
                    isMoveable = false;
                }
                // isRocket is only assigned in the branches from level 50 on and in infinite mode.
                // Below 50 it keeps whatever value it already had.
                isRocket = true;
            }
        }
        else
        {
            obstaclesNumberMax = 4;
            obstaclesNumberMin = 3;
            bulletSpeed = 0.9666667f;
            // A saved nonzero randomLvl is used once after loading. Otherwise Random.Range(1, 4)
            // rolls 1, 2 or 3, because its integer upper bound is exclusive.
            if (randomLvlLoaded && randomLvl != 0) randomLvlLoaded = false;
            else randomLvl = UnityEngine.Random.Range(1, 4);
            print(randomLvl);
            switch (randomLvl)
            {
                case 1:
                    bulletNumber = 0;
                    isRocket = true;
                    isDiffVels = false;
                    isMoveable = true;
                    break;
                case 2:
                    bulletNumber = 3;
                    isDiffVels = true;
                    isRocket = false;
                    isMoveable = false;
                    break;
                case 3:
                    bulletNumber = 0;
                    isDiffVels = false;
                    isRocket = true;
                    isMoveable = false;
                    break;
            }
        }
        // Infinite mode ignores the level and always uses 3 to 4 obstacles, with no bullets,
        // moving platforms or rockets.
        if (!normalMode)
        {
            obstaclesNumberMax = 4;
            obstaclesNumberMin = 3;
            bulletNumber = 0;
            isDiffVels = false;
            isMoveable = false;
            isRocket = false;
        }
        // Runs last, once every setting above is final, on each platform.
        foreach (PlatformBehaviour platform in platforms)
            platform.UpdateMoveSpeed();
    }

    public static void TranslateSkysData(int skyIndex)
    {
        skysBought = string.Empty;
        Transform[] skysArray = new Transform[12];
        // Inverts the mapping in LoadSave: an item whose first child is active writes '0', and one
        // whose first child is hidden writes '1'. Adding the int 0 or 1 to the string appends the
        // digit.
        for (int i = 0; i < storeLayout.GetComponent<RectTransform>().GetChild(0).GetChild(0).childCount; i++)
        {
            skysArray[i] = storeLayout.GetComponent<RectTransform>().GetChild(0).GetChild(0).GetChild(i);
            if (skysArray[i].GetChild(0).gameObject.activeSelf)
                skysBought += 0;
            else
                skysBought += 1;
        }
    }

    public static void SetActualPlatform(int platform)
    {
        // Wraps the index around four platforms, so platform 3 maps to 0.
        actualPlatform = platform + 1;
        if (actualPlatform > 3)
            actualPlatform = 0;
    }

    public static void SetMultiplier(int mtlp)
    {
        GameControl.mtlp = mtlp;
        // Records the highest mtlp reached even above 3. GameOver adds this to the coins won and
        // shows it.
        if (mtlp > streak) streak = mtlp;
        // Values of 4 and above leave multiplier and the effects unchanged. A run that goes 1, 2,
        // 3, 4 keeps multiplier at 3 with fire on. At 2 the ball smokes and one badge shows, at 3
        // and up it burns with the other badge, and at 0 or 1 both are cleared.
        if (mtlp < 4)
        {
            multiplier = mtlp;
            if (multiplier == 2)
            {
                ball.OnSmoke();
                playLayout.transform.GetChild(3).gameObject.SetActive(true);
            }
            else if (multiplier > 2)
            {
                ball.OnFire();
                playLayout.transform.GetChild(3).gameObject.SetActive(false);
                playLayout.transform.GetChild(4).gameObject.SetActive(true);
            }
            else
            {
                ball.ExtinguishFire();
                playLayout.transform.GetChild(3).gameObject.SetActive(false);
                playLayout.transform.GetChild(4).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the raw value, which unlike multiplier can exceed 3.
    /// </summary>
    public static int GetMtlp()
    {
        return mtlp;
    }

    public static void Vibrate()
    {
        if (vibrationOn) Handheld.Vibrate();
    }

    private void SpawnRockets()
    {
        // Only one rocket exists at a time, so a previous one is removed before any new spawn.
        if (rocket != null) Destroy(rocket);
        if (isRocket)
        {
            playLayout.transform.GetChild(5).gameObject.SetActive(true);
            rocketIndicator = true;
            // Index 2 of obstacles is the rocket prefab ChangeColor colors in two parts. Child 5
            // of the play layout is its edge indicator.
            rocket = Instantiate(obstacles[2]);
        }
        else
        {
            playLayout.transform.GetChild(5).gameObject.SetActive(false);
            rocketIndicator = false;
        }
    }

    public static void MoveRocketIndicator()
    {
        // Called every frame from Update while a run is active and a rocket exists.
        Vector3 screenPos = Camera.main.WorldToScreenPoint(rocket.transform.position);
        if (rocketIndicator)
        { 
            // Hides the arrow for good once the rocket's screen x lies strictly inside the screen.
            // The position below is still set on that frame.
            if (screenPos.x > 0 && screenPos.x < Screen.width)
            {
                rocketIndicator = false;
                playLayout.transform.GetChild(5).gameObject.SetActive(false);
            }
            float xClamp;
            if (rocket.transform.position.x > 0)
            {
                // Pins the arrow to the screen edge on the rocket's side and rotates it by ±90
                // degrees. Because it is turned sideways, half its rect height is the inset from
                // the edge, and it follows the rocket's screen y.
                xClamp = Screen.width - (playLayout.transform.GetChild(5).GetComponent<RectTransform>().rect.height / 2);
                playLayout.transform.GetChild(5).GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, -90);
            }
            else
            {
                xClamp = playLayout.transform.GetChild(5).GetComponent<RectTransform>().rect.height / 2;
                playLayout.transform.GetChild(5).GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, 90);
            }
            playLayout.transform.GetChild(5).position = new Vector3(xClamp, screenPos.y, 0);
        }
        
    }

    public void Play()
    {
        if (canPlay)
        {
            if(normalMode)
            {
                // Both modes switch from the home to the play layout, hide the pause panel (child
                // 2) and show the current score.
                homeLayout.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Toggle>().isOn = false;
                homeLayout.SetActive(false);
                playLayout.SetActive(true);
                playLayout.transform.GetChild(2).gameObject.SetActive(false);
                // The indicator is shown here, but SpawnRockets hides it again when isRocket is
                // false.
                playLayout.transform.GetChild(5).gameObject.SetActive(true);
                playLayout.transform.GetChild(1).gameObject.SetActive(true);
                playLayout.transform.GetChild(0).GetComponent<Text>().text = score.ToString();
                // Resets the progress bar's fill width to zero. Score widens it after each point
                // of progress.
                playLayout.transform.GetChild(1).GetChild(0).GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
                SpawnRockets();
                SetLevel();
            }
            else
            {
                homeLayout.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Toggle>().isOn = false;
                homeLayout.SetActive(false);
                playLayout.SetActive(true);
                playLayout.transform.GetChild(2).gameObject.SetActive(false);
                playLayout.transform.GetChild(5).gameObject.SetActive(false);
                playLayout.transform.GetChild(1).gameObject.SetActive(false);
                playLayout.transform.GetChild(0).GetComponent<Text>().text = score.ToString();
            }
            playing = true;
        }
        else
        {
            canPlay = true;
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Shows the pause panel and stops the run. OnApplicationResume reverses both.
            playLayout.transform.GetChild(2).gameObject.SetActive(true);
            playing = false;
        }
    }

    public void OnApplicationResume()
    {
        playLayout.transform.GetChild(2).gameObject.SetActive(false);
        playing = true;
    }

    public void GameOver()
    {
        playing = false;
        gameover = true;
        ball.GameOver();
        playLayout.SetActive(false);
        Destroy(rocket);
        if (normalMode)
        {
            // Only updates the best shown at game over; Score has usually already raised it during
            // the run.
            if (score > highScore)
            {
                highScore = score;
                homeLayout.transform.GetChild(1).GetComponent<Text>().text = "best: " + highScore.ToString();
            }
        }
        else
        {
            if (score > highScoreInfinite)
            {
                highScore = score;
                homeLayout.transform.GetChild(1).GetComponent<Text>().text = "best: " + highScoreInfinite.ToString();
            }
        }
        // Coins are the score divided by the level, using integer division, plus the best streak.
        // For example, a score of 45 at level 3 with a streak of 2 gives 15 + 2 = 17.
        coinsWon = score / lvl + streak;
        coins += coinsWon;
        gameOverLayout.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = coinsWon.ToString();
        // Shows level progress as a percentage of the 15 steps, truncated: 7 steps gives 46%.
        gameOverLayout.transform.GetChild(3).GetChild(1).GetComponent<Text>().text = ((int)((lvlProgression / 15.0f) * 100)).ToString() + "%";
        gameOverLayout.transform.GetChild(3).GetChild(2).GetComponent<Text>().text = streak + "x";
        if (!extraLife)
            gameOverLayout.transform.GetChild(2).gameObject.SetActive(false);
        else
            gameOverLayout.transform.GetChild(2).gameObject.SetActive(true);
        gameOverLayout.SetActive(true);
        gameOverLayout.GetComponentsInChildren<Text>()[0].text = score.ToString();
        SaveLoad.Save();
        GooglePlayGamesBehaviour.UploadScore();
        print(time);
        // An interstitial is shown at most once per 60 seconds of accumulated time, and the
        // counter restarts when it is.
        if (time > 60)
        {
            time = 0;
            GetComponent<GoogleAds>().ShowInterstitial();
        }
        PlatformsBehaviour.RestorePlatformsPosition();
    }

    public void Restart()
    {
        // Starts a new run at the same level. Score, streak, progress and the extra life are
        // reset, but lvl and the coins already added stay.
        gameover = false;
        extraLife = true;
        homeLayout.SetActive(true);
        homeLayout.transform.GetChild(1).gameObject.SetActive(true);
        gameOverLayout.SetActive(false);
        ball.Restart();
        lvlProgression = 0;
        score = 0;
        coinsWon = 0;
        streak = 0;
        foreach (PlatformBehaviour obj in platforms) obj.PutObstaclesAndBreakable();
        // Called after streak is zeroed, so it also clears the ball effects and badges without
        // raising streak.
        SetMultiplier(0);
        
    }

    public static void ExtraLife()
    {
        // Continues the same run: score, streak and progress are kept. The home layout stays
        // active with its main panel (child 1) hidden, and playing stays false until Play sets it.
        extraLife = false;
        gameover = false;
        gameOverLayout.SetActive(false);
        ball.Restart();
        foreach (PlatformBehaviour obj in platforms) obj.PutObstaclesAndBreakable();
        homeLayout.SetActive(true);
        homeLayout.transform.GetChild(1).gameObject.SetActive(false);
        playLayout.SetActive(true);   
        SetMultiplier(0);
    }

    public void Score()
    {
        if (normalMode)
        {
            // Normal mode adds the level times the multiplier, at least 1 per score. For example,
            // level 3 with multiplier 2 adds 6.
            score += lvl * Math.Max(multiplier, 1);
            if (score > highScore)
            {
                highScore = score;
                homeLayout.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "best: " + highScore.ToString();
            }
            playLayout.transform.GetChild(0).GetComponent<Text>().text = score.ToString();
            lvlProgression++;

            // Every 15 scores is one level. SetDifficulty must run first, because SpawnRockets
            // reads isRocket and ChangeColor would destroy a rocket spawned before it.
            if (lvlProgression == 15)
            {
                // Captured before SetDifficulty, which may roll a new randomLvl from level 70 on.
                int previousRandom = randomLvl;
                lvlProgression = 0;
                lvl++;
                SetDifficulty();
                ChangeColor();
                SpawnRockets();
                SetLevel();
                // On reaching level 50, when bullets drop to zero, everything attached under each
                // platform child except the last is destroyed.
                if (lvl == 50)
                {
                    foreach (PlatformBehaviour platform in platforms)
                    {
                        for (int i = 0; i < platform.transform.childCount - 1; i++)
                        {
                            for (int j = 0; j < platform.transform.GetChild(i).childCount; j++)
                            {
                                Destroy(platform.transform.GetChild(i).GetChild(j).gameObject);
                            }
                        }
                    }
                }

                // Rebuilds obstacles at levels 15 and 70. Above 70 it does so only when the
                // previous randomLvl was 0 or 1 and the new roll is not 1.
                if ((lvl > 70 && previousRandom < 2 && randomLvl != 1) || (lvl == 15 || lvl == 70))
                    foreach (PlatformBehaviour obj in platforms) obj.PutObstaclesAndBreakable();
                foreach (PlatformBehaviour platform in platforms) platform.SpawnBullets();
                SaveLoad.Save();
            }
            // Sets the bar fill to the fraction of the level done. For example, 6 of 15 gives 0.4,
            // and a fresh level gives 0.
            playLayout.transform.GetChild(1).GetChild(0).GetComponent<RectTransform>().anchorMax = new Vector2(lvlProgression / 15.0f, 1);
        }
        else
        {
            // Infinite mode adds a flat 10 per score times the multiplier, and saves whenever a
            // new infinite best is reached.
            score += 10 * Math.Max(multiplier, 1);
            playLayout.transform.GetChild(0).GetComponent<Text>().text = score.ToString();
            if (score > highScoreInfinite)
            {
                highScoreInfinite = score;
                homeLayout.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "best: " + highScoreInfinite.ToString();
                SaveLoad.Save();
            }
        }
    }

    void OnApplicationQuit()
    {
        SaveLoad.Save();
    }

    public static void OpenCloseStore(bool open)
    {
        if(open)
        {
            homeLayout.SetActive(false);
            storeLayout.SetActive(true);
            // Refreshes the coin count each time the store opens, so it includes coins added in
            // GameOver.
            storeLayout.transform.GetChild(1).GetChild(1).GetComponent<Text>().text = coins.ToString();
        }
        else
        {
            storeLayout.SetActive(false);
            homeLayout.SetActive(true);

        }
    }
}
