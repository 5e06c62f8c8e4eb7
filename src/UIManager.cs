/*
 * Keeps the game-over popup invisible and click-through until EventGameOver arrives. It then fades
 * the popup in over 0.2 seconds and lets it take input. Listening follows the component's enabled
 * state.
 */
using DG.Tweening;
using LUT;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    [SerializeField] private CanvasGroup popupGameOver;

    private void OnEnable()
    {
        Signals.Get<EventGameOver>().AddListener(OnGameOver);
    }

    private void Start()
    {
        popupGameOver.alpha = 0;
        popupGameOver.blocksRaycasts = false;
    }

    private void OnDisable()
    {
        Signals.Get<EventGameOver>().RemoveListener(OnGameOver);
    }

    private void OnGameOver()
    {
        popupGameOver.DOFade(1, 0.2f);
        popupGameOver.blocksRaycasts = true;
    }
}
