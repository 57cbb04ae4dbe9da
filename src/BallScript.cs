/*
 * Drives a rolling ball on the grid through four states: Static waits kinematic, Moving is
 * simulated at a constant horizontal speed, Pickup is a trigger that another ball can collect, and
 * Intro is kinematic with no collider. While the ball moves, collision callbacks feed the ground
 * flag, the axis-hit counter and the time since the last Ball or Tile hit. Update uses these to
 * steer, to clear the gravity-effect flag, and to release a ball that strays outside the grid or
 * goes too long without such a hit. Reset must run first, because it supplies the grid controller
 * that the other methods call.
 */
using UnityEngine;

public class BallScript : MonoBehaviour
{
    public float speed = 1.0f;
    public float speedInAir = 1.0f;
    public float axisCorrectionAngle = 1.0f;
    public int maxAxisCollisions = 8;    
    public float downCorrection = 0.1f;
    public AudioClip ballPickupSound;
    /// <summary>
    /// Seconds without a Ball or Tile hit before enableGravityEffect is cleared.
    /// </summary>
    public float timeBeforeGravityOff = 10f;
    /// <summary>
    /// Seconds without a Ball or Tile hit before the ball is released.
    /// </summary>
    public float timeBeforeKillBall = 30f;

    public enum EState
    {
        Static,
        Moving,
        Pickup,
        Intro,
    }
    /// <summary>
    /// scales is indexed like models; SetBall reads scales[i] for the model it activates.
    /// </summary>
    public GameObject[] models;
    public float[] scales;

    public GridEntityScript entity { get; private set; }
    public SphereCollider sphere { get; private set; }
    public Rigidbody rBody { get; private set; }
    public EState state { get; private set; }
    public bool enableGravityEffect { get; private set; }

    private GridControllerScript gridController;
    /// <summary>
    /// Stays false until a moving ball passes its start row, and bottom-wall hits are ignored until
    /// then.
    /// </summary>
    private bool leftStartZone;
    
    private Vector3 startPosition;
    private Vector3 lastVelocity;

    private TrailRenderer trailRenderer;

    /// <summary>
    /// Set by contacts with objects outside the Ball and Tile layers and cleared every LateUpdate,
    /// so it reflects only contacts reported since the previous frame.
    /// </summary>
    private bool onGround;

    /// <summary>
    /// Counts consecutive side hits made while travelling almost along an axis.
    /// </summary>
    private int axisCollisionCount = 0;

    private int ballAndTileLayerMask;

    private Vector3 lastPosition;

    private float timeSinceSpecialCollision;

    void Awake()
    {
        entity = GetComponent<GridEntityScript>();
        sphere = GetComponent<SphereCollider>();
        rBody = GetComponent<Rigidbody>();
        trailRenderer = GetComponentInChildren<TrailRenderer>();

        // Raises the ball's cell anchor by its scaled radius so the ball rests on the cell rather
        // than in it.
        entity.gridCellPositionOffset = Vector3.up * (sphere.radius * transform.localScale.y);
        entity.enableDropping = false;

        ballAndTileLayerMask = LayerMask.GetMask(new string[] { "Tile", "Ball" });

        SetBall(0);
    }

    void Start()
    {

    }

    void Update()
    {
        UpdateState();
    }

    /// <summary>
    /// The old state's cleanup runs before the new state's setup, so leaving Pickup or Intro
    /// restores the Ball layer and a solid, enabled collider before any new settings apply.
    /// </summary>
    public void SetState(EState newState)
    {
        ExitState(newState);

        switch (newState)
        {
            case EState.Static:
                rBody.isKinematic = true;
                leftStartZone = false;
                trailRenderer.enabled = false;
                axisCollisionCount = 0;
                enableGravityEffect = false;
                break;
            case EState.Moving:
                // Starting grounded means the first moving frame uses speed rather than
                // speedInAir.
                onGround = true;
                rBody.isKinematic = false;
                startPosition = transform.position;
                trailRenderer.enabled = true;
                timeSinceSpecialCollision = 0.0f;
                enableGravityEffect = true;
                break;
            case EState.Pickup:
                entity.enableDropping = true;
                // A pickup counts as already out of the start zone, and Moving keeps that, so a
                // collected ball can be removed at the bottom wall straight away.
                leftStartZone = true;
                sphere.isTrigger = true;
                gameObject.layer = LayerMask.NameToLayer("Pickup");
                trailRenderer.enabled = false;
                enableGravityEffect = false;
                break;
            case EState.Intro:
                rBody.isKinematic = true;
                sphere.enabled = false;
                entity.enableDropping = false;
                leftStartZone = true;
                sphere.isTrigger = true;
                gameObject.layer = LayerMask.NameToLayer("Pickup");
                trailRenderer.enabled = false;
                enableGravityEffect = false;
                break;
        }

        state = newState;

    }

    private void UpdateState()
    {

        switch (state)
        {
            case EState.Moving:

                // Only the horizontal direction is taken from physics. Its length is reset every
                // frame to speed or speedInAir, while the vertical velocity is left alone.
                var velocity = rBody.velocity;
                velocity.y = 0;
                // A stalled ball carries on in its previous direction instead of stopping.
                if (velocity.magnitude <= 0.0f)
                {
                    velocity = lastVelocity;
                    if (Debug.isDebugBuild)Debug.Log("Corrected zero velocity");
                }
                velocity = velocity.normalized *  (onGround ? speed : speedInAir);
                rBody.velocity = new Vector3(velocity.x, rBody.velocity.y, velocity.z);
                lastVelocity = velocity; 

                if (!leftStartZone)
                {
                    // Leaving the start zone means moving one scaled radius forward along +z from
                    // the launch point.
                    if (transform.position.z > startPosition.z + sphere.radius * transform.localScale.z)
                    {
                        leftStartZone = true;
                    }
                }
                
                UpdateBallRotation();

                if (enableGravityEffect && CheckForTrapped())
                {
                    if (Debug.isDebugBuild)Debug.Log("Turned off gravity on ball");
                    enableGravityEffect = false;
                }

                CheckPositionValid();
                timeSinceSpecialCollision += Time.deltaTime;
                break;
            case EState.Intro:
                // The ball still rolls visually to match any change in its position.
                UpdateBallRotation();
                break;
        }
    }

    private void ExitState(EState newState)
    {
        switch (state)
        {
            case EState.Pickup:
                entity.enableDropping = false;
                sphere.isTrigger = false;
                gameObject.layer = LayerMask.NameToLayer("Ball");
                break;
            case EState.Intro:
                sphere.enabled = true;
                sphere.isTrigger = false;
                gameObject.layer = LayerMask.NameToLayer("Ball");
                break;
        }
    }

    private bool CheckForTrapped()
    {
        if (timeSinceSpecialCollision > timeBeforeGravityOff)
        {
            return true;
        }
        return false;
    }

    private void UpdateBallRotation()
    {
        var deltaPos = transform.position - lastPosition;
        lastPosition = transform.position;
        
        Quaternion rotation = Vector3Ext.CalculateRotationForSphereFromMovement(deltaPos, sphere.radius * transform.lossyScale.x);
        transform.rotation = rotation * transform.rotation;
    }

    void OnCollisionEnter(Collision collision)
    {
        // Turns the layer index into a bit so it can be tested against the Ball and Tile mask.
        int gameObjectLayerMask = 1 << collision.gameObject.layer;
        if ((gameObjectLayerMask & ballAndTileLayerMask) != 0)
        {
            HitSpecialObject(collision);
        }
        else
        {
            onGround = true;
            HitNormalObject(collision);
        }
    }

    void OnCollisionStay(Collision collision)
    {
        int gameObjectLayerMask = 1 << collision.gameObject.layer;
        if ((gameObjectLayerMask & ballAndTileLayerMask) == 0)
        {
            onGround = true;
        }
    }

    void LateUpdate()
    {
        onGround = false;
    }

    private void HitNormalObject(Collision collision)
    {            
        CheckForAxisCorrection(collision);
    }

    private void HitSpecialObject(Collision collision)
    {
        timeSinceSpecialCollision = 0.0f;

        if (collision != null)
        {
            CheckForAxisCorrection(collision);
        }
    }

    private void CheckForAxisCorrection(Collision collision)
    {
        // Contacts whose normal is mostly vertical, such as floor or ceiling hits, are skipped, so
        // only side hits can add to the count.
        if (Mathf.Abs(collision.contacts[0].normal.y) > 0.7f)
        {
            return;
        }

        var velocity = rBody.velocity;
        velocity.y = 0;

        // Both angles are folded into the range 0 to 90, so travelling either way along an axis
        // counts the same.
        float angleX = Vector3.Angle(Vector3.right, velocity);
        if (angleX > 90.0f)
        {
            angleX = 180.0f - angleX;
        }

        float angleZ = Vector3.Angle(Vector3.forward, velocity);
        if (angleZ > 90.0f)
        {
            angleZ = 180.0f - angleZ;
        }

        // Example with axisCorrectionAngle 1: a velocity of (5, 0, 0.05) is about 0.6 degrees off
        // x, so it counts. With maxAxisCollisions 8, the ninth such hit in a row triggers a nudge.
        if (angleX < axisCorrectionAngle || angleZ < axisCorrectionAngle)
        {
            ++axisCollisionCount;
        }
        else
        {
            axisCollisionCount = 0;
        }

        if (axisCollisionCount > maxAxisCollisions)
        {
            // The push goes across the near axis, towards the side the ball already leans, and an
            // exact zero component counts as negative. With speed 1 and downCorrection 0.1, it
            // adds 0.1; because Update renormalises the horizontal speed, this turns the ball
            // rather than speeding it up.
            if (angleX < angleZ)
            {

                if (velocity.z > 0)
                {
                    rBody.velocity = rBody.velocity + (Vector3.forward * (speed * downCorrection));
                }
                else
                {
                    rBody.velocity = rBody.velocity + (Vector3.back * (speed * downCorrection));
                }
            }
            else
            {
                if (velocity.x > 0)
                {
                    rBody.velocity = rBody.velocity + (Vector3.right * (speed * downCorrection));
                }
                else
                {
                    rBody.velocity = rBody.velocity + (Vector3.left * (speed * downCorrection));
                }
            }
            axisCollisionCount = 0;
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (state != EState.Pickup)
        {
            return;
        }


        if (collider.gameObject.GetComponent<BallScript>())
        {
            // Colliding with a pickup collects it and launches it away from the ball that hit it,
            // and Launch's move to Moving makes its collider solid again.
            gridController.CollectedBall();
            Launch(transform.position - collider.transform.position);
            SFXControllerScript.instance.PlaySound(ballPickupSound, 0.5f);
            // Passing null resets the hit timer without an axis check.
            HitSpecialObject(null);
        }
    }
    
    private void CheckPositionValid()
    {
        bool validPosition = gridController.grid.gridOuterBounds.Contains(transform.position);

        // A ball inside the bounds is still released once timeBeforeKillBall passes without a Ball
        // or Tile hit.
        if (validPosition && timeSinceSpecialCollision > timeBeforeKillBall)
        {
            validPosition = false;
        }

        if (!validPosition)
        {
            if (Debug.isDebugBuild)Debug.Log("Kill ball");
            entity.Release();
        }
    }

    public void HitBottomWall()
    {
        if (leftStartZone)
        {
            gridController.BallHitBottomWall(this);
            entity.Release();
        }
    }

    public void MakePickup()
    {        
        SetState(EState.Pickup);
        // Each pickup gets a random orientation, so pickups do not all look alike.
        transform.rotation = Random.rotation;
    }

    public void Launch(Vector3 direction)
    {
        SetState(EState.Moving);

        rBody.angularVelocity = Vector3.zero;
        rBody.velocity = direction.normalized * speed;
    }

    public void Reset(GridControllerScript gridControllerIn, ObjectPoolScript fromPool)
    {
        entity.Reset(gridControllerIn.grid, fromPool);

        trailRenderer.Clear();

        gridController = gridControllerIn;

        rBody.angularVelocity = Vector3.zero;
        rBody.velocity = Vector3.zero;
        transform.rotation = Quaternion.identity;

        SetState(EState.Static);
    }

    public void SetLocalPosition(Vector3 newPosition)
    {
        transform.localPosition = newPosition;
        // Syncing lastPosition stops the next rotation update from rolling the ball through the
        // jump.
        lastPosition = transform.position;
    }

    public void SetBall(int ball)
    {
        for (int i = 0; i < models.Length; ++i)
        {
            models[i].SetActive(i == ball);

            if (i == ball)
            {
                // Rescaling moves the cell offset too, so the chosen model keeps resting on its
                // cell; for example, a radius of 0.5 at scale 2 gives an offset of 1.
                transform.localScale = Vector3.one * scales[i];
                entity.gridCellPositionOffset = Vector3.up * (sphere.radius * transform.localScale.y);
            }
        }
    }

    public void AffectedByGravity()
    {
    }
}
