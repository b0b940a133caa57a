using UnityEngine;

public class GooglePlayGamesBehaviour : MonoBehaviour
{
    private const string leaderboard = "best score";

    /// <summary>
    /// Reports the best score to the game's leaderboard.
    /// </summary>
    public static void UploadScore()
    {
        Social.ReportScore(GameControl.highScore, leaderboard, success =>
        {
            if (!success) Debug.LogError("Could not report the score");
        });
    }
}
