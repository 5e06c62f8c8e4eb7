/*
 * Handles a player's shooting: normal shots with a cooldown, and a special shot that costs the
 * staff. Input messages spawn pooled projectiles at spawnPivot and pass this component as their
 * source, so each projectile's RegisterHit call fills the hit counter. Once the counter reaches
 * hitCountToSpecial, the next shot is special: it resets the counter, drops the staff and
 * broadcasts OnUsedSpecial. Picking a staff back up through OnStaffTriggerEnter allows shooting
 * again.
 */
using System.Collections;
using ItchyOwl.ObjectPooling;
using UnityEngine;

public class PlayerFire : MonoBehaviour
{
    public int HitCountToSpecial => hitCountToSpecial;

    [SerializeField, Range(0, 3)] private float cooldown = 1;

    [SerializeField, Min(0)] private int hitCountToSpecial = 5;

    [SerializeField]
    private GameObject[] prefabNormalProjectile;

    [SerializeField]
    private GameObject[] prefabSpecialProjectile;

    [SerializeField]
    private Transform hand;

    [SerializeField]
    private Transform spawnPivot;

    private PlayerMovement playerMovement;

    private WaitForSeconds waitCooldown;
    private bool inCooldown;
    private int currentHitsCount;

    private Vector2 lastDirection = Vector2.up;

    private bool hasStaff = true;

    private int playerId;

    private void Awake()
    {
        playerMovement = GetComponent<PlayerMovement>();
        waitCooldown = new WaitForSeconds(cooldown);
    }

    private void OnFire()
    {
        // The enabled check is needed because Unity still delivers messages to a disabled
        // component, and PlayerHealth disables this one on death.
        if (inCooldown || !hasStaff || !enabled)
        {
            return;
        }

        // With the default of 5, the first press after five registered hits fires the special
        // instead of a normal shot.
        if (currentHitsCount >= hitCountToSpecial)
        {
            currentHitsCount = 0;
            GameObject obj = GameObjectPooler.Spawn(prefabSpecialProjectile[playerId]);
            obj.transform.position = spawnPivot.position;
            obj.GetComponent<Projectile>().Initialize(lastDirection, this);

            hasStaff = false;
            BroadcastMessage("OnUsedSpecial", SendMessageOptions.DontRequireReceiver);

            return;
        }

        GameObject projectile = GameObjectPooler.Spawn(prefabNormalProjectile[playerId]);
        projectile.transform.position = spawnPivot.position;
        
        // Aim changes only when the stick is pushed past half its range, so a released or barely
        // moved stick keeps the previous direction.
        if(playerMovement.TargetInput.magnitude > 0.5f)
        {
            lastDirection = playerMovement.TargetInput;
        }
        
        projectile.GetComponent<Projectile>().Initialize(lastDirection, this);

        // Only normal shots start the cooldown, because the special path returns before this line.
        StartCoroutine(WaitCooldown());
    }

    private void OnSpecial()
    {
        if (!hasStaff || !enabled)
            return;

        if (currentHitsCount >= hitCountToSpecial)
        {
            GameObject obj = GameObjectPooler.Spawn(prefabSpecialProjectile[playerId]);
            obj.transform.position = spawnPivot.position;
            obj.GetComponent<Projectile>().Initialize(lastDirection, this);

            hasStaff = false;
            BroadcastMessage("OnUsedSpecial", SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnStaffTriggerEnter(Staff staff)
    {
        // Takes the staff only when empty-handed and once the staff's own pickup cooldown has
        // ended; the broadcast restores movement speed through PlayerMovement.OnPickUpStaff.
        if (!hasStaff && staff != null && staff.CanPick)
        {
            staff.Pick(hand);
            hasStaff = true;
            BroadcastMessage("OnPickUpStaff", staff, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnSetPlayerIndex(int id)
    {
        // If either prefab array has no entry for this index, the index falls back to 0. For
        // example, id 3 with three normal prefabs uses prefab 0 for both kinds.
        if(id >= prefabNormalProjectile.Length || id >= prefabSpecialProjectile.Length)
        {
            playerId = 0;
            return;
        }

        playerId = id;
    }

    private IEnumerator WaitCooldown()
    {
        inCooldown = true;
        yield return waitCooldown;
        inCooldown = false;
    }

    public void RegisterHit()
    {
        currentHitsCount++;
        BroadcastMessage("OnValidHit", SendMessageOptions.DontRequireReceiver);
    }
}
