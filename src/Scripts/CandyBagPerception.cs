/*
 * Steers an AI character by turning what is around it into a small heading vector. On alternate
 * frames, GetDirection rescans nearby colliders into typed lists. It then picks or keeps an enemy
 * target with a weapon mode and adds up steering forces: evade, obstacle avoidance, border escape,
 * wander or seek. Targets are ranked by GetTimeForKill, and a Coward only fights while its health
 * or GetMinimumHitCountForKill allows. The target, weapon mode, wander displacement, miss offset
 * and border-escape window persist as fields between calls, so Awake must create the lists and
 * owner must be assigned before GetDirection runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class CandyBagPerception : MonoBehaviour
{
	private enum TargetType
	{
		None = 0,
		Walk,
		Enemy,
		Box,
		Weapon,
	}
	public CandyBag owner;
	List<IdleRangeWeapon> rangeWeapons;
	List<Collider2D> healthBoxes;
	List<Collider2D> ammoBoxes;
	List<Collider2D> powerUpBoxes;
	List<Collider2D> obstacles;
	List<Collider2D> smallTrees;
	List<Character> enemies;
	float perceptionRange;

	/// <summary>
	/// Reused buffer for the non-allocating overlap query, so one scan sees at most 20 colliders
	/// and ignores any beyond that.
	/// </summary>
	private Collider2D[] colliders = new Collider2D[20];
	/// <summary>
	/// Passed by ref to Steering.Wander so the wander state carries over from one frame to the
	/// next.
	/// </summary>
	Vector2 displacement;
	Character targetCharacter;
	WeaponMode attackWeaponMode;
	float startTimeofFollowingEnemy;
	float missRangeRadius = 3f;
	/// <summary>
	/// missRange is the offset currently added to the aim point; it slides toward missRangeEnd, and
	/// its length is capped by missRangeRadius.
	/// </summary>
	Vector2 missRange;
	Vector2 missRangeEnd;
	float missMultiplier;
	/// <summary>
	/// While Time.time is below this, the last non-zero border-escape vector is added again and
	/// wandering is held off.
	/// </summary>
	float runAwayFromBorderTill;
	Vector2 runAwayFromBorder;
	Vector2 runPos;
	/// <summary>
	/// Enemies nearer than 5 units count as close, and kill-time estimates drop to zero inside this
	/// distance.
	/// </summary>
	float criticDist = 5f;
	float runFromCharacterTill;


	private void Awake()
	{
		rangeWeapons = new List<IdleRangeWeapon>();
		healthBoxes = new List<Collider2D>();
		ammoBoxes = new List<Collider2D>();
		powerUpBoxes = new List<Collider2D>();
		obstacles = new List<Collider2D>();
		smallTrees = new List<Collider2D>();
		enemies = new List<Character>();
		// Random per instance in [3, 5]; it scales how far back along MoveDirection the aim or
		// retreat point sits.
		missMultiplier = Random.Range(missRangeRadius, missRangeRadius+2);
		perceptionRange = Values.Instance.InitialCameraSize;
	}

	/// <summary>
	/// Only the target is cleared; the object lists are refilled by the next scan.
	/// </summary>
	public void ResetPerception()
	{
	    targetCharacter = null;
	}

	public Collider2D GetItemOnWay(float angle)
	{
        // Sweeps a 3x1 box, starting one MoveDirection ahead of the owner, 2 units along the given
        // angle, against trees and boxes only, and returns the first collider hit.
        RaycastHit2D hit = Physics2D.BoxCast(owner.position + owner.MoveDirection, new Vector2(3f, 1f), 0, Utilities.DegtoVector2(angle), 2, (1 << GameLayers.Tree.Value) | (1 << GameLayers.Box.Value));
        Debug.DrawRay(owner.position + owner.MoveDirection, owner.MoveDirection * 3f);
        
        if (hit != null && hit.collider != null)
        {
            Collider2D collider = hit.collider;
            // A collider on the Character layer is returned only when it belongs to another
            // character, never to the owner itself.
            if (collider.gameObject.layer == GameLayers.Character.Value)
            {
                if (collider.transform.parent.GetComponent<Character>().Index != owner.Index)
                {
                    return collider;
                }
                else return null;
            }
            else return collider;
        }
        return null;
	}
    
	/// <summary>
	/// Rebuilds every perception list from a single overlap query of radius perceptionRange,
	/// sorting hits by layer and tag.
	/// </summary>
	void DetectAllObjectsAround()
	{
		rangeWeapons.Clear();
		healthBoxes.Clear ();
		ammoBoxes.Clear ();
		powerUpBoxes.Clear ();
		obstacles.Clear ();
		smallTrees.Clear();

	    Character enemy;
		// Enemies are gathered into a local list first, because the hiding check below still reads
		// the field filled by the previous scan.
		List<Character> enemies = new List<Character>();
		int counter = Physics2D.OverlapCircleNonAlloc(transform.position, perceptionRange, colliders, 1 << GameLayers.Tree.Value | 1 << GameLayers.Weapon.Value | 1 << GameLayers.Box.Value | 1 << GameLayers.HitBox.Value | 1 << GameLayers.Wall.Value);
		
		for (int i = 0; i < counter; i++)
		{
		    if (colliders[i].gameObject.layer == GameLayers.Tree.Value)
		    {
		        if (colliders[i].CompareTag("Tree"))
		        {
		            obstacles.Add(colliders[i]);
		        }
                else if(owner.AIType == AIType.Skulker && colliders[i].CompareTag("SmallTree"))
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
            }
            else if (colliders[i].gameObject.layer == GameLayers.HitBox.Value)
            {
                enemy = colliders[i].GetComponent<HitBox>().Owner;
                if (enemy.Index != owner.Index)
                {
                    // A hiding enemy is kept only if it was already perceived in the previous
                    // scan, so hiding shakes off characters that had not seen it.
                    if (!enemy.Hiding || (enemy.Hiding && IsEnemyInPerception(enemy)))
                    {
                        enemies.Add(enemy);
                    }
                }
            }
            else if(colliders[i].gameObject.layer == GameLayers.Wall.Value)
            {
                obstacles.Add(colliders[i]);
            }
		}


		// The field is replaced only after the loop ends, so a hiding enemy that drops out once is
		// not seen again until it stops hiding.
		this.enemies.Clear();
		this.enemies.AddRange(enemies);
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireSphere(transform.position, perceptionRange);
	}
    
	public Vector2 GetDirection()
	{
	    // Halves scanning cost by splitting characters across frames by parity, e.g. IndexInField
	    // 3 scans on odd frames and 4 on even ones.
	    if (owner.IndexInField % 2 == Time.frameCount % 2)
	    {
	        DetectAllObjectsAround();
	    }

	    // The target is dropped as soon as it is missing from the latest perception list.
	    if (targetCharacter != null && !IsEnemyInPerception(targetCharacter))
	    {
	        targetCharacter = null;
	    }

        Vector2 heading = Utilities.v2_zero;

	    bool foundTarget = false;
	    bool isEvadeEnable = false;
	    bool isWithinRange = false;

        for (int i = 0, count = enemies.Count; i < count; i++)
        {
            // The owner engages unless it is a Coward at or below CriticHealth whose current
            // target needs 3 or more hits to kill; such a Coward evades every perceived enemy
            // instead.
            if (owner.AIType != AIType.Coward || owner.Health > owner.CriticHealth 
                || (targetCharacter != null && GetMinimumHitCountForKill(owner, targetCharacter, attackWeaponMode) < 3))
            {
                if(Vector2.Distance(enemies[i].position, owner.position) < criticDist)
                {
                    bool found = false;
                    // A close enemy is taken as a ranged target whenever ammo remains, skipping
                    // the kill-time comparison; without ammo it must pass the melee comparison.
                    if (!isWithinRange && owner.rangeWeapon.Weapon != null && owner.rangeWeapon.Weapon.Data.ammo > 0)
                    {
                        SetTargetEnemy(enemies[i], WeaponMode.Range);
                        foundTarget = true;
                        found = true;
                    }
                    else if(CanEnemyBeNextTarget(targetCharacter, attackWeaponMode, enemies[i], WeaponMode.Melee))
                    {
                        SetTargetEnemy(enemies[i], WeaponMode.Melee);
                        foundTarget = true;
                        found = true;
                    }
				
                    // Only one evade force is added from close enemies, and only when no target
                    // was chosen and the owner is not hiding.
                    if (!found && !isEvadeEnable && !foundTarget && !owner.Hiding)
                    {
                        heading += Steering.Evade(owner.MoveDirection, owner.position, owner.Speed, enemies[i].position, enemies[i].MoveDirection, enemies[i].Speed);
                        isEvadeEnable = true;
                    }
                }
                else if(!isWithinRange && owner.rangeWeapon.Weapon != null && owner.rangeWeapon.Weapon.Data.ammo > 0)
                {
                    // A distant enemy replaces the current target only if CanEnemyBeNextTarget
                    // finds it at least twice as fast to kill.
                    if(CanEnemyBeNextTarget(targetCharacter, attackWeaponMode, enemies[i], WeaponMode.Range))
                    {
                        SetTargetEnemy(enemies[i], WeaponMode.Range);
                        foundTarget = true;
                    }
                }
                else if (!isEvadeEnable && !foundTarget && !owner.Hiding)
                {
                    heading += Steering.Evade(owner.MoveDirection, owner.position, owner.Speed, enemies[i].position, enemies[i].MoveDirection, enemies[i].Speed);
                    isEvadeEnable = true;
                }
            }
            else
            {
                heading += Steering.Evade(owner.MoveDirection, owner.position, owner.Speed, enemies[i].position, enemies[i].MoveDirection, enemies[i].Speed);
                isEvadeEnable = true;
            }
        }
        

		// The border is sampled again only after the previous escape window ends; a non-zero
		// result locks it in for 0.25 to 0.5 seconds.
		if (runAwayFromBorderTill < Time.time)
		{
			if((runAwayFromBorder = Steering.RunAwayFromBorder(owner.MoveDirection, owner.position, owner.Speed)) != Utilities.v2_zero)
			{
				runAwayFromBorderTill =  Time.time + Random.Range(0.25f, 0.5f);
			}
		}


		for (int i = 0, count = obstacles.Count; i < count; i++)
		{
		    // Only obstacles whose centres are within 4 units add an avoidance force.
		    if (Vector2.Distance(obstacles[i].transform.position, owner.position) < 4)
		    {
		        heading += Steering.AvoidCollision(
		            obstacles[i],
		            owner.MoveDirection,
		            owner.position,
		            owner.Speed);
		    }
		}


		// Boost is switched on while evading or in range if boost time remains, and switched off
		// otherwise.
		if(isWithinRange || isEvadeEnable)
		{
		   if(owner.BoostDuration > 0)
		   {
		       owner.BoostEnabled = true;
		   }
		}
		else owner.BoostEnabled = false;

		if(targetCharacter == null)
		{
			owner.FinishAttack();
			// A Skulker with no enemies around and no border escape active heads for the nearest
			// small tree.
			if(owner.AIType == AIType.Skulker && enemies.Count == 0 && smallTrees.Count > 0 && runAwayFromBorderTill < Time.time)
			{
			    // Once hiding, it returns the reverse of its move direction without the 0.1 scale,
			    // skipping obstacle and border forces.
			    if (!owner.Hiding)
			    {
			        heading += Steering.Seek(owner.MoveDirection, GetClosestObjectInList(smallTrees).transform.position, owner.position, owner.Speed);
			    }else return - owner.MoveDirection;
			}
			else if(runAwayFromBorderTill < Time.time)
			{
				// Wander only runs when no border escape is active, so the two never mix.
				heading += Steering.Wander(owner.MoveDirection, 1.0f, 1.0f, 40f, ref displacement);
			}
		}
		else
		{
			float angle = 100f;
			Vector3 predictedPosition;
			float distanceToTarget = Vector2.Distance(targetCharacter.position, owner.position);
			// The offset moves 0.1 units per call; because both ends lie within 3 units of the
			// origin, a full crossing takes at most 60 calls, and then a new end is picked.
			missRange = Vector2.MoveTowards(missRange, missRangeEnd, 0.1f);
			if(missRange.Equals(missRangeEnd))
			{
				SetRandomMissRange(Vector2.Distance(targetCharacter.position, owner.position));
			}

			if(attackWeaponMode == WeaponMode.Range)
			{
				// Farther than 3 units, the owner chases the target plus the offset and measures
				// its facing error toward that point.
				if(distanceToTarget > 3f)
				{
					predictedPosition = targetCharacter.position + missRange;
					heading += Steering.Seek(owner.MoveDirection, predictedPosition, owner.position, owner.Speed);
				
					Vector3 thisRotationEulerAngle = transform.rotation.eulerAngles;
					angle = Mathf.DeltaAngle(thisRotationEulerAngle.z, Utilities.Angle(owner.position, predictedPosition));
					Debug.DrawLine(owner.position, predictedPosition, Color.yellow);
				}
				else
				{
					// Within 3 units, it backs off along its own move direction, e.g. 4 units back
					// when missMultiplier is 4, but still measures facing toward the target.
					runPos = owner.position - owner.MoveDirection * missMultiplier + missRange;
					heading += Steering.Seek(owner.MoveDirection, runPos, owner.position, owner.Speed);
					Vector3 thisRotationEulerAngle = transform.rotation.eulerAngles;
					angle = Mathf.DeltaAngle(thisRotationEulerAngle.z, Utilities.Angle(owner.position, targetCharacter.position));
					Debug.DrawLine(owner.position, runPos, Color.red);
				}
			}
			else
			{
				// In melee it seeks a point in front of the target with half the back-off and
				// double the miss offset, so it circles in close.
				predictedPosition = targetCharacter.position - owner.MoveDirection * missMultiplier/2 + missRange*2;
				heading += Steering.Seek(owner.MoveDirection, predictedPosition, owner.position, owner.Speed);
				angle = Mathf.DeltaAngle(transform.rotation.eulerAngles.z, Utilities.Angle(owner.position, predictedPosition));
			}
			
			// The matching weapon is equipped only when facing within 30 degrees of the aim point;
			// otherwise any attack in progress is stopped.
			if(Mathf.Abs(angle) < 30f)
			{
			    if(owner.Mode != attackWeaponMode) 
			    {
			        if(attackWeaponMode == WeaponMode.Melee)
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
			heading += runAwayFromBorder;
		}

	    // The summed forces are scaled to a tenth so the heading nudges the current direction
	    // rather than replacing it.
	    heading *= 0.1f;
	    return heading;
	}

	private void SetTargetEnemy(Character enemy, WeaponMode mode)
	{
		// Re-targeting the same enemy leaves the mode, follow time and miss offset unchanged.
		if(targetCharacter == null || enemy.Index != targetCharacter.Index)
		{
			targetCharacter = enemy;
			startTimeofFollowingEnemy = Time.time;
			attackWeaponMode = mode;
			SetRandomMissRange(Vector2.Distance(owner.position, targetCharacter.position));
		}
	}

	/// <summary>
	/// The old end becomes the new start, and the new end lies within min(radius, 3), e.g. within 2
	/// units for a target 2 units away.
	/// </summary>
	private void SetRandomMissRange(float radius)
	{
		missRange = missRangeEnd; 
		missRangeEnd = Random.insideUnitCircle * Mathf.Min(radius, missRangeRadius);
		// If the new end is in the same quadrant as the old one, one random axis is flipped so the
		// offset sweeps across the target.
		if(Mathf.Sign(missRangeEnd.x) == Mathf.Sign(missRange.x) && Mathf.Sign(missRangeEnd.y) == Mathf.Sign(missRange.y))
		{
			if(Random.Range(0, 2) > 0)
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
	/// Returns true with no current target; otherwise it needs the new kill time to be at most half
	/// the old, e.g. 2 s against 4 s passes but 2.5 s does not.
	/// </summary>
	private bool CanEnemyBeNextTarget(Character lastCharacter, WeaponMode lastMode, Character newCharacter, WeaponMode newMode)
	{
		if(lastCharacter == null)
		{
			return true;
		}
		if(GetTimeForKill(owner, newCharacter, newMode) <= GetTimeForKill(owner, lastCharacter, lastMode) / 2)
		{
			return true;
		}
		return false;
	}


	/// <summary>
	/// A simpler heading with only wander and border escape, scaled by 0.14.
	/// </summary>
	public Vector2 Steer()
	{
	    Vector2 heading = Vector2.zero;
	    heading += Steering.Wander(owner.MoveDirection, 1.0f, 1.0f, 90f, ref displacement);
			heading += Steering.RunAwayFromBorder(owner.MoveDirection, owner.position, owner.Speed);
	    heading *= 0.14f;
	    return heading;
	}

	/// <summary>
	/// Returns null for an empty list; ties keep the earlier entry.
	/// </summary>
	Transform GetClosestObjectInList(List<Collider2D> list)
    {
        Transform closest = null; 
        float distance = float.MaxValue;
        float _distance;
        for (int i = 0; i < list.Count; i++)
        {
            if ((_distance = Vector3.Distance(owner.position, list[i].transform.position)) < distance)
            {
                closest = list[i].transform;
                distance = _distance;
            }
        }
        return closest;
    }

	IdleRangeWeapon GetClosestRangeWeapon()
	{
		IdleRangeWeapon closest = null; 
		float distance = float.MaxValue;
		float _distance;
		for (int i = 0; i < rangeWeapons.Count; i++)
		{
		    if ((_distance = Vector3.Distance(owner.position, rangeWeapons[i].transform.position)) < distance)
		    {
		        closest = rangeWeapons[i];
		        distance = _distance;
		    }
		}
		return closest;
	}

	/// <summary>
	/// Only weapons of the given type that still hold ammo are considered.
	/// </summary>
	IdleRangeWeapon GetClosestRangeWeapon(RangeWeaponType rangeType)
	{
		IdleRangeWeapon closest = null; 
		float distance = float.MaxValue;
		float _distance;
		for (int i = 0; i < rangeWeapons.Count; i++)
		{
		    if (rangeWeapons[i].Data.type == rangeType && rangeWeapons[i].Data.ammo > 0)
		    {
		    	if ((_distance = Vector3.Distance(owner.position, rangeWeapons[i].transform.position)) < distance)
			    {
			        closest = rangeWeapons[i];
			        distance = _distance;
			    }
			}
		}
		return closest;
	}

	/// <summary>
	/// Melee gives 0 hits inside criticDist. In range, Health 100 and damage 20 give 5 hits for
	/// MiniGun, Flame or Laser and 10 for other types, which count half damage. In every other case
	/// the result stays at 100.
	/// </summary>
	private int GetMinimumHitCountForKill(Character attacker, Character target, WeaponMode mode)
	{
		float value = 100;
		float distance = Vector2.Distance(attacker.position, target.position);
		if(mode == WeaponMode.Melee)
		{
			if(distance < criticDist)
			{
				value = 0;
			}
		}
		else if(attacker.rangeWeapon.Weapon != null)
		{
			RangeWeaponData weapon = attacker.rangeWeapon.Weapon.Data;
			if(distance < weapon.range)
			{
				if((weapon.type == RangeWeaponType.MiniGun || weapon.type == RangeWeaponType.Flame || weapon.type == RangeWeaponType.Laser))
				{
					value = target.Health/weapon.damage;
				}
				else
				{
					value = target.Health/(weapon.damage/2);	
				}
			}
		}

		return Mathf.CeilToInt(value);
	}

	/// <summary>
	/// Kill time is hits times cooldown, e.g. Health 100, damage 20, cooldown 0.5 gives 2.5 s.
	/// Being inside criticDist gives 0, and 100 remains when no case applies, ranking that option
	/// slowest.
	/// </summary>
	private float GetTimeForKill(Character attacker, Character target, WeaponMode mode)
	{
		float value = 100;
		float distance = Vector3.Distance(attacker.position, target.position);
		if(mode == WeaponMode.Melee)
		{
			if(target.Mode == WeaponMode.Melee)
			{
				value = Mathf.CeilToInt(target.Health / attacker.meleeWeapon.Data.damage) * attacker.meleeWeapon.Data.coolDown;
			}
			else if(distance < criticDist)
			{
				value = 0;
			}
		}
		else if(attacker.rangeWeapon.Weapon != null)
		{
			RangeWeaponData weapon = attacker.rangeWeapon.Weapon.Data;
			if(weapon.ammo > 0)
			{
				if(distance < criticDist)
				{
					value = 0;
				}
				else if(distance < weapon.range)
				{
					if((weapon.type == RangeWeaponType.MiniGun || weapon.type == RangeWeaponType.Flame || weapon.type == RangeWeaponType.Laser))
					{
						value = Mathf.CeilToInt(target.Health/weapon.damage) * weapon.coolDown;
					}
					else
					{
						value = Mathf.CeilToInt(target.Health/(weapon.damage/2)) * weapon.coolDown;
					}
				}
			}
		}

		return value;
	}

	/// <summary>
	/// Membership is checked by Index against the field list from the last completed scan.
	/// </summary>
	private bool IsEnemyInPerception(Character character)
	{
		for (int i = 0; i < enemies.Count; i++)
		{
			if(enemies[i].Index == character.Index)
			{
				return true;
			}
		}
		return false;
	}
}
