/*
 * Signal with no payload that GameManager dispatches when one player remains alive.
 */
using LUT;

public class EventGameOver: ASignal { }
