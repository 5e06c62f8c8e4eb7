/*
 * Applies projectile damage to a player and handles its death. Start broadcasts the starting
 * health, and each hit broadcasts the new value. The first time health reaches zero or below, the
 * player's movement, health and fire components are disabled. OnDeath is then broadcast, and
 * EventPlayerDeath carries the index set by OnSetPlayerIndex.
 */
using LUT;
using UnityEngine;

public class PlayerHealth : MonoBehaviour
{
    [SerializeField] private int maxHealth = 10;

    [InspectorReadOnly]
    [SerializeField]
    private int currentHealth;

    private bool alive = true;

    private int playerId;

    private const string TAG_PROJECTILE = "Projectile";

    private void Awake()
    {
        currentHealth = maxHealth;
    }

    private void Start()
    {
        BroadcastMessage("OnStartHealth", currentHealth, SendMessageOptions.DontRequireReceiver);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if(collision.collider.CompareTag(TAG_PROJECTILE))
        {
            Projectile p = collision.collider.GetComponentInParent<Projectile>();
            if(p != null)
            {
                TakeDamage(p.Damage);
            }
            else
            {
                Debug.LogError("Projectile is null");
            }
        }
    }

    private void TakeDamage(int value)
    {
        // Damage is applied only while health is positive, so 10 health taking 3 per hit goes to
        // 7, 4, 1, then -2.
        if(currentHealth > 0)
        {
            currentHealth -= value;
            BroadcastMessage("OnTakenDamage", currentHealth, SendMessageOptions.DontRequireReceiver);
        }
        
        if (currentHealth <= 0 && alive)
        {
            // The alive flag ensures the death steps run only once.
            alive = false;
            GetComponent<PlayerMovement>().enabled = false;
            GetComponent<PlayerHealth>().enabled = false;
            GetComponent<PlayerFire>().enabled = false;
            BroadcastMessage("OnDeath", SendMessageOptions.DontRequireReceiver);

            Signals.Get<EventPlayerDeath>().Dispatch(playerId);

            Debug.Log("Player dead.");
        }
    }

    private void OnSetPlayerIndex(int id)
    {
        playerId = id;
    }
}
