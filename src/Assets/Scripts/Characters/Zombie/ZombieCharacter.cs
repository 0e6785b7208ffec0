/*
 * Character driven by zombie AI. Each frame ZombieCharacter.Update adds ZombiePerception's
 * steering to the heading before the base Character update runs. The AI type fixes a health
 * threshold. A player kill of a zombie updates the kill count, stars and achievements. On death
 * the character goes back to ZombieManager's pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZombieCharacter : Character
{
    private AIType aiType;
    public ZombiePerception perception;
    private int criticHealth;
    private int indexInField;
    public SpriteRenderer TargetPoint;

    public ZombieCharacter()
    {
    }

    public AIType AIType
    {
        get
        {
            return this.aiType;
        }
        // The threshold is integer division of the maximum health. With a maximum of 100, Coward
        // gives 33 and any other type gives 20.
        private set
        {
            this.aiType = value;
            if (this.aiType == AIType.Coward)
            {
                this.criticHealth = Values.Instance.MaxCharacterHealth / 3;
            }
            else
            {
                this.criticHealth = Values.Instance.MaxCharacterHealth / 5;
            }
        }
    }

    public int CriticHealth
    {
        get
        {
            return this.criticHealth;
        }
    }

    public int IndexInField
    {
        get
        {
            return this.indexInField;
        }
        set
        {
            this.indexInField = value;
        }
    }

    protected override void Awake()
    {
        // Index is this object's position among its transform siblings, and perception and pooling
        // code compare Index values to tell characters apart.
        this.index = base.transform.GetSiblingIndex();
        this.powerUpList = new List<PowerUpType>();
    }

    protected void Start()
    {
        this.AIType = AIType.Coward;
    }

    protected override void Update()
    {
        if (IsAlive)
        {
            // The perception vector is scaled down before it is returned, so adding it to the
            // current heading and renormalizing turns the zombie gradually instead of snapping it
            // to a new direction.
            MoveDirection = (MoveDirection + this.perception.GetDirection()).normalized;
            if (!this.isAutoAimActive)
            {
                this.rotationDirection = MoveDirection;
            }
        }

        base.Update();
    }

    public override void ZombieInit(Vector3 pos)
    {
        AutoAimActive = false;
        base.ZombieInit(pos);
        this.perception.ResetPerception();
        // Alpha 0 hides the target marker until TargetColorChange sets a visible color.
        this.TargetPoint.color = new Color(1, 1, 1, 0);
    }

    protected override void TargetColorChange(Color c)
    {
        base.TargetColorChange(c);
        this.TargetPoint.color = c;
    }

    public override void GetHit(int amount, Character enemy = null)
    {
        // Alive state is captured before the base hit so the reward below fires only on the hit
        // that actually kills, not on later hits to a corpse.
        var wasAlive = IsAlive;
        base.GetHit(amount, enemy);
        this.Hiding = false;

        if (Health <= 0 && wasAlive != IsAlive && enemy != null && enemy.Index == GameManager.Instance.playerCharacter.Index && isZombie)
        {
            ScoreManager.TotalZombieKillCount += 1;
            NotificationScreen.Instance.PushNotification("You killed Zombie", string.Format("{0} star collected", 1));
            DalraVo.Currency.CurrencyManager.Instance.StarCurrency.Earn(1);

            DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(DalraVo.Achievement.AchievementType.TotalZombieKillCount, ScoreManager.TotalZombieKillCount);
        }
    }

    protected override void Die()
    {
        // Removing itself from the field list and the pool comes before the base death logic.
        ZombieManager.Instance.ReturnItem(this);
        
        base.Die();
    }

    public void Kill()
    {
        // Skips ZombieManager.ReturnItem, so ReturnAll can kill zombies while it iterates the
        // field list without that list being modified under it.
        base.Die();
    }
}
