/*
 * A pooled laser projectile. Fire places it, sets its velocity and starts a coroutine that tracks
 * distance travelled. Each frame the coroutine grows the sprite and scrolls the trail texture, and
 * at full range it calls Die, which clears state and returns the beam to the pool. Hits deal
 * damage that falls off linearly from full to a minimum as the beam nears its range.
 */
using System.Collections;
using UnityEngine;

public class LaserBeam : MonoBehaviour
{
    new Rigidbody2D rigidbody;
    TrailRenderer tail;
    int damage;
    float remainingDistance;
    float range;
    /// <summary>
    /// Lowest damage, reached at full range; worked out in Fire from a percentage.
    /// </summary>
    int minDamage;
    Vector3 v3One = Vector3.one;
    Vector2 v2Zero = Vector2.zero;
    Coroutine dieRoutine;
    Character hitted;
    Character owner;
    bool isAlive;
    Vector2 offset;
    /// <summary>
    /// A single cached instance reused on every yield instead of a new one each frame.
    /// </summary>
    WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

    public Rigidbody2D Rigidbody
    {
        get { return rigidbody; }
    }

    public bool IsAlive
    {
        get { return isAlive; }
        private set { isAlive = value; }
    }

    void Awake()
    {
        rigidbody = GetComponent<Rigidbody2D>();
        tail = GetComponent<TrailRenderer>();
        Renderer renderer = GetComponent<SpriteRenderer>();
        // The trail copies the sprite's sorting layer and order so both draw at the same depth.
        tail.sortingLayerName = renderer.sortingLayerName;
        tail.sortingOrder = renderer.sortingOrder;
        // Kept off until Fire so a pooled beam draws no trail.
        tail.enabled = false;
    }

    public void Fire(Character owner, Vector3 position, Quaternion rotation, Vector2 velocity, int damage, float range,
        int minDamagePergentage)
    {
        this.owner = owner;
        transform.position = position;
        transform.rotation = rotation;
        Rigidbody.velocity = velocity;
        // Truncated to int; for example, damage 80 at 25 percent gives 20.
        minDamage = (int) (damage * (minDamagePergentage / 100f));
        this.damage = damage;
        this.range = range;
        dieRoutine = StartCoroutine(WaitForDie(position));
        // Turned on after the beam has been moved, so the trail does not streak from its previous
        // position.
        tail.enabled = true;
        IsAlive = true;
    }

    public int GetHitDamage()
    {
        // Linear blend from full damage at the muzzle to minDamage at range; for example, damage
        // 80, min 20, range 10 and 5 left gives 60 * 0.5 + 20 = 50.
        return (int) ((damage - minDamage) * (remainingDistance / range) + minDamage);
    }

    void Die()
    {
        IsAlive = false;
        if (dieRoutine != null)
        {
            // Stops the distance coroutine when Die is reached another way and clears the handle
            // so it isn't stopped twice.
            StopCoroutine(dieRoutine);
            dieRoutine = null;
        }

        Rigidbody.velocity = Vector2.zero;
        tail.enabled = false;
        // Clear removes old trail points so a reused beam starts with an empty trail.
        tail.Clear();
        LaserBeamPool.Instance.ReturnItem(this);
    }

    IEnumerator WaitForDie(Vector3 position)
    {
        offset.x = 0;
        // Measures straight-line distance from the firing point and stores what is left, which
        // GetHitDamage also reads.
        while ((remainingDistance = range - Vector3.Distance(position, transform.position)) > 0)
        {
            // Scale grows from 2 at the muzzle to 4 at full range.
            transform.localScale = v3One * 2 * (2 - remainingDistance / range);
            // Scrolls the trail texture by 0.2 each frame; the modulo keeps the offset between -1
            // and 0.
            offset.x = (offset.x - 0.2f) % 1;
            tail.material.SetTextureOffset("_MainTex", offset);
            yield return waitForEndOfFrame;
        }

        // Zero remaining range means a hit in this last frame would deal minimum damage.
        remainingDistance = 0;
        transform.localScale = v3One;
        Die();
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // Only the HitBox layer counts. The beam isn't stopped on a hit, so it can damage several
        // characters along its path.
        if (coll.gameObject.layer == GameLayers.HitBox.Value)
        {
            hitted = coll.GetComponent<HitBox>().Owner;
            hitted.GetHit(GetHitDamage(), owner);
        }
    }
}
