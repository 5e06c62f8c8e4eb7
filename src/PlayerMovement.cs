/*
 * Moves a player's rigidbody from stick input with smoothing and flips the sprite toward the
 * stick. OnMove stores the raw input. Each physics step eases the working direction toward that
 * input and moves by direction times speed times delta time. Using the special raises speed, and
 * picking the staff up restores the speed read in Start.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(PlayerInput))]
public class PlayerMovement : MonoBehaviour
{
    [SerializeField, Range(0, 5), Min(0)]
    private float speed = 1;

    [SerializeField]
    private Transform mirror;

    private Rigidbody2D rigidbody2D;

    private Vector3 targetInput;
    private Vector3 inputDirection;
    private Vector3 movement;

    private float initialSpeed = 1;

    public Vector3 Movement => movement;
    public Vector3 TargetInput => targetInput;

    private void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
    }

    private void Start()
    {
        initialSpeed = speed;
    }

    private void OnMove(InputValue value)
    {
        Vector2 direction = value.Get<Vector2>();
        // Mathf.Sign of zero is 1, so releasing the stick turns the sprite to face right.
        mirror.localScale = new Vector3(Mathf.Sign(direction.x) * -1, 1, 1);

        targetInput.Set(direction.x, direction.y, 0);
    }

    private void OnUsedSpecial()
    {
        // Multiplies rather than sets, so a speed of 1 becomes 1.8 until the staff is picked up
        // again.
        speed *= 1.8f;
    }

    private void OnPickUpStaff()
    {
        speed = initialSpeed;
    }

    private void OnQuit()
    {
        SceneManager.LoadScene("Menu");
    }

    private void FixedUpdate()
    {
        // Closes a fraction of the gap each step: with a 0.02 second physics step the factor is
        // 0.2, so a new input is reached gradually over several steps.
        inputDirection = Vector3.Lerp(inputDirection, targetInput, Time.deltaTime * 10);
        movement = inputDirection * speed * Time.deltaTime;
        rigidbody2D.MovePosition(transform.position + movement);
    }
}
