/*
 * One pip in the hit row; its fill starts hidden and Set toggles it.
 */
using UnityEngine;

public class UIHit : MonoBehaviour
{
    [SerializeField]
    private GameObject fill;

    private void Start()
    {
        fill.SetActive(false);
    }

    public void Set(bool value)
    {
        fill.SetActive(value);
    }
}
