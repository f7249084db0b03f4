/*
 * Turns a mouse drag into a shot for the ball. Pressing records a world-space start point and
 * shows the aim arrow; dragging turns and stretches the arrow; releasing pushes the ball and
 * starts a coroutine that waits for it to come to rest. BallStop and CanShoot on GameController
 * then decide whether another shot is allowed. Collisions with balls or the frame replace the
 * physics bounce with a reflection of the velocity from the previous physics step.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class BallController : MonoBehaviour
{
    public static BallController instance;

    private Vector3 startPosition;
    private Transform _transform;
    private Rigidbody _rigidbody;

    private Vector3 mouseStartPos;

    private bool mouseClicked;

    private bool canShoot;

    public float force;
    public Transform arrow;

    Vector3 arrowDefaultScale;

    public Camera cam;

    void Awake()
    {
        instance = this;

        _transform = GetComponent<Transform>();
        _rigidbody = GetComponent<Rigidbody>();
        // Kept so ResetPosition can put the ball back at its scene position.
        startPosition = _transform.position;

        arrowDefaultScale = arrow.localScale;

        arrow.gameObject.SetActive(false);
    }

    public void ResetPosition()
    {
        // Kinematic keeps the ball still until the next shot turns physics back on.
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.isKinematic = true;
        _transform.position = startPosition;

        canShoot = true;
        mouseClicked = false;
    }

    // Update is called once per frame
    void Update()
    {
        if( GameController.instance.gameState != GameState.Ingame)
        {
            return;
        }

        // False from release until the ball stops, unless a second chance turns it back on.
        if (!canShoot) return;

        if( Input.GetMouseButtonDown(0))
        {
            mouseStartPos = cam.ScreenToWorldPoint(Input.mousePosition);
            mouseClicked = true;

            arrow.position = _transform.position;
            arrow.gameObject.SetActive(true);
            // Starts at zero length so the arrow only grows as the drag grows.
            arrow.localScale = new Vector3(0, arrowDefaultScale.y, arrowDefaultScale.z);
        }
        if(mouseClicked && Input.GetMouseButton(0))
        {
            Vector3 mouseCurPos = cam.ScreenToWorldPoint(Input.mousePosition);
            Vector3 shootingDir = mouseCurPos - mouseStartPos;
            // Maps the drag onto the floor: (dx, dy, dz) becomes (dy, 0, -dx), so a drag of (1, 2,
            // 0) gives (2, 0, -1).
            shootingDir.z = -shootingDir.x;
            shootingDir.x = shootingDir.y;
            shootingDir.y = 0;
            float mag = Mathf.Min(shootingDir.magnitude, 2);

            // Arrow length stays between 0.3 and 2 whatever the drag length.
            float newLen = Mathf.Clamp(mag, 0.3f, 2f);
            float angle = Vector2.SignedAngle(Vector2.down, new Vector2(shootingDir.z, shootingDir.x));

            arrow.eulerAngles = new Vector3(0, angle, 0);

            arrow.localScale = new Vector3(newLen, arrowDefaultScale.y, arrowDefaultScale.z);
        }
        if( mouseClicked && Input.GetMouseButtonUp(0))
        {
            arrow.gameObject.SetActive(false);
            mouseClicked = false;

            Vector3 mouseCurPos = cam.ScreenToWorldPoint(Input.mousePosition);
            Vector3 shootingDir = mouseCurPos - mouseStartPos;
            shootingDir.z = -shootingDir.x;
            shootingDir.x = shootingDir.y;
            shootingDir.y = 0;

            // The arrow is already hidden and canShoot is still true, so the player can simply aim
            // again.
            if (shootingDir.magnitude < 0.2f) return; //too small. cancel shoot

            // A drag of 3 is capped to 2 and gives 4 times force; a drag of 0.5 gives 1 times
            // force.
            float mag = Mathf.Min(shootingDir.magnitude, 2) * 2;
            _rigidbody.isKinematic = false;
            _rigidbody.AddForce(shootingDir.normalized * mag * force);
            GameController.instance.BallShoot();
            isFirstTouchForThisShoot = true;

            canShoot = false;

            //Check is ball stop
            StopCoroutine("CheckBallStop");
            // Stopping it first keeps only one check running.
            StartCoroutine("CheckBallStop");

            UIController.instance.ballShoot();

        }
    }

    private void FixedUpdate()
    {
        // Saved because OnCollisionEnter sees the velocity after the engine has already resolved
        // the hit.
        lastVelocity = _rigidbody.velocity;
    }

    Vector3 lastVelocity;
    bool isFirstTouchForThisShoot = true;

    public void shakeIfFirstTouch(float shakeForce)
    {
        if (isFirstTouchForThisShoot)
        {
            if (shakeForce < 1f)
            {
                Camera.main.DOShakeRotation(0.3f, new Vector3(0.3f, 0.3f, 0), 10, 30f);
            }
            else
            {
                Camera.main.DOShakeRotation(0.6f, new Vector3(0.6f, 0.6f, 0), 10, 30f);
            }
            


            isFirstTouchForThisShoot = false;
        }
    }

    IEnumerator CheckBallStop()
    {
        // After the first 2 seconds, speed is checked every 0.1 seconds until it is at most 0.2.
        yield return new WaitForSeconds(2f);//wait 2 seconds for coming to ball stop
        while (true)
        {
            if (_rigidbody.velocity.magnitude <= 0.2f)
            {
                _rigidbody.velocity = Vector3.zero;
                _rigidbody.isKinematic = true;
                GameController.instance.BallStop();
                if (GameController.instance.CanShoot())
                {
                    canShoot = true;
                }
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void secondChanceClicked()
    {
        canShoot = true;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.CompareTag("Ball") || collision.gameObject.CompareTag("Cerceve"))
        {
            Debug.Log(lastVelocity + " ---- " + lastVelocity.magnitude + " ---- " + Vector3.Reflect(lastVelocity, collision.contacts[0].normal) + " ----  " + Vector3.Reflect(lastVelocity, collision.contacts[0].normal).magnitude);

            // Reflects the speed from before the hit and keeps 85 percent of it.
            _rigidbody.velocity = Vector3.Reflect(lastVelocity, collision.contacts[0].normal) *0.85f;
        }
    }
}
