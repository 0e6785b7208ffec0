/*
 * An AI character's steering brain. On calls where the frame parity matches the owner's field
 * index, GetDirection rescans nearby objects into per-kind lists. It then seeks one item by a
 * fixed priority, decides for each sensed enemy whether to target it or evade it, and adds
 * obstacle and border avoidance. Finally it either wanders or closes on the chosen target, telling
 * the owner when to attack. The target, attack mode, miss offset and border-escape timer persist
 * between calls. Kill-time estimates decide whether a newly seen enemy replaces the current
 * target.
 */
using System.Collections.Generic;
using UnityEngine;

public class Perception : MonoBehaviour
{
    /// <summary>
    /// Fixed buffer for the non-allocating overlap query; with more than 20 colliders in range, the
    /// extra ones are not reported.
    /// </summary>
    private Collider2D[] colliders = new Collider2D[20];
    private List<IdleRangeWeapon> rangeWeapons;
    private List<Collider2D> healthBoxes;
    private List<Collider2D> ammoBoxes;
    private List<Collider2D> powerUpBoxes;
    private List<Collider2D> easterEggs;
    private List<Collider2D> goldenEggs;
    private List<Collider2D> halloweenCandies;
    private List<Collider2D> obstacles;
    private List<Collider2D> smallTrees;

    private List<Character> enemies;
    private float perceptionRange;

    private enum TargetType
    {
        None,
        Walk,
        Enemy,
        Box,
        Weapon
    }

    public AICharacter owner;

    Vector2 displacement;

    private Character targetCharacter;
    private WeaponMode attackWeaponMode;
    float startTimeofFollowingEnemy;

    /// <summary>
    /// A moving aim offset: missRange slides toward missRangeEnd and gets a new end on arrival, so
    /// the character never tracks its target exactly.
    /// </summary>
    Vector2 missRange;
    Vector2 missRangeEnd;
    /// <summary>
    /// Drawn in Awake between 3 and 5; it sets how far the character backs off or leads behind its
    /// own heading.
    /// </summary>
    float missMultiplier;
    float missRangeRadius = 3f;

    /// <summary>
    /// Enemies closer than 5 units count as close for targeting and for the kill-time estimates.
    /// </summary>
    float criticDist = 5f;

    /// <summary>
    /// While Time.time is below runAwayFromBorderTill, the cached runAwayFromBorder vector keeps
    /// being added to the direction.
    /// </summary>
    private float runAwayFromBorderTill;
    private Vector2 runAwayFromBorder;

    private Vector2 runPos = Vector2.zero;
    private float runFromCharacterTill = 0f;

    private void Awake()
    {
        rangeWeapons = new List<IdleRangeWeapon>();
        healthBoxes = new List<Collider2D>();
        ammoBoxes = new List<Collider2D>();
        powerUpBoxes = new List<Collider2D>();
        easterEggs = new List<Collider2D>();
        goldenEggs = new List<Collider2D>();
        halloweenCandies = new List<Collider2D>();
        obstacles = new List<Collider2D>();
        smallTrees = new List<Collider2D>();
        enemies = new List<Character>();
        missMultiplier = UnityEngine.Random.Range(missRangeRadius, missRangeRadius + 2f);
        // The sensing radius equals the initial camera size.
        perceptionRange =  Values.Instance.InitialCameraSize;
    }

    /// <summary>
    /// Only the target is cleared; the sensed lists, miss offset and timers carry over.
    /// </summary>
    public void ResetPerception()
    {
        targetCharacter = null;
    }

    /// <summary>
    /// Box-casts a 3 by 1 box for 2 units along the given angle, starting one MoveDirection ahead
    /// of the owner, against the Tree and Box layers. A Character-layer hit is returned only when
    /// its parent's Character has a different Index from the owner.
    /// </summary>
    public Collider2D GetItemOnWay(float angle)
    {
        var hit = Physics2D.BoxCast(owner.position + owner.MoveDirection, new Vector2(3f, 1f), 0f, Utilities.DegtoVector2(angle), 2f, (1 << GameLayers.Tree.Value) | (1 << GameLayers.Box.Value));
        Debug.DrawRay(owner.position + owner.MoveDirection, owner.MoveDirection * 3f);
        if (hit && hit.collider != null)
        {
            var item = hit.collider;
            if (item.gameObject.layer == GameLayers.Character.Value)
            {
                if (item.transform.parent.GetComponent<Character>().Index != owner.Index)
                {
                    return item;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Rebuilds every item list from one overlap query. Enemies go into a fresh list that replaces
    /// the old one only at the end, because IsEnemyInPerception reads the previous enemies list
    /// during the scan.
    /// </summary>
    private void DetectAllObjectsAround()
    {
        rangeWeapons.Clear();
        healthBoxes.Clear();
        ammoBoxes.Clear();
        easterEggs.Clear();
        halloweenCandies.Clear();
        goldenEggs.Clear();
        powerUpBoxes.Clear();
        obstacles.Clear();
        smallTrees.Clear();
        Character chara;
        List<Character> newEnemies = new List<Character>();
        int count = Physics2D.OverlapCircleNonAlloc(transform.position, perceptionRange, colliders, (1 << GameLayers.Tree.Value) |
                                                                                                    (1 << GameLayers.Weapon.Value) |
                                                                                                    (1 << GameLayers.Box.Value) |
                                                                                                    (1 << GameLayers.HitBox.Value) | 
                                                                                                    (1 << GameLayers.Wall.Value));
        
        for (int i = 0; i < count; i++)
        {
            if (colliders[i].gameObject.layer == GameLayers.Tree.Value)
            {
                // Trees tagged "Tree" block movement. Small trees are collected only for Skulkers,
                // which use them as cover.
                if (colliders[i].CompareTag("Tree"))
                {
                    obstacles.Add(colliders[i]);
                }
                else if (owner.AIType == AIType.Skulker && colliders[i].CompareTag("SmallTree"))
                {
                    smallTrees.Add(colliders[i]);
                }
            }
            else if (colliders[i].gameObject.layer == GameLayers.Weapon.Value)
            {
                if (colliders[i].CompareTag("IdleRangeWeapon"))
                {
                    rangeWeapons.Add(colliders[i].GetComponent<IdleRangeWeapon>());
                }
            }
            else if (colliders[i].gameObject.layer == GameLayers.Box.Value)
            {
                if (colliders[i].CompareTag("HealthBox"))
                {
                    healthBoxes.Add(colliders[i]);
                }
                else if (colliders[i].CompareTag("AmmoBox"))
                {
                    ammoBoxes.Add(colliders[i]);
                }
                else if (colliders[i].CompareTag("PowerUpBox"))
                {
                    powerUpBoxes.Add(colliders[i]);
                }
                else if (colliders[i].CompareTag("Egg"))
                {
                    easterEggs.Add(colliders[i]);
                }
                else if (colliders[i].CompareTag("GoldenEgg"))
                {
                    goldenEggs.Add(colliders[i]);
                }
                else if (colliders[i].CompareTag("HalloweenCandy"))
                {
                    halloweenCandies.Add(colliders[i]);
                }
            }
            else if (colliders[i].gameObject.layer == GameLayers.HitBox.Value)
            {
                // Characters are found through their hit boxes, and the owner's own hit box is
                // skipped by Index.
                chara = colliders[i].GetComponent<HitBox>().Owner;
                if (chara.Index != owner.Index)
                {
                    // A hiding character stays visible only if it was already perceived in the
                    // previous scan, so hiding breaks contact only with those who have not yet
                    // spotted it.
                    if (chara.Hiding == false || (chara.Hiding && IsEnemyInPerception(chara)))
                    {
                        if (chara.isYeti)
                        {
                            // A yeti whose PetMaster is the owner is never treated as an enemy.
                            if (chara.GetComponent<YetiCharacter>().PetMaster != owner)
                            {                                
                                newEnemies.Add(chara);
                            }
                        }
                        else
                        {
                            newEnemies.Add(chara);
                        }                        
                    }
                }
            }
            else if (colliders[i].gameObject.layer == GameLayers.Wall.Value)
            {
                obstacles.Add(colliders[i]);
            }
        }
        enemies.Clear();
        enemies.AddRange(newEnemies);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, perceptionRange);
    }
    public Vector2 GetDirection()
    {
        // Rescans only when field-index parity equals frame parity, so index 3 scans on odd frames
        // and index 4 on even ones; in between, the previous lists are reused.
        if (owner.IndexInField % 2 == Time.frameCount % 2)
        {
            DetectAllObjectsAround();
        }                  
        if (targetCharacter != null)
        {
            if (!IsEnemyInPerception(targetCharacter))
            {
                targetCharacter = null;
            }
        }        
        var direction = Utilities.v2_zero;
        bool foundEnemy = false;
        bool runAwayFromEnemy = false;
        bool waitingForItemPickup = false;

        // From the list of characters and healthboxes, health comes first, ammos, powerups, eggs and candys.
        if (owner.Health < owner.CriticHealth && healthBoxes.Count > 0)
        {
            // The health seek is weighted double. waitingForItemPickup blocks ranged targeting
            // later in this call and lets boost switch on.
            direction += Steering.Seek(owner.MoveDirection, GetClosestObjectInList(healthBoxes).transform.position, owner.position, owner.Speed) * 2f;
            waitingForItemPickup = true;
        }
        else if ((owner.rangeWeapon.Weapon == null && rangeWeapons.Count > 0 || 
               (owner.rangeWeapon.Weapon != null && owner.rangeWeapon.Weapon.Data.ammo < 3 && rangeWeapons.Count > 0)) &&
               (owner.AIType != AIType.Miniguner || GetClosestRangeWeapon(RangeWeaponType.MiniGun) != null))
        {
            if (owner.AIType == AIType.Miniguner)
            {
                var miniGun = GetClosestRangeWeapon(RangeWeaponType.MiniGun);
                if (miniGun != null)
                {
                    direction += Steering.Seek(owner.MoveDirection, miniGun.transform.position, owner.position, owner.Speed);
                }                
            }
            else
            {
                direction += Steering.Seek(owner.MoveDirection, GetClosestRangeWeapon().transform.position, owner.position, owner.Speed);
            }
            waitingForItemPickup = true;
        }
        else if(owner.rangeWeapon.Weapon != null && owner.rangeWeapon.Weapon.Data.ammo < 3 && ammoBoxes.Count > 0)
        {
            direction += Steering.Seek(owner.MoveDirection, GetClosestObjectInList(ammoBoxes).transform.position, owner.position, owner.Speed);
            waitingForItemPickup = true;
        }
        else if (powerUpBoxes.Count > 0)
        {
            direction += Steering.Seek(owner.MoveDirection, GetClosestObjectInList(powerUpBoxes).transform.position, owner.position, owner.Speed);
        }
        else if (easterEggs.Count > 0)
        {
            direction += Steering.Seek(owner.MoveDirection, GetClosestObjectInList(easterEggs).transform.position, owner.position, owner.Speed);
        }
        else if (goldenEggs.Count > 0)
        {
            direction += Steering.Seek(owner.MoveDirection, GetClosestObjectInList(goldenEggs).transform.position, owner.position, owner.Speed);
        }
        else if(halloweenCandies.Count > 0)
        {
            direction += Steering.Seek(owner.MoveDirection, GetClosestObjectInList(halloweenCandies).transform.position, owner.position, owner.Speed);
        }


        //Handling other characters.
        for (int i = 0,len = enemies.Count; i < len; i++)
        {
            // The character engages unless it is a Coward at or below critical health whose
            // current target still needs 3 or more hits; otherwise it simply evades this enemy.
            if(owner.AIType != AIType.Coward || owner.Health > owner.CriticHealth || (targetCharacter != null && GetMinimumHitCountForKill(owner,targetCharacter,attackWeaponMode) < 3))
            {
                if (Vector2.Distance(enemies[i].position, owner.position) < criticDist)
                {
                    bool goNextcharacter = false;
                    // A close enemy is targeted with the ranged weapon when one with ammo is held
                    // and no pickup is pending; this path skips the kill-time comparison.
                    if (!waitingForItemPickup && owner.rangeWeapon.Weapon != null && owner.rangeWeapon.Weapon.Data.ammo > 0)
                    {
                        SetTargetEnemy(enemies[i], WeaponMode.Range);
                        foundEnemy = true;
                        goNextcharacter = true;
                    }
                    else if (CanEnemyBeNextTarget(targetCharacter, attackWeaponMode, enemies[i], WeaponMode.Melee))
                    {
                        SetTargetEnemy(enemies[i], WeaponMode.Melee);
                        foundEnemy = true;
                        goNextcharacter = true;
                    }

                    // Evasion is added at most once per call, and not after any enemy has been
                    // targeted, nor while the owner is hiding.
                    if (!goNextcharacter && !runAwayFromEnemy && !foundEnemy && !owner.Hiding)
                    {
                        direction += Steering.Evade(owner.MoveDirection, owner.position, owner.Speed, enemies[i].position, enemies[i].MoveDirection, enemies[i].Speed);
                        runAwayFromEnemy = true;
                    }
                }
                else if (!waitingForItemPickup && owner.rangeWeapon.Weapon != null && owner.rangeWeapon.Weapon.Data.ammo > 0)
                {
                    // A distant enemy replaces the current target only if it dies in at most half
                    // the time.
                    if (CanEnemyBeNextTarget(targetCharacter, attackWeaponMode, enemies[i], WeaponMode.Range))
                    {
                        SetTargetEnemy(enemies[i], WeaponMode.Range);
                        foundEnemy = true;
                    }
                }
                else if (!runAwayFromEnemy && !foundEnemy && !owner.Hiding)
                {
                    direction += Steering.Evade(owner.MoveDirection, owner.position, owner.Speed, enemies[i].position, enemies[i].MoveDirection, enemies[i].Speed);
                    runAwayFromEnemy = true;
                }

            }
            else
            {
                direction += Steering.Evade(owner.MoveDirection, owner.position, owner.Speed, enemies[i].position, enemies[i].MoveDirection, enemies[i].Speed);
                runAwayFromEnemy = true;
            }           
        }
        // The border vector is recomputed only after the previous one expires; a nonzero result is
        // held for a random 0.25 to 0.5 seconds.
        if (runAwayFromBorderTill < Time.time)
        {
            runAwayFromBorder = Steering.RunAwayFromBorder(owner.MoveDirection, owner.position, owner.Speed);
            if (runAwayFromBorder != Utilities.v2_zero)
            {
                runAwayFromBorderTill = Time.time + UnityEngine.Random.Range(0.25f, 0.5f);
            }
        }

        for (int i = 0, len = obstacles.Count; i < len; i++)
        {
            
            // Only obstacles within 4 units add an avoidance term.
            if ((Vector2.Distance(obstacles[i].transform.position, owner.position) < 4f))
            {
                direction += Steering.AvoidCollision(obstacles[i], owner.MoveDirection, owner.position, owner.Speed);
            }
        }

        // Boost switches on while fleeing or collecting a needed item if boost time remains, and
        // off otherwise.
        if (runAwayFromEnemy || waitingForItemPickup)
        {
            if (owner.BoostDuration > 0)
            {
                owner.BoostEnabled = true;
            }
        }
        else
        {
            owner.BoostEnabled = false;
        }
        //Set enemy movements
        if (targetCharacter == null)
        {
            owner.FinishAttack();
            // A Skulker with no enemies heads for the nearest small tree. Once hiding, it returns
            // the reversed heading at once, skipping the avoidance, the NaN check and the 0.1
            // scaling.
            if (owner.AIType == AIType.Skulker && enemies.Count == 0 && smallTrees.Count > 0 && runAwayFromBorderTill < Time.time)
            {
                if (!owner.Hiding)
                {
                    direction += Steering.Seek(owner.MoveDirection, GetClosestObjectInList(smallTrees).transform.position, owner.position, owner.Speed);
                }
                else
                {
                    return -owner.MoveDirection;
                }
            }
            else if(runAwayFromBorderTill < Time.time)
            {
                direction += Steering.Wander(owner.MoveDirection, 1f, 1f, 40f, ref displacement);
            }
        }
        else
        {
            // Despite its name, this holds the signed angle in degrees between the facing and the
            // aim point; every branch below overwrites the default.
            float angleCos = 100f;
            Vector3 target;
            float distance = Vector2.Distance(targetCharacter.position, owner.position);
            // missRange moves 0.1 units toward its end per call; on arrival a new end is chosen
            // within the current distance to the target.
            missRange = Vector2.MoveTowards(missRange, missRangeEnd, .1f);

            if (missRange.Equals(missRangeEnd))
            {
                SetRandomMissRange(Vector2.Distance(targetCharacter.position, owner.position));
            }

            if (attackWeaponMode == WeaponMode.Range)
            {
                // Beyond 3 units the character seeks the offset target point. Closer in, it backs
                // off: with position (0,0), heading (1,0), missMultiplier 4 and offset (0.5,0),
                // runPos is (-3.5,0), while aim is still measured to the target itself.
                if(distance > 3f)
                {
                    target = targetCharacter.position + missRange;
                    direction += Steering.Seek(owner.MoveDirection, target, owner.position, owner.Speed);
                    var rotation = transform.rotation.eulerAngles;
                    angleCos = Mathf.DeltaAngle(rotation.z, Utilities.Angle(owner.position, target));
                    Debug.DrawLine(owner.position, target, Color.yellow);
                }
                else
                {
                    runPos = owner.position - owner.MoveDirection * missMultiplier + missRange;
                    direction += Steering.Seek(owner.MoveDirection, runPos, owner.position, owner.Speed);
                    var rotation = transform.rotation.eulerAngles;
                    angleCos = Mathf.DeltaAngle(rotation.z, Utilities.Angle(owner.position, targetCharacter.position));
                    Debug.DrawLine(owner.position, runPos, Color.red);
                }                
            }
            else
            {
                // Melee aims short of the target by half missMultiplier along the owner's heading,
                // plus twice the miss offset.
                target = targetCharacter.position - owner.MoveDirection * missMultiplier / 2f + missRange * 2f;
                direction += Steering.Seek(owner.MoveDirection, target, owner.position, owner.Speed);
                angleCos = Mathf.DeltaAngle(transform.rotation.eulerAngles.z, Utilities.Angle(owner.position, target));
            }           

            // Attacks only when facing within 30 degrees of the aim point, switching to the chosen
            // weapon first.
            if (Mathf.Abs(angleCos) < 30f)
            {
                if (owner.Mode != attackWeaponMode)
                {
                    if (attackWeaponMode == WeaponMode.Melee)
                    {
                        owner.EquipMeleeWeapon();
                    }
                    else
                    {
                        owner.EquipRangeWeapon();
                    }
                }
                owner.Attack();                
            }
            else
            {
                owner.FinishAttack();                
            }
        }

        if (runAwayFromBorderTill > Time.time)
        {
            direction += runAwayFromBorder;
        }

        // A NaN or infinite sum from the steering terms is discarded and replaced with a plain
        // wander.
        if (float.IsInfinity(direction.x) || float.IsNaN(direction.x) ||  float.IsInfinity(direction.y) || float.IsNaN(direction.y))
        {
            direction = Utilities.v2_zero;
            direction += Steering.Wander(owner.MoveDirection, 1f, 1f, 40f, ref displacement);
        }
        direction *= 0.1f;
        return direction;
    }

    /// <summary>
    /// Only a different enemy, compared by Index, resets the follow time, the attack mode and the
    /// miss offset; re-targeting the same enemy keeps its old mode.
    /// </summary>
    private void SetTargetEnemy(Character enemy, WeaponMode mode)
    {
        if(targetCharacter == null || enemy.Index != targetCharacter.Index)
        {
            targetCharacter = enemy;
            startTimeofFollowingEnemy = Time.time;
            attackWeaponMode = mode;
            SetRandomMissRange(Vector2.Distance(owner.position, targetCharacter.position));
        }
    }

    /// <summary>
    /// The old end becomes the new start, and the new end lies within min(radius, 3). If both ends
    /// share the signs of x and y, one axis is flipped at random so the offset swings across the
    /// target.
    /// </summary>
    private void SetRandomMissRange(float radius)
    {
        missRange = missRangeEnd;
        missRangeEnd = UnityEngine.Random.insideUnitCircle * Mathf.Min(radius, missRangeRadius);
        if (Mathf.Sign(missRangeEnd.x) == Mathf.Sign(missRange.x) && Mathf.Sign(missRangeEnd.y) == Mathf.Sign(missRange.y))
        {
            if (UnityEngine.Random.Range(0, 2) > 0)
            {
                missRangeEnd.x *= -1f;
            }
            else
            {
                missRangeEnd.y *= -1f;
            }
        }
    }

    private bool CanEnemyBeNextTarget(Character lastCharacter, WeaponMode lastMode, Character newCharacter, WeaponMode newMode)
    {
        if (lastCharacter == null)
        {
            return true;
        }
        // With no current target any enemy qualifies; otherwise, for example, a 4-second current
        // kill needs a new one of 2 seconds or less.
        if (GetTimeForKill(owner, newCharacter, newMode) <= GetTimeForKill(owner, lastCharacter, lastMode) / 2)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Wanders with a 90-degree range and keeps off the border without using any sensed lists; the
    /// result is scaled by 0.14.
    /// </summary>
    public Vector2 Steer()
    {
        Vector2 direction = Vector2.zero;

        direction += Steering.Wander(owner.MoveDirection, 1f, 1f, 90f, ref displacement);
        direction += Steering.RunAwayFromBorder(owner.MoveDirection, owner.position,owner.Speed);
        direction *= 0.14f;
        return direction;
    }

    /// <summary>
    /// Returns null for an empty list; callers in GetDirection check Count first.
    /// </summary>
    Transform GetClosestObjectInList(List<Collider2D> list)
    {
        Transform closestObject = null;
        float closestDistance = float.MaxValue;
        float distance;
        for (int i = 0, len = list.Count; i < len; i++)
        {
            distance = Vector3.Distance(owner.position, list[i].transform.position);
            if (distance < closestDistance)
            {
                closestObject = list[i].transform;
                closestDistance = distance;
            }
        }
        return closestObject;
    }

    private IdleRangeWeapon GetClosestRangeWeapon()
    {
        IdleRangeWeapon closestObject = null;
        float closestDistance = float.MaxValue;
        float distance;
        for (int i = 0, len = rangeWeapons.Count; i < len; i++)
        {            
            distance = Vector3.Distance(owner.position, rangeWeapons[i].transform.position);
            if (distance < closestDistance)
            {
                closestObject = rangeWeapons[i];
                closestDistance = distance;
            }
        }
        return closestObject;
    }

    /// <summary>
    /// Considers only weapons of the given type that still have ammo, and returns null when none
    /// qualifies.
    /// </summary>
    private IdleRangeWeapon GetClosestRangeWeapon(RangeWeaponType rangeType)
    {
        IdleRangeWeapon closestObject = null;
        float closestDistance = float.MaxValue;
        float distance;
        for (int i = 0, len = rangeWeapons.Count; i < len; i++)
        {
            if(rangeWeapons[i].Data.type == rangeType && rangeWeapons[i].Data.ammo > 0)
            {
                distance = Vector3.Distance(owner.position, rangeWeapons[i].transform.position);
                if (distance < closestDistance)
                {
                    closestObject = rangeWeapons[i];
                    closestDistance = distance;
                }
            }
        }
        return closestObject;
    }

    /// <summary>
    /// Melee gives 0 within 5 units and 100 otherwise. Ranged gives health / damage for MiniGun,
    /// Flame and Laser, and health / (damage / 2) for other types when in range, else 100. With 60
    /// health and 20 damage, that is 3 for a minigun and 6 for other types.
    /// </summary>
    private int GetMinimumHitCountForKill(Character attacker, Character target, WeaponMode mode)
    {
        var time = 100f;
        float distance = Vector2.Distance(attacker.position, target.position);
        if (mode == WeaponMode.Melee)
        {
            if ( distance < criticDist)
            {
                time = 0;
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
                        time = target.Health / (weapon.damage);
                    }
                    else
                    {
                        time = target.Health / (weapon.damage / 2);
                    }
                }                
            }
        }
        return Mathf.CeilToInt(time);
    }
    /// <summary>
    /// Kill time is hits multiplied by cooldown: 60 health, 20 damage and a 0.5 cooldown give 1.5
    /// seconds. Close range with a usable weapon gives 0, and no way to hit gives 100.
    /// </summary>
    private float GetTimeForKill(Character attacker,Character target, WeaponMode mode)
    {
        float time = 100f;
        float distance = Vector3.Distance(attacker.position, target.position);
        if(mode == WeaponMode.Melee)
        {
            if(target.Mode == WeaponMode.Melee)
            {
                time = Mathf.CeilToInt(target.Health / (attacker.meleeWeapon.Data.damage)) * attacker.meleeWeapon.Data.coolDown;
            }
            else if(distance < criticDist)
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
                    if (distance < criticDist)
                    {
                        time = 0;
                    }
                    else if (distance < weapon.range)
                    {
                        if (weapon.type == RangeWeaponType.MiniGun || weapon.type == RangeWeaponType.Flame || weapon.type == RangeWeaponType.Laser)
                        {
                            time = Mathf.CeilToInt(target.Health / (weapon.damage)) * weapon.coolDown;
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

    /// <summary>
    /// Linear match by Index against the last scan's enemies.
    /// </summary>
    private bool IsEnemyInPerception(Character character)
    {
        for (int i = 0, len = enemies.Count; i < len; i++)
        {
            if (enemies[i].Index == character.Index)
            {
                return true;
            }
        }
        return false;
    }

    public Character GetTargetCharacter()
    {
        return targetCharacter;
    }
}
