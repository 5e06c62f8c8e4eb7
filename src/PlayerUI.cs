/*
 * Shows a player's health bar and the hit pips toward the special shot. The health messages set
 * the slider range and tween the slider to the latest value. Start creates one pip per hit needed
 * for the special. OnValidHit lights the next pip, and OnUsedSpecial clears them all.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PlayerUI : MonoBehaviour
{
    [SerializeField]
    private Slider sliderHealth;

    [SerializeField]
    private RectTransform hitsContainer;

    [SerializeField]
    private UIHit hitFillPrefab;

    private int maxHealth;
    private int currentHealth;

    private PlayerFire playerFire;

    private List<UIHit> hits;

    private int currentHit;

    private void Awake()
    {
        playerFire = GetComponent<PlayerFire>();    
    }

    private void Start()
    {
        hits = new List<UIHit>();

        // Pips are built once here, so their count reflects HitCountToSpecial at this moment.
        for(int i = 0; i < playerFire.HitCountToSpecial; i++)
        {
            UIHit hit = Instantiate(hitFillPrefab, hitsContainer, false);
            hits.Add(hit);
        }
    }

    private void OnStartHealth(int value)
    {
        maxHealth = value;
        currentHealth = value;
        sliderHealth.maxValue = maxHealth;
        sliderHealth.value = maxHealth;

        UpdateHealthBar();
    }

    private void OnTakenDamage(int currentHealth)
    {
        this.currentHealth = currentHealth;
        UpdateHealthBar();
    }

    private void UpdateHealthBar()
    {
        sliderHealth.DOValue(currentHealth, 0.3f);
    }

    private void OnValidHit()
    {
        // Hits beyond the last pip are ignored, while PlayerFire's counter keeps counting past the
        // threshold.
        if(currentHit >= hits.Count)
        {
            return;
        }

        hits[currentHit].Set(true);
        currentHit++;
    }

    private void OnUsedSpecial()
    {
        currentHit = 0;

        for (int i = 0; i < hits.Count; i++)
        {
            hits[i].Set(false);
        }
    }
}
