// Stand-in for Unity's Input System (UnityEngine.InputSystem), not Unity itself: PlayerInput with the Send Messages
// behaviour and PlayerInputManager; the host stands in for the gamepads by joining players and pressing actions.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem;

public class InputValue
{
    readonly object value;
    public InputValue(object value) => this.value = value;
    public T Get<T>() => (T)value;
}

public class PlayerInput : MonoBehaviour
{
    public int playerIndex { get; internal set; } = -1;
    internal PlayerInputManager manager;

    /// <summary>The host presses an action; it reaches the player's object as "On" + action.</summary>
    public void Press(string action, object value = null) =>
        gameObject.SendMessage("On" + action, new InputValue(value), SendMessageOptions.DontRequireReceiver);

    void OnDestroy() => manager?.Leave(this);
}

public class PlayerInputManager : MonoBehaviour
{
    public GameObject playerPrefab;
    readonly List<PlayerInput> players = new();

    /// <summary>A gamepad joins: a copy of the prefab with the lowest free player index.</summary>
    public PlayerInput JoinPlayer()
    {
        var player = Instantiate(playerPrefab).GetComponent<PlayerInput>();
        player.playerIndex = Enumerable.Range(0, players.Count + 1).First(i => players.All(p => p.playerIndex != i));
        player.manager = this;
        players.Add(player);
        gameObject.SendMessage("OnPlayerJoined", player, SendMessageOptions.DontRequireReceiver);
        return player;
    }

    internal void Leave(PlayerInput player)
    {
        players.Remove(player);
        if (gameObject.activeInHierarchy) gameObject.SendMessage("OnPlayerLeft", player, SendMessageOptions.DontRequireReceiver);
    }
}
