/*
 * A pooled AI character that adds its perception heading to its move direction every frame and
 * starts as a Coward. When the player character kills it while isChicken is set, the player earns
 * one star. Die returns it to ChickenManager's pool, while Kill skips that return for callers that
 * handle the pool themselves.
 */
using UnityEngine;
using DalraVo.Currency;

public class Chicken : Character
{
	AIType aiType;
	public ChickenPerception perception;
	public SpriteRenderer TargetPoint;
	int criticHealth;
	int indexInField;

	public AIType AIType 
	{ 
		get { return aiType; }
		// Setting the type also fixes the health threshold below which a Coward flees: one third
		// of max health for Coward, one fifth otherwise, e.g. 33 or 20 for a maximum of 100.
		private set
		{
			aiType = value;
			if(aiType == AIType.Coward)
			{
				criticHealth = Values.Instance.MaxCharacterHealth / 3;
			}
			else
			{
				criticHealth = Values.Instance.MaxCharacterHealth / 5;
			}
		}
	}
	public int CriticHealth { get { return criticHealth; }}
	public int IndexInField { get { return indexInField; } set { indexInField = value; } }


	protected override void Awake()
	{
		index = transform.GetSiblingIndex();
		powerUpList = new System.Collections.Generic.List<PowerUpType>();
	}

	protected void Start()
	{
		this.AIType = AIType.Coward;
	}

	protected override void Update()
	{
		if(IsAlive)
		{
			MoveDirection = (MoveDirection + perception.GetDirection()).normalized;
			if(!isAutoAimActive)
			{
				rotationDirection = MoveDirection;
			}
		}
		base.Update();
	}

	public override void ChickenInit(Vector3 pos)
	{
		AutoAimActive = false;
		base.ChickenInit(pos);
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
		bool isAliveBeforeHit = this.IsAlive;
		base.GetHit(amount, enemy);
		Hiding = false;
		// The reward is only for the hit that turns it from alive to dead, so later hits on a
		// corpse give nothing.
		if(Health <= 0 && isAliveBeforeHit != IsAlive)
		{
		    if (enemy != null && enemy.Index == GameManager.Instance.playerCharacter.Index && isChicken)
		    {
                NotificationScreen.Instance.PushNotification("Chicken soup is ready", string.Format("{0} star collected", 1));
		        CurrencyManager.Instance.StarCurrency.Earn(1);
		    }
		}
	}

	protected override void Die()
	{
		ChickenManager.Instance.ReturnItem(this);	
		base.Die();
	}

	public void Kill()
    {
        base.Die();
    }
}
