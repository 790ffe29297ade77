// Stand-in for Unity's Cinemachine package: the virtual cameras and the target group keep what the scripts give them;
// there is no renderer here to aim a camera with.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine;

public class CinemachineVirtualCamera : MonoBehaviour
{
    public int Priority;
    public Transform m_LookAt, m_Follow;
}

public class CinemachineTargetGroup : MonoBehaviour
{
    public struct Target { public Transform target; public float weight, radius; }

    public List<Target> m_Targets = new List<Target>();
    public void AddMember(Transform t, float weight, float radius) => m_Targets.Add(new Target { target = t, weight = weight, radius = radius });
    public void RemoveMember(Transform t) => m_Targets.RemoveAll(member => member.target == t);
}
