/*
 * Each physics step, feeds the animator a speed value equal to PlayerMovement's per-step movement
 * length times 100.
 */
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
    [SerializeField] private Animator animator;

    private PlayerMovement playerMovement;

    private int hashSpeed = Animator.StringToHash("speed");

    private void Awake()
    {
        playerMovement = GetComponent<PlayerMovement>();
    }

    private void FixedUpdate()
    {
        animator?.SetFloat(hashSpeed, playerMovement.Movement.magnitude * 100);
    }
}
