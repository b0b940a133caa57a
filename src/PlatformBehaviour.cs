using System;
using System.Collections.Generic;
using UnityEngine;

public class PlatformBehaviour : MonoBehaviour
{
    /// <summary>
    /// The platform's index under Platforms, 0..3.
    /// </summary>
    public int numerator;
    private float moveSpeed;

    private const float speed = 1f;
    // Obstacles stand on the platform; the breakable point is set into it.
    private const float obstacleHeight = 0.75f;
    private static readonly float[] places = { -2.4f, -1.2f, 0f, 1.2f, 2.4f };
    // Half the width taken by the outer places, kept on screen while the platform moves.
    private const float placesHalfWidth = 3f;

    void Awake()
    {
        numerator = transform.GetSiblingIndex();
    }

    void Start()
    {
        PutObstaclesAndBreakable();
    }

    void Update()
    {
        if (GameControl.playing && moveSpeed != 0)
        {
            float camDist = transform.position.z - Camera.main.transform.position.z;
            float border = Camera.main.ViewportToWorldPoint(new Vector3(1f, 0f, camDist)).x - placesHalfWidth;
            transform.Translate(new Vector3(moveSpeed * Time.deltaTime, 0f, 0f));
            if (Math.Abs(transform.position.x) > border)
            {
                transform.position = new Vector3(Math.Sign(transform.position.x) * border, transform.position.y, transform.position.z);
                moveSpeed = -moveSpeed;
            }
        }
    }

    public void UpdateMoveSpeed()
    {
        moveSpeed = GameControl.isMoveable ? speed : 0f;
        if (!GameControl.isMoveable)
            transform.position = new Vector3(0f, transform.position.y, transform.position.z);
    }

    /// <summary>
    /// Replaces the platform's children by new obstacles and, last, the breakable point, each at a
    /// different place, and puts the bullets back on.
    /// </summary>
    public void PutObstaclesAndBreakable()
    {
        // Destroy takes effect at the end of the frame, so the old children are taken off first.
        while (transform.childCount > 0)
        {
            Transform child = transform.GetChild(0);
            child.SetParent(null);
            Destroy(child.gameObject);
        }
        List<float> free = new List<float>(places);
        int count = UnityEngine.Random.Range(GameControl.obstaclesNumberMin, GameControl.obstaclesNumberMax + 1);
        for (int i = 0; i <= count; i++)
        {
            int place = UnityEngine.Random.Range(0, free.Count);
            Vector3 position = transform.position + new Vector3(free[place], i < count ? obstacleHeight : 0f, 0f);
            Instantiate(i < count ? GameControl.obstacles[0] : GameControl.breakablePoint, position, Quaternion.identity, transform);
            free.RemoveAt(place);
        }
        SpawnBullets();
    }

    /// <summary>
    /// Gives the first bulletNumber obstacles a bullet each, where they have none.
    /// </summary>
    public void SpawnBullets()
    {
        for (int i = 0; i < Math.Min(GameControl.bulletNumber, transform.childCount - 1); i++)
        {
            Transform obstacle = transform.GetChild(i);
            if (obstacle.childCount == 0)
                Instantiate(GameControl.obstacles[1], obstacle.position, Quaternion.identity, obstacle);
        }
    }

    /// <summary>
    /// Breaks the platform: the shattered pieces show at its place for a moment, and PlatformsBehaviour
    /// takes it, with its obstacles, to the bottom of the stack.
    /// </summary>
    public void Destroy()
    {
        GameObject pieces = Instantiate(GameControl.shatteredPlatform, transform.position, transform.rotation, GameControl.thisTransform);
        Destroy(pieces, 1f);
    }
}
