/*
 * AI-controlled Character that each frame blends its current heading with its perception's
 * steering. It is pooled by CandyBagManager, which calls CandyBagInit when spawning and takes it
 * back when it dies.
 */
using UnityEngine;

public class CandyBag : Character
{
    AIType aiType;
    /// <summary>
    /// Setting the type also sets critical health. Coward gets a third of max health and others a
    /// fifth; for example, a max of 100 gives 33 or 20.
    /// </summary>
    public AIType AIType
    {
        get { return aiType; }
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
    public CandyBagPerception perception;


    int criticHealth;
    public int CriticHealth
    { get { return criticHealth; } }

    int indexInField;
    public int IndexInField
    {
        set
        {
            indexInField = value;
        }
        get
        {
            return indexInField;
        }
    }

    public SpriteRenderer TargetPoint;
    protected override void Awake()
    {
        // Sibling position serves as the identity that Index comparisons use.
        index = transform.GetSiblingIndex();
        powerUpList = new System.Collections.Generic.List<PowerUpType>();
    }

    protected void Start()
    {
        AIType = AIType.Coward;
    }

    protected override void Update()
    {
        if (IsAlive)
        {
            // Normalising keeps a unit heading; facing follows it unless auto-aim drives rotation.
            MoveDirection = (MoveDirection + perception.GetDirection()).normalized;
            if (!isAutoAimActive)
            {
                rotationDirection = MoveDirection;
            }
        }

        base.Update();
    }



    public override void CandyBagInit(Vector3 pos)
    {
        AutoAimActive = false;
        base.CandyBagInit(pos);
        CharacterAnimator.Play("Idle", -1, 0);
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
        base.GetHit(amount, enemy);
        // Taking a hit ends hiding.
        Hiding = false;
    }

    /// <summary>
    /// Die hands the bag back to the pool first; Kill dies without that, for callers that return
    /// the bag themselves.
    /// </summary>
    protected override void Die()
    {
        CandyBagManager.Instance.ReturnItem(this);
        base.Die();
    }

    public void Kill()
    {
        base.Die();
    }
}
