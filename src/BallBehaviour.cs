/*
 * Drives a ball that falls under constant gravity, bounces upward when it lands on platforms, and
 * follows horizontal finger drags. Each frame while GameControl.playing is set, Update reads touch
 * input and applies gravity, casts a ray downward to classify what lies below, moves the ball by
 * its velocity and then clamps the position. Screen borders are computed from the camera at the
 * ball's depth in Start, and again in Restart after the ball is repositioned. Other scripts call
 * the public methods to toggle the smoke, fire and trail effects, shift the ball sideways, hide it
 * on game over and reset it.
 */
using UnityEngine;
using System;

public class BallBehaviour : MonoBehaviour
{
    Vector3 vel;
    Vector3 accel;
    /// <summary>
    /// Largest local x of the mesh bounds, used as the ball's half-size when lengthening the
    /// downward ray.
    /// </summary>
    public float ballMeshHalf;

    private GameControl gameControl;
    private float rightBorder;
    private float leftBorder;
    private float camDist;
    private bool ballPositionSaved;
    /// <summary>
    /// Screen-space x of the finger-driven position, built up from touch deltas over one drag.
    /// </summary>
    private float touchPositionX;

    public ParticleSystem smoke;
    public ParticleSystem fire;
    public ParticleSystem slime;
    public TrailRenderer trail;
    private AudioSource hitSound;

    void Awake()
    {
        ballMeshHalf = GetComponent<MeshFilter>().mesh.bounds.max.x;
        smoke = transform.GetChild(0).GetComponent<ParticleSystem>();
        fire = GetComponent<ParticleSystem>();
        slime = transform.GetChild(1).GetComponent<ParticleSystem>();
        trail = GetComponent<TrailRenderer>();
        hitSound = GetComponent<AudioSource>();
        gameControl = GameObject.Find("GameControl").GetComponent<GameControl>();
    }

    void Start()
    {
        vel = new Vector3();
        // Gravity pulls down at 40 units per second squared; each bounce sets the vertical
        // velocity to 15 upward.
        accel = new Vector3(0f, -40f);
        CalculateScreenBorders();
    }

    void Update()
    {
        if (GameControl.playing)
        {
            DetectInputAndVelocity();
            DetectCollision();

            transform.Translate(vel * Time.deltaTime);

            Limit();
        }
    }

    /// <summary>
    /// Clamps x to the visible screen width. Below a height of 4.4 it forces an upward bounce of
    /// 15, so the ball cannot fall past that floor.
    /// </summary>
    void Limit()
    {
        // LIMIT X
        if (transform.position.x > rightBorder)
            transform.position = new Vector3(rightBorder, transform.position.y, transform.position.z);
        else if (transform.position.x < leftBorder)
            transform.position = new Vector3(leftBorder, transform.position.y, transform.position.z);

        // LIMIT Y
        if (transform.position.y < 4.4f) vel.Set(0, 15f, 0f);
    }

    void DetectInputAndVelocity()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (!ballPositionSaved)
                {//El toque se movio por primera vez, se guarda la posicion
                    // Starting from the ball's own screen x makes the drag relative, so the ball
                    // does not jump to where the finger is.
                    touchPositionX = Camera.main.WorldToScreenPoint(transform.position).x;
                    ballPositionSaved = true;
                }
                touchPositionX += Input.GetTouch(0).deltaPosition.x;
                float posX = Camera.main.ScreenToWorldPoint(new Vector3(touchPositionX, 0, camDist)).x;
                transform.position = new Vector3(posX, transform.position.y, transform.position.z);
            }
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                ballPositionSaved = false;
            }
        }
        // Gravity is added every frame, whether or not a touch is present.
        vel += accel * Time.deltaTime;
    }

    void DetectCollision()
    {//Detectamos colisiones multicapa
        RaycastHit hit;
        Ray ray = new Ray(transform.position, transform.TransformDirection(Vector3.down));
        // The ray reaches as far as the ball will move this frame plus its half-size. For example,
        // vel.y of -20 at 0.02 s gives 0.4 plus ballMeshHalf. Obstacles on layer 11 are tested
        // first, so they take priority over a platform within the same reach.
        if (Physics.Raycast(ray, out hit, Math.Abs(vel.y * Time.deltaTime) + ballMeshHalf, 1 << 11))
        {//Obstaculo
            gameControl.GameOver();
        }
        else if (Physics.Raycast(ray, out hit, Math.Abs(vel.y * Time.deltaTime) + ballMeshHalf, 1 << 12))
        {//Platform correcta
            // The hit collider must have a rigidbody whose parent chain holds a PlatformBehaviour.
            PlatformBehaviour platformBehaviour = hit.rigidbody.GetComponentInParent<PlatformBehaviour>();
            GameControl.SetActualPlatform(platformBehaviour.numerator);

            platformBehaviour.Destroy();
            gameControl.Score();
            vel.Set(0, 15f, 0f);
            GameControl.SetMultiplier(GameControl.GetMtlp() + 1);

            slime.Stop();
        }
        else if (Physics.Raycast(ray, out hit, Math.Abs(vel.y * Time.deltaTime) + ballMeshHalf, 1 << 9))
        {//Platform destruida
            vel.Set(0, 15f, 0f);
            GameControl.SetMultiplier(0);
            slime.Play();
            hitSound.Play();
        }
    }

    public void OnSmoke()
    {
        smoke.Play();
        trail.enabled = false;
    }

    public void OnFire()
    {
        GameControl.Vibrate();
        GetComponent<Renderer>().enabled = false;
        fire.Play();
    }

    public void ExtinguishFire()
    {
        GetComponent<Renderer>().enabled = true;
        fire.Stop();
        smoke.Stop();
        trail.enabled = true;
    }

    /// <param name="position">Aqui va siempre el valor absoluto, si viene por izquierda positivo, si viene por derecha negativo. Luego ya se calcula</param>
    public void MoveToSafe(float position)
    {//Posición de respeto, obstaculo
        // The argument is negated, so a positive value puts the ball left of x = 0 and a negative
        // value puts it on the right.
        transform.position = new Vector3(-position, transform.position.y, transform.position.z);
    }

    public void GameOver()
    {
        // The renderer is re-enabled because OnFire hides it.
        GetComponent<Renderer>().enabled = true;
        gameObject.SetActive(false);
    }

    public void Restart()
    {
        transform.position = new Vector3(0, 7.380881f, 0.5f);
        vel.Set(0, 0, 0);
        gameObject.SetActive(true);
        // Borders are recomputed after the position reset because camDist depends on the ball's z.
        CalculateScreenBorders();
    }

    public Vector3 GetVel() { return vel; }

    private void CalculateScreenBorders()
    {
        // camDist is the z gap between camera and ball. Viewport x values of 0 and 1 at that depth
        // give the world x of the left and right screen edges.
        camDist = (transform.position - Camera.main.transform.position).z;
        leftBorder = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f, camDist)).x;
        rightBorder = Camera.main.ViewportToWorldPoint(new Vector3(1f, 0f, camDist)).x;
    }
}
