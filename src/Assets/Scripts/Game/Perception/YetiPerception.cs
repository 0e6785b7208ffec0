/*
 * Supplies steering for a tamed yeti. GetDirection periodically scans a circle as wide as the
 * initial camera size and sorts what it finds into obstacles, pickups, weapons and visible
 * characters. It then returns a small vector that seeks the master's nearest pet slot and pushes
 * away from close obstacles. YetiCharacter adds that vector to its heading on each frame it moves.
 * The remaining methods keep target bookkeeping and estimate the hits or seconds an attacker needs
 * to kill a character.
 */
using System.Collections.Generic;
using UnityEngine;

public class YetiPerception : MonoBehaviour
{
    public YetiCharacter owner;
    private List<IdleRangeWeapon> rangeWeapons;
    private List<Collider2D> healthBoxes;
    private List<Collider2D> ammoBoxes;
    private List<Collider2D> powerUpBoxes;

    private List<Collider2D> obstacles;
    private List<Collider2D> smallTrees;
    /// <summary>
    /// Fixed buffer for the overlap scan: at most 20 colliders are seen per scan, and no array is
    /// allocated each time.
    /// </summary>
    private Collider2D[] colliders = new Collider2D[20];

    private List<Character> enemies;

    private float perceptionRange;




    private Vector2 displacement;

    private Character targetCharacter;

    private WeaponMode attackWeaponMode;
    private float startTimeofFollowingEnemy;

    private Vector2 missRange;
    private Vector2 missRangeEnd;
    private float missMultiplier;
    private float missRangeRadius = 3;

    /// <summary>
    /// Within this distance the kill estimates return zero hits or zero seconds.
    /// </summary>
    private float criticDist = 5;

    private float runAwayFromBorderTill = 0f;
    private Vector2 runAwayFromBorder = Vector2.zero;


    private Vector2 runPos;

    private float runFromCharacterTill;



    #region TargetType

    enum TargetType
    {
        None,
        Walk,
        Enemy,
        Box,
        Weapon
    }

    #endregion TargetType

    #region Unity

    private void Awake()
    {
        rangeWeapons = new List<IdleRangeWeapon>();
        healthBoxes = new List<Collider2D>();
        ammoBoxes = new List<Collider2D>();
        powerUpBoxes = new List<Collider2D>();
        obstacles = new List<Collider2D>();
        smallTrees = new List<Collider2D>();
        enemies = new List<Character>();
        // Float overload: a value from 3 up to 5.
        missMultiplier = Random.Range(missRangeRadius, missRangeRadius + 2);
        perceptionRange = Values.Instance.InitialCameraSize;
    }

    #endregion Unity

    public void ResetPerception()
    {
        targetCharacter = null;
    }

    public Collider2D GetItemOnWay(float angle)
    {
     
        // Casts a 3 by 1 box for 2 units along the given angle in degrees, starting from the
        // position offset by MoveDirection. It hits only the Tree and Box layers.
        var raycast = Physics2D.BoxCast(owner.position + owner.MoveDirection, new Vector2(3, 1), 0, Utilities.DegtoVector2(angle), 2, 1 << GameLayers.Tree.Value | 1 << GameLayers.Box.Value);
        Debug.DrawRay(owner.position + owner.MoveDirection, owner.MoveDirection * 3);
        if (raycast != false && raycast.collider != null)
        {
            var hit = raycast.collider;
            if (hit.gameObject.layer == GameLayers.Character.Value)
            {
                var character = hit.transform.parent.GetComponent<Character>();
                if (character.Index != owner.Index)
                    return hit;
                return null;
            }
            else
                return hit;
        }
        return null;
    }

    void DetectAllObjectsAround()
    {
        // Every category list is rebuilt from scratch on each scan.
        rangeWeapons.Clear();
        healthBoxes.Clear();
        ammoBoxes.Clear();
        powerUpBoxes.Clear();
        obstacles.Clear();
        smallTrees.Clear();

        Character enemyCharacter;
        List<Character> enemyChars = new List<Character>();
        // The mask covers trees, weapons, boxes, character hit boxes and walls; the returned count
        // limits the loop to the filled part of the buffer.
        var targetLength = Physics2D.OverlapCircleNonAlloc(transform.position, perceptionRange, colliders, 1 << GameLayers.Tree.Value | 1 << GameLayers.Weapon.Value | 1 << GameLayers.Box.Value | 1 << GameLayers.HitBox.Value | 1 << GameLayers.Wall.Value);

        for (int i = 0; i < targetLength; i++)
        {
            if (colliders[i].gameObject.layer == GameLayers.Tree.Value)//Tree
            {
                if (colliders[i].CompareTag("Tree"))
                {
                    obstacles.Add(colliders[i]);
                }
                else if (owner.AIType == AIType.Skulker && colliders[i].CompareTag("SmallTree"))
                {
                    smallTrees.Add(colliders[i]);
                }
            }
            else if (colliders[i].gameObject.layer == GameLayers.Weapon.Value)//Weapon
            {
                if (colliders[i].CompareTag("IdleRangeWeapon"))
                {
                    rangeWeapons.Add(colliders[i].GetComponent<IdleRangeWeapon>());
                }
            }
            else if (colliders[i].gameObject.layer == GameLayers.Box.Value)//Box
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
            else if (colliders[i].gameObject.layer == GameLayers.HitBox.Value)//Character
            {
                // Characters are found through their HitBox and resolved to its Owner; the yeti's
                // own hit box is skipped by Index.
                enemyCharacter = colliders[i].GetComponent<HitBox>().Owner;
                if (enemyCharacter.Index != owner.Index)
                {
                    // A hiding character is kept only if it was in the previous scan's enemies.
                    // One already seen stays perceived after hiding, while a newly met hiding one
                    // is ignored.
                    if (!enemyCharacter.Hiding || (enemyCharacter.Hiding && IsEnemyInPerception(enemyCharacter)))
                    {
                        enemyChars.Add(enemyCharacter);
                    }
                }
            }
            else if (colliders[i].gameObject.layer == GameLayers.Wall.Value)//Wall
            {
                obstacles.Add(colliders[i]);
            }
        }
        // enemies is replaced only after the loop, so the hiding check above reads the previous
        // scan.
        enemies.Clear();
        enemies.AddRange(enemyChars);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, perceptionRange);
    }

    public Vector2 GetDirection()
    {
        // Staggers scans: yetis with an even IndexInField scan on even frames and odd ones on odd
        // frames. Each yeti rescans every other frame and reuses its last lists in between.
        if (owner.IndexInField % 2 == Time.frameCount % 2)
        {
            DetectAllObjectsAround();
        }

        // Drops the target once it is missing from the latest scan.
        if (targetCharacter != null && !IsEnemyInPerception(targetCharacter))
            targetCharacter = null;

        Vector2 direction = Utilities.v2_zero;

        // Needs a non-null PetMaster; YetiCharacter calls this only while a living master is set.
        direction += Steering.Seek(owner.MoveDirection, owner.PetMaster.GetNearestPetLocation(owner.position), owner.position, owner.Speed);

        for (int i = 0, leng = enemies.Count; i < leng; i++)
        {
            if (owner.AIType == AIType.Coward)
            {
            }
        }

        for (int i = 0, leng = obstacles.Count; i < leng; i++)
        {
            // Only obstacles closer than 4 units add avoidance, although the scan reaches much
            // farther.
            if (Vector2.Distance(obstacles[i].transform.position, owner.position) < 4)
                direction += Steering.AvoidCollision(obstacles[i], owner.MoveDirection, owner.position, owner.Speed);
        }

        // Scaling by 0.1 keeps this a nudge once YetiCharacter adds it to the heading and
        // normalizes.
        direction = direction * 0.1f;

        return direction;
    }



    public void SetTargetEnemy(Character enemy, WeaponMode mode)
    {
        // Re-targeting the same character keeps its original start time and miss offsets.
        if (targetCharacter == null || enemy.Index != targetCharacter.Index)
        {
            targetCharacter = enemy;
            startTimeofFollowingEnemy = Time.time;
            attackWeaponMode = mode;
            // The miss radius uses the current distance, so a target closer than 3 units gets a
            // tighter offset.
            SetRandomMissRange(Vector2.Distance(owner.position, targetCharacter.position));
        }
    }

   void SetRandomMissRange(float radius)
    {
        // The old end offset becomes the start, giving a pair of offsets to move between.
        missRange = missRangeEnd;
        missRangeEnd = UnityEngine.Random.insideUnitCircle * Mathf.Min(radius, missRangeRadius);
        // If the new offset falls in the same quadrant as the last, one axis is flipped at random
        // so consecutive misses land on different sides. Random.Range(0, 2) returns 0 or 1.
        if (Mathf.Sign(missRangeEnd.x) == Mathf.Sign(missRange.x) && Mathf.Sign(missRangeEnd.y) == Mathf.Sign(missRange.y))
        {
            if (UnityEngine.Random.Range(0, 2) > 0)
            {
                missRangeEnd.x = missRangeEnd.x * -1;
            }

            else
            {
                missRangeEnd.y = missRangeEnd.y * -1;
            }
        }
    }

    /// <summary>
    /// True with no current target, or when the new one can be killed in at most half the time. For
    /// example, 3 seconds against a current 6 is accepted, but 3.5 is rejected.
    /// </summary>
    private bool CanEnemyBeNextTarget(Character lastCharacter, WeaponMode lastMode, Character newCharacter, WeaponMode newMode)
    {
        if (lastCharacter == null)
            return true;
        else if (GetTimeForKill(owner, newCharacter, newMode) <= GetTimeForKill(owner, lastCharacter, lastMode) / 2)
            return true;
        else
            return false;
    }


    #region Random

    public Vector2 Steer()
    {
        // Combines a random wander with a push away from the map border, scaled by 0.14 into a
        // small heading change.
        Vector2 direction = Vector2.zero;
        direction += Steering.Wander(owner.MoveDirection, 1, 1, 90, ref displacement);
        direction += Steering.RunAwayFromBorder(owner.MoveDirection, owner.position, owner.Speed);
        direction *= 0.14f;

        return direction;
    }

    #endregion Random

    #region Calculation

    private Transform GetClosestObjectInList(List<Collider2D> list)
    {
        Transform target = null;
        // Starting at infinity makes the first entry win; an empty list gives null, and ties keep
        // the earlier entry.
        float mindist = Mathf.Infinity;

        for (int i = 0; i < list.Count; i++)
        {
            float dist;
            if ((dist = Vector3.Distance(owner.position, list[i].transform.position)) < mindist)
            {
                target = list[i].transform;
                mindist = dist;
            }
        }
        return target;
    }

    private IdleRangeWeapon GetClosestRangeWeapon()
    {
        IdleRangeWeapon target = null;
        float mindist = Mathf.Infinity;

        for (int i = 0; i < rangeWeapons.Count; i++)
        {
            float dist;
            if ((dist = Vector3.Distance(owner.position, rangeWeapons[i].transform.position)) < mindist)
            {
                target = rangeWeapons[i];
                mindist = dist;
            }
        }
        return target;
    }

    private IdleRangeWeapon GetClosestRangeWeapon(RangeWeaponType rangeType)
    {
        IdleRangeWeapon target = null;
        float mindist = Mathf.Infinity;

        for (int i = 0; i < rangeWeapons.Count; i++)
        {
            // Only weapons of the requested type with ammo left are considered.
            if (rangeWeapons[i].Data.type == rangeType && rangeWeapons[i].Data.ammo > 0)
            {
                float dist;
                if ((dist = Vector3.Distance(owner.position, rangeWeapons[i].transform.position)) < mindist)
                {
                    target = rangeWeapons[i];
                    mindist = dist;
                }
            }
        }
        return target;
    }

    private int GetMinimumHitCountForKill(Character attacker, Character target, WeaponMode mode)
    {
        // 100 is returned when the target is out of reach for the chosen mode.
        float hit = 100;

        float dist = Vector2.Distance(attacker.position, target.position);
        //target is in meleeWeapon (crit) range
        if (mode == WeaponMode.Melee)
        {
            if (dist < criticDist)
            {
                hit = 0;
            }
        }
        //target is in rangeWeapon range
        else if (attacker.rangeWeapon.Weapon != null)
        {
            var rangeWeapon = attacker.rangeWeapon.Weapon.Data;
            if (dist < rangeWeapon.range)
            {
                // MiniGun, Flame and Laser count full damage per hit, and other ranged types count
                // half. With Health 100 and damage 20, the first group needs 5 hits and the rest
                // need 10.
                if (rangeWeapon.type == RangeWeaponType.MiniGun || rangeWeapon.type == RangeWeaponType.Flame || rangeWeapon.type == RangeWeaponType.Laser)
                {
                    hit = target.Health / rangeWeapon.damage;
                }
                else
                {
                    hit = target.Health / (rangeWeapon.damage / 2);
                }
            }
        }

        return Mathf.CeilToInt(hit);
    }

    //Time for killing if you are attacker
    float GetTimeForKill(Character attacker, Character target, WeaponMode mode)
    {
        // 100 seconds stands for a kill the current mode, range or ammo cannot achieve.
        float sec = 100;
        float dist = Vector3.Distance(attacker.position, target.position);

        //If attacker attacks with melee weapon
        if (mode == WeaponMode.Melee)
        {
            // Against a melee target the time is hits times melee cooldown; against any other
            // target melee counts only within critical distance, as zero.
            if (target.Mode == WeaponMode.Melee)
                sec = Mathf.CeilToInt(target.Health / attacker.meleeWeapon.Data.damage) * attacker.meleeWeapon.Data.coolDown;
            else if (dist < criticDist)
                sec = 0;
        }
        //If attacker attacks with range weapon
        else if (attacker.rangeWeapon.Weapon != null)
        {
            var rangeWeapon = attacker.rangeWeapon.Weapon.Data;
            if (rangeWeapon.ammo > 0)
            {
                if (dist < criticDist)
                    sec = 0;
                else if (dist < rangeWeapon.range)
                {
                    //when calculating hits
                    if (rangeWeapon.type == RangeWeaponType.MiniGun || rangeWeapon.type == RangeWeaponType.Flame || rangeWeapon.type == RangeWeaponType.Laser)
                    {
                        // Hits times cooldown: Health 100, damage 20 and cooldown 0.5 give 5 * 0.5
                        // = 2.5 seconds.
                        sec = Mathf.CeilToInt(target.Health / rangeWeapon.damage) * rangeWeapon.coolDown;
                    }
                    else
                    {
                        sec = Mathf.CeilToInt(target.Health / (rangeWeapon.damage / 2)) * rangeWeapon.coolDown;
                    }
                }
            }
        }
        return sec;
    }

    private bool IsEnemyInPerception(Character character)
    {
        // Matches by Index against the last scan, not by reference.
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i].Index == character.Index)
                return true;
        }
        return false;
    }
    #endregion Calculation
}
