/*
 * Drives one bonus-level runner. It forwards input to the runner's CharacterController only during
 * Gameplay. On an obstacle hit it drops the runner from BonusCharacterController's list and camera
 * target group, and the game ends when none are left.
 */
using UnityEngine;

public class BonusCharacter : MonoBehaviour
{
    private CharacterController characterController;

    private bool invulnerability;

    private SkinnedMeshRenderer meshRenderer;

    private void Awake()
    {
        characterController = GetComponent<CharacterController>();
        meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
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
                BonusCharacterController.instance.bonusCharacters.Remove(this);
                BonusCharacterController.instance.targetGroup.RemoveMember(transform);

                // The runner is removed first, so this count already excludes it, and the last
                // runner to fall starts game over.
                if (BonusCharacterController.instance.bonusCharacters.Count <= 0)
                {
                    GameManager.instance.StartGameOver();
                }
            }
        } 
    }

}
