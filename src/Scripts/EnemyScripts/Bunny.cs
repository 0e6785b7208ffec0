/*
 * A bunny enemy that, each frame while alive, blends the direction from its perception component
 * into its own heading before running the base Character update. The AIType setter derives the
 * critical-health threshold that the AI compares health against. BunnyManager puts it on the field
 * through BunnyInit. Die hands it back to BunnyManager's pool before the base death logic runs,
 * while Kill runs only the base death.
 */
using System.Collections.Generic;

using UnityEngine;

public class Bunny : Character
{
    private AIType aiType;
    public BunnyPerception perception;
    private int criticHealth;
    private int indexInField;
    public SpriteRenderer TargetPoint;
    public AIType AIType
    {
        get
        {
            return aiType;
        }
        // Coward gets a threshold of a third of max health and every other type a fifth, so a max
        // of 100 gives 33 or 20 under integer division.
        private set
        {
            aiType = value;
            if (aiType == AIType.Coward)
            {
                criticHealth = Values.Instance.MaxCharacterHealth / 3;
            }
            else
            {
                criticHealth = Values.Instance.MaxCharacterHealth / 5;
            }
        }
    }
    public int CriticHealth
    {
        get
        {
            return criticHealth;
        }
    }
    public int IndexInField
    {
        get
        {
            return indexInField;
        }
        set
        {
            indexInField = value;
        }
    }

    /// <summary>
    /// Replaces the base Awake: it uses the sibling index as the character index and starts with an
    /// empty power-up list.
    /// </summary>
    protected override void Awake()
    {
        index = transform.GetSiblingIndex();
        powerUpList = new List<PowerUpType>();
    }

    protected void Start()
    {
        // Setting the type here is what computes criticHealth, so it stays 0 until Start runs.
        AIType = AIType.Coward;
    }
    protected override void Update()
    {
        if (IsAlive)
        {
            // Adding the perception vector and renormalising keeps the direction at unit length,
            // so the perception only tilts the heading rather than replacing it.
            MoveDirection = (MoveDirection + perception.GetDirection()).normalized;
            if (!isAutoAimActive)
            {
                rotationDirection = MoveDirection;
            }
        }
        base.Update();
    }

    public override void BunnyInit(Vector3 pos)
    {
        // Auto aim is cleared before the base init runs, and the target marker starts fully
        // transparent.
        AutoAimActive = false;
        base.BunnyInit(pos);
        CharacterAnimator.Play("BunnyIdle",-1 ,0);
        perception.ResetPerception();
        TargetPoint.color = new Color(1, 1, 1, 0);
    }

    protected override void TargetColorChange(Color c)
    {
        base.TargetColorChange(c);
        TargetPoint.color = c;
    }

    public override void GetHit(int amount, Character enemy = null)
    {
        // The alive state is captured before the hit so the golden egg drops only on the hit that
        // kills, not on later hits to a corpse.
        var prevIsAlive = IsAlive;
        base.GetHit(amount, enemy);
        Hiding = false;
        if (Health <= 0 && prevIsAlive != IsAlive)
        {
            MapGenerator.Instance.LocateAnObject("EasterEventGoldenEggs", rigidbody.position);
        }
    }

    protected override void Die()
    {
        // Returned to the pool first, then the base death logic runs.
        BunnyManager.Instance.ReturnItem(this);
        base.Die();
    }

    /// <summary>
    /// Skips the pool return, for callers that park the bunny themselves.
    /// </summary>
    public void Kill()
    {
        base.Die();
    }
}
