/*
 * Drives a yeti that, once a hit gives it a master, follows that master as a pet. Each Update
 * steers it toward the master's nearest pet slot using YetiPerception and copies the master's
 * target. It switches to attacking once that target is within 20 units. Movement and combat only
 * request animation states through ChangeStage, which fills a queue that Update drains one state
 * at a time whenever no clip is blocking. YetiManager brings instances in through YetiInit, and
 * Die hands the yeti back to that manager's pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class YetiCharacter : Character
{

    /// <summary>
    /// Setting AIType through the property also recomputes criticHealth, so assign the property
    /// rather than this field.
    /// </summary>
    private AIType aiType;

    public AIType AIType
    {
        get { return aiType; }
        private set 
        {
            aiType = value;
            // Integer division: with a MaxCharacterHealth of 100 a Coward gets 33 and any other
            // type gets 20.
            if (aiType == AIType.Coward)
                criticHealth = Values.Instance.MaxCharacterHealth / 3;
            else
                criticHealth = Values.Instance.MaxCharacterHealth / 5;
        }
    }

    private int criticHealth;

    public int CriticHealth
    {
        get { return criticHealth; }
    }

    private int indexInField;

    public int IndexInField
    {
        get { return indexInField; }
        set { indexInField = value; }
    }

    public YetiPerception perception;

    public SpriteRenderer TargetPoint;

    public Character PetMaster;

    #region Animation

    public Animator YetiAnimator;

    #endregion Animation

    #region Character State

    /// <summary>
    /// Pending animation states, played in arrival order; ChangeStage keeps consecutive duplicates
    /// out of it.
    /// </summary>
    private Queue<CharacterState> animStages = new Queue<CharacterState>();

    public enum CharacterState
    {
        None,
        Idle,
        Move,
        Attack,
        Taming
    }

    private CharacterState characterState;

 
    private WaitForEndOfFrame wfef = new WaitForEndOfFrame();
    /// <summary>
    /// While true, Update does not dequeue the next state; StateAnimation sets and clears it.
    /// </summary>
    private bool isAnimationPlaying;
    /// <summary>
    /// Restarts the named clip from time zero. Idle and Move release the block after one frame so
    /// they can be cut short. Attack and Taming hold it for the full clip length, so they finish
    /// before the next queued state.
    /// </summary>
    IEnumerator StateAnimation(string anim)
    {
        isAnimationPlaying = true;
        YetiAnimator.Play(anim, -1, 0);

        // Waiting a frame lets the animator enter the new state, so the length read below belongs
        // to this clip.
        yield return wfef;
        if (characterState != CharacterState.Idle && characterState != CharacterState.Move)
        {
            yield return new WaitForSeconds(YetiAnimator.GetCurrentAnimatorStateInfo(0).length);
        }
        isAnimationPlaying = false;
    }
    #endregion Character State

    protected override void Awake()
    {
        index = transform.GetSiblingIndex();
        powerUpList = new List<PowerUpType>();
    }

    protected void Start()
    {
        AIType = AIType.Coward;
    }

    protected override void Update()
    {
        if (IsAlive)
        {
            // Without a master no AI runs here, and only states already queued get played.
            if (PetMaster != null)
            {
                if (PetMaster.IsAlive)
                {
                    if (PetMaster.GetTarget() != null)
                    {
                        _target = PetMaster.GetTarget();
                        AutoAim();
                    }
                    else
                        _target = null;

                    var petDist = GameMath.DistanceCalculate(position, PetMaster.GetNearestPetLocation(position));

                    if (petDist < 3)
                    {
                        // Eases the yeti in near the slot: at 2 units the multiplier is 1 - 1/4 =
                        // 0.75, and at 1 unit it is 0.5.
                        speedMultiplier = 1 - (1 / (petDist * 2));
                    }
                    else
                        speedMultiplier = 1;

                    // Farther than 1 unit from the slot, the yeti keeps walking while it has no
                    // target or its target is 20 or more units away; within 1 unit it stands idle.
                    if (petDist > 1)
                    {
                        if (_target != null && GameMath.DistanceCalculate(position, _target.position) >= 20)
                        {
                            // Blends the perception steering into the current heading and
                            // normalizes, so turns are gradual and speed comes from
                            // speedMultiplier.
                            MoveDirection = (MoveDirection + perception.GetDirection()).normalized;
                            if (!isAutoAimActive)
                                rotationDirection = MoveDirection;
                            ChangeStage(CharacterState.Move);
                        }
                        else if (_target == null)
                        {
                            MoveDirection = (MoveDirection + perception.GetDirection()).normalized;
                            if (!isAutoAimActive)
                                rotationDirection = MoveDirection;
                            ChangeStage(CharacterState.Move);
                        }
                    }
                    else
                    {
                        MoveDirection = Vector2.zero;
                        ChangeStage(CharacterState.Idle);
                    }

                    // Runs after the movement block, so a target closer than 20 units overrides
                    // the movement chosen above and queues Attack.
                    if (_target != null && GameMath.DistanceCalculate(position, _target.position) < 20)
                    {
                        MoveDirection = Vector2.zero;
                        ChangeStage(CharacterState.Attack);
                    }
                }
                else
                {
                    MoveDirection = Vector2.zero;
                    PetMaster = null;
                    ChangeStage(CharacterState.Idle);
                }
            }
        }

       
       

        // At most one queued state starts per frame, and only after the blocking clip has ended.
        if (animStages.Count > 0 && !isAnimationPlaying)
        {

            characterState = animStages.Dequeue();

            switch (characterState)
            {
                case CharacterState.Idle:
                    StartCoroutine(StateAnimation("yeti_idle"));
                    break;
                case CharacterState.Move:

                    StartCoroutine(StateAnimation("yeti_walking"));
                    break;
                case CharacterState.Attack:

                    // An Attack dequeued after the master or target was lost plays nothing, and
                    // the next state starts on a later frame.
                    if (PetMaster != null && _target != null)
                    {
                        StartCoroutine(StateAnimation("yeti_attack"));
                    }
                    break;
                case CharacterState.Taming:
                    // Taming discards every pending state so its clip plays right after the hit.
                    animStages.Clear();
                    StartCoroutine(StateAnimation("yeti_taming"));
                    break;
                default:
                    break;
            }
            
        }
        
        base.Update();
    }

    public void ChangeStage(CharacterState state)
    {
        // Skips the request when the state is already current or already last in the queue.
        if (characterState != state && animStages.LastOrDefault() != state)
        {
            AddStage4Anim(state);
        }
    }

    private void AddStage4Anim(CharacterState anim)
    {
        animStages.Enqueue(anim);
    }

    public override void YetiInit(Vector3 pos)
    {
        // Clears pooled leftovers before reuse: auto-aim, the state queue and the animator pose,
        // before the base class places the yeti at pos.
        AutoAimActive = false;
        isAnimationPlaying = true;
        animStages = new Queue<CharacterState>();
        YetiAnimator.Play("IdleState", -1, 0);
        isAnimationPlaying = false;
        
        base.YetiInit(pos);
        perception.ResetPerception();
        // Zero alpha hides the target marker until TargetColorChange sets a visible color.
        TargetPoint.color = new Color(1, 1, 1, 0);
    }

    protected override void TargetColorChange(Color c)
    {
        base.TargetColorChange(c);
        TargetPoint.color = c;
    }

    private void AutoAim()
    {
        if (_target != null && _target.IsAlive)
        {
            // Turns a fraction of 8 * deltaTime toward the target each frame, about 0.133 at 60
            // fps, instead of snapping.
            rotationDirection = Vector3.Lerp(rotationDirection, GameMath.DirectionCalculate(rigidbody.position, _target.rigidbody.position), 8f * Time.deltaTime);
        }
    }

    public override void GetHit(int amount, Character enemy = null)
    {
        // Alive state before the hit is kept because base.GetHit may change it.
        var isActive = IsAlive;
        base.GetHit(amount, enemy);

        Hiding = false;

        // The first qualifying attacker whose hit does not kill becomes master; later hits never
        // replace an existing master.
        if (IsAlive && PetMaster == null && enemy != null && enemy.canBePetMaster)
        {
            PetMaster = enemy;
            ChangeStage(CharacterState.Taming);

            // Only catches by the local player's character count toward the catch total and its
            // achievement.
            if (enemy.Index == GameManager.Instance.playerCharacter.Index)
            {
                ScoreManager.TotalYetiCatch += 1;
                DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(DalraVo.Achievement.AchievementType.TotalYetiCatch, ScoreManager.TotalYetiCatch);
            }
        }

        if (Health <= 0 && isActive != IsAlive && enemy != null && enemy.Index == GameManager.Instance.playerCharacter.Index && isYeti)
        {
        }
    }

    protected override void Die()
    {
        PetMaster = null;
        characterState = CharacterState.None;
        YetiAnimator.Play("IdleState", -1, 0);
        MoveDirection = Vector3.zero;
        YetiManager.Instance.ReturnItem(this);
        base.Die();
    }
    /// <summary>
    /// Same reset as Die but without returning to the pool, for YetiManager.ReturnAll, which
    /// returns the yeti itself.
    /// </summary>
    public void Kill()
    {
        PetMaster = null;
        characterState = CharacterState.None;
        YetiAnimator.Play("IdleState", -1, 0);
        MoveDirection = Vector3.zero;
        base.Die();
    }
}
