using System;
using UnityEngine;

public class PlatformsBehaviour : MonoBehaviour
{
    // The platforms' starting heights, top first.
    private static float[] slots;
    private const float riseSpeed = 8f;

    void Awake()
    {
        slots = new float[transform.childCount];
        for (int i = 0; i < slots.Length; i++) slots[i] = transform.GetChild(i).position.y;
    }

    /// <summary>
    /// Keeps the current platform in the top slot and the next ones below it in order: a platform
    /// below its slot rises to it, one above it (the broken one) drops there at once.
    /// </summary>
    void Update()
    {
        if (!GameControl.playing) return;
        for (int i = 0; i < GameControl.platforms.Length; i++)
        {
            Transform platform = GameControl.platforms[i].transform;
            float slot = slots[(i - GameControl.actualPlatform + slots.Length) % slots.Length];
            float y = Math.Min(platform.position.y + riseSpeed * Time.deltaTime, slot);
            platform.position = new Vector3(platform.position.x, y, platform.position.z);
        }
    }

    public static void RestorePlatformsPosition()
    {
        GameControl.actualPlatform = 0;
        for (int i = 0; i < GameControl.platforms.Length; i++)
        {
            Transform platform = GameControl.platforms[i].transform;
            platform.position = new Vector3(platform.position.x, slots[i], platform.position.z);
        }
    }
}
