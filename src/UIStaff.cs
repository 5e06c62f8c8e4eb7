/*
 * Shows the staff cooldown. A drop fades the panel in and fills the cooldown image from empty to
 * full over the drop's cooldown seconds, and OnCanPick fades the panel out.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIStaff : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup container;

    [SerializeField]
    private Image imgCooldown;

    private void Start()
    {
        container.alpha = 0;
        container.blocksRaycasts = false;
    }

    private void OnDrop(float cooldown)
    {
        container.DOFade(1, 0.2f).From(0f);
        imgCooldown.DOFillAmount(1, cooldown).From(0);
    }

    private void OnCanPick()
    {
        Debug.Log("Can pick staff");
        container.DOFade(0, 0.3f);
    }
}
