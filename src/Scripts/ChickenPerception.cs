/*
 * GetDirection rescans for obstacles and nearby characters on every second frame, chosen by the
 * owner's IndexInField, then sums Steering forces from them and returns the sum scaled by a tenth.
 * The lists, the wander displacement and the border escape persist between calls and
 * ResetPerception clears them. owner must be set before GetDirection runs.
 */
using System.Collections.Generic;
using UnityEngine;

// A chicken has no weapon and never attacks: it wanders around, runs from the characters that come close (boosting
// while it can), keeps inside the closing border and goes round trees and walls.
public class ChickenPerception : MonoBehaviour
{
	public Chicken owner;

	/// <summary>
	/// Shared buffer for OverlapCircleNonAlloc; with more than 20 colliders in range, only the
	/// first 20 found are seen.
	/// </summary>
	private Collider2D[] colliders = new Collider2D[20];
	private List<Collider2D> obstacles;
	private List<Character> enemies;

	private float perceptionRange;
	// Characters closer than this make the chicken run.
	private float fleeDistance = 8f;

	private Vector2 displacement;

	private float runAwayFromBorderTill;
	private Vector2 runAwayFromBorder;

	private void Awake()
	{
		obstacles = new List<Collider2D>();
		enemies = new List<Character>();

		// The scan radius equals the initial camera size, read once.
		perceptionRange = Values.Instance.InitialCameraSize;
	}

	public void ResetPerception()
	{
		obstacles.Clear();
		enemies.Clear();
		displacement = Utilities.v2_zero;
		// Zero lets the border be checked on the next call, and a zero displacement makes Wander
		// pick a new random point.
		runAwayFromBorderTill = 0f;
	}

	private void DetectAllObjectsAround()
	{
		obstacles.Clear();
		enemies.Clear();

		Character character;
		// Layers 12, 11 and 13 give the mask 4096 + 2048 + 8192 = 14336.
		int count = Physics2D.OverlapCircleNonAlloc(transform.position, perceptionRange, colliders, 1 << GameLayers.Tree.Value | 1 << GameLayers.HitBox.Value | 1 << GameLayers.Wall.Value);

		for (int i = 0; i < count; i++)
		{
			if (colliders[i].gameObject.layer == GameLayers.Tree.Value)
			{
				// Only tree-layer colliders tagged Tree count as obstacles.
				if (colliders[i].CompareTag("Tree"))
				{
					obstacles.Add(colliders[i]);
				}
			}
			else if (colliders[i].gameObject.layer == GameLayers.HitBox.Value)
			{
				character = colliders[i].GetComponent<HitBox>().Owner;
				// Skips the chicken itself, other chickens and hiding characters, so they never
				// make it run.
				if (character.Index != owner.Index && !character.isChicken && !character.Hiding)
				{
					enemies.Add(character);
				}
			}
			else if (colliders[i].gameObject.layer == GameLayers.Wall.Value)
			{
				obstacles.Add(colliders[i]);
			}
		}
	}

	public Vector2 GetDirection()
	{
		// Example: IndexInField 3 rescans on odd frames and 4 on even ones, spreading the cost; on
		// the other frames the last lists are reused.
		if (owner.IndexInField % 2 == Time.frameCount % 2)
		{
			DetectAllObjectsAround();
		}

		Vector2 steering = Utilities.v2_zero;
		bool isRunning = false;

		for (int i = 0, iMax = enemies.Count; i < iMax; i++)
		{
			// Only characters within 8 units make it flee, though the scan reaches the whole
			// camera size.
			if (Vector2.Distance(enemies[i].position, owner.position) < fleeDistance)
			{
				steering += Steering.Evade(owner.MoveDirection, owner.position, owner.Speed, enemies[i].position, enemies[i].MoveDirection, enemies[i].Speed);
				isRunning = true;
			}
		}

		// Once the last escape has run out, the border is checked again; a new escape keeps its
		// force for 0.25 to 0.5 seconds.
		if (runAwayFromBorderTill < Time.time)
		{
			if ((runAwayFromBorder = Steering.RunAwayFromBorder(owner.MoveDirection, owner.position, owner.Speed)) != Utilities.v2_zero)
			{
				runAwayFromBorderTill = Time.time + Random.Range(0.25f, 0.5f);
			}
		}

		for (int i = 0, iMax = obstacles.Count; i < iMax; i++)
		{
			// Measured to the obstacle's transform position; AvoidCollision then weighs the push
			// by the distance to its nearest point.
			if (Vector2.Distance(obstacles[i].transform.position, owner.position) < 4)
			{
				steering += Steering.AvoidCollision(obstacles[i], owner.MoveDirection, owner.position, owner.Speed);
			}
		}

		// Boosts only while fleeing and while boost time is left.
		if (isRunning && owner.BoostDuration > 0)
		{
			owner.BoostEnabled = true;
		}
		else
		{
			owner.BoostEnabled = false;
		}

		// A border escape adds to any flee forces; the chicken wanders only when neither an escape
		// nor fleeing applies.
		if (runAwayFromBorderTill > Time.time)
		{
			steering += runAwayFromBorder;
		}
		else if (!isRunning)
		{
			steering += Steering.Wander(owner.MoveDirection, 1, 1, 40, ref displacement);
		}

		// Example: one Evade force of length 10 adds 1 to the direction.
		steering *= 0.1f;

		return steering;
	}
}
