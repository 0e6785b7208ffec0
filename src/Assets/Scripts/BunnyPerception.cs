/*
 * Computes an AI character's steering vector each frame. GetDirection rescans the surroundings on
 * alternate frames, sorting nearby colliders into trees, walls, boxes, range weapons and visible
 * enemies. It then picks, keeps or drops a target enemy and weapon mode by comparing estimated
 * kill times. It sums evade, obstacle-avoidance, border-escape and seek or wander forces and
 * returns a tenth of the sum. Target, weapon mode and the wandering miss offset persist between
 * calls until ResetPerception clears the target. Awake must run before GetDirection because it
 * creates the lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class BunnyPerception : MonoBehaviour
{
    public Bunny owner;

    private List<IdleRangeWeapon> rangeWeapons;
    private List<Collider2D> healthBoxes;
    private List<Collider2D> ammoBoxes;
    private List<Collider2D> powerUpBoxes;
    private List<Collider2D> obstacles;
    private List<Collider2D> smallTrees;
    private List<Character> enemies;


    private enum TargetType
    {
        None, Walk, Enemy, Box, Weapon
    }


    /// <summary>
    /// Fixed buffer for OverlapCircleNonAlloc, so each scan reports at most 20 colliders and the
    /// rest in range are skipped.
    /// </summary>
    private Collider2D[] colliders = new Collider2D[20];
    /// <summary>
    /// Radius of the perception circle, copied from the initial camera size in Awake.
    /// </summary>
    private float perceptionRange;


    /// <summary>
    /// Wander state passed by ref to Steering.Wander so each call continues the previous wander
    /// rather than restarting it.
    /// </summary>
    private Vector2 displacement;
    private Character targetCharacter;


    private WeaponMode attackWeaponMode;
    private float startTimeofFollowingEnemy;
    /// <summary>
    /// Current offset added around the chase point; it drifts 0.1 units per GetDirection toward
    /// missRangeEnd, then a new end is picked.
    /// </summary>
    private Vector2 missRange;
    private Vector2 missRangeEnd;
    /// <summary>
    /// Caps the miss offset's length and is the lower bound for missMultiplier.
    /// </summary>
    private float missRangeRadius = 3;
    /// <summary>
    /// Set per instance between 3 and 5 in Awake; this is how far back along its own move direction
    /// the agent aims when retreating or closing in for melee.
    /// </summary>
    private float missMultiplier;

    /// <summary>
    /// Time until which the cached border-escape force keeps being added; the force is recomputed
    /// only after this passes.
    /// </summary>
    private float runAwayFromBorderTill;
    private Vector2 runAwayFromBorder;

    private Vector2 runPos;
    private float runFromCharacterTill;

    /// <summary>
    /// Distance under which an enemy counts as close; the kill estimates also treat targets this
    /// near as instantly killable.
    /// </summary>
    private float criticDist = 5;

    private void Awake()
    {
        rangeWeapons = new List<IdleRangeWeapon>();
        healthBoxes = new List<Collider2D>();
        ammoBoxes = new List<Collider2D>();
        powerUpBoxes = new List<Collider2D>();
        obstacles = new List<Collider2D>();
        smallTrees = new List<Collider2D>();
        enemies = new List<Character>();

        // Random per agent, so different agents keep different standoff distances.
        missMultiplier = Random.Range(missRangeRadius, missRangeRadius + 2);

        perceptionRange = Values.Instance.InitialCameraSize;
    }

    /// <summary>
    /// Clears only the target; the miss offset and scanned lists stay as they are.
    /// </summary>
    public void ResetPerception()
    {
        targetCharacter = null;
    }



    /// <summary>
    /// Box-casts a 3x1 box, starting one MoveDirection ahead of the owner, 2 units along the given
    /// angle against the Tree and Box layers. Returns the first collider hit, or null on no hit. A
    /// Character-layer hit is returned only when it belongs to another character.
    /// </summary>
    public Collider2D GetItemOnWay(float angle)
    {
        RaycastHit2D hit = Physics2D.BoxCast(owner.position + owner.MoveDirection, new Vector2(3, 1), 0, Utilities.DegtoVector2(angle), 2, 1 << GameLayers.Tree.Value | 1 << GameLayers.Box.Value);
        Debug.DrawRay(owner.position + owner.MoveDirection, owner.MoveDirection * 3);
        if (hit != false)
        {
            if (hit.collider != null)
            {
                Collider2D col = hit.collider;
                if (col.gameObject.layer == GameLayers.Character.Value)
                {
                    if (col.transform.parent.GetComponent<Character>().Index != owner.Index)
                    {
                        return col;
                    }
                    else return null;
                }
                else return col;
            }
        }
        return null;
    }

    /// <summary>
    /// Enemies are gathered into a temporary list and swapped in at the end because
    /// IsEnemyInPerception reads the previous scan's enemies while this loop runs.
    /// </summary>
    private void DetectAllObjectsAround()
    {
        rangeWeapons.Clear();
        healthBoxes.Clear();
        ammoBoxes.Clear();
        powerUpBoxes.Clear();
        obstacles.Clear();
        smallTrees.Clear();

        Character character;
        List<Character> allEnemies = new List<Character>();

        int count = Physics2D.OverlapCircleNonAlloc(transform.position, perceptionRange, colliders, 1 << GameLayers.Tree.Value | 1 << GameLayers.Weapon.Value | 1 << GameLayers.Box.Value | 1 << GameLayers.HitBox.Value | 1 << GameLayers.Wall.Value);
        for (int i = 0; i < count; i++)
        {
            if (colliders[i].gameObject.layer == GameLayers.Tree.Value)
            {
                // Trees tagged Tree block movement; small trees are collected only for Skulker
                // agents as hiding spots, and other tags are ignored.
                if (colliders[i].CompareTag("Tree"))
                {
                    obstacles.Add(colliders[i]);
                }
                else if(owner.AIType==AIType.Skulker)
                {
                    if (colliders[i].CompareTag("SmallTree")){
                        smallTrees.Add(colliders[i]);
                    }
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
            }
            else if (colliders[i].gameObject.layer == GameLayers.HitBox.Value)
            {
                character = colliders[i].GetComponent<HitBox>().Owner;
                if (character.Index != owner.Index)
                {
                    // A hiding character is kept only if it was already perceived in the previous
                    // scan, so one that hid before being seen stays unseen.
                    if (!character.Hiding || (character.Hiding && IsEnemyInPerception(character)))
                    {
                        allEnemies.Add(character);
                    }
                }
            }
            else if (colliders[i].gameObject.layer == GameLayers.Wall.Value)
            {
                obstacles.Add(colliders[i]);
            }
        }

        enemies.Clear();
        enemies.AddRange(allEnemies);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, perceptionRange);
    }

    public Vector2 GetDirection()
    {
        // Splits scanning by IndexInField parity so about half the agents scan each frame; on
        // other frames the previous scan's lists are reused.
        if (owner.IndexInField % 2 == Time.frameCount % 2)
        {
            DetectAllObjectsAround();
        }

        // Drops the target once it is no longer among the perceived enemies.
        if (targetCharacter != null && !IsEnemyInPerception(targetCharacter))
        {
            targetCharacter = null;
        }

        Vector2 steering = Utilities.v2_zero;

        bool hasTarget = false;
        bool hasEvade = false;
        bool hasSteer = false;
        for (int i = 0, iMax = enemies.Count; i < iMax; i++)
        {
            // Non-cowards always engage. A coward engages while its health is above CriticHealth
            // or its current target needs fewer than 3 hits; otherwise it evades every enemy.
            // Example: a target needing 60/20 = 3 hits fails the check, so a low-health coward
            // flees.
            if (owner.AIType != AIType.Coward || owner.Health > owner.CriticHealth || (targetCharacter != null && GetMinimumHitCountForKill(owner, targetCharacter, attackWeaponMode) < 3))
            {
                if (Vector2.Distance(enemies[i].position, owner.position) < criticDist)
                { 
                    //  enemy is close
                    bool hasSelectedTarget = false;

                    // A close enemy becomes the range target whenever there is ammo, with no
                    // kill-time comparison, so the last close enemy in the list wins.
                    if (!hasSteer && owner.rangeWeapon.Weapon != null && owner.rangeWeapon.Weapon.Data.ammo > 0)
                    {
                        SetTargetEnemy(enemies[i], WeaponMode.Range);
                        hasTarget = true;
                        hasSelectedTarget = true;
                    }
                    else if (CanEnemyBeNextTarget(targetCharacter, attackWeaponMode, enemies[i], WeaponMode.Melee))
                    {
                        SetTargetEnemy(enemies[i], WeaponMode.Melee);
                        hasTarget = true;
                        hasSelectedTarget = true;
                    }
                    // Evasion is added at most once per call and only when nothing was targeted
                    // and the owner is not hiding.
                    if (!hasSelectedTarget && !hasEvade && !hasTarget&& !owner.Hiding)
                    {
                        steering += Steering.Evade(owner.MoveDirection, owner.position, owner.Speed, enemies[i].position, enemies[i].MoveDirection, enemies[i].Speed);
                        hasEvade = true;
                    }

                }
                else
                {  
                    //  enemy is far away
                    if (!hasSteer && owner.rangeWeapon.Weapon != null && owner.rangeWeapon.Weapon.Data.ammo > 0)
                    {
                        // A far enemy is taken as a range target only when it halves the estimated
                        // kill time.
                        if (CanEnemyBeNextTarget(targetCharacter, attackWeaponMode, enemies[i], WeaponMode.Range))
                        {
                            SetTargetEnemy(enemies[i], WeaponMode.Range);
                            hasTarget = true;
                        }
                    }
                    else if (!hasEvade && !hasTarget &&!owner.Hiding)
                    {
                        steering += Steering.Evade(owner.MoveDirection, owner.position, owner.Speed, enemies[i].position, enemies[i].MoveDirection, enemies[i].Speed);
                        hasEvade = true;
                    }
                }
            }
            else
            {
                //  owner is coward and his health is critic
                steering += Steering.Evade(owner.MoveDirection, owner.position, owner.Speed, enemies[i].position, enemies[i].MoveDirection, enemies[i].Speed);
                hasEvade = true;
            }
        }

        // A nonzero border force is held for 0.25–0.5 s and added near the end of this method;
        // during that time wandering and hiding-spot seeking are suppressed.
        if (runAwayFromBorderTill < Time.time)
        {
            if ((runAwayFromBorder = Steering.RunAwayFromBorder(owner.MoveDirection, owner.position, owner.Speed)) != Utilities.v2_zero)
            {
                runAwayFromBorderTill = Time.time + Random.Range(0.25f, 0.5f);
            }
        }


        // Only obstacles within 4 units contribute avoidance.
        for (int i = 0, iMax = obstacles.Count; i < iMax; i++)
        {
            if (Vector2.Distance(obstacles[i].transform.position, owner.position) < 4)
            {
                steering += Steering.AvoidCollision(obstacles[i], owner.MoveDirection, owner.position, owner.Speed);
            }
        }

        // Boost is switched on while evading if boost time remains and switched off when not
        // evading; evading with no boost time left leaves BoostEnabled unchanged.
        if (hasEvade || hasSteer)
        {
            if(owner.BoostDuration > 0)
            {
                owner.BoostEnabled = true;
            }
        }
        else
        {
            owner.BoostEnabled = false;
        }


        if (targetCharacter == null)
        {
            owner.FinishAttack();
            // A Skulker with no enemies heads for the closest small tree. Once hiding, it returns
            // the reversed move direction immediately, skipping obstacle and border forces and the
            // 0.1 scaling.
            if (owner.AIType == AIType.Skulker && enemies.Count == 0 && smallTrees.Count > 0 && runAwayFromBorderTill < Time.time)
            {
                if (!owner.Hiding)
                {
                    steering += Steering.Seek(owner.MoveDirection, GetClosestObjectInList(smallTrees).transform.position, owner.position, owner.Speed);
                }
                else
                {
                    return -owner.MoveDirection;
                }
            }
            else if (runAwayFromBorderTill < Time.time)
            {
                steering += Steering.Wander(owner.MoveDirection, 1, 1, 40, ref displacement);
            }
        }
        else
        {
            float targetAngle = 100;

            float characterDis = Vector2.Distance(targetCharacter.position, owner.position);
            // When the offset reaches its end, a new end is drawn within the current target
            // distance, capped at missRangeRadius.
            missRange = Vector2.MoveTowards(missRange, missRangeEnd, 0.1f);
            if (missRange.Equals(missRangeEnd))
            {
                SetRandomMissRange(Vector2.Distance(targetCharacter.position, owner.position));
            }

            if (attackWeaponMode == WeaponMode.Range)
            {
                // Beyond 3 units the agent chases a point offset around the target and measures
                // its aim to that point.
                if (characterDis > 3)
                {
                    Vector3 seekPoint = targetCharacter.position + missRange;
                    steering += Steering.Seek(owner.MoveDirection, seekPoint, owner.position, owner.Speed);
                    targetAngle = Mathf.DeltaAngle(transform.rotation.eulerAngles.z, Utilities.Angle(owner.position, seekPoint));

                    Debug.DrawLine(owner.position, seekPoint, Color.yellow);
                }
                else
                {
                    // Within 3 units it backs off to a point behind itself by missMultiplier,
                    // shifted by the offset, while still aiming at the target itself.
                    runPos = (owner.position - owner.MoveDirection * missMultiplier + missRange);

                    steering += Steering.Seek(owner.MoveDirection, runPos, owner.position, owner.Speed);
                    targetAngle = Mathf.DeltaAngle(transform.rotation.eulerAngles.z, Utilities.Angle(owner.position, targetCharacter.position));

                    Debug.DrawLine(owner.position, runPos, Color.red);
                }
            }
            else
            {
                // Melee approach point is the target pulled back by half missMultiplier along the
                // agent's own heading, plus twice the offset (up to 6 units).
                Vector3 seekPoint = targetCharacter.position - owner.MoveDirection * missMultiplier / 2 + missRange * 2;

                steering += Steering.Seek(owner.MoveDirection, seekPoint, owner.position, owner.Speed);
                targetAngle = Mathf.DeltaAngle(transform.rotation.eulerAngles.z, Utilities.Angle(owner.position, seekPoint));
            }

            //  Select Weapon mode and attack
            if (Mathf.Abs(targetAngle) < 30)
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
            }
            else
            {
                owner.FinishAttack();
            }
        }

        if(runAwayFromBorderTill > Time.time)
        {
            steering += runAwayFromBorder;
        }

        // Returns a tenth of the summed forces, so a caller adding it to the current heading turns
        // gradually.
        steering *= 0.1f;

        return steering;
    }

    /// <summary>
    /// Re-selecting the current target (same Index) keeps its original weapon mode and miss offset;
    /// only a new target resets them.
    /// </summary>
    private void SetTargetEnemy(Character enemy, WeaponMode mode)
    {
        if (targetCharacter == null || enemy.Index != targetCharacter.Index)
        {
            targetCharacter = enemy;
            startTimeofFollowingEnemy = Time.time;
            attackWeaponMode = mode;

            SetRandomMissRange(Vector2.Distance(owner.position, targetCharacter.position));
        }
    }

    /// <summary>
    /// The new end lies within a disc of min(radius, 3), and the old end becomes the start. If both
    /// share a quadrant, one axis is flipped at random so the drift crosses over. Example: old
    /// (1,2) and new (0.5,1.5) may become (-0.5,1.5).
    /// </summary>
    private void SetRandomMissRange(float radius)
    {
        missRange = missRangeEnd;
        missRangeEnd = Random.insideUnitCircle * Mathf.Min(radius, missRangeRadius);

        if (Mathf.Sign(missRangeEnd.x) == Mathf.Sign(missRange.x) && Mathf.Sign(missRangeEnd.y) == Mathf.Sign(missRange.y))
        {
            if (Random.Range(0, 2) > 0)
            {
                missRangeEnd.x *= -1;
            }
            else
            {
                missRangeEnd.y *= -1;
            }
        }
    }

    /// <summary>
    /// With no current target any enemy qualifies. Otherwise the new one must take at most half the
    /// time. Example: current 4 s, so a 2 s enemy is accepted and a 2.5 s enemy is rejected.
    /// </summary>
    private bool CanEnemyBeNextTarget(Character lastCharacter, WeaponMode lastMode, Character newCharacter, WeaponMode newMode)
    {
        if (lastCharacter == null)
            return true;

        if (GetTimeForKill(owner, newCharacter, newMode) <= GetTimeForKill(owner, lastCharacter, lastMode) / 2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Perception-free steering: wander with a wider angle plus the border force, scaled to 0.14.
    /// </summary>
    public Vector2 Steer()
    {
        Vector2 steering = Vector2.zero;
        steering += Steering.Wander(owner.MoveDirection, 1, 1, 90, ref displacement);
        steering += Steering.RunAwayFromBorder(owner.MoveDirection, owner.position, owner.Speed);
        steering *= 0.14f;
        return steering;
    }

    /// <summary>
    /// Returns null for an empty list, so callers must check the count first, as the Skulker branch
    /// does.
    /// </summary>
    private Transform GetClosestObjectInList(List<Collider2D> list)
    {
        Transform closest = null;
        float closestDistance = float.MaxValue;
        float distance;


        for (int i = 0; i < list.Count; i++)
        {
            if ((distance = Vector3.Distance(owner.position, list[i].transform.position)) < closestDistance)
            {
                closest = list[i].transform;
                closestDistance = distance;
            }
        }
        return closest;
    }


    private IdleRangeWeapon GetClosestRangeWeapon()
    {
        IdleRangeWeapon closest = null;
        float closestDistance = float.MaxValue;
        float distance;


        for (int i = 0; i < rangeWeapons.Count; i++)
        {
            if ((distance = Vector3.Distance(owner.position, rangeWeapons[i].transform.position)) < closestDistance)
            {
                closest = rangeWeapons[i];
                closestDistance = distance;
            }
        }
        return closest;
    }

    /// <summary>
    /// Only weapons of the requested type that still hold ammo are considered.
    /// </summary>
    private IdleRangeWeapon GetClosestRangeWeapon(RangeWeaponType rangeType)
    {
        IdleRangeWeapon closest = null;
        float closestDistance = float.MaxValue;
        float distance;


        for (int i = 0; i < rangeWeapons.Count; i++)
        {
            if (rangeWeapons[i].Data.type == rangeType && rangeWeapons[i].Data.ammo > 0)
            {
                if ((distance = Vector3.Distance(owner.position, rangeWeapons[i].transform.position)) < closestDistance)
                {
                    closest = rangeWeapons[i];
                    closestDistance = distance;
                }
            }
        }
        return closest;
    }

    /// <summary>
    /// Returns 100 when unreachable. Melee counts 0 hits within criticDist. MiniGun, Flame and
    /// Laser deal full damage per hit, while other range types are counted at half. Example: health
    /// 60 and damage 20 give 3 hits, or 6 at half damage.
    /// </summary>
    private int GetMinimumHitCountForKill(Character attacker, Character target, WeaponMode mode)
    {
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
                RangeWeaponData data = attacker.rangeWeapon.Weapon.Data;
                if (distance < data.range)
                {
                    if (data.type == RangeWeaponType.MiniGun || data.type == RangeWeaponType.Flame || data.type == RangeWeaponType.Laser)
                    {
                        hitCount = target.Health / data.damage;
                    }
                    else
                    {
                        hitCount = target.Health / (data.damage / 2);
                    }
                }
            }
        }

        return Mathf.CeilToInt(hitCount);
    }
    /// <summary>
    /// Kill time is hits times cooldown, with 100 when unreachable. Melee against a melee-mode
    /// target always uses hits; against others it is 0 within criticDist. Range needs ammo, is 0
    /// within criticDist, and is hits times cooldown within range. Example: health 60, MiniGun
    /// damage 20, cooldown 0.5 gives 1.5.
    /// </summary>
    private float GetTimeForKill(Character attacker, Character target, WeaponMode mode)
    {
        float time = 100;
        float distance = Vector3.Distance(attacker.position, target.position);
        if (mode == WeaponMode.Melee)
        {
            if (target.Mode == WeaponMode.Melee)
            {
                time = Mathf.CeilToInt(target.Health / attacker.meleeWeapon.Data.damage) * attacker.meleeWeapon.Data.coolDown;
            }
            else if (distance < criticDist)
            {
                time = 0;
            }
        }
        else
        {
            if (attacker.rangeWeapon.Weapon != null)
            {
                RangeWeaponData data = attacker.rangeWeapon.Weapon.Data;
                if (data.ammo > 0)
                {
                    if (distance < criticDist)
                    {
                        time = 0;
                    }
                    else if (distance < data.range)
                    {
                        if (data.type == RangeWeaponType.MiniGun || data.type == RangeWeaponType.Flame || data.type == RangeWeaponType.Laser)
                        {
                            time = Mathf.CeilToInt(target.Health / data.damage) * data.coolDown;
                        }
                        else
                        {
                            time = Mathf.CeilToInt(target.Health / (data.damage / 2)) * data.coolDown;
                        }
                    }
                }
            }
        }
        return time;
    }

    /// <summary>
    /// Matches by Index against the latest scanned enemies list.
    /// </summary>
    private bool IsEnemyInPerception(Character character)
    {
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i].Index == character.Index)
            {
                return true;
            }
        }
        return false;
    }
}
