/*
 * A flamethrower drawn as a five-point line that widens toward its end. While ammo lasts, each
 * Attack call redraws the flame from near the holder out to range. Once per cooldown it also
 * spends one ammo and damages up to five hitboxes found by a 2×2 box cast along the aim. With no
 * ammo, or on FinishAttack, the line is parked off screen.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class Flame : RangeWeapon
{
    private LineRenderer lineRenderer;

    public string sortingLayerName;
    public int sortingOrder;

    private Vector2 offset;
    private Vector2 startPos;
    private Vector2 endPos;
    RaycastHit2D[] enemies = new RaycastHit2D[5];
    private Character enemy;

    #region MonoBehaviour Methods
    void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.sortingLayerName = sortingLayerName;
        lineRenderer.sortingOrder = sortingOrder;
        lineRenderer.positionCount = 5;
    }

    void OnEnable()
    {
        SetFlamePositions(Utilities.v3_one * 500f, Utilities.v3_one * 500f);
        SetFlameWidth(.3f);
        offset = Vector2.zero;
    }

    public void SetFlameWidth(float width)
    {
        // The end is 2 units wider than the start, so a width of 0.3 gives a cone from 0.3 to 2.3.
        lineRenderer.endWidth = width + 2;
        lineRenderer.startWidth = width;
    }

    public void SetFlamePositions(Vector2 startPos, Vector2 endPos)
    {
        // The points split the span into quarters: from (0, 0) to (8, 0) they fall at 0, 2, 4, 6
        // and 8 along x.
        Vector2 direction = (endPos - startPos) / 4;
        lineRenderer.SetPosition(0, startPos);
        for (int i = 1; i < 4; i++)
        {
            lineRenderer.SetPosition(i, startPos + direction * i);
        }
        lineRenderer.SetPosition(4, endPos);
    }

    void Update()
    {
        // Scrolls 0.075 per frame, keeping the offset in (-1, 0].
        offset.x = (offset.x - .075f) % 1;
        lineRenderer.material.SetTextureOffset("_MainTex", offset);
    }
    #endregion

    /// <summary>
    /// An empty override, so the base Equip does not run for flames.
    /// </summary>
    public override void Equip()
    {
    }

    public override void Drop()
    {
        base.Drop();
        FlamePool.Instance.ReturnItem(this);
    }

    public override void Attack()
    {
        if (data.ammo > 0)
        {
            startPos = weaponHolder.position + weaponHolder.Direction * 2.45f;
            endPos = weaponHolder.position + weaponHolder.Direction * Data.range;
            SetFlamePositions(startPos, endPos);
            // Drawing happens on every call, but damage and ammo use are limited by the cooldown.
            if (data.coolDownFinish <= Time.time)
            {
                data.coolDownFinish = Time.time + data.coolDown;
                data.ammo--;
                int count = Physics2D.BoxCastNonAlloc(weaponHolder.position, Utilities.v2_one * 2, 0, weaponHolder.Direction, enemies, data.range, (1 << GameLayers.HitBox.Value));
                for (int i = 0; i < count; i++)
                {
                    enemy = enemies[i].collider.GetComponent<HitBox>().Owner;
                    // The holder's own character is skipped by Index.
                    if (weaponHolder.owner.Index != enemy.Index)
                        enemy.GetHit(Data.damage, weaponHolder.owner);
                }
            }
        }
        else
        {
            FinishAttack();
        }
    }

    public override void FinishAttack()
    {
        SetFlamePositions(Utilities.v3_one * 500f, Utilities.v3_one * 500f);
    }
}
