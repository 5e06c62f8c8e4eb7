/*
 * Signal carrying the index of the player whose health ran out.
 */
using LUT;

public class EventPlayerDeath : ASignal<int> { }
