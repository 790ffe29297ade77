/*
 * Holds the scene's Cinemachine virtual cameras as a singleton, choosing the live one by priority
 * and pointing the first three at whatever target is set. On bonus levels they start aimed at the
 * target group. SetTarget retargets them and remembers the transform for GetTarget, and tracking
 * is turned off or on by deactivating or activating every camera.
 */
using Cinemachine;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public static CameraController instance;

    [SerializeField] private CinemachineVirtualCamera[] cameras;
    [SerializeField] private CameraAngle cameraAngle;

    private Transform currentTarget;


    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // A second instance removes its whole GameObject, leaving the first as the static
            // reference.
            Destroy(gameObject);
        }
    }

    void Start()
    {
        SwitchCamera(cameraAngle);

        // Reading GameManager.instance in Start means every scene Awake has already run, so the
        // manager singleton is assigned.
        if (GameManager.instance.levelType == GameManager.LevelType.Bonus)
        {
            CinemachineTargetGroup targetGroup = FindObjectOfType<CinemachineTargetGroup>();

            for (int f = 0; f < 3; f++)
            {
                cameras[f].m_LookAt = targetGroup.transform;
                cameras[f].m_Follow = targetGroup.transform;
            }
        }
    }
    public void SwitchCamera(CameraAngle angle)
    {
        for (int f = 0; f < cameras.Length; f++)
        {
            // Matching is by GameObject name against the enum name, so a camera must be named
            // exactly Back, Side, Top or Win to be chosen; the match gets priority 1 and the rest
            // 0, which makes it the live camera.
            if (cameras[f].name == angle.ToString())
            {
                cameras[f].Priority = 1;
            }
            else
            {
                cameras[f].Priority = 0;
            }
        }
    }
    public void StopTracking()
    {
        for (int f = 0; f < cameras.Length; f++)
        {
            cameras[f].gameObject.SetActive(false);
        }
    }

    public void StartTracking()
    {
        for (int f = 0; f < cameras.Length; f++)
        {
            cameras[f].gameObject.SetActive(true);
        }
    }
    public void SetTarget(Transform target)
    {
        // Only indices 0 to 2 are retargeted; a fourth or later camera keeps its own targets.
        for (int f = 0; f < 3; f++)
        {
            cameras[f].m_LookAt = target;
            cameras[f].m_Follow = target;
        }
        currentTarget = target;
    }

    public Transform GetTarget()
    {
        return currentTarget;
    }

    [System.Serializable]
    public enum CameraAngle
    {
        Back, Side, Top, Win
    }
}
