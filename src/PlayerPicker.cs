/*
 * Relays contacts with Staff-tagged triggers as an OnStaffTriggerEnter broadcast, passing the
 * Staff component or null when none exists.
 */
using UnityEngine;

public class PlayerPicker : MonoBehaviour
{
    private const string TAG_STAFF = "Staff";

    private void OnTriggerEnter2D(Collider2D other)
    {
        Debug.Log("Entered trigger");
        if (other.CompareTag(TAG_STAFF))
        {
            Staff staff = other.GetComponent<Staff>();
            BroadcastMessage("OnStaffTriggerEnter", staff, SendMessageOptions.DontRequireReceiver);
        }
    }
}
