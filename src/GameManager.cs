/*
 * Tracks the joined players and how many are still alive, and raises the game-over signal. Join
 * and leave messages add or remove a PlayerInput and adjust both counters. Each death signal
 * lowers the alive count, and when it drops to exactly one EventGameOver is dispatched. For
 * example, with three players the second death triggers it.
 */
using System.Collections.Generic;
using LUT;
using UnityEngine.InputSystem;

public class GameManager : Singleton<GameManager>
{
    public List<PlayerInput> Players => players;

    private List<PlayerInput> players = new List<PlayerInput>();

    private int currentPlayersCount;
    private int currentPlayersAlive;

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
        currentPlayersAlive--;
        if(currentPlayersAlive == 1)
        {
            Signals.Get<EventGameOver>().Dispatch();
        }
    }

    private void OnPlayerJoined(PlayerInput player)
    {
        players.Add(player);
        currentPlayersCount++;
        currentPlayersAlive++;
    }

    private void OnPlayerLeft(PlayerInput player)
    {
        players.Remove(player);
        currentPlayersCount--;
        currentPlayersAlive--;
    }

    public PlayerInput GetPlayer(int id)
    {
        // Matches on playerIndex and returns null when no player has that index.
        return players.Find(p => p.playerIndex == id);
    }
}
