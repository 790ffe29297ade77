/*
 * Moves a runner along a PathCreator path. Move and Stop set a target speed, and FixedUpdate eases
 * toward that speed, advances the travelled distance and places the runner on the path. Fall turns
 * the runner into a ragdoll, and Revive puts it back at the stored distance. SwitchControll can
 * lock speed changes, and CheckIfHadToStop replays a stop that was deferred.
 */
using PathCreation;
using UnityEngine;

public class CharacterController : MonoBehaviour
{
    public Transform hips;
    public enum MovementType { OnTrack, SpecialMoves, FreeFall }

    private MovementType movementType;

    public float maxSpeed = 5f;

    public float acceleration = 0.05f;
    private bool canBeControlled=true;       

    [HideInInspector] public Vector3 offset;  

    private float speed;
    private float currentSpeed;
    private float distanceTravelled;
    private float speedLimit;

    private bool triedToStop;

    private Vector3 currentPos;
    private Vector3 lastPos;
    private Vector3 dir;

    private Rigidbody[] myRBs;
    [HideInInspector] public Animator anim;
    private CharacterSkin mySkinController;

    private PathCreator pathCreator;
    private EndOfPathInstruction endOfPathInstruction;

    private AudioSource audioSource;
    /// <summary>
    /// Dance is added only in bonus levels, and removing it in OnDisable does nothing when it was
    /// never added.
    /// </summary>
    private void OnEnable()
    {
        GameManager.OnGameOver += Stop;
        if (GameManager.instance.levelType == GameManager.LevelType.Bonus)
        {
            GameManager.OnGameOver += Dance;
        }
    }
    private void OnDisable()
    {
        GameManager.OnGameOver -= Stop;
        GameManager.OnGameOver -= Dance;
    }
    private void Awake()
    {
        myRBs = GetComponentsInChildren<Rigidbody>();
        anim = GetComponentInChildren<Animator>();
        mySkinController = GetComponent<CharacterSkin>();

        audioSource = GetComponent<AudioSource>();

        float speedMul = 1;
        speedLimit = 1;
        canBeControlled = true;

        // The 1.3 multiplier is only passed to the race tracker and does not change movement here.
        if (gameObject.tag=="Player")
        {
            speedMul = 1.3f;
        }

        mySkinController.Init();

        if (GameManager.instance.levelType==GameManager.LevelType.Race)
        {
            UIManager.instance.InitTracker(this, mySkinController.skin, speedMul);
        }
    }
    private void Start()
    {        
        // With no path, FixedUpdate never moves the runner.
        pathCreator = GameManager.instance.GetAPath();
        if (pathCreator!=null)
        {
            endOfPathInstruction = EndOfPathInstruction.Stop;
            pathCreator.pathUpdated += OnPathChanged;
        }
    }

    void Update()
    {
        // The change in position over the last frame is used in FixedUpdate to face the runner
        // along its motion.
        currentPos = transform.position;
        dir = currentPos - lastPos;
        lastPos = transform.position;
    }
    void FixedUpdate()
    {

        if (movementType == MovementType.OnTrack)
        {
            if (pathCreator != null)
            {
                // With acceleration 0.05 each step closes 5% of the gap: from 0 toward 5 the speed
                // goes 0.25, then 0.4875.
                currentSpeed = Mathf.Lerp(currentSpeed, speed, acceleration);

                distanceTravelled += currentSpeed * speedLimit * Time.fixedDeltaTime;

                // offset.z shifts the runner along the path and offset.x moves it sideways, and
                // the Stop instruction clamps the point at the path end.
                transform.localPosition = pathCreator.path.GetPointAtDistance(distanceTravelled + offset.z, endOfPathInstruction)
                                          + transform.right * offset.x;

                dir.y = 0;

                transform.forward = Vector3.Lerp(transform.forward, dir.normalized, 0.2f);

                anim.SetFloat("Speed", currentSpeed / maxSpeed);
            }
        }       
    }

    private void OnPathChanged()
    {
        // After a path edit the distance is recomputed from the current position, so the runner
        // does not jump.
        distanceTravelled = pathCreator.path.GetClosestDistanceAlongPath(transform.position);
    }    

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Finish")
        {
            Dance();
        }
    }
    
    public void Fall()
    {
        audioSource.Play();

        movementType = MovementType.FreeFall;

        // Dynamic child bodies plus a disabled animator make the rig a ragdoll, and zeroed speeds
        // mean a revived runner stands still until Move.
        foreach (Rigidbody rb in myRBs)
        {
            rb.useGravity = true;
            rb.isKinematic = false;
        }

        anim.enabled = false;

        currentSpeed = 0;
        speed = 0;
    }
    public void Revive()
    {
        movementType = MovementType.OnTrack;

        foreach (Rigidbody rb in myRBs)
        {
            rb.useGravity = false;
            rb.isKinematic = true;
        }

        // distanceTravelled does not advance outside OnTrack, so the runner reappears where it
        // fell, without the sideways offset.
        transform.position = pathCreator.path.GetPointAtDistance(distanceTravelled, endOfPathInstruction);
        transform.rotation = pathCreator.path.GetRotationAtDistance(distanceTravelled, endOfPathInstruction);


        anim.enabled = true;

        // The hips are reset to clear the displacement the ragdoll left on them.
        hips.localPosition = Vector3.zero;
    }
    public void Move()
    {
        if (canBeControlled)
        {
            speed = maxSpeed;
        }
    }
    public void Stop()
    {
        if (canBeControlled)
        {
            speed = 0;
        }
        else
        {
            // While control is locked, the stop request is remembered so that CheckIfHadToStop can
            // apply it later.
            triedToStop = true;
        }
    }
    public void Dance()
    {
        anim.SetBool("isDancing", true);
        currentSpeed = 0;
        speed = 0;
        // With maxSpeed at 0, later Move calls cannot restart the runner.
        maxSpeed = 0;
    }
    public void SpeedLimit(float value)
    {
        speedLimit = value;
    }

    public void SwitchControll(int value)
    {
        if (value == 1)
        {
            canBeControlled = true;
        }
        else
        {
            canBeControlled = false;
        }
    }
    public void CheckIfHadToStop()
    {
        if (triedToStop)
        {
            triedToStop = false;
            Stop();
        }
    }

    public float GetCurrentPosNormilized()
    {
        // Returns progress as a fraction of path length, from 0 at the start to 1 at the end.
        return distanceTravelled / pathCreator.path.length;
    }
}
