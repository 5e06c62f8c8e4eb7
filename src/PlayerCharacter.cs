/*
 * Dresses a player in the skin for its index and swaps the face sprite in response to damage and
 * death messages. Initialize sets the head and body, and sets the staff only when that skin has
 * one. It then broadcasts OnSetPlayerIndex so components on this object and its children learn the
 * index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCharacter : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private List<CharacterSkin> skins;
    [SerializeField] private Sprite normalFace;
    [SerializeField] private Sprite deadFace;
    [SerializeField] private Sprite damageFace;

    [Header("References")]
    [SerializeField] private SpriteRenderer head;
    [SerializeField] private SpriteRenderer staff;
    [SerializeField] private SpriteRenderer body;
    [SerializeField] private SpriteRenderer face;

    private WaitForSeconds damageFaceDuration = new WaitForSeconds(0.3f);

    private bool alive = true;

    public void Initialize(int id)
    {
        // Out-of-range indexes fall back to the first skin, so index 5 with four skins uses
        // skins[0].
        if (id < 0 || id >= skins.Count)
        {
            id = 0;
        }

        head.sprite = skins[id].head;
        body.sprite = skins[id].body;

        if (skins[id].staff != null)
        {
            staff.sprite = skins[id].staff;
        }

        BroadcastMessage("OnSetPlayerIndex", id, SendMessageOptions.DontRequireReceiver);
    }

    private void OnTakenDamage()
    {
        StartCoroutine(ShowDamage());
    }

    /// <summary>
    /// Shows the hurt face for 0.3 seconds; the second alive check stops the normal face from
    /// overwriting the dead face when death lands during that wait.
    /// </summary>
    private IEnumerator ShowDamage()
    {
        if (alive)
        {
            face.sprite = damageFace;
            yield return damageFaceDuration;
            if (alive)
                face.sprite = normalFace;
        }
    }

    private void OnDeath()
    {
        alive = false;
        face.sprite = deadFace;
    }

    [System.Serializable]
    private class CharacterSkin
    {
        public Sprite head;
        public Sprite staff;
        public Sprite body;
    }
}
