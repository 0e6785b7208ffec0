/*
 * Picks the nearest live, unhidden character around the player, aims a pointer at it, and pushes
 * the owner back when it bumps into a character moving the other way. Update does its work only
 * when the owner is the game's player character. AutoTargetDetection fills _target from a physics
 * overlap, SetPointerRotation turns the pointer and shows or hides it, and IndicatorsAnimation
 * sets the target's TargetPoint marker. tempTarget remembers the last marked target so its marker
 * can be cleared when the target changes. IndicatorsAnimation runs before tempTarget is updated,
 * so a new target's marker appears from the frame after it is chosen.
 */
using System;
using UnityEngine;

public class CharacterDetector : MonoBehaviour
{
    public Transform Pointer;
    public SpriteRenderer PointerSprite;

    [SerializeField]
    private Character owner;

    public Character Owner { get => owner; }

    /// <summary>
    /// Set only for the player character in Start; for other owners it keeps its default of zero,
    /// and Update never scans for them anyway.
    /// </summary>
    private float detectionRange;

    /// <summary>
    /// Last target whose marker was handled; it is compared with _target to notice a change of
    /// target.
    /// </summary>
    private AICharacter tempTarget;

    private Character _target;

    private int enemyCount;

    #region Alpha Values

    private Color alphaOn = new Color(1f, 1f, 1f, 1f);
    private Color alphaOff = new Color(1f, 1f, 1f, 0f);

    #endregion

    #region Vector3 Values

    private Vector3 targetDirection = Vector3.zero;

    #endregion

    #region Physic Values

    /// <summary>
    /// Reused buffer for the overlap query, so at most four hitbox colliders are seen per frame and
    /// any others are dropped.
    /// </summary>
    private Collider2D[] hits = new Collider2D[4];

    #endregion

    private void Start()
    {
        if (owner == GameManager.Instance.playerCharacter)
            detectionRange = Values.Instance.CharacterDetectionRange;
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag.Equals("Character"))
        {
            // When the summed move directions are shorter than the owner's own, the two move
            // against each other. Taking the norm as a length, owner (1,0) and other (-1,0) sum to
            // 0, which is below 1; (1,0) and (1,0) sum to length 2 and do nothing. Only a living
            // owner in range weapon mode is pushed back.
            if (GameMath.VectorNorm(coll.transform.parent.GetComponent<Character>().MoveDirection + owner.MoveDirection) < GameMath.VectorNorm(owner.MoveDirection))
            {
                if (owner.IsAlive &&
                owner.Mode == WeaponMode.Range)
                {
                    StartCoroutine(owner.PushBack());
                }
            }
        }
    }

    private void Update()
    {
        if(owner == GameManager.Instance.playerCharacter)
        {
            AutoTargetDetection();

            if(_target != null && (_target != owner))
            {
                if (_target.IsAlive)
                {
                    SetPointerRotation();

                    IndicatorsAnimation();

                    // On a target change the old marker is made transparent before tempTarget
                    // moves to the new one, so the previous target's marker is not left visible.
                    if (tempTarget == null || tempTarget != _target)
                    {
                        if(tempTarget != null && (tempTarget != _target))
                        {
                            tempTarget.TargetPoint.color = new Color(1f, 1f, 1f, 0f);
                            tempTarget = _target.GetComponent<AICharacter>();
                        }
                        else
                        {
                            tempTarget = _target.GetComponent<AICharacter>();
                        }
                      
                    }
                }    
            }
            else
            {
                // With no target the pointer follows the owner's own facing and is hidden.
                SetPointerRotation(false);
            }
        }
    }

    private void AutoTargetDetection()
    {
        Vector3 pos = transform.localPosition;

        for (int i = 1; i < hits.Length; i++)
            hits[i] = null;

        // Counts hitbox-layer colliders within detectionRange of the local position, capped by the
        // buffer size.
        enemyCount = Physics2D.OverlapCircleNonAlloc(pos, detectionRange, hits, (1<< GameLayers.HitBox.Value));

        // At least two hits are needed to pick a target; one hit or none clears _target.
        if (enemyCount > 1)
        {
            // Any qualifying character closer than 999 replaces the start value, after which only
            // closer ones replace the current pick.
            float dist = 999f;
            _target = null;

            for(int i = 0; i < enemyCount; i++)
            {
                if (hits[i].transform.parent.tag.Equals("Character"))
                {
                    // The Character component sits on the grandparent of the hit collider, two
                    // levels above it.
                    Character _p = hits[i].transform.parent.parent.transform.GetComponent<Character>();

                    // Skips the owner itself, dead characters and hiding characters, so a hidden
                    // character is never auto-targeted.
                    if (_p != owner && _p.IsAlive && !_p.Hiding)
                    {
                        float d = GameMath.DistanceCalculate(pos, _p.rigidbody.position);
                        if (d < dist)
                        {
                            dist = d;
                            _target = _p;
                        }
                    }
                }
            }
        }
        else
        {
            _target = null;
        }
    }

    private void SetPointerRotation(bool isEnemyDetected = true)
    {
        if (isEnemyDetected)
        {
            targetDirection = GameMath.DirectionCalculate(owner.rigidbody.position, _target.rigidbody.position);

            // Lerp with t of 1 returns the second rotation, so the pointer takes the atan2 angle
            // directly; a direction of (0,1) gives 90 degrees and (-1,0) gives 180.
            Pointer.localRotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, Mathf.Rad2Deg * Mathf.Atan2(targetDirection.y, targetDirection.x)), 1f);

            PointerSprite.color = alphaOn;
        }
        else
        {
            targetDirection = owner.RotationDirection;

            Pointer.localRotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, Mathf.Rad2Deg * Mathf.Atan2(targetDirection.y, targetDirection.x)), 1f);
            PointerSprite.color = alphaOff;
        }
    }

    private void IndicatorsAnimation()
    {
        // Inside the owner's aim range the marker is opaque only while the target equals
        // tempTarget, is alive, and neither it nor the owner has begun dying; otherwise it is
        // transparent. The type flags are checked in order and pick which component's TargetPoint
        // is set.
        if (GameMath.DistanceCalculate(owner.rigidbody.position, _target.rigidbody.position) <= owner.AimRange)
        {
            if(_target.isZombie)
            {
                if(tempTarget == _target && _target.IsAlive && !_target.isDieProcessBegun && !owner.isDieProcessBegun)
                    _target.GetComponent<ZombieCharacter>().TargetPoint.color = new Color(1f, 1f, 1f, 1f);
                else
                    _target.GetComponent<ZombieCharacter>().TargetPoint.color = new Color(1f, 1f, 1f, 0f); 
             }
            else if(_target.isChicken)
            {
                if (tempTarget == _target && _target.IsAlive && !_target.isDieProcessBegun && !owner.isDieProcessBegun)
                    _target.GetComponent<Chicken>().TargetPoint.color = new Color(1f, 1f, 1f, 1f);
                else
                    _target.GetComponent<Chicken>().TargetPoint.color = new Color(1f, 1f, 1f, 0f);
            }
            else if(_target.isBunny)
            {
                if (tempTarget == _target && _target.IsAlive && !_target.isDieProcessBegun && !owner.isDieProcessBegun)
                    _target.GetComponent<Bunny>().TargetPoint.color = new Color(1f, 1f, 1f, 1f);
                else
                    _target.GetComponent<Bunny>().TargetPoint.color = new Color(1f, 1f, 1f, 0f);
            }
            else if( _target.isCandyBag)
            {
                if (tempTarget == _target && _target.IsAlive && !_target.isDieProcessBegun && !owner.isDieProcessBegun)
                    _target.GetComponent<CandyBag>().TargetPoint.color = new Color(1f, 1f, 1f, 1f);
                else
                    _target.GetComponent<CandyBag>().TargetPoint.color = new Color(1f, 1f, 1f, 0f);
            }
            else if(_target.isYeti)
            {
                if (tempTarget == _target && _target.IsAlive && !_target.isDieProcessBegun && !owner.isDieProcessBegun)
                    _target.GetComponent<YetiCharacter>().TargetPoint.color = new Color(1f, 1f, 1f, 1f);
                else
                    _target.GetComponent<YetiCharacter>().TargetPoint.color = new Color(1f, 1f, 1f, 0f);
            }
            else
            {
                if (tempTarget == _target && _target.IsAlive && !_target.isDieProcessBegun && !owner.isDieProcessBegun)
                    _target.GetComponent<AICharacter>().TargetPoint.color = new Color(1f, 1f, 1f, 1f);
                else
                    _target.GetComponent<AICharacter>().TargetPoint.color = new Color(1f, 1f, 1f, 0f);
            }
        }
        else
        {
            // Outside aim range the remembered target's marker is hidden; a target that is not
            // tempTarget is left untouched.
            if (_target.isZombie)
            {
                if (tempTarget == _target)
                    _target.GetComponent<ZombieCharacter>().TargetPoint.color = new Color(1f, 1f, 1f, 0f);
            }
            else if (_target.isChicken)
            {
                if (tempTarget == _target)
                    _target.GetComponent<Chicken>().TargetPoint.color = new Color(1f, 1f, 1f, 0f);
            }
            else if (_target.isCandyBag)
            {
                if (tempTarget == _target)
                    _target.GetComponent<CandyBag>().TargetPoint.color = new Color(1f, 1f, 1f, 0f);
            }
            else if (_target.isBunny)
            {
                if (tempTarget == _target)
                    _target.GetComponent<Bunny>().TargetPoint.color = new Color(1f, 1f, 1f, 0f);
            }
            else
            {
                if (tempTarget == _target)
                    _target.GetComponent<AICharacter>().TargetPoint.color = new Color(1f, 1f, 1f, 0f);
            }
        }
    }
}
