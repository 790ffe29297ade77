/*
 * Spawns the bonus-level crowd at wake, registers each member with the Cinemachine target group
 * and a shared list, and forwards move commands to every member; the same list decides camera
 * focus and triggers game over when it is empty.
 */
using Cinemachine;
using System.Collections.Generic;
using UnityEngine;

public class BonusCharacterController : MonoBehaviour
{
    public static BonusCharacterController instance;

    public int characters = 20;

    [SerializeField] private GameObject bonusCharacterPrefab;
    [SerializeField] private Transform[] spawnPoints;

    public List<BonusCharacter> bonusCharacters = new List<BonusCharacter>();
    public CinemachineTargetGroup targetGroup;

    private void Awake()
    {
        instance = this;

        targetGroup = FindObjectOfType<CinemachineTargetGroup>();
        SpawnCharacters();
    }

    private void SpawnCharacters()
    {
        for (int f = 0; f < characters; f++)
        {
            GameObject character = Instantiate(bonusCharacterPrefab, transform);
            bonusCharacters.Add(character.GetComponent<BonusCharacter>());
            // Each member joins the group with weight 1 and radius 4 for camera framing.
            targetGroup.AddMember(character.transform, 1f, 4f);

            // Character f takes spawn point f, so spawnPoints needs at least as many entries as
            // characters.
            character.GetComponent<CharacterController>().offset = spawnPoints[f].localPosition;
        }
    }

    public void Move(bool value)
    {
        foreach (BonusCharacter character in bonusCharacters)
        {
            character.Move(value);
        }
    }

    public void ChangeCameraTarget()
    {
        if (bonusCharacters.Count > 0)
        {
            // Focuses on the middle of the list, for example index 3 of 7.
            CameraController.instance.SetTarget(bonusCharacters[bonusCharacters.Count / 2].transform);
        }
        else
        {
            GameManager.instance.StartGameOver();
        }
    }
}
