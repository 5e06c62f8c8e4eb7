/*
 * Keeps a Cinemachine target group in step with the players so the camera frames only those still
 * playing. Joining adds a player's transform and leaving removes it. A death signal looks the
 * player up through GameManager and removes that transform when it is found.
 */
using Cinemachine;
using LUT;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerCameraManager : MonoBehaviour
{
    [SerializeField]
    private CinemachineTargetGroup targetGroup;

    private void OnEnable()
    {
        Signals.Get<EventPlayerDeath>().AddListener(OnPlayerDeath);
    }

    private void OnDisable()
    {
        Signals.Get<EventPlayerDeath>().RemoveListener(OnPlayerDeath);
    }



    private void OnPlayerDeath(int id)
    {
        PlayerInput player = Singleton<GameManager>.Instance.GetPlayer(id);
        if(player != null)
            targetGroup.RemoveMember(player.transform);
    }

    private void OnPlayerJoined(PlayerInput player)
    {
        targetGroup.AddMember(player.transform, 1, 1);
    }

    private void OnPlayerLeft(PlayerInput player)
    {
        targetGroup.RemoveMember(player.transform);
    }
}
