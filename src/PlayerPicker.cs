using UnityEngine;

/// <summary>
/// Forwards staff trigger contacts to the sibling components.
/// </summary>
public class PlayerPicker : MonoBehaviour
{
    private const string TAG_STAFF = "Staff";

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("Entered trigger");
        if (collision.CompareTag(TAG_STAFF))
        {
            // The staff may be null if the tagged object has no Staff component.
            Staff staff = collision.GetComponent<Staff>();
            BroadcastMessage("OnStaffTriggerEnter", staff, SendMessageOptions.DontRequireReceiver);
        }
    }
}
