/*
 * Drives a computer-controlled racer: each frame it casts rays forward from the configured origins
 * and tells the character controller to stop when any ray hits the obstacle layer, or to move
 * otherwise, but only while the game state is Gameplay. Touching a trigger tagged Obstacle makes
 * the character fall, then after three seconds revive with three seconds of invulnerability during
 * which further obstacle hits are ignored. The race start arrives through the GameManager OnStart
 * event, which is subscribed only while this component is enabled.
 */
using System.Collections;
using UnityEngine;


[RequireComponent(typeof(CharacterController))]
public class AIInput : MonoBehaviour
{
    [Header("Sight")]
    [SerializeField] private float sightDistance = 0.4f;

    [SerializeField] private Transform[] rayOrigins;
    [SerializeField] private LayerMask obstacleLayer;

    private CharacterController characterController;

    private bool canRun;
    private bool invulnerability;

    private void OnEnable()
    {
        GameManager.OnStart += StartRunning;
    }
    private void OnDisable()
    {
        GameManager.OnStart -= StartRunning;
    }

    private void Awake()
    {
        characterController = GetComponent<CharacterController>();

        // Scales the controller's top speed by a random factor from 0.8 to 1 so racers differ; for
        // example 0.9 turns a max speed of 10 into 9.
        float accelerateOffset = Random.Range(0.8f, 1f);
        characterController.maxSpeed *= accelerateOffset;
    }

    public void Move(bool value)
    {
        if (GameManager.instance.gameState == GameManager.GameState.Gameplay)
        {
            if (value)
            {
                characterController.Move();
            }
            else
            {
                characterController.Stop();
            }

        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Obstacle")
        {
            if (!invulnerability)
            {
                characterController.Fall();
                StopCoroutine(ReturnToTrack());
                StartCoroutine(ReturnToTrack());
            }

        }
    }
    IEnumerator ReturnToTrack()
    {
        yield return new WaitForSeconds(3);
        // Invulnerability starts as the character revives, so the three-second window covers the
        // moment it rejoins the track.
        StartCoroutine(InvulnerabilityEffect());
        characterController.Revive();
    }
    IEnumerator InvulnerabilityEffect()
    {
        invulnerability = true;
        yield return new WaitForSeconds(3);
        invulnerability = false;
    }
    void WinActions()
    {
        print(gameObject.name + " won!");
        characterController.Dance();
    }

    private void Update()
    {
        if (ObstacleInSight())
        {
            Move(false);
        }
        else
        {
            Move(true);
        }
    }

    private void StartRunning()
    {
        // A random delay between 0.1 and 0.8 seconds staggers when each racer's flag is set.
        Invoke("ActivateCanRun", Random.Range(0.1f, 0.8f));
    }
    private void ActivateCanRun()
    {
        canRun = true;
    }
    private bool ObstacleInSight()
    {
        for (int f = 0; f < rayOrigins.Length; f++)
        {
            // Returns on the first hit; with an empty rayOrigins array the loop never runs and the
            // path counts as clear.
            if (Physics.Raycast(new Ray(rayOrigins[f].position, rayOrigins[f].forward), out RaycastHit hit, sightDistance, obstacleLayer))
            {
                return true;
            }
        }
        return false;
    }


    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        for (int f = 0; f < rayOrigins.Length; f++)
        {
            Gizmos.DrawRay(rayOrigins[f].position, rayOrigins[f].forward * sightDistance);
        }
    }


}
