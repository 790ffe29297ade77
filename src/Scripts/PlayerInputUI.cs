/*
 * Routes UI move input to PlayerInput in race levels and to BonusCharacterController otherwise.
 * Each target is found by a scene search on first use and then cached.
 */
using UnityEngine;


public class PlayerInputUI : MonoBehaviour
{
    private PlayerInput playerInput;
    private BonusCharacterController bonusController;

    public void Move(bool value)
    {
        if (GameManager.instance.levelType == GameManager.LevelType.Race)
        {
            if (playerInput == null)
            {
                playerInput = FindObjectOfType<PlayerInput>();
            }
            playerInput.Move(value);
        }
        else
        {
            if (bonusController == null)
            {
                bonusController = FindObjectOfType<BonusCharacterController>();
            }
            bonusController.Move(value);
        }       
    }
}
