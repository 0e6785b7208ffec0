/*
 * Drives a computer-controlled fighter on top of the shared Character behaviour. Each frame it
 * blends the steering from its Perception into its movement, and it fires ranged weapons in short
 * random bursts. It decides which pickups to take or swap, sends kill analytics when the player
 * finishes it off, and hands itself back to AIManager's pool when it dies. Its randomly rolled
 * AIType sets the health threshold exposed as CriticHealth.
 */
using DalraVo.Ranking;
using System;
using UnityEngine;

public enum AIType {
    Coward,
    Turmikli,
    Miniguner,
    Skulker,
    Egzersizci
}

public class AICharacter : Character {
    private AIType aiType;
    public Perception perception;
    public Transform[] PetLocations;
    private int criticHealth;
    private int indexInField;
    public SpriteRenderer TargetPoint;
    private float waitForFinish;

    /// <summary>
    /// Setting the type also fixes the critical health threshold, using integer division. For
    /// example, with a max of 100, a Coward gets 33 and every other type gets 20.
    /// </summary>
    public AIType AIType { 
        get { return aiType; }
        private set { 
            aiType = value;

            if (aiType == AIType.Coward) {
                criticHealth = Values.Instance.MaxCharacterHealth / 3;
            } else {
                criticHealth = Values.Instance.MaxCharacterHealth / 5;
            }
        } 
    }

    public int CriticHealth { get { return criticHealth; } }
    public int IndexInField { get { return indexInField; } set { indexInField = value; } }

    protected void Start() {
        // The integer Random.Range excludes its upper bound, so this yields 0 to 3: Coward,
        // Turmikli, Miniguner or Skulker.
        AIType = (AIType)UnityEngine.Random.Range(0, 4);
    }

    public override void Initialize(Vector3 pos, string name, SkinSprites skin, Sprite rankBadge) {
        base.Initialize(pos, name, skin, rankBadge);

        perception.ResetPerception();
        TargetPoint.color = new Color(1, 1, 1, 0);
    }

    protected override void Update() {
        if (IsAlive) {
            Vector2 dir = perception.GetDirection();
            // Adding the perception vector to the previous direction smooths turns instead of
            // snapping to the new heading.
            MoveDirection = (MoveDirection + dir).normalized;

            if (!isAutoAimActive) { //if not focus, change direction
                rotationDirection = MoveDirection;
            }
        }

        base.Update();
    }

    public override void SetCollectable(CollectibleType collectibleType, Transform collectible) {
        // An ammo box is ignored when no ranged weapon is held, so it stays on the map for someone
        // else.
        if (collectibleType == CollectibleType.AmmoBox && rangeWeapon.Weapon == null) { return; }

        this.collectibleType = collectibleType;
        this.collectible = collectible;

        switch (collectibleType) {
            case CollectibleType.IdleMeleeWeapon:
                // A baton is simply discarded and the pickup goes back to the map pool. Any other
                // weapon is swapped, so the old weapon's data stays on the ground in the pickup.
                if (meleeWeapon.Data.type == MeleeWeaponType.Baton) {
                    MapGenerator.Instance.ReturnMeleeWeapon(collectible.GetComponent<IdleMeleeWeapon>());
                    meleeWeapon.SetWeapon(collectible.GetComponent<IdleMeleeWeapon>().Data);
                } else {
                    IdleMeleeWeapon wpn = collectible.GetComponent<IdleMeleeWeapon>();
                    // The current data is copied before SetWeapon overwrites it, so the pickup
                    // receives the old weapon intact.
                    MeleeWeaponData data = new MeleeWeaponData(meleeWeapon.Data);

                    meleeWeapon.SetWeapon(wpn.Data);
                    wpn.SetData(data);
                }

                if (Mode == WeaponMode.Melee) { EquipMeleeWeapon(); }

                break;
            case CollectibleType.IdleRangeWeapon:
                if (rangeWeapon.Weapon == null) {
                    MapGenerator.Instance.ReturnRangeWeapon(collectible.GetComponent<IdleRangeWeapon>());
                    rangeWeapon.SetWeapon(collectible.GetComponent<IdleRangeWeapon>().Data);
                } else { 
                    IdleRangeWeapon idleWeapon = collectible.GetComponent<IdleRangeWeapon>();

                    // A Miniguner only trades its weapon for a minigun that has ammo. Every other
                    // type always swaps.
                    if ((aiType == AIType.Miniguner && idleWeapon.Data.type == RangeWeaponType.MiniGun && idleWeapon.Data.ammo > 0) || aiType != AIType.Miniguner) {
                        RangeWeaponData data = new RangeWeaponData(rangeWeapon.Weapon.Data);

                        // Ammo is carried over explicitly so the dropped weapon keeps its
                        // remaining rounds.
                        data.ammo = rangeWeapon.Weapon.Data.ammo;
                        rangeWeapon.SetWeapon(idleWeapon.Data);
                        idleWeapon.SetData(data);
                    }
                }

                EquipRangeWeapon();

                break;
            case CollectibleType.AmmoBox:
                rangeWeapon.CollectAmmo();
                MapGenerator.Instance.ReturnBox(collectible);
                break;
            case CollectibleType.HealthBox:
                // The box is consumed only when health is below max. At full health it is left in
                // place.
                if (Health < Values.Instance.MaxCharacterHealth) {
                    AddHealth(Values.Instance.CollectHealthAmount);
                    MapGenerator.Instance.ReturnBox(collectible);
                }
                break;
            case CollectibleType.PowerUpBox:
                PowerUpCollectible pwpCollectible = collectible.GetComponent<PowerUpCollectible>();

                GetPowerUp(pwpCollectible.PowerUpType);
                pwpCollectible.Collect();
                break;
            case CollectibleType.EasterEgg:
                MapGenerator.Instance.ReturnBox(collectible);
                break;
            case CollectibleType.GoldenEgg:
                MapGenerator.Instance.ReturnBox(collectible);
                break;
            case CollectibleType.HalloweenCandy:
                CandyPool.Instance.DeactivateCandy(collectible.GetComponent<Candy>());
                break;
            default:
                break;
        }
    }

    public override void EquipMeleeWeapon() {
        if (Mode == WeaponMode.Range && rangeWeapon.Weapon != null) { rangeWeapon.FinishAttack(); }

        base.EquipMeleeWeapon();
    }

    public override void EquipRangeWeapon() {
        if (rangeWeapon.Weapon != null) { rangeWeapon.FinishAttack(); }

        base.EquipRangeWeapon();
    }

    /// <summary>
    /// Ranged attacks fire in bursts. The first call schedules a stop 0.25 to 1 second ahead. For
    /// example, at time 10 it might set 10.6. A call at 10.7 finishes the attack and clears the
    /// timer, so the next call starts a new burst. A timer more than a second stale counts as idle.
    /// </summary>
    public override void Attack() {
        if (!isDieProcessBegun) {
            if (Mode == WeaponMode.Range && rangeWeapon.Weapon != null) {
                rangeWeapon.Attack();

                if (waitForFinish == 0 || waitForFinish < Time.time - 1f) { waitForFinish = Time.time + UnityEngine.Random.Range(0.25f, 1f);  }
                else if (waitForFinish < Time.time) {
                    waitForFinish = 0;
                    rangeWeapon.FinishAttack();
                }
            } else {
                meleeWeapon.Attack();
            }
        }
    }

    protected override void TargetColorChange(Color c) {
        base.TargetColorChange(c);
        TargetPoint.color = c;
    }

    public override void GetHit(int amount, Character enemy = null) {
        // Alive state is captured before the hit so that only the hit that actually kills triggers
        // the analytics.
        bool isActive = IsAlive;

        base.GetHit(amount, enemy);
        Hiding = false;

        if (Health <= 0 && isActive != IsAlive && enemy != null && enemy.Index == GameManager.Instance.playerCharacter.Index && mode == WeaponMode.Range && enemy.Mode == WeaponMode.Range
                && rangeWeapon.Weapon != null && enemy.rangeWeapon.Weapon != null) {
            AnalyticUtility.SendEvent(String.Format("GD_Player_Kill_{0}_{1}", enemy.rangeWeapon.Weapon.Data.name, rangeWeapon.Weapon.Data.name));
            AnalyticUtility.LogGD_PlayerWeaponEvent("Kill", enemy.rangeWeapon.Weapon.Data.name, rangeWeapon.Weapon.Data.name);
        }
    }

    protected override void Die() {
        // Returning to the pool removes this character from the field list, which can trigger a
        // respawn.
        AIManager.Instance.ReturnItem(this);
        base.Die();
    }

    /// <summary>
    /// Dies without returning to the pool, so the caller must handle pooling itself, as
    /// AIManager.ReturnAll does.
    /// </summary>
    public void Kill() {
        base.Die();
    }

    public override Vector2 GetNearestPetLocation(Vector2 pos) {
        // The far sentinel means any real location wins. With no pet locations, (5000, 5000) is
        // returned.
        Vector2 nearestPet = Vector2.one * 5000;

        for (int i = 0; i < PetLocations.Length; i++) {
            if (GameMath.DistanceCalculate(pos, PetLocations[i].position) < GameMath.DistanceCalculate(pos, nearestPet)) {
                nearestPet = PetLocations[i].position;
            }
        }
        
        return nearestPet;
    }
}
