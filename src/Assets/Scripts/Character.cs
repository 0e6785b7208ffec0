/*
 * Runs one combatant in a top-down arena. Each frame, Update checks the play area, regenerates
 * health, drains or refills boost, picks an aim range, recomputes speed, moves the Rigidbody2D,
 * rotates toward the aim direction, replaces an empty ranged weapon and steers aim toward the
 * nearest eligible enemy. Initialize or one of the kind-specific Init methods resets health,
 * speed, boost, protections, weapons and position; the Init methods also set flags such as
 * isZombie that later choose health caps, bar scaling, hit effects and death visuals. Damage from
 * either GetHit overload goes through the Health setter, which clamps the value and, at zero,
 * starts DieProcess once; that coroutine drops power-ups, plays the death animation and calls Die
 * to move the body off the map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Character : MonoBehaviour
{

    public Rigidbody2D rigidbody;
    public Collider2D collider;
    public HitBox hitBox;
    public Transform uiContainer;
    public SpriteRenderer healthBar;
    public TextMesh nameText;
    public TextMesh healthAnimText;
    public TextMesh powerUpText;
    public RangeWeaponHolder rangeWeapon;
    public MeleeWeaponHolder meleeWeapon;
    public SpriteRenderer[] CharacterParts;
    public SpriteRenderer RankBadge;
    public Animator CharacterAnimator;
    /// <summary>
    /// Kind flags read by the Health setter, GetHit, AutoAim and DieProcess. Only the matching Init
    /// method sets one to true, and nothing in this class sets them back to false.
    /// </summary>
    [HideInInspector] public bool isZombie = false;
    [HideInInspector] public bool isChicken = false;
    [HideInInspector] public bool isBunny = false;
    [HideInInspector] public bool isCandyBag = false;
    [HideInInspector] public bool isYeti = false;
    public bool canBePetMaster = false;
    /// <summary>
    /// Refreshed every frame by SetAimRange from the held weapon's data, and used as the radius of
    /// the AutoAim overlap search.
    /// </summary>
    private float aimRange;

    /// <summary>
    /// Set from the sibling index in Awake. Update compares it to the target's index so the
    /// character never aims at itself.
    /// </summary>
    protected int index;
    private bool isAlive;

    private int health;

    private float speed;
    /// <summary>
    /// Product of power-up and per-kind factors. SetSpeed applies it after the weight and boost
    /// adjustments, so Speed power-ups compound: two pickups with SpeedUpAmount 1.2 give 1.44.
    /// </summary>
    protected float speedMultiplier;

    private float mass;

    private bool healthRegenEnabled;
    private int healthRegen;

    /// <summary>
    /// Both protections are percentages from 0 to 100 and approach 100 without reaching it; see
    /// GetPowerUp. The shield reduces enemy hits and the mask reduces gas hits.
    /// </summary>
    private float shieldProtectionPergentage;
    private float maskProtectionPergentage;

    protected Vector2 moveDirection;
    protected Vector2 rotationDirection;

    protected WeaponMode mode;


    /// <summary>
    /// The collectible the character is currently touching, with its kind. SetCollectable and
    /// RemoveCollectable maintain it, and EmptyWeaponDrop reads it to pick up a second weapon.
    /// </summary>
    protected Transform collectible;
    protected CollectibleType collectibleType;

    private bool hiding;
    /// <summary>
    /// Time when boost was last switched on. SetSpeed uses it to ramp the boost bonus up from zero.
    /// </summary>
    private float boostEnabledTime;
    private bool boostEnabled;
    /// <summary>
    /// Remaining boost budget. It drains while boost is on and refills while it is off; see Update.
    /// </summary>
    private float boostDuration;

    // hit
    private float hitTime;

    // kill/die
    private int killCount;

    /// <summary>
    /// Every power-up collected this life, in pickup order. DieProcess drops each one back onto the
    /// map, and powerUpText shows the count.
    /// </summary>
    protected List<PowerUpType> powerUpList;

    private bool isHitted;

    /// <summary>
    /// Holds the next time regeneration is due, not the last time it ran; Update adds healthRegen
    /// once Time.time reaches it.
    /// </summary>
    private float lastRegenTime;

    /// <summary>
    /// Time of the last play-area check. Update runs the check only when at least one second has
    /// passed since this time.
    /// </summary>
    private float checkPosition;

    private Transform closestSmallTree;

    /// <summary>
    /// Reused buffer for Physics2D.OverlapCircleNonAlloc, so AutoAim sees at most four hitboxes per
    /// frame.
    /// </summary>
    private Collider2D[] hits = new Collider2D[4];

    /// <summary>
    /// Cached yield instructions avoid creating a new object for each damage flash and death wait.
    /// </summary>
    private WaitForSeconds wfs = new WaitForSeconds(0.1f);
    /// <summary>
    /// Semi-transparent pink tint shown for 0.1 s after an enemy hit by CharacterDamageColorChange.
    /// </summary>
    private Color damagedColor = new Color(1f, 0.5725f, 0.5725f, 0.7f);
    private WaitForEndOfFrame wfef = new WaitForEndOfFrame();

    private bool isLerpRotationInterrupted;
    protected bool isLerpActive;

    /// <summary>
    /// AutoAimActive turns the per-frame nearest-enemy search on or off. isAutoAimActive reports
    /// whether a live target is being tracked this frame.
    /// </summary>
    protected bool AutoAimActive = true;
    protected Character _target;
    private int enemyCount;
    protected bool isAutoAimActive;

    /// <summary>
    /// True while the damage-flash coroutine is running, so overlapping hits do not start a second
    /// flash.
    /// </summary>
    private bool isColorChanged;

    /// <summary>
    /// Set as soon as DieProcess starts and cleared when it ends or the object is disabled. The
    /// Health setter, GetHit and Attack check it so death runs once and a dying character neither
    /// takes hits nor attacks.
    /// </summary>
    public bool isDieProcessBegun = false;


    public float AimRange
    {
        get { return aimRange; }
    }

    public int Index
    {
        get { return index; }
    }

    public bool IsAlive
    {
        get { return isAlive; }
    }

    public int Health
    {
        get
        {
            return health;
        }
        // Clamps the value to a cap that depends on the kind: zombies use MaxZombieHealth,
        // chickens and bunnies use MaxChickenHealth, candy bags and yetis use 100 times
        // MaxZombieHealth, and everyone else uses MaxCharacterHealth. Any value at or below zero
        // is stored as 0 and starts DieProcess, unless it is already running. Because DieProcess
        // sets its flag before its first yield, later hits in the same frame do not start it
        // again.
        protected set
        {
            if (isZombie == true)
            {
                if (value > Values.Instance.MaxZombieHealth)
                {
                    health = Values.Instance.MaxZombieHealth;
                }
                else if (value <= 0)
                {
                    health = 0;
                    if(!isDieProcessBegun)
                    StartCoroutine(DieProcess());
                }
                else
                {
                    health = value;
                }
            }
            else if (isChicken == true)
            {
                if (value > Values.Instance.MaxChickenHealth)
                {
                    health = Values.Instance.MaxChickenHealth;
                }
                else if (value <= 0)
                {
                    health = 0;
                    if(!isDieProcessBegun)
                    StartCoroutine(DieProcess());
                }
                else
                {
                    health = value;
                }
            }
            else if (isBunny == true)
            {
                if (value > Values.Instance.MaxChickenHealth)
                {
                    health = Values.Instance.MaxChickenHealth;
                }
                else if (value <= 0)
                {
                    health = 0;
                    if (!isDieProcessBegun)
                        StartCoroutine(DieProcess());
                }
                else
                {
                    health = value;
                }
            }
            else if (isCandyBag == true)
            {
                if (value > Values.Instance.MaxZombieHealth * 100)
                {
                    health = Values.Instance.MaxZombieHealth * 100;
                }
                else if (value <= 0)
                {
                    health = 0;
                    if(!isDieProcessBegun)
                    StartCoroutine(DieProcess());
                }
                else
                {
                    health = value;
                }
            }
            else if (isYeti == true)
            {
                if (value > Values.Instance.MaxZombieHealth * 100)
                {
                    health = Values.Instance.MaxZombieHealth * 100;
                }
                else if (value <= 0)
                {
                    health = 0;
                    if(!isDieProcessBegun)
                    StartCoroutine(DieProcess());
                }
                else
                {
                    health = value;
                }
            }
            else
            {
                if (value > Values.Instance.MaxCharacterHealth)
                {
                    health = Values.Instance.MaxCharacterHealth;
                }
                else if (value <= 0)
                {
                    health = 0;
                    if (!isDieProcessBegun)
                        StartCoroutine(DieProcess());
                }
                else
                {
                    health = value;
                }
            }

            // The bar width is 4.5 * health / max + 0.5, clamped to the range 1 to 5. With max 100
            // and health 50 the width is 2.75, and with health 0 it bottoms out at 1. Candy bags
            // and yetis are measured against the zombie max, so their bar stays at 5 until health
            // falls below MaxZombieHealth. Bunnies match none of the branches, so their bar keeps
            // its size.
            if (isZombie == true|| isCandyBag == true || isYeti == true)
            {
                healthBar.size = new Vector2(Mathf.Clamp(4.5f * (float)health / Values.Instance.MaxZombieHealth + 0.5f, 1f, 5f), 1f);
            }
            else if (isChicken == true)
            {
                healthBar.size = new Vector2(Mathf.Clamp(4.5f * (float)health / Values.Instance.MaxChickenHealth + 0.5f, 1f, 5f), 1f);
            }
            else if(isZombie != true && isChicken != true && isBunny != true && isCandyBag == false && isYeti == false)
            {
                healthBar.size = new Vector2(Mathf.Clamp(4.5f * (float)health / Values.Instance.MaxCharacterHealth + 0.5f, 1f, 5f), 1f);
            }
        }
    }
    
    public float Speed
    {
        get { return speed; }
    }

    public float SpeedMultiplier
    {
        get { return speedMultiplier; }
        set { speedMultiplier = value; }
    }

    public float Mass
    {
        get { return mass; }
    }

    

    public virtual Vector2 MoveDirection
    {
        get { return moveDirection; }
        set
        {
            // Unity's Normalize turns a near-zero vector into zero, so a stopped input stays
            // stopped and does not produce NaN.
            value.Normalize(); // need to normalized. Bot cannot normalize it. human player normalize in Joystick. Make all same as normalized value
            moveDirection = value;
            if(moveDirection != Utilities.v2_zero)
            {

            }
        }
    }

    public virtual Vector2 RotationDirection
    {
        get { return rotationDirection; }
        set { rotationDirection = value; }
    }


    public bool wasItShot
    {
        // True for HitSlowDownDuration seconds after the last enemy hit. SetSpeed slows the
        // character during that window, and Update clears isHitted once it ends.
        get { return hitTime + Values.Instance.HitSlowDownDuration > Time.time; }
    }

    public Vector2 position
    {
        // Reads and writes the physics body directly. This can differ from transform.position,
        // because the Init methods keep the root transform at the origin.
        get { return rigidbody.position; }
        set { rigidbody.position = value; }
    }

    public virtual WeaponMode Mode
    {
        get { return mode; }
        protected set { mode = value; }
    }

    public Transform Collectible
    {
        get { return collectible; }
    }

    public CollectibleType CollectibleType
    {
        get { return collectibleType; }
    }

    public bool Hiding
    {
        get { return hiding; }
        // Turning hiding on also turns boost off. AutoAim skips hiding characters as targets.
        set
        {
            hiding = value;
            if (value)
            {
                BoostEnabled = false;
            }
        }
    }

    public bool BoostEnabled
    {
        get { return boostEnabled; }
        // The start time is recorded only when boost changes from off to on. Setting it on again
        // while it is already on does not restart the ramp in SetSpeed.
        set
        {
            if (value != boostEnabled)
            {
                if (value)
                {
                    boostEnabledTime = Time.time;
                }
            }
            boostEnabled = value;
        }
    }

    public virtual float BoostDuration
    {
        get { return boostDuration; }
        // Reaching zero or below forces boost off and clamps the budget to 0, so a character
        // cannot boost on an empty budget.
        set
        {
            boostDuration = value;
            if (boostDuration <= 0f)
            {
                BoostEnabled = false;
                boostDuration = 0f;
            }
        }
    }

    public virtual int KillCount
    {
        get { return killCount; }
        set { killCount = value; }
    }

    /// <summary>
    /// Resets the scale, the animator flag and the death flag so a disabled character can be reused
    /// from the same state that Initialize expects.
    /// </summary>
    private void OnDisable()
    {
        rigidbody.gameObject.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
        CharacterAnimator.SetBool("isPlaying", false);
        isDieProcessBegun = false;
    }

    protected virtual void Awake()
    {
        // Puts the name, health-change and power-up texts above the character's sprites on the
        // same sorting layer.
        nameText.GetComponent<Renderer>().sortingLayerName = "Character";
        nameText.GetComponent<Renderer>().sortingOrder = 8;
        healthAnimText.GetComponent<Renderer>().sortingLayerName = "Character";
        healthAnimText.GetComponent<Renderer>().sortingOrder = 9;
        powerUpText.GetComponent<Renderer>().sortingLayerName = "Character";
        powerUpText.GetComponent<Renderer>().sortingOrder = 10;


        // The sibling index becomes the character's identity for the self-check in Update, so
        // reordering siblings changes it.
        index = transform.GetSiblingIndex();
        powerUpList = new List<PowerUpType>();
    }

    /// <summary>
    /// Full reset for a named character with a skin. The optional badge is shown when given and
    /// made fully transparent otherwise. The call order matters: the skin and badge come first,
    /// then Health through its setter so the bar is resized, then speed and boost, then rotation
    /// and weapons. The ranged weapon is dropped and fists are equipped, which sets Mode and
    /// rigidbody.mass. Placement follows, and SetSpeed comes last so speed already reflects the
    /// fist weight.
    /// </summary>
    public virtual void Initialize(Vector3 pos, string name, SkinSprites skinSprites, Sprite rankBadge = null)
    {
        isAlive = true;
        uiContainer.gameObject.SetActive(true);
        rigidbody.simulated = true;
        mass = Values.Instance.CharacterMass;
        powerUpList.Clear();

        rigidbody.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        SetSkin(skinSprites);

        RankBadge.color = new Color(1f, 1f, 1f, 1f);

        if (rankBadge != null)
        {
            RankBadge.sprite = rankBadge;
        }
        else
        {
            RankBadge.color = new Color(1f, 1f, 1f, 0f);
        }

        // Assigned through the property rather than the field so the value is clamped and the
        // health bar is resized.
        Health = Values.Instance.CharacterHealth;

        healthRegenEnabled = false;
        healthRegen = 0;
        speed = Values.Instance.CharacterSpeed;
        SpeedMultiplier = 1;
        BoostEnabled = false;
        // The budget starts full. Boost was switched off on the line above, so the setter's zero
        // check only matters if the configured duration is zero or less.
        BoostDuration = Values.Instance.SpeedBoostDuration;
        boostEnabledTime = 0;
        shieldProtectionPergentage = 0;
        maskProtectionPergentage = 0;
        rangeWeapon.SpeedMultiplier = 1f;

        SetRotation(Random.insideUnitCircle);
        rangeWeapon.DropWeapon();
        SetMeleeWeapon(MeleeWeaponType.Fist);
        EquipMeleeWeapon();

        hitTime = 0;
        KillCount = 0;
        // The root transform goes to the origin, and the body and UI are placed at pos separately.
        transform.position = Utilities.v3_zero;
        rigidbody.transform.position = pos;
        uiContainer.position = pos;
        nameText.text = name;
        powerUpText.text = powerUpList.Count.ToString();
        SetSpeed();
    }

    /// <summary>
    /// Same reset as Initialize, but with no skin, name, badge or UI placement; Update moves
    /// uiContainer to the body on the first alive frame. It differs only in scale (0.6) and in
    /// ZombieHealth, which the setter caps at MaxZombieHealth.
    /// </summary>
    public virtual void ZombieInit(Vector3 pos)
    {
        isZombie = true;
        uiContainer.gameObject.SetActive(true);
        isAlive = true;
        rigidbody.simulated = true;
        mass = Values.Instance.CharacterMass;
        powerUpList.Clear();

        rigidbody.gameObject.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);

        Health = Values.Instance.ZombieHealth;

        healthRegenEnabled = false;
        healthRegen = 0;
        speed = Values.Instance.CharacterSpeed;
        SpeedMultiplier = 1;
        BoostEnabled = false;
        BoostDuration = Values.Instance.SpeedBoostDuration;
        boostEnabledTime = 0;
        shieldProtectionPergentage = 0;
        maskProtectionPergentage = 0;
        rangeWeapon.SpeedMultiplier = 1f;

        SetRotation(Random.insideUnitCircle);
        rangeWeapon.DropWeapon();
        SetMeleeWeapon(MeleeWeaponType.Fist);
        EquipMeleeWeapon();

        hitTime = 0;
        KillCount = 0;
        transform.position = Utilities.v3_zero;
        rigidbody.transform.position = pos;
    }

    /// <summary>
    /// Chicken variant: scale 1, ChickenHealth, and ChickenSpeedMultiplier as the base multiplier,
    /// so chickens move at a different base speed before any power-ups.
    /// </summary>
    public virtual void ChickenInit(Vector3 pos)
    {
        isChicken = true;
        uiContainer.gameObject.SetActive(true);
        isAlive = true;
        rigidbody.simulated = true;
        mass = Values.Instance.CharacterMass;
        powerUpList.Clear();

        rigidbody.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

        Health = Values.Instance.ChickenHealth;

        healthRegenEnabled = false;
        healthRegen = 0;
        speed = Values.Instance.CharacterSpeed;
        SpeedMultiplier = Values.Instance.ChickenSpeedMultiplier;
        BoostEnabled = false;
        BoostDuration = Values.Instance.SpeedBoostDuration;
        boostEnabledTime = 0;
        shieldProtectionPergentage = 0;
        maskProtectionPergentage = 0;
        rangeWeapon.SpeedMultiplier = 1f;

        SetRotation(Random.insideUnitCircle);
        rangeWeapon.DropWeapon();
        SetMeleeWeapon(MeleeWeaponType.Fist);
        EquipMeleeWeapon();

        hitTime = 0;
        KillCount = 0;
        transform.position = Utilities.v3_zero;
        rigidbody.transform.position = pos;
    }

    /// <summary>
    /// Bunny variant with the same values as the chicken. The Health setter caps bunnies at
    /// MaxChickenHealth as well.
    /// </summary>
    public virtual void BunnyInit(Vector3 pos)
    {
        isBunny = true;
        uiContainer.gameObject.SetActive(true);
        isAlive = true;
        rigidbody.simulated = true;
        mass = Values.Instance.CharacterMass;
        powerUpList.Clear();

        rigidbody.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

        Health = Values.Instance.ChickenHealth;

        healthRegenEnabled = false;
        healthRegen = 0;
        speed = Values.Instance.CharacterSpeed;
        SpeedMultiplier = Values.Instance.ChickenSpeedMultiplier;
        BoostEnabled = false;
        BoostDuration = Values.Instance.SpeedBoostDuration;
        boostEnabledTime = 0;
        shieldProtectionPergentage = 0;
        maskProtectionPergentage = 0;
        rangeWeapon.SpeedMultiplier = 1f;

        SetRotation(Random.insideUnitCircle);
        rangeWeapon.DropWeapon();
        SetMeleeWeapon(MeleeWeaponType.Fist);
        EquipMeleeWeapon();

        hitTime = 0;
        KillCount = 0;
        transform.position = Utilities.v3_zero;
        rigidbody.transform.position = pos;
    }

    /// <summary>
    /// Candy-bag variant: scale 1 and 100 times ZombieHealth, which the setter allows up to 100
    /// times MaxZombieHealth.
    /// </summary>
    public virtual void CandyBagInit(Vector3 pos)
    {
        isCandyBag = true;
        uiContainer.gameObject.SetActive(true);
        isAlive = true;
        rigidbody.simulated = true;
        mass = Values.Instance.CharacterMass;
        powerUpList.Clear();

        rigidbody.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

        Health = Values.Instance.ZombieHealth*100;

        healthRegenEnabled = false;
        healthRegen = 0;
        speed = Values.Instance.CharacterSpeed;
        SpeedMultiplier = 1f;
        BoostEnabled = false;
        BoostDuration = Values.Instance.SpeedBoostDuration;
        boostEnabledTime = 0;
        shieldProtectionPergentage = 0;
        maskProtectionPergentage = 0;
        rangeWeapon.SpeedMultiplier = 1f;

        SetRotation(Random.insideUnitCircle);
        rangeWeapon.DropWeapon();
        SetMeleeWeapon(MeleeWeaponType.Fist);
        EquipMeleeWeapon();

        hitTime = 0;
        KillCount = 0;
        transform.position = Utilities.v3_zero;
        rigidbody.transform.position = pos;
    }

    /// <summary>
    /// Yeti variant with the same health, cap and speed as the candy bag. DieProcess skips the
    /// standard death animation for yetis.
    /// </summary>
    public virtual void YetiInit(Vector3 pos)
    {
        isYeti = true;
        uiContainer.gameObject.SetActive(true);
        isAlive = true;
        rigidbody.simulated = true;
        mass = Values.Instance.CharacterMass;
        powerUpList.Clear();

        rigidbody.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

        Health = Values.Instance.ZombieHealth*100;

        healthRegenEnabled = false;
        healthRegen = 0;
        speed = Values.Instance.CharacterSpeed;
        SpeedMultiplier = 1;
        BoostEnabled = false;
        BoostDuration = Values.Instance.SpeedBoostDuration;
        boostEnabledTime = 0;
        shieldProtectionPergentage = 0;
        maskProtectionPergentage = 0;
        rangeWeapon.SpeedMultiplier = 1f;

        SetRotation(Random.insideUnitCircle);
        rangeWeapon.DropWeapon();
        SetMeleeWeapon(MeleeWeaponType.Fist);
        EquipMeleeWeapon();

        hitTime = 0;
        KillCount = 0;
        transform.position = Utilities.v3_zero;
        rigidbody.transform.position = pos;
    }

    private void SetSkin(SkinSprites SkinSprites)
    {
        // Parts 0 to 3 get the hands sprite and part 4 gets the skin sprite. The loop then breaks,
        // so any later parts keep their sprites.
        for (int i = 0; i < CharacterParts.Length; i++)
        {
            if (i < 4)
            {
                CharacterParts[i].sprite = SkinSprites.hands;
            }
            else if (i == 4)
            {
                CharacterParts[i].sprite = SkinSprites.skin;
                break;
            }
        }
    }


    protected virtual void Move()
    {
        // Uses the Speed that SetSpeed computed earlier in the same Update, so velocity reflects
        // this frame's weight, boost and slowdown.
        rigidbody.velocity = moveDirection * Speed;
    }

    public void AddHealth(int amount)
    {
        Health += amount;
    }

    // take a damage
    public virtual void GetHit(int amount, Character enemy)   // 맞는 사람입장의 함수
    {
        // A null enemy, a dead target or a death already in progress ignores the hit completely:
        // no effects, damage or kill credit.
        if (enemy != null && IsAlive && !isDieProcessBegun)
        {
            hitTime = Time.time;
            isHitted = true;


            // Effects scale with damage. Below 30 there is one splash, from 30 to 99 there are
            // two, and from 100 up there are three; candy bags get one, one and two candy bursts
            // instead. Each splash is thrown along the attacker's facing direction, and bunnies
            // pass true to SpreadBlood.
            if (amount < 30)
            {
                if (isBunny)
                {
                    BloodPool.Instance.SpreadBlood(rigidbody.position, enemy.rotationDirection, true);
                }
                else if(isCandyBag)
                {
                    CandyPool.Instance.SpreadCandy(rigidbody.position, enemy.rotationDirection);
                }
                else
                {
                    BloodPool.Instance.SpreadBlood(rigidbody.position, enemy.rotationDirection, false);
                }
            }
            else if (amount < 100)
            {
                if (isBunny)
                {
                    BloodPool.Instance.SpreadBlood(rigidbody.position, enemy.rotationDirection, true);
                    BloodPool.Instance.SpreadBlood(rigidbody.position, enemy.rotationDirection, true);
                }
                else if (isCandyBag)
                {
                    CandyPool.Instance.SpreadCandy(rigidbody.position, enemy.rotationDirection);
                }
                else
                {
                    BloodPool.Instance.SpreadBlood(rigidbody.position, enemy.rotationDirection, false);
                    BloodPool.Instance.SpreadBlood(rigidbody.position, enemy.rotationDirection, false);
                }
            }
            else if (amount >= 100)
            {
                if (isBunny)
                {
                    BloodPool.Instance.SpreadBlood(rigidbody.position, enemy.rotationDirection, true);
                    BloodPool.Instance.SpreadBlood(rigidbody.position, enemy.rotationDirection, true);
                    BloodPool.Instance.SpreadBlood(rigidbody.position, enemy.rotationDirection, true);
                }
                else if (isCandyBag)
                {
                    CandyPool.Instance.SpreadCandy(rigidbody.position, enemy.rotationDirection);
                    CandyPool.Instance.SpreadCandy(rigidbody.position, enemy.rotationDirection);
                }
                else
                {
                    BloodPool.Instance.SpreadBlood(rigidbody.position, enemy.rotationDirection, false);
                    BloodPool.Instance.SpreadBlood(rigidbody.position, enemy.rotationDirection, false);
                    BloodPool.Instance.SpreadBlood(rigidbody.position, enemy.rotationDirection, false);
                }
            }

            if (!isColorChanged && isBunny == false)
            StartCoroutine(CharacterDamageColorChange());

            // The shield cuts the damage by its percentage, and the cast truncates the result. For
            // example, 30 damage at 50% shield removes 15 health, and 7 damage at 50% removes 3.
            Health -= (int)(amount * (1f - (shieldProtectionPergentage / 100f)));

            // Health was just clamped to 0 at the lowest, so this detects the killing blow. The
            // killer's KillCount always goes up. Notifications appear only when the local player
            // is the killer or the victim, and the player killing a chicken, bunny, candy bag or
            // yeti shows none.
            if (Health <= 0 && enemy != null)
            {
                if (enemy == GameManager.Instance.playerCharacter)
                {
                    if (isZombie)
                        NotificationSystem.Instance.PushNotification(NotificationType.Kill, "!!!Zombie!!!");
                    else if (isChicken == false && isZombie == false && isBunny == false && isCandyBag == false && isYeti == false)
                        NotificationSystem.Instance.PushNotification(NotificationType.Kill, nameText.text);
                }
                else if (this == GameManager.Instance.playerCharacter)
                {
                    NotificationSystem.Instance.PushNotification(NotificationType.Die, enemy.nameText.text);
                }
                enemy.KillCount++;
            }
        }
    }

    /// <summary>
    /// The environment overload has no attacker, so it causes no effects, slowdown, kill credit or
    /// alive check. The gas mask reduces only gas damage, truncated the same way as the shield.
    /// </summary>
    public virtual void GetHit(int amount, bool fromGas)   // 맞는 사람입장의 함수
    {
        if (fromGas)
        {
            Health -= (int)(amount * (1f - (maskProtectionPergentage / 100f)));
        }
        else
        {
            Health -= (amount);
        }
    }





    /// <summary>
    /// Switches the active holder to the ranged weapon and sets body mass to base mass plus weapon
    /// mass. This expects rangeWeapon.Weapon to be set beforehand, for example by SetRangeWeapon.
    /// </summary>
    public virtual void EquipRangeWeapon()
    {
        Mode = WeaponMode.Range;

        meleeWeapon.gameObject.SetActive(false);
        rangeWeapon.gameObject.SetActive(true);

        rangeWeapon.Equip();

        rigidbody.mass = Values.Instance.CharacterMass + rangeWeapon.Weapon.Data.mass;
    }

    /// <summary>
    /// Melee counterpart: hides the ranged holder, equips the melee weapon and adds its mass to the
    /// body.
    /// </summary>
    public virtual void EquipMeleeWeapon()
    {
        Mode = WeaponMode.Melee;

        rangeWeapon.gameObject.SetActive(false);
        meleeWeapon.gameObject.SetActive(true);

        meleeWeapon.Equip();

        rigidbody.mass = Values.Instance.CharacterMass + meleeWeapon.Data.mass;

    }

    public void SetRangeWeapon(RangeWeaponType rangeWeaponType)
    {
        rangeWeapon.SetWeapon(GameManager.Instance.GetRangeWeapon(rangeWeaponType));
    }

    /// <summary>
    /// The int overloads cast straight to the weapon enum without a range check, so callers must
    /// pass a defined enum value.
    /// </summary>
    public void SetRangeWeapon(int index)
    {
        SetRangeWeapon((RangeWeaponType)index);
    }

    public void SetMeleeWeapon(MeleeWeaponType meleeWeaponType)
    {
        meleeWeapon.SetWeapon(GameManager.Instance.GetMeleeWeapon(meleeWeaponType));
    }

    public void SetMeleeWeapon(int index)
    {
        SetMeleeWeapon((MeleeWeaponType)index);
    }

    /// <summary>
    /// Rebuilds speed from scratch every frame. The base speed is divided by (Mass + weapon mass) /
    /// Mass, so with Mass 10 and a weapon of mass 5 it is divided by 1.5. Boost then adds up to
    /// (SpeedBoostMultiplier - 1) of that value, ramping linearly over ReachMaximumBoostTime. With
    /// a multiplier of 1.5, halfway through the ramp adds 25%. After that the result is multiplied
    /// by speedMultiplier, then by the hit slowdown, and then by the weapon's firing multiplier
    /// while a ranged attack is active.
    /// </summary>
    public void SetSpeed()
    {
        speed = Values.Instance.CharacterSpeed;

        if (mode == WeaponMode.Range)
        {
            speed /= (Mass + rangeWeapon.Weapon.Data.mass) / Mass;
        }
        else
        {
            speed /= (Mass + meleeWeapon.Data.mass) / Mass;
        }

        if (BoostEnabled)
        {
            float boostSpeedFactor = 1f;
            // A ramp time of zero or less skips the division and applies the full bonus
            // immediately.
            if (Values.Instance.ReachMaximumBoostTime > 0)
            {
                boostSpeedFactor = ((Time.time - boostEnabledTime) / Values.Instance.ReachMaximumBoostTime);
            }

            speed += speed * (Values.Instance.SpeedBoostMultiplier - 1f) * ((boostSpeedFactor > 1f) ? 1f : boostSpeedFactor);
        }

        speed *= speedMultiplier;

        if (wasItShot)
        {
            speed *= Values.Instance.HitSlowDownMultiplier;
        }

        if (mode == WeaponMode.Range && rangeWeapon.OnAction)
        {
            speed *= rangeWeapon.Weapon.Data.speedMultiplierOnFire;
        }


        // The animation rate is 0.5 + speed / 10, so speed 5 plays at 1.0. A body that is standing
        // still, judged by the velocity from the previous Move, freezes the animation at 0.
        CharacterAnimator.SetFloat("speedMultiplier", 0.5f + speed/10f);

        if (rigidbody.velocity == Vector2.zero)
        {
            CharacterAnimator.SetFloat("speedMultiplier", 0f);
        }
    }

    public virtual void GetPowerUp(PowerUpType powerUpType)
    {
        // Every pickup is recorded, including types with no effect here. The default case only
        // returns after the list and counter have already been updated.
        powerUpList.Add(powerUpType);
        powerUpText.text = powerUpList.Count.ToString();

        switch (powerUpType)
        {
            case PowerUpType.HealthRegen:

                healthRegenEnabled = true;
                healthRegen += Values.Instance.HealthRegenAmount;
                // Each HealthRegen pickup adds to the amount healed per tick rather than the tick
                // rate, and restarts the wait before the next tick.
                lastRegenTime = Time.time + Values.Instance.HealthRegenRate;

                break;
            case PowerUpType.Speed:

                SpeedMultiplier *= Values.Instance.SpeedUpAmount;

                break;
            case PowerUpType.BulletSpeed:

                rangeWeapon.SpeedMultiplier *= Values.Instance.SpeedUpAmount;

                break;
            case PowerUpType.Shield:

                // Each shield pickup covers the same fraction of the remaining unprotected part.
                // With a 50% setting, the first pickup gives 50, the second 75 and the third 87.5,
                // so protection never reaches 100.
                shieldProtectionPergentage += (100f - shieldProtectionPergentage) * (Values.Instance.ShieldProtectionPergentage / 100f);

                break;
            case PowerUpType.GasMask:

                maskProtectionPergentage += (100f - maskProtectionPergentage) * (Values.Instance.MaskProtectionPergentage / 100f);

                break;
            default:

                return;
        }
    }

    /// <summary>
    /// Acts only when a ranged weapon is out of ammo and its cooldown has passed. The local player
    /// drops it, sees a reload notice and, if the inventory holds a weapon with ammo, equips that
    /// weapon and empties the slot. If the player is touching an idle ranged weapon at that moment,
    /// its data goes into the freed slot and the map object goes back to its pool. Otherwise the
    /// player falls back to fists. Other characters switch to melee without dropping the ranged
    /// weapon.
    /// </summary>
    private void EmptyWeaponDrop()
    {
        if (mode == WeaponMode.Range && rangeWeapon.Weapon.Data.ammo == 0 && rangeWeapon.Weapon.CoolDownFinish < Time.time)
        {
            if (this == GameManager.Instance.playerCharacter)
            {
                rangeWeapon.FinishAttack();
                rangeWeapon.DropWeapon();

                NotificationSystem.Instance.PushNotification(NotificationType.Reload);

                if (GameManager.Instance.playerCharacter.Inventory != null && GameManager.Instance.playerCharacter.Inventory.ammo > 0)
                {
                    rangeWeapon.SetWeapon(GameManager.Instance.playerCharacter.Inventory);

                    GameManager.Instance.playerCharacter.Inventory = null;

                    if (collectible != null && collectibleType == CollectibleType.IdleRangeWeapon)
                    {
                        IdleRangeWeapon idleRangeWeapon = collectible.GetComponent<IdleRangeWeapon>();
                        GameManager.Instance.playerCharacter.Inventory = idleRangeWeapon.Data;
                        MapGenerator.Instance.ReturnRangeWeapon(idleRangeWeapon);
                    }

                    EquipRangeWeapon();
                }
                else
                {
                    EquipMeleeWeapon();
                }
            }
            else
            {
                EquipMeleeWeapon();
            }
        }
    }

    public void SetRotation(Vector2 direction)
    {
        // The body rotation is set in degrees, and both weapons get the normalized direction so
        // aiming matches the visual facing.
        rigidbody.rotation = Utilities.DegFromVector2(direction);
        rangeWeapon.Direction = direction.normalized;
        meleeWeapon.Direction = direction.normalized;
    }

    protected virtual void Update()
    {
        if (isAlive)
        {
            // The area check runs about once a second. Being outside applies OutsideDamage through
            // the gas overload, so the gas mask reduces it and it neither slows the character nor
            // triggers hit effects.
            if (checkPosition + 1f <= Time.time)
            {
                if (!GameManager.Instance.IsPositionInsideOfArea(position))
                {
                    GetHit(Values.Instance.OutsideDamage, true);
                }
                checkPosition = Time.time;
            }

            // Regeneration heals the accumulated healthRegen each HealthRegenRate seconds, through
            // the Health setter so it stays capped.
            if (healthRegenEnabled)
            {
                if (lastRegenTime <= Time.time)
                {
                    Health += healthRegen;
                    lastRegenTime = Time.time + Values.Instance.HealthRegenRate;
                }
            }

            uiContainer.position = position;

            // The budget changes by a fixed step per frame, not per second. It drains by 0.016 and
            // refills by about 0.0107, so draining is 1.5 times faster than refilling. The refill
            // can overshoot SpeedBoostDuration by less than one step.
            if (BoostEnabled)
            {
                BoostDuration -= 0.016f;
            }
            else
            {
                if (BoostDuration < Values.Instance.SpeedBoostDuration)
                {
                    BoostDuration += 0.0106666675f;
                }
            }

            // The order matters. The aim range must be current before AutoAim runs later in this
            // frame, and SetSpeed must run before Move so the velocity uses this frame's speed.
            SetAimRange();
            SetSpeed();
            Move();

            // A zero rotation direction keeps the previous facing instead of snapping to angle 0.
            if (rotationDirection != Vector2.zero)
            {
                SetRotation(rotationDirection);
            }
            if (wasItShot == false)
            {
                if (isHitted == true)
                {
                    isHitted = false;
                }
            }

            // Checked after movement, so an emptied weapon is swapped in the same frame its
            // cooldown ends.
            EmptyWeaponDrop();

            if (AutoAimActive)
            {
                AutoAim();

                // The target's direction is blended into rotationDirection at 8 * deltaTime per
                // frame. The new facing is applied by SetRotation on the next Update, so aim turns
                // smoothly rather than snapping.
                if (_target != null && _target.index != index)
                {
                    if (_target.IsAlive)
                    {
                        isAutoAimActive = true;

                        rotationDirection = Vector3.Lerp(rotationDirection, GameMath.DirectionCalculate(rigidbody.position, _target.rigidbody.position), 8f * Time.deltaTime);
                    }
                    else
                    {
                        isAutoAimActive = false;
                    }
                }
                else
                {
                    isAutoAimActive = false;
                }
            }


            // Once only one participant remains, any character still alive starts DieProcess. For
            // the local player, that path grants the win reward before the usual removal.
            if (GameManager.Instance.PlayerCount == 1 && isDieProcessBegun == false)
            {
                StartCoroutine(DieProcess());
            }
        }
    }

    public virtual void SetCollectable(CollectibleType collectibleType, Transform collectible)
    {
        // An ammo box is ignored while no ranged weapon is held, so it cannot become the current
        // collectible.
        if (collectibleType == CollectibleType.AmmoBox)
        {
            if (this.rangeWeapon.Weapon == null)
            {
                return;
            }
        }

        this.collectibleType = collectibleType;
        this.collectible = collectible;
    }

    public virtual void RemoveCollectable(CollectibleType collectibleType)
    {
        // The slot is cleared only when the type matches, so leaving one collectible does not
        // clear a different one recorded later.
        if (this.collectibleType == collectibleType)
        {
            collectible = null;
            this.collectibleType = CollectibleType.None;
        }
    }

    public void FinishAttack()
    {
        // Only an active ranged attack needs ending, because melee attacks have no ongoing state
        // here.
        if (Mode == WeaponMode.Range && rangeWeapon.OnAction)
        {
            rangeWeapon.FinishAttack();
        }

    }

    public virtual void Attack()
    {
        if (!isDieProcessBegun)
        {
            // A ranged attack fires and finishes in one call, so each Attack call is a single shot
            // rather than sustained fire.
            if (Mode == WeaponMode.Range)
            {
                rangeWeapon.Attack();
                rangeWeapon.FinishAttack();
            }
            else
            {
                meleeWeapon.Attack();
            }
        }

    }


    protected virtual void Die()
    {
        // Moves the body far off the map to (-2000, -2000) instead of destroying it. Tint and
        // hiding are reset so the next life starts unflashed and visible to AutoAim.
        rigidbody.position = Utilities.v2_one * -2000;

        for (int i = 0; i < CharacterParts.Length; i++)
        {
            CharacterParts[i].color = Color.white;
        }
        isColorChanged = false;
        hiding = false;
    }

    public virtual IEnumerator PushBack()
    {
        // The push goes opposite to the current moveDirection, so a character that is not moving
        // has a zero offset and stays put.
        Vector2 target = rigidbody.position + moveDirection * -1 * Values.Instance.PushBackForce;
        float time = Time.time;
        // WaitUntil runs this predicate every frame. Each run zeroes velocity and eases the body 2
        // * deltaTime of the way toward the target. It stops within 1 unit of the target or after
        // 1 second, whichever comes first.
        yield return new WaitUntil(() =>
        {
            rigidbody.velocity = Vector2.zero;
            rigidbody.position = Vector2.Lerp(rigidbody.position, target, 2f * Time.deltaTime);
            if (GameMath.DistanceCalculate(rigidbody.position, target) < 1f || Time.time - time > 1f)
            {
                return true;
            }

            return false;

        });
    }

    protected void StartRotationLerp()
    {
        IEnumerator IE_LERP_ROTATION = LerpRotation();

        if (isLerpActive == false)
        {
            isLerpActive = true;
            StartCoroutine(IE_LERP_ROTATION);
        }
        else
        {
            StopCoroutine(IE_LERP_ROTATION);
            RotationLerpInterrupt();

            isLerpActive = true;
            StartCoroutine(IE_LERP_ROTATION);
        }
    }

    protected void RotationLerpInterrupt()
    {
        isLerpRotationInterrupted = true;

    }

    private IEnumerator LerpRotation()
    {
        yield return new WaitUntil(delegate
        {
            return true;
        });
    }

    private void AutoAim()
    {
        Vector3 myPos = rigidbody.position;

        for (int i = 1; i < hits.Length; i++)
        {
            hits[i] = null;
        }

        // The layer mask selects only the hitbox layer. At most four results fit in the buffer,
        // and the returned count limits which entries are read.
        enemyCount = Physics2D.OverlapCircleNonAlloc(myPos, aimRange, hits, 1 << GameLayers.HitBox.Value);

        // A count of one or zero leaves no target. When there are more hits, the nearest hitbox
        // whose parent is tagged Character wins, as long as it belongs to another regular
        // character that is alive and not hiding. The 999 starting distance ignores anything
        // farther than that.
        if (enemyCount > 1)
        {
            float closestDist = 999;
            _target = null;

            for (int i = 0; i < enemyCount; i++)
            {
                if (hits[i].transform.parent.CompareTag("Character"))
                {
                    Character p = hits[i].GetComponent<HitBox>().Owner;

                    if (p != this && !p.isZombie && !p.isChicken && !p.isBunny && !p.isCandyBag && !p.isYeti && p.IsAlive && !p.Hiding)
                    {
                        float dist = GameMath.DistanceCalculate(myPos, p.rigidbody.position);
                        if (dist < closestDist)
                        {
                            closestDist = dist;
                            _target = p;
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

    public Character GetTarget()
    {
        return _target;
    }

    protected virtual void TargetColorChange(Color c)
    {

    }

    /// <summary>
    /// The base version returns the character's own body position whatever pos is given. Subclasses
    /// can override it.
    /// </summary>
    public virtual Vector2 GetNearestPetLocation(Vector2 pos)
    {
        return position;
    }

    private void SetAimRange()
    {
        // The ranged weapon's aim range applies whenever one is held, even if melee is the active
        // mode.
        if (rangeWeapon.Weapon != null)
        {
            aimRange = rangeWeapon.Weapon.Data.aimRange;
        }
        else
        {
            aimRange = meleeWeapon.Data.aimRange;
        }
    }

    /// <summary>
    /// Tints every part for 0.1 s and then restores white. Die also restores white and clears the
    /// flag for a character that dies mid-flash.
    /// </summary>
    private IEnumerator CharacterDamageColorChange()
    {
        isColorChanged = true;

        for (int i = 0; i < CharacterParts.Length; i++)
        {
            CharacterParts[i].color = damagedColor;
        }

        yield return wfs;

        for (int i = 0; i < CharacterParts.Length; i++)
        {
            CharacterParts[i].color = Color.white;
        }

        isColorChanged = false;
    }

    public virtual IEnumerator DieProcess()
    {
        // Set before the first yield so the Health setter, GetHit and Attack see it in the same
        // frame and do not start a second death.
        isDieProcessBegun = true;

        CharacterAnimator.SetBool("isPlaying", true);

        // A screenshot is taken at most once per match, and only while the local player is alive.
        // This happens when another character dies with two participants left, or when the local
        // player dies with two or three left.
        if (GameManager.Instance.PlayerCount == 2 && this != GameManager.Instance.playerCharacter)
        {
            if (!GameManager.Instance.screenshotTaken)
            {
                if (GameManager.Instance.playerCharacter.isAlive)
                {
                    TakeScreenShot();
                }
            }
        }
        else if (this == GameManager.Instance.playerCharacter && (GameManager.Instance.PlayerCount == 2 || GameManager.Instance.PlayerCount == 3))
        {
            if (!GameManager.Instance.screenshotTaken)
            {
                if (GameManager.Instance.playerCharacter.isAlive)
                {
                    TakeScreenShot();
                }
            }
        }

        FinishAttack();

        // When this death ends the match, the local player earns one star and confetti fires.
        // Every character here waits 1.4 s before the death visuals.
        if (GameManager.Instance.PlayerCount == 1)
        {
            if (this == GameManager.Instance.playerCharacter)
            {
                DalraVo.Currency.CurrencyManager.Instance.StarCurrency.Earn(1);
                GameManager.Instance.FireConfetti();
            }
            yield return new WaitForSeconds(1.4f);
        }


        // Each collected power-up drops as a bubble 1 to 5 units away in a random direction. The
        // drop is skipped when the pool has no free item.
        for (int i = 0; i < powerUpList.Count; i++)
        {
            PowerUpCollectible pow = PowerUpPool.Instance.GetItem();
            if (pow != null)
            {
                pow.Initialize(rigidbody.position + Random.insideUnitCircle.normalized * Random.Range(1f, 5f), PowerUpCollectibleType.Bubble, powerUpList[i]);
            }
        }

        uiContainer.gameObject.SetActive(false);
        isAlive = false;
        rigidbody.simulated = false;

        // When the local player dies, the target marker of whatever it was aiming at is hidden.
        // The component to change is chosen from the target's kind flags. Any other character
        // calls the overridable TargetColorChange hook instead.
        if (this == GameManager.Instance.playerCharacter)
        {
            if(_target != null)
                if (_target.IsAlive)
                {
                if (_target.isZombie)
                {
                    _target.GetComponent<ZombieCharacter>().TargetPoint.color = new Color(1f, 1f, 1f, 0f);
                }
                else if (_target.isChicken)
                {
                    _target.GetComponent<Chicken>().TargetPoint.color = new Color(1f, 1f, 1f, 0f);
                }
                else if (_target.isBunny)
                {
                    _target.GetComponent<Bunny>().TargetPoint.color = new Color(1f, 1f, 1f, 0f);
                }
                else if (_target.isCandyBag)
                {
                    _target.GetComponent<CandyBag>().TargetPoint.color = new Color(1f, 1f, 1f, 0f);
                }
                else if (_target.isYeti)
                {
                    _target.GetComponent<YetiCharacter>().TargetPoint.color = new Color(1f, 1f, 1f, 0f);
                }
                else
                {
                    _target.GetComponent<AICharacter>().TargetPoint.color = new Color(1f, 1f, 1f, 0f);
                }
            }
        }
        else
        {
            TargetColorChange(new Color(1f, 1f, 1f, 0f));
        }


        if (isYeti == false)
        {
            CharacterAnimator.Play("CharacterDieAnim", -1, 0f);
        }

        if(isChicken == false && isBunny == false && isCandyBag == false && isYeti == false)
        {
            DeathIconPool.Instance.SetDeathIcon(rigidbody.gameObject.transform.localPosition);
        }

        // Waiting one frame lets the animator enter the death state before its length is read.
        // Otherwise the wait could use the length of the previous state.
        yield return wfef;

        yield return new WaitForSeconds(CharacterAnimator.GetCurrentAnimatorStateInfo(0).length);

        // Scale, animator flag and death flag are restored only after the animation, and Die parks
        // the body off the map last.
        rigidbody.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        CharacterAnimator.SetBool("isPlaying", false);
        Die();
        isDieProcessBegun = false;
    }

    private void TakeScreenShot()
    {
        // The screenshot runs as a coroutine on the screen object. The match flag is set right
        // away, so other deaths in the same frame do not take another one.
        StartCoroutine(GameScreen.Instance.TakeScreenshot());

        GameManager.Instance.screenshotTaken = true;

        GameScreen.Instance.ssButtonRect.anchoredPosition = GameScreen.Instance.startingPos;
    }
}
