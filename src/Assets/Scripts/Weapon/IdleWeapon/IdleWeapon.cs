/*
 * Shared base for weapons lying on the ground. RequireComponent makes sure a SpriteRenderer and a
 * CircleCollider2D exist, and Awake caches both for the subclasses' SetData.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer), typeof(CircleCollider2D))]
public class IdleWeapon : MonoBehaviour
{
    protected SpriteRenderer renderer;
    protected CircleCollider2D collider;
    
    void Awake()
    {
        renderer = GetComponent<SpriteRenderer>();
        collider = GetComponent<CircleCollider2D>();
    }
}
