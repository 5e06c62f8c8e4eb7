/*
 * Skins each joining player by its index when it has a PlayerCharacter.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerSkinSelect : MonoBehaviour
{
    private void OnPlayerJoined(PlayerInput player)
    {
        player.GetComponent<PlayerCharacter>()?.Initialize(player.playerIndex);
    }
}
