/*
 * Manages the staff's drop and pickup cycle. When a special is used, the staff detaches,
 * re-enables its trigger and starts a cooldown. During the cooldown CanPick is false, and when it
 * ends OnCanPick is broadcast. Pick parents the staff to a hand and tweens it into place.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class Staff : MonoBehaviour
{
    public bool CanPick => canPick;

    [SerializeField, Range(0, 10)]
    private float cooldown = 4f;

    /// <summary>
    /// Starts false and becomes true only when a drop cooldown ends.
    /// </summary>
    private bool canPick;

    private WaitForSeconds waitCooldown;

    private Collider2D trigger;

    private void Awake()
    {
        trigger = GetComponent<Collider2D>();
    }

    private void Start()
    {
        waitCooldown = new WaitForSeconds(cooldown);
    }

    private void OnUsedSpecial()
    {
        StartCoroutine(WaitCooldown());

        transform.SetParent(null);
        trigger.enabled = true;
        BroadcastMessage("OnDrop", cooldown, SendMessageOptions.DontRequireReceiver);
    }

    public void Pick(Transform hand)
    {
        if (canPick)
        {
            trigger.enabled = false;
            transform.SetParent(hand);
            transform.DOLocalMove(Vector3.zero, 0.15f);
        }   
    }

    private IEnumerator WaitCooldown()
    {
        canPick = false;
        yield return waitCooldown;
        canPick = true;
        BroadcastMessage("OnCanPick", SendMessageOptions.DontRequireReceiver);
    }
}
