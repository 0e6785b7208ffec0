/*
 * A laser that charges while Attack is called and fires on FinishAttack. Each Attack call after
 * the cooldown spends one ammo to widen the beam by 0.05 and shows a short stub ahead of the
 * holder. FinishAttack stretches the beam to range and hits up to five hitboxes in a box as wide
 * as the beam, with damage scaled by width. It then starts FireLaser, which resets the beam after
 * 0.2 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class ChargeableLaser : RangeWeapon
{
    private LineRenderer lineRenderer;

    private Vector2 offset;
    private float width;
    /// <summary>
    /// The laser's own cooldown end time, separate from data.coolDownFinish and set only when a
    /// charged shot fires.
    /// </summary>
    private float coolDown;
    private bool charged;
    private Vector2 startPos;
    private Vector2 endPos;
    private RaycastHit2D[] enemies = new RaycastHit2D[5];
    private Character enemy;

    #region MonoBehaviour Methods
    void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.positionCount = 2;
    }

    void OnEnable()
    {
        width = 1f;
        // Parking both ends at (500, 500) hides the line. OnEnable runs each time the pool
        // reactivates the laser, so every reuse starts uncharged at width 1.
        SetLaserPositions(Utilities.v3_one * 500f, Utilities.v3_one * 500f);
        SetLaserWidth(width);
        offset = Vector2.zero;
        charged = false;
    }

    public void SetLaserWidth(float width)
    {
        lineRenderer.endWidth = width;
        lineRenderer.startWidth = width;
    }

    public void SetLaserPositions(Vector2 startPos, Vector2 endPos)
    {
        lineRenderer.SetPosition(0, startPos);
        lineRenderer.SetPosition(1, endPos);
    }

    void Update()
    {
        // Keeps the offset in (-1, 0], scrolling the texture a quarter per frame.
        offset.x = (offset.x - .25f) % 1;
        lineRenderer.material.SetTextureOffset("_MainTex", offset);
    }
    #endregion

    public override void Drop()
    {
        base.Drop();
        ChargeableLaserPool.Instance.ReturnItem(this);
    }

    public override void Attack()
    {
        if (coolDown <= Time.time)
        {
            // Width stops growing once it passes 4. Calling on with no ammo keeps the current
            // width and charge.
            if (width <= 4 && data.ammo > 0)
            {
                data.ammo--;
                width += .05f;
                SetLaserWidth(width);
                charged = true;
            }

            if (charged)
            {
                startPos = weaponHolder.position + weaponHolder.Direction * 2f;
                endPos = weaponHolder.position + weaponHolder.Direction * 3f;
                SetLaserPositions(startPos, endPos);
            }
        }
    }

    public override void FinishAttack()
    {
        if (charged)
        {
            startPos = weaponHolder.position + weaponHolder.Direction * 2f;
            endPos = weaponHolder.position + weaponHolder.Direction * Data.range;
            SetLaserPositions(startPos, endPos);
            StartCoroutine(FireLaser(.2f));
            int count = Physics2D.BoxCastNonAlloc(weaponHolder.position, Utilities.v2_one * width, 0, weaponHolder.Direction, enemies, data.range, (1 << GameLayers.HitBox.Value));
            for (int i = 0; i < count; i++)
            {
                enemy = enemies[i].collider.GetComponent<HitBox>().Owner;
                // The holder's own character is skipped by Index. Damage is data.damage × width,
                // truncated: damage 10 after 20 charges (width 2) gives 20.
                if (weaponHolder.owner.Index != enemy.Index)
                    enemy.GetHit((int)(data.damage * width), weaponHolder.owner);
            }
            coolDown = Time.time + Data.coolDown;
        }
    }

    IEnumerator FireLaser(float duration)
    {
        while (duration > 0)
        {
            duration -= Time.deltaTime;
            yield return null;
        }
        width = 1f;
        SetLaserWidth(width);
        SetLaserPositions(Utilities.v3_one * 500f, Utilities.v3_one * 500f);
        charged = false;
    }
}
