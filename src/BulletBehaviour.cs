/*
 * Launches a platform-mounted bullet through its Animator once play is running. The launch speed
 * then sets when a replacement obstacle appears and when the bullet removes itself. Hitting the
 * ball ends the game. Hitting anything other than its origin platform after launch spawns the
 * replacement and destroys the bullet.
 */
using UnityEngine;

public class BulletBehaviour : MonoBehaviour
{
    private Animator animator;
    private int platformNumerator;
    private bool launching;
    private bool replaced;
    private float speed;
    private GameControl gameControl;

    void Awake()
    {
        gameControl = GameObject.Find("GameControl").GetComponent<GameControl>();
    }

    void Start()
    {
        animator = gameObject.GetComponent<Animator>();
        platformNumerator = transform.GetComponentInParent<PlatformBehaviour>().numerator;
        speed = GameControl.bulletSpeed;
        // With varied velocities enabled, each bullet runs at 65% to 115% of the shared speed.
        if (GameControl.isDiffVels) speed *= Random.Range(0.65f, 1.15f);
    }

    // Update is called once per frame
    void Update()
    {
        if (GameControl.playing && !animator.GetBool("Launch"))
        {
            animator.SetFloat("Speed", speed);
            animator.SetBool("Launch", true);

            // Timings shrink as speed grows: at speed 2, the replacement appears after 0.28 s and
            // the bullet is destroyed after 2.5 s.
            Invoke("PutReplacement", 0.56f / speed);
            Invoke("Destroy", 5f / speed);
            launching = true;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.name == "Ball") gameControl.GameOver();
        else if (collision.gameObject.name != "Platform" + platformNumerator && launching)
        {//Detecta que no es el platform de origen
            PutReplacement();
            Destroy();
        }
    }

    private void PutReplacement()
    {
        // The flag stops a collision and the scheduled Invoke from spawning two replacements.
        if (!replaced)
        {
            replaced = true;
            Instantiate(GameControl.obstacles[1], transform.parent.position, transform.rotation, transform.parent);
        }
    }

    private void Destroy()
    {
        Destroy(gameObject);
    }
}
