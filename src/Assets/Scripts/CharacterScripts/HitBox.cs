/*
 * Fades trees out while the player's hitbox overlaps them, and marks its owner as hiding while
 * inside a hiding area. Tree enter and exit events queue FadedTree coroutines toward half or full
 * alpha. Update starts one queued fade only when none is playing, so fades run one at a time in
 * event order. A tree event that arrives during a fade sets fadeInterrupt, which makes the running
 * fade snap to its target color and finish so the next queued fade can start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HitBox : MonoBehaviour
{
    [SerializeField]
    private Character owner;

    public Character Owner { get => owner; }

    private bool fadeTreeAnimPlaying;
    private bool fadeInterrupt;

    private SpriteRenderer currentObj;

    private float speed = 5f;

    private Color startColor = new Color(1, 1, 1, 1f);
    private Color targetColor = new Color(1, 1, 1, .5f);

    private Queue<IEnumerator> fadeQueue = new Queue<IEnumerator>();

    /// <summary>
    /// Clears the fade flags and restores any tree caught mid-fade to full color, so queued fades
    /// can start again after re-enabling.
    /// </summary>
    private void OnDisable()
    {
        fadeTreeAnimPlaying = false;
        fadeInterrupt = false;
        if(currentObj != null) {
            currentObj.color = startColor;
            currentObj = null;
        }
    }

    private void Update()
    {
        if(fadeQueue.Count > 0 && !fadeTreeAnimPlaying)
            StartCoroutine(fadeQueue.Dequeue());
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.layer == GameLayers.Tree.Value)
        {
            if (coll.CompareTag("SmallTree") || coll.CompareTag("Tree"))
            {
                if (owner == GameManager.Instance.playerCharacter)
                {
                    if (fadeTreeAnimPlaying)
                        fadeInterrupt = true;

                    fadeQueue.Enqueue(FadedTree(coll.GetComponent<SpriteRenderer>(), targetColor));
                }
                // Tree colliders stop here whether or not the owner is the player, so they never
                // reach the hiding checks.
                return;
            }
        }

        if (coll.gameObject.layer == GameLayers.Hiding.Value && coll.CompareTag("Hiding"))
        {
            owner.Hiding = true;
        }
        else if (coll.gameObject.layer == GameLayers.HitBox.Value)
        {
            Debug.Log(owner.nameText.text);
        }
    }

    private void OnTriggerExit2D(Collider2D coll)
    {
        if(coll.gameObject.layer == GameLayers.Tree.Value)
        {
            if (coll.CompareTag("SmallTree") || coll.CompareTag("Tree"))
            {
                if (owner == GameManager.Instance.playerCharacter)
                {
                    if (fadeTreeAnimPlaying)
                        fadeInterrupt = true;

                    fadeQueue.Enqueue(FadedTree(coll.GetComponent<SpriteRenderer>(), startColor));
                }
                return;
            }
        }

        if (coll.gameObject.layer == GameLayers.Hiding.Value)
        {
            if (coll.CompareTag("Hiding"))
                owner.Hiding = false;
        }
    }

    private IEnumerator FadedTree(SpriteRenderer obj ,Color _target)
    {
        fadeTreeAnimPlaying = true;

        currentObj = obj;

        yield return new WaitUntil(() =>
        {
            // Each frame closes a share of the remaining gap equal to speed times deltaTime, about
            // 8 percent at 60 frames per second. The fade ends once alpha is within 0.005 of the
            // target.
            obj.color = Color.Lerp(obj.color, _target, speed * Time.deltaTime);

            if (Mathf.Abs(obj.color.a - _target.a) <= 0.005f || fadeInterrupt)
            {
                if (fadeInterrupt)
                    obj.color = _target;

                fadeInterrupt = false;

                return true;
            }

            return false;
        });

        currentObj = null;

        fadeTreeAnimPlaying = false;
    }
}
