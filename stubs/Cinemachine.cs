// Stand-in for Cinemachine's target group: the transforms the camera frames, which the host reads to show them.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine;

public class CinemachineTargetGroup : MonoBehaviour
{
    public List<Transform> Members { get; } = new();
    public void AddMember(Transform t, float weight, float radius) => Members.Add(t);
    public void RemoveMember(Transform t) => Members.Remove(t);
}
