/*
 * Steering logic for one zombie. ZombieCharacter.Update calls GetDirection every frame and adds
 * the returned vector to its heading. On alternating frames, chosen by field-index parity, a
 * circle overlap sorts nearby colliders into obstacle, small-tree, weapon, box and enemy lists
 * that persist between scans. GetDirection then keeps or drops a target and sums enemy evasion,
 * obstacle avoidance, timed border fleeing and wandering, hiding or target seeking. When facing
 * the target it switches weapons. A drifting random miss offset keeps pursuit and aim from being
 * exact.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ZombiePerception : MonoBehaviour
{
    public ZombieCharacter owner;

    private enum TargetType
    {
        None,
        Walk,
        Enemy,
        Box,
        Weapon
    }

    List<IdleRangeWeapon> rangeWeapons;
    List<Collider2D> healthBoxes;
    List<Collider2D> ammoBoxes;
    List<Collider2D> powerUpBoxes;
    List<Collider2D> obstacles;
    List<Collider2D> smallTrees;
    List<Character> enemies;

    /// <summary>
    /// Fixed buffer for the non-allocating overlap: at most 20 colliders are seen per scan, and any
    /// beyond that are ignored.
    /// </summary>
    private Collider2D[] colliders = new Collider2D[20];
    private float missRangeRadius = 3.0f;
    private float perceptionRange;
    private float criticDist = 5f;
    private Vector2 displacement;
    private Character targetCharacter;
    private WeaponMode attackWeaponMode;
    private float startTimeofFollowingEnemy;
    private Vector2 missRange, missRangeEnd;
    private float missMultiplier;
    private float runAwayFromBorderTill;
    private Vector2 runAwayFromBorder;
    private Vector2 runPos;
    private float runFromCharacterTill;

    void Awake()
    {
        this.rangeWeapons = new List<IdleRangeWeapon>();
        this.healthBoxes = new List<Collider2D>();
        this.ammoBoxes = new List<Collider2D>();
        this.powerUpBoxes = new List<Collider2D>();
        this.obstacles = new List<Collider2D>();
        this.smallTrees = new List<Collider2D>();
        
        this.enemies = new List<Character>();

        // Chosen once per instance from 3 to 5. It sets how far behind the current heading the
        // zombie aims when backing off or closing in.
        missMultiplier = Random.Range(this.missRangeRadius, this.missRangeRadius+2f);

        // The perception radius equals the initial camera size.
        this.perceptionRange = Values.Instance.InitialCameraSize;
    }

    public void ResetPerception()
    {
        // Only the target is cleared. The detection lists are rebuilt on the zombie's next scan
        // frame.
        this.targetCharacter = null;
    }

    public Collider2D GetItemOnWay(float angle)
    {
        // A 3 by 1 box starting one heading-length ahead, cast up to 2 units in the given angle
        // (degrees), against trees and boxes.
        RaycastHit2D hit = Physics2D.BoxCast(this.owner.position + this.owner.MoveDirection, new Vector2(3, 1), 0f, Utilities.DegtoVector2(angle), 2f, 1 << GameLayers.Tree.Value | 1 << GameLayers.Box.Value);
        Debug.DrawRay(this.owner.position + this.owner.MoveDirection, this.owner.MoveDirection * 3f);
        
        
        if (hit && hit.collider != null)
        {
            var hitCollider = hit.collider;
            if (hitCollider.gameObject.layer == GameLayers.Character.Value)
            {
                // Character colliders sit on a child object, so the Character is read from the
                // parent. The owner's own collider yields null.
                if (hitCollider.transform.parent.GetComponent<Character>().Index != this.owner.Index)
                {
                    return hitCollider;
                }

                return null;
            }
            
            return hitCollider;
        }

        return null;
    }

    void DetectAllObjectsAround()
    {
        this.rangeWeapons.Clear();
        this.healthBoxes.Clear();
        this.ammoBoxes.Clear();
        this.powerUpBoxes.Clear();
        this.obstacles.Clear();
        this.smallTrees.Clear();

        // A separate list is needed because IsEnemyInPerception below still reads the previous
        // scan's enemies during this loop.
        List<Character> enemyList = new List<Character>();
        int count = Physics2D.OverlapCircleNonAlloc(this.transform.position, perceptionRange, colliders, 1 << GameLayers.Tree.Value | 1 << GameLayers.Weapon.Value | 1 << GameLayers.Box.Value | 1 << GameLayers.HitBox.Value| 1 << GameLayers.Wall.Value);

        for (int i = 0; i < count; i++)
        {
            if (colliders[i].gameObject.layer == GameLayers.Tree.Value)
            {
                if (colliders[i].CompareTag("Tree"))
                {
                    this.obstacles.Add(colliders[i]);
                }
                else if (owner.AIType == AIType.Skulker)
                {
                    if (colliders[i].CompareTag("SmallTree"))
                    {
                        smallTrees.Add(colliders[i]);
                    }
                }
            }
            else if (colliders[i].gameObject.layer == GameLayers.Weapon.Value)
            {
                if (colliders[i].CompareTag("IdleRangeWeapon"))
                {
                    this.rangeWeapons.Add(colliders[i].GetComponent<IdleRangeWeapon>());
                }
            }
            else if (colliders[i].gameObject.layer == GameLayers.Box.Value)
            {
                if (colliders[i].CompareTag("HealthBox"))
                {
                    this.healthBoxes.Add(colliders[i]);
                }
                else if (colliders[i].CompareTag("AmmoBox"))
                {
                    this.ammoBoxes.Add(colliders[i]);
                }
                else if (colliders[i].CompareTag("PowerUpBox"))
                {
                    this.powerUpBoxes.Add(colliders[i]);
                }
            }
            else if (colliders[i].gameObject.layer == GameLayers.HitBox.Value)
            {
                Character target = colliders[i].GetComponent<HitBox>().Owner;
                if (target.Index != owner.Index)
                {
                    // A hiding character is kept only if it was already in the previous scan's
                    // enemy list, so hiding breaks detection but not an existing track.
                    if (!target.Hiding || (target.Hiding && IsEnemyInPerception(target)))
                    {
                        enemyList.Add(target);
                    }
                }
            }
            else if (colliders[i].gameObject.layer == GameLayers.Wall.Value)
            {
                obstacles.Add(colliders[i]);
            }
        }

        this.enemies.Clear();
        this.enemies.AddRange(enemyList);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, perceptionRange);
    }

    public Vector2 GetDirection()
    {
        // Splits the scan load across frames. A zombie with IndexInField 3 rescans only on odd
        // frame counts and one with index 4 only on even ones, reusing the last lists in between.
        if (owner.IndexInField % 2 == Time.frameCount % 2)
        {
            DetectAllObjectsAround();
        }
        
        if (targetCharacter != null)
        {
            // The target is dropped as soon as it is missing from the latest enemy list.
            if (!IsEnemyInPerception(targetCharacter))
            {
                targetCharacter = null;
            }
        }

        Vector2 steer = Vector2.zero;

        bool isEnemyEvaded = false;
        bool isEnemySoAgressive = false;
        for (int i = 0, c = this.enemies.Count; i < c; i++)
        {
            if (owner.AIType == AIType.Coward)
            {
                // SetTargetEnemy is called for every enemy in turn, so with several enemies the
                // last one in the list ends as the target.
                SetTargetEnemy(this.enemies[i], WeaponMode.Melee);
            } else {
                steer += Steering.Evade(this.owner.MoveDirection, this.owner.position, this.owner.Speed, this.enemies[i].position, this.enemies[i].MoveDirection, this.enemies[i].Speed);
                isEnemyEvaded = true;
            }
        }

        if (Time.time > this.runAwayFromBorderTill)
        {
            // A new border check runs only after the previous flee window has expired. A nonzero
            // push starts a 0.25 to 0.5 second window, and during it the stored push is added each
            // frame (see below), while wandering and hiding are held back.
            this.runAwayFromBorder = Steering.RunAwayFromBorder(this.owner.MoveDirection, this.owner.position, this.owner.Speed);
            if (this.runAwayFromBorder != Vector2.zero)
            {
                this.runAwayFromBorderTill = Time.time + Random.Range(0.25f, 0.5f);
            }
        }

        for (int i = 0, c = this.obstacles.Count; i < c; i++)
        {
            // Only obstacles whose centre is closer than 4 units contribute avoidance.
            if (Vector2.Distance(this.obstacles[i].transform.position, this.owner.position) < 4)
            {
                steer += Steering.AvoidCollision(this.obstacles[i], this.owner.MoveDirection, this.owner.position, this.owner.Speed);
            }
        }

        if (isEnemyEvaded || isEnemySoAgressive)
        {
            if (this.owner.BoostDuration > 0)
            {
                this.owner.BoostEnabled = true;
            }
        }
        else
        {
            // Boost is switched off whenever no enemy was evaded this call.
            this.owner.BoostEnabled = false;
        }

        if (targetCharacter == null)
        {
            // Without a target the zombie stops attacking every frame.
            this.owner.FinishAttack();

            if (owner.AIType == AIType.Skulker && enemies.Count == 0 && smallTrees.Count > 0 && Time.time > this.runAwayFromBorderTill)
            {
                if (!owner.Hiding)
                {
                    steer += Steering.Seek(this.owner.MoveDirection, GetClosestObjectInList(smallTrees).position, this.owner.position, this.owner.Speed);
                }
                else
                {
                    // Returns immediately, skipping the scaling below. Added to the current
                    // heading in ZombieCharacter.Update, this cancels the heading, so a hidden
                    // Skulker halts in its bush.
                    return -this.owner.MoveDirection;
                }
            }
            else if (Time.time > this.runAwayFromBorderTill)
            {
                // displacement is passed by ref, so wandering keeps its state between calls and
                // changes direction smoothly.
                steer += Steering.Wander(this.owner.MoveDirection, 1f, 1f, 40f, ref this.displacement);
            }
        }
        else
        {
            float angle = 100;
            Vector3 target;
            float distanceToTarget = Vector2.Distance(this.targetCharacter.position, this.owner.position);

            // The offset moves at most 0.1 units per call toward its end point. When it arrives, a
            // new end point is picked, so a 3-unit change takes about 30 calls.
            missRange = Vector2.MoveTowards(missRange, missRangeEnd, 0.1f);
            if (missRange.Equals(missRangeEnd))
            {
                SetRandomMissRange(Vector2.Distance(this.targetCharacter.position, this.owner.position));
            }

            if (this.attackWeaponMode == WeaponMode.Range)
            {
                // Beyond 3 units a ranged zombie chases the offset point. Closer than that it
                // backs away instead.
                if (distanceToTarget > 3)
                {
                    target = this.targetCharacter.position + missRange;
                    steer += Steering.Seek(this.owner.MoveDirection, target, this.owner.position, this.owner.Speed);

                    Vector3 rot = transform.rotation.eulerAngles;
                    
                    angle = Mathf.DeltaAngle(rot.z, Utilities.Angle(this.owner.position, target));
                    
                    Debug.DrawLine(this.owner.position, target, Color.yellow);
                }
                else
                {
                    // A point missMultiplier units behind the current heading plus the offset.
                    // With heading (1,0) and multiplier 4 it lies 4 units behind, shifted by the
                    // offset.
                    this.runPos = (owner.position - this.owner.MoveDirection * missMultiplier) + this.missRange;
                    steer += Steering.Seek(this.owner.MoveDirection, this.runPos, this.owner.position, this.owner.Speed);
                    
                    Vector3 rot = transform.rotation.eulerAngles;
                    
                    // While retreating, facing is still measured toward the target itself, so the
                    // zombie can shoot as it backs off.
                    angle = Mathf.DeltaAngle(rot.z, Utilities.Angle(this.owner.position, this.targetCharacter.position));
                    Debug.DrawLine(this.owner.position, this.runPos, Color.red);
                }
            }
            else
            {
                // The melee aim point sits half a multiplier short of the target along the
                // heading, with the offset doubled for a wider approach.
                target = this.targetCharacter.position - (this.owner.MoveDirection * missMultiplier / 2) + this.missRange*2;
                steer += Steering.Seek(this.owner.MoveDirection, target, this.owner.position, this.owner.Speed);
                angle = Mathf.DeltaAngle(this.transform.rotation.eulerAngles.z, Utilities.Angle(this.owner.position, target));
            }

            // The weapon for the chosen mode is equipped only when the zombie's facing (transform
            // z rotation) is within 30 degrees of the aim direction. Otherwise any attack is
            // finished.
            if (Mathf.Abs(angle) < 30)
            {
                if (this.owner.Mode != this.attackWeaponMode)
                {
                    if (this.attackWeaponMode == WeaponMode.Melee)
                    {
                        this.owner.EquipMeleeWeapon();
                    }
                    else
                    {
                        this.owner.EquipRangeWeapon();
                    }
                }
            }
            else
            {
                this.owner.FinishAttack();
            }
        }

        if (Time.time < this.runAwayFromBorderTill)
        {
            steer += this.runAwayFromBorder;
        }

        // Scaled by 0.1 because the caller adds this to a unit heading and renormalizes, so
        // steering only nudges the current direction.
        steer = steer * 0.1f;
        return steer;
    }

    void SetTargetEnemy(Character enemy, WeaponMode mode)
    {
        // Re-selecting the current target does nothing, so its follow time and miss offset are not
        // reset each frame.
        if (this.targetCharacter == null || enemy.Index != this.targetCharacter.Index)
        {
            this.targetCharacter = enemy;
            this.startTimeofFollowingEnemy = Time.time;
            this.attackWeaponMode = mode;
            this.SetRandomMissRange(Vector2.Distance(this.owner.position, this.targetCharacter.position));
        }
    }

    void SetRandomMissRange(float radius)
    {
        // The old end point becomes the start, so movement toward the new end continues smoothly
        // from where the offset was heading.
        missRange = missRangeEnd;
        // The radius is capped at 3 units. When the target is closer than that, the offset is
        // capped at the distance to the target.
        missRangeEnd = Random.insideUnitCircle * Mathf.Min(radius, this.missRangeRadius);
        // If the new end point lies in the same quadrant as the old one, one axis is flipped at
        // random. For example, an old offset of (1,1) and a new one of (0.5,2) becomes (-0.5,2) or
        // (0.5,-2), so the offset always crosses over the target.
        if (Mathf.Sign(missRangeEnd.x) == Mathf.Sign(missRange.x) &&
            Mathf.Sign(missRangeEnd.y) == Mathf.Sign(missRange.y))
        {
            if (Random.Range(0, 2) > 0)
            {
                missRangeEnd.x = missRangeEnd.x * -1f;
            }
            else
            {
                missRangeEnd.y = missRangeEnd.y * -1f;
            }
        }
    }

    bool CanEnemyBeNextTarget(Character lastCharacter, WeaponMode lastMode, Character newCharacter, WeaponMode newMode)
    {
        if (lastCharacter == null)
        {
            return true;
        }

        // Switching is allowed only if the new target is at least twice as fast to kill. A current
        // estimate of 4 seconds accepts a new one of 2 seconds or less.
        if (GetTimeForKill(this.owner, newCharacter, newMode) <= (GetTimeForKill(this.owner, lastCharacter, lastMode)/2))
        {
           return true; 
        }

        return false;
    }

    public Vector2 Steer()
    {
        Vector2 steer = Vector2.zero;
        // Wanders with a 90-degree setting and adds the border push, then scales the sum by 0.14.
        // It keeps no target or timed flee state.
        steer += Steering.Wander(this.owner.MoveDirection, 1f, 1f, 90f, ref this.displacement);
        steer += Steering.RunAwayFromBorder(this.owner.MoveDirection, this.owner.position, this.owner.Speed);
        steer *= 0.14f;

        return steer;
    }

    Transform GetClosestObjectInList(List<Collider2D> list)
    {
        // Returns null for an empty list. On ties the earliest entry wins, because only a strictly
        // smaller distance replaces the result.
        Transform result = null;

        float minValue = float.MaxValue;

        float dist;
        for (int i = 0; i < list.Count; i++)
        {
            dist = Vector3.Distance(owner.position, list[i].transform.position);

            if (dist < minValue)
            {
                result = list[i].transform;
                minValue = dist;
            }
        }

        return result;
    }

    IdleRangeWeapon GetClosestRangeWeapon()
    {
        IdleRangeWeapon result = null;

        float minValue = float.MaxValue;

        float dist;
        for (int i = 0; i < rangeWeapons.Count; i++)
        {
            dist = Vector3.Distance(owner.position, rangeWeapons[i].transform.position);

            if (dist < minValue)
            {
                result = rangeWeapons[i];
                minValue = dist;
            }
        }

        return result;
    }

    IdleRangeWeapon GetClosestRangeWeapon(RangeWeaponType rangeType)
    {
        IdleRangeWeapon result = null;

        float minValue = float.MaxValue;

        float dist;
        for (int i = 0; i < this.rangeWeapons.Count; i++)
        {
            // Only weapons of the requested type that still have ammo are considered. The result
            // is null if none match.
            if (rangeWeapons[i].Data.type == rangeType && rangeWeapons[i].Data.ammo > 0)
            {
                dist = Vector3.Distance(this.owner.position, rangeWeapons[i].transform.position);

                if (dist < minValue)
                {
                    result = rangeWeapons[i];
                    minValue = dist;
                }
            }
        }

        return result;
    }

    int GetMinimumHitCountForKill(Character attacker, Character target, WeaponMode mode)
    {
        // 100 acts as the "cannot kill from here" value.
        float hitCount = 100;
        float distance = Vector2.Distance(attacker.position, target.position);
        if (mode == WeaponMode.Melee)
        {
            if (distance < criticDist)
            {
                hitCount = 0;
            }
        }
        else
        {
            if (attacker.rangeWeapon.Weapon != null)
            {
                var weapon = attacker.rangeWeapon.Weapon.Data;
                if (distance < weapon.range)
                {
                    if (weapon.type == RangeWeaponType.MiniGun || weapon.type == RangeWeaponType.Flame || weapon.type == RangeWeaponType.Laser)
                    {
                        // Target health divided by weapon damage, rounded up. Health 100 and
                        // damage 20 gives 5 hits. The other weapon types count half damage per
                        // hit, giving 10.
                        hitCount = target.Health / weapon.damage;
                    }
                    else
                    {
                        hitCount = target.Health / (weapon.damage / 2);
                    }
                }

            }
        }
        return Mathf.CeilToInt(hitCount);
    }

    float GetTimeForKill(Character attacker, Character target, WeaponMode mode)
    {
        // 100 seconds is returned when no estimate applies.
        float time = 100;
        float distance = Vector3.Distance(attacker.position, target.position);
        if (mode == WeaponMode.Melee)
        {
            if (target.Mode == WeaponMode.Melee)
            {
                // Number of hits times melee cooldown. Health 100, damage 25 and cooldown 0.5 give
                // 4 hits, so 2 seconds.
                time = Mathf.CeilToInt(target.Health / attacker.meleeWeapon.Data.damage)* attacker.meleeWeapon.Data.coolDown;
            }
            else if (distance < this.criticDist)
            {
                time = 0;
            }
        }
        else
        {
            if (attacker.rangeWeapon.Weapon != null)
            {
                var weapon = attacker.rangeWeapon.Weapon.Data;
                if (weapon.ammo > 0)
                {
                    // Within criticDist (5 units) a ranged attacker with ammo counts as an instant
                    // kill, whatever the weapon's range.
                    if (distance < this.criticDist)
                    {
                        time = 0;
                        return time;
                    }
                    if (distance < weapon.range)
                    {
                        if (weapon.type == RangeWeaponType.MiniGun || weapon.type == RangeWeaponType.Flame || weapon.type == RangeWeaponType.Laser)
                        {
                            time = Mathf.CeilToInt(target.Health / weapon.damage) * weapon.coolDown;
                        }
                        else
                        {
                            time = Mathf.CeilToInt(target.Health / (weapon.damage / 2)) * weapon.coolDown;
                        }
                    }
                }
            }
            
        }
        return time;
    }
    private bool IsEnemyInPerception(Character character)
    {
        // Linear search by Index over the latest scan's enemies.
        for (int i = 0; i < this.enemies.Count; i++)
        {
            if (this.enemies[i].Index == character.Index)
            {
                return true;
            }
        }

        return false;
    }
}
