/*
 * Moves a pooled projectile in a straight line and returns it to the pool after its lifetime ends
 * or 0.1 seconds after any collision. A hit on a Player-tagged collider credits the firing
 * PlayerFire through RegisterHit.
 */
using System.Collections;
using Cinemachine;
using ItchyOwl.ObjectPooling;
using LUT;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Projectile : MonoBehaviour
{


    [SerializeField, Range(0, 5)]
    private float speed = 1;

    [SerializeField, Range(0, 5)]
    private float life = 1;

    [SerializeField, Range(1, 10)]
    private int damage = 1;

    public int Damage => damage;

    private Rigidbody2D rigidbody2D;

    private WaitForSeconds waitLifeTime;

    private PlayerFire source;

    private TrailRenderer trail;

    private const string TAG_PLAYER = "Player";

    private void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        waitLifeTime = new WaitForSeconds(life);

        trail = GetComponentInChildren<TrailRenderer>();
    }

    public void Initialize(Vector2 direction, PlayerFire source)
    {
        // Normalizing makes speed independent of stick deflection, so direction (0.3, 0.4) at
        // speed 2 still moves 2 units per second.
        rigidbody2D.velocity = direction.normalized * speed;

        this.source = source;

        StartCoroutine(WaitLifetime());
    }

    private IEnumerator WaitLifetime()
    {
        yield return waitLifeTime;
        Recycle();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.CompareTag(TAG_PLAYER))
        {
            source.RegisterHit();
        }

        Invoke("Recycle", 0.1f);
    }

    private void Recycle()
    {
        trail.Clear();
        // Clearing the trail keeps a reused projectile from drawing a line from its previous
        // position, and CancelInvoke drops any pending delayed Recycle.
        CancelInvoke();
        GameObjectPooler.Recycle(gameObject);
    }
}
