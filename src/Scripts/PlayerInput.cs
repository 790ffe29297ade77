/*
 * Forwards input to the player's CharacterController only during Gameplay. An obstacle hit without
 * invulnerability makes the runner fall and stops camera tracking. Three seconds later the runner
 * is revived, tracking resumes, and three seconds of invulnerability begin.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class PlayerInput : MonoBehaviour
{
    private CharacterController characterController;

    private bool invulnerability;

    private SkinnedMeshRenderer meshRenderer;

    private void Awake()
    {
        characterController = GetComponent<CharacterController>();
        meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        PlayerPrefs.SetString("playerName", "玩家");
        gameObject.name = PlayerPrefs.GetString("playerName", "玩家");
    }

    public void Move(bool value)
    {
        // Outside Gameplay, input of either value stops the runner.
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
        else
        {
            characterController.Stop();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Obstacle")
        {
            if (!invulnerability)
            {
                characterController.Fall();
                CameraController.instance.StopTracking();
                StopCoroutine(ReturnToTrack());
                StartCoroutine(ReturnToTrack());
            }            

        }
    }

    IEnumerator ReturnToTrack()
    {
        // The invulnerability flag is set before Revive, so obstacles touched in the first three
        // seconds after revival are ignored.
        yield return new WaitForSeconds(3);
        StartCoroutine(InvulnerabilityEffect());
        characterController.Revive();
        CameraController.instance.StartTracking();
    }
    IEnumerator InvulnerabilityEffect()
    {
        invulnerability = true;
        yield return new WaitForSeconds(3);
        invulnerability = false;
    }

}
