/*
 * A pooled projectile. Fire resets its state and starts WaitForDie, which tracks how far it has
 * flown and ends it at range. A hit on a tagged wall or a hitbox also ends it. A hitbox hit deals
 * damage that falls from full to a floor over minDamageRange. Die stops the routine, clears the
 * trail and returns the bullet to BulletPool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    private Rigidbody2D rigidbody;
    public Rigidbody2D Rigidbody => rigidbody;

    private TrailRenderer tail;

    private int damage;
    private float travelDistance;
    private float range;
    private float minDamageRange;
    private int minDamage;

    private Coroutine dieRoutine;
    private Character hitted;

    private Character owner;

    private bool isAlive;
    public bool IsAlive { get => isAlive; private set => isAlive = value; }

    void Awake()
    {
        rigidbody = GetComponent<Rigidbody2D>();
        tail = GetComponent<TrailRenderer>();
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        // The trail takes the sprite's sorting layer and order, so both draw on the same layer.
        tail.sortingLayerName = spriteRenderer.sortingLayerName;
        tail.sortingOrder = spriteRenderer.sortingOrder;
    }

    public void Fire(Character owner, Vector3 position, Quaternion rotation, Vector2 velocity, int damage, float range, float minDamageRange, int minDamagePergentage)
    {
        this.owner = owner;
        transform.position = position;
        transform.rotation = rotation;
        Rigidbody.velocity = velocity;
        // minDamagePergentage is a percent of damage: damage 80 at 50 gives a floor of 40.
        minDamage = (int)(damage * (minDamagePergentage / 100f));
        this.damage = damage;
        this.range = range;
        this.minDamageRange = minDamageRange;
        travelDistance = 0f;
        dieRoutine = StartCoroutine(WaitForDie(position));
        tail.enabled = true;
        IsAlive = true;
    }

    public int GetHitDamage()
    {
        // Falloff is linear. With damage 80, floor 40, minDamageRange 10 and 5 units flown, the
        // factor is 1 - 0.5 = 0.5, giving 40 × 0.5 + 40 = 60. At 10 units or more it stays at 40.
        float minDamagePercentage = travelDistance / minDamageRange;
        minDamagePercentage = 1f - (minDamagePercentage > 1 ? 1 : minDamagePercentage);

        return (int)((damage - minDamage) * (minDamagePercentage) + minDamage);
    }

    void Die()
    {
        IsAlive = false;
        if (dieRoutine != null)
        {
            StopCoroutine(dieRoutine);
            dieRoutine = null;
        }
        Rigidbody.velocity = Vector2.zero;
        tail.enabled = false;
        tail.Clear();
        BulletPool.Instance.ReturnItem(this);
    }

    IEnumerator WaitForDie(Vector3 position)
    {
        do
        {
            // Yields first, so distance is measured after at least one frame of movement.
            yield return null;
            travelDistance = Vector3.Distance(position, transform.position);
        } while (range - travelDistance > 0);
        travelDistance = 0f;
        Die();
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // IsAlive stops a bullet that has already died from acting again while it is parked.
        if (!IsAlive) return;
        if (coll.gameObject.layer == GameLayers.Wall.Value)
        {
            // Only wall-layer colliders tagged Wall stop the bullet; others on that layer let it
            // pass.
            if (coll.CompareTag("Wall"))
            {
                Die();
            }
        }
        else if (coll.gameObject.layer == GameLayers.HitBox.Value)
        {
            Die();
            hitted = coll.GetComponent<HitBox>().Owner;
            hitted.GetHit(GetHitDamage(), owner);
        }
    }
}
