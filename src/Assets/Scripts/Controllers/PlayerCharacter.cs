/*
 * Drives the locally controlled character in a Unity game. It turns UI button, analog stick and
 * keyboard or mouse input into attacks, movement, weapon switching and pickups, and mirrors
 * weapon, ammo, cooldown and boost state onto on-screen widgets. Handlers subscribed in OnEnable
 * only record state (move direction, secondaryButtonTime, isAttackActive), and Update polls that
 * state each frame while alive to run the hold-to-drop timer, the boost display and the reload
 * display. The loadout is one melee weapon, one equipped range weapon and one spare range weapon
 * in Inventory. SetCollectable picks a secondary button mode for whatever the player stands on,
 * and Button_OnSecondaryButtonClicked later acts on that mode. Death writes round stats to
 * ScoreManager, lowers the player count and ends the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DalraVo.Character;
using DalraVo.Achievement;
using TMPro;

public class PlayerCharacter : Character
{
    public SecondaryButton secondaryButton;
    public PrimaryButton primaryButton;
    public BoostButton boostButton;
    /// <summary>
    /// Spare range weapon carried next to the equipped one; null means the slot is empty. It is
    /// cleared in Awake, Initialize, Die and when a hold on the secondary button reaches dropTime.
    /// </summary>
    [HideInInspector] RangeWeaponData inventory;
    public RangeWeaponData Inventory { get => inventory; set => inventory = value; }
    /// <summary>
    /// Mirrors the primary and secondary weapon sprites; it is kept in step with
    /// secondaryButton.switchImage by the Equip methods and the drop and pickup paths.
    /// </summary>
    public WebGlInventory InventoryContainer;
    /// <summary>
    /// Shown and hidden by CheckReloadingStatus, which also sets its fill each frame while a
    /// cooldown runs.
    /// </summary>
    public ReloadCoolDownNotifierItem reloadCoolDown;
    public CoolDownNotifierItem boostCoolDown;
    public DropNotifier dropCooldown;

    /// <summary>
    /// Candidate points searched by GetNearestPetLocation.
    /// </summary>
    public Transform[] PetLocations;
    /// <summary>
    /// Last visibility given to reloadCoolDown, so Show and Hide are called only when the state
    /// flips, not every frame.
    /// </summary>
    private bool reloading;
    /// <summary>
    /// Time.time at Initialize; feeds the play-time achievement and the survive time recorded in
    /// Die, which resets it to 0.
    /// </summary>
    private float playTimeStart;
    /// <summary>
    /// Per-round pickup counters shown on the game screen; Initialize zeroes them, while
    /// ScoreManager keeps the lifetime totals.
    /// </summary>
    private int goldenEggCount = 0;
    private int halloweenCandyCount = 0;
    private int easterEggCount = 0;
    /// <summary>
    /// ChangeWeapon accepts a new scroll or Q input only when more than 0.25 s have passed since
    /// the last accepted one.
    /// </summary>
    private float weaponChangeCooldown = .25f;
    private float weaponChangeTime;

    //Settings to give gamer a little bit time about drop weapon
    private float secondaryButtonTime;
    /// <summary>
    /// secondaryButtonTime is the time the secondary button went down, or 0 when it is up;
    /// switchTime is how long it has been held. Releasing before switchDelay (1 s) switches
    /// weapons, holding between 1 s and dropTime (2 s) shows drop progress, and reaching 2 s drops
    /// Inventory.
    /// </summary>
    private float switchTime;
    private float switchDelay = 1f;
    private float dropTime = 2f;

    public override float BoostDuration
    {
        get => base.BoostDuration;
        set
        {
            base.BoostDuration = value;
            // Fraction of the full boost left, e.g. 2.5 s remaining of a 5 s SpeedBoostDuration
            // fills the button to 0.5.
            var fillAmount = value / Values.Instance.SpeedBoostDuration;
            boostButton.SetFill(fillAmount);
        }
    }

    public override int KillCount
    {
        get => base.KillCount;
        set
        {
            base.KillCount = value;
            UIScreenController.Instance.gameScreen.SetKillCount(value);
            // Best-kill compares this round's count alone, while total-kill adds it to
            // ScoreManager.TotalKillCount, e.g. 40 + 3 is checked as 43.
            DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(AchievementType.BestKillCount, value);
            DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(AchievementType.TotalKillCount, ScoreManager.TotalKillCount + value);
        }
    }

    private void OnEnable()
    {
        // These are static events, so the handlers must be removed in OnDisable. Die deactivates
        // the GameObject, which unsubscribes all input, and Initialize reactivates it, which
        // subscribes again.
        AnalogController.OnAnalogstickValueChange += AnalogController_OnAnalogstickValueChange;
        PrimaryButton.OnPrimaryButtonStatus += PrimaryButton_OnPrimaryButtonStatus;
        SecondaryButton.OnSecondaryButtonPressed += Button_OnSecondaryButtonClicked;
        SecondaryButton.onPressed += ClickInventoryButton;
    }

    private void OnDisable()
    {
        AnalogController.OnAnalogstickValueChange -= AnalogController_OnAnalogstickValueChange;
        PrimaryButton.OnPrimaryButtonStatus -= PrimaryButton_OnPrimaryButtonStatus;
        SecondaryButton.OnSecondaryButtonPressed -= Button_OnSecondaryButtonClicked;
        SecondaryButton.onPressed -= ClickInventoryButton;
    }

    protected override void Awake()
    {
        base.Awake();
        Inventory = null;
    }

    public override void Initialize(Vector3 pos, string name, SkinSprites skin, Sprite rankBadge)
    {
        // SetActive(true) runs OnEnable and hooks up the input handlers before base.Initialize
        // places the character.
        Inventory = null;
        gameObject.SetActive(true);
        base.Initialize(pos, name, skin, rankBadge);
        playTimeStart = Time.time;
        goldenEggCount = 0;
        easterEggCount = 0;
        halloweenCandyCount = 0;
    }

    protected override void Update()
    {
        // Player-only checks run only while alive, but base.Update runs every frame regardless.
        if (IsAlive)
        {
            // Lifetime play time in whole minutes, truncated, e.g. 3540 s stored plus 90 s this
            // round gives 3630 / 60 = 60. It is rechecked every frame.
            DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(AchievementType.TotalPlayTime, (int)((ScoreManager.TotalPlayTime + (Time.time - playTimeStart)) / 60));
            DropAndChangeWeaponCheck();
            CheckBoostStatus();
            CheckReloadingStatus();
        }
        base.Update();
    }

    /// <summary>
    /// True while the primary attack input is held; set by Attack, cleared on release and in Die.
    /// </summary>
    private bool isAttackActive;

    private void CheckReloadingStatus()
    {
        // If Mode is neither Range nor Melee, the widget follows isAttackActive with progress 1.
        bool checkStatus = isAttackActive;
        float reloadingStatus = 1f;
        if (Mode == WeaponMode.Range)
        {
            if (rangeWeapon.Weapon.CoolDownFinish > Time.time)
            {
                checkStatus = true;
                // Progress from 0 to 1 through the cooldown, e.g. coolDown 2 with CoolDownFinish
                // 0.5 s away gives 1 - 0.5 / 2 = 0.75.
                reloadingStatus = 1 - (rangeWeapon.Weapon.CoolDownFinish - Time.time) / rangeWeapon.Weapon.Data.coolDown;
            }
            else
            {
                checkStatus = false;
            }
        }
        else if (Mode == WeaponMode.Melee)
        {
            if (meleeWeapon.CoolDownFinish > Time.time)
            {
                checkStatus = true;
                reloadingStatus = 1 - (meleeWeapon.CoolDownFinish - Time.time) / meleeWeapon.Data.coolDown;
            }
            else
            {
                checkStatus = false;
            }
        }

        if (checkStatus != reloading)
        {
            reloading = checkStatus;
            if (reloading) reloadCoolDown.Show();
            else reloadCoolDown.Hide();
        }


        if (reloading)
        {
            if (Mode == WeaponMode.Range)
            {
                // Range mode also passes the remaining ammo; melee passes 0 because it has no
                // ammo.
                reloadCoolDown.SetStatus(reloadingStatus, Mode, rangeWeapon.Weapon.Data.ammo);
            }
            else if (Mode == WeaponMode.Melee)
            {
                reloadCoolDown.SetStatus(reloadingStatus, Mode, 0);
            }
        }
    }

    private void ChangeWeapon()
    {
        // Any scroll movement in either direction, or a Q press, counts as a switch request.
        if (Input.GetAxis("Mouse ScrollWheel") > 0f || Input.GetAxis("Mouse ScrollWheel") < 0f || Input.GetKeyDown(KeyCode.Q))
        {
            // Needs an equipped range weapon, and the throttle keeps one scroll gesture that spans
            // several frames from switching repeatedly.
            if (Time.time - weaponChangeTime > weaponChangeCooldown && rangeWeapon.Weapon != null)
            {
                weaponChangeTime = Time.time;
                SwitchWeapon();
            }
        }
    }

    private void DropInventoryWeaponOnWeb()
    {
        if (Input.GetKeyDown(KeyCode.F) || Input.GetMouseButtonDown(2))
        {
            // Backdates the press by dropTime, so the next DropAndChangeWeaponCheck sees a hold of
            // at least 2 s and drops Inventory at once. For example, a press at 10 s stores 8 s,
            // and switchTime becomes 2.
            secondaryButtonTime = Time.time - dropTime;
        }
        if (Input.GetKeyUp(KeyCode.F) || Input.GetMouseButtonUp(2))
        {
            secondaryButtonTime = 0;
        }
    }

    private void ClickInventoryButton(bool clicked)
    {
        // A press records the start time. A release zeroes it, which the next Update reads as the
        // end of the hold.
        if (clicked)
        {
            secondaryButtonTime = Time.time;
        }
        else
        {
            secondaryButtonTime = 0;
        }
    }    

    private void DropAndChangeWeaponCheck()
    {
        // While held, switchTime keeps growing. Drop feedback only applies in Switch mode with a
        // spare weapon, but switchTime still counts otherwise, so a short tap can still switch.
        if (secondaryButtonTime != 0)
        {
            switchTime = Time.time - secondaryButtonTime;
            if (secondaryButton.Mode == SecondaryButtonMode.Switch && Inventory != null)
            {
                if (switchTime >= switchDelay && switchTime <= dropTime)
                {
                    if (!dropCooldown.Showing)
                    {
                        dropCooldown.Show();
                    }
                    var prog = dropTime - switchDelay;
                    // With switchDelay 1 and dropTime 2, prog is 1, so a 1.5 s hold gives a fill
                    // of 0.5.
                    var fillAmount = (switchTime - switchDelay) * prog;
                    secondaryButton.WeaponDropBack.fillAmount = fillAmount;
                    dropCooldown.SetStatus(fillAmount);
                }
                else
                {
                    if (dropCooldown.Showing)
                    {
                        dropCooldown.Hide();
                    }
                    secondaryButton.WeaponDropBack.fillAmount = 0;
                }
                // Reaching dropTime discards the spare weapon. Zeroing secondaryButtonTime sends
                // the next frame into the release branch with switchTime of at least 2, which
                // hides the widget without switching.
                if (Inventory != null && switchTime >= dropTime)
                {
                    NotificationSystem.Instance.PushNotification(NotificationType.CollectWeapon, Inventory.name, inventory.uiSprite, "Weapon dropped");
                    Inventory = null;
                    if (Inventory == null)
                    {
                        // In melee mode, with no spare left, nothing remains to switch to, so the
                        // button is turned off.
                        if (Mode == WeaponMode.Melee)
                        {
                            secondaryButton.SetButtonMode(SecondaryButtonMode.None);
                        }
                        secondaryButton.switchImage.sprite = meleeWeapon.Data.uiSprite;
                        InventoryContainer.SetSecondary(meleeWeapon.Data.uiSprite);
                        secondaryButtonTime = 0;
                    }
                }
            }
        }
        else if (switchTime != 0)
        {
            // Release branch: switchTime still holds the length of the finished hold, and only a
            // hold shorter than switchDelay counts as a switch tap. switchTime is then zeroed so
            // this branch runs once per release.
            if (switchTime < switchDelay)
            {
                SwitchWeapon();
            }
            if (dropCooldown.Showing)
            {
                dropCooldown.Hide();
            }
            secondaryButton.WeaponDropBack.fillAmount = 0;
            switchTime = 0;
        }
    }

    private void CheckBoostStatus()
    {
        // Boost stays on only while the button is held and time remains; letting go or running out
        // turns it off.
        if (boostButton.IsTouching)
        {
            if (BoostDuration > 0)
            {
                
                BoostEnabled = true;
                boostCoolDown.SetStatus(BoostDuration / Values.Instance.SpeedBoostDuration);
            }
            else if (BoostDuration <= 0)
            {
                BoostEnabled = false;
            }
        }
        else
        {
            BoostEnabled = false;
        }

        // The boost widget is visible exactly while the button is touched, toggled only when the
        // two differ.
        if (boostCoolDown.Showing != boostButton.IsTouching)
        {
            if (boostButton.IsTouching) boostCoolDown.Show();
            else boostCoolDown.Hide();
        }
    }

    public override void Attack()
    {
        // Input is ignored once the death process has started.
        if (!isDieProcessBegun)
        {
            isAttackActive = true;
            if (Mode == WeaponMode.Range)
            {
                rangeWeapon.Attack();

                // Refreshes the ammo text after every range shot.
                UIScreenController.Instance.gameScreen.SetAmmoAmountText(rangeWeapon.Weapon.Data.ammo);
            }
            else
            {
                meleeWeapon.Attack();
            }
        }
    }

    public override void GetHit(int amount, Character enemy)
    {
        // IsAlive is captured before damage so the death analytics fire only on the hit that
        // kills, not on hits landing after death.
        bool checkStatus = IsAlive;

        DamageScreen.Instance.IncreaseDamage(amount);
        base.GetHit(amount, enemy);

        if (Health <= 0 && checkStatus != IsAlive)
        {
            // The weapon-versus-weapon death event is sent only when both sides are in range mode
            // with a weapon equipped.
            if (Mode == WeaponMode.Range && enemy.Mode == WeaponMode.Range &&
            rangeWeapon.Weapon != null && enemy.rangeWeapon.Weapon != null)
            {
                AnalyticUtility.SendEvent($"GD_Player_Death_{rangeWeapon.Weapon.Data.name}_{enemy.rangeWeapon.Weapon.Data.name}");
                AnalyticUtility.LogGD_PlayerWeaponEvent("Death", rangeWeapon.Weapon.Data.name, enemy.rangeWeapon.Weapon.Data.name);
            }
        }
    }

    public override void GetHit(int amount, bool fromGas)
    {
        DamageScreen.Instance.IncreaseDamage(amount);
        base.GetHit(amount, fromGas);

        // Fires whenever health is at or below zero after a gas hit; there is no alive-before
        // check here.
        if (Health <= 0)
        {
            AnalyticUtility.SendEvent("GD_Player_Death_Outside");
            AnalyticUtility.LogGD_PlayerEvent("Death", "Outside");
        }
    }

    private void PrimaryButton_OnPrimaryButtonStatus(PrimaryButton.ButtonStatus status)
    {
        // Pressing calls Attack each time the event reports it; Up ends the attack, and range
        // weapons also need FinishAttack.
        if (status == PrimaryButton.ButtonStatus.Pressing)
        {
            Attack();
        }
        else if (status == PrimaryButton.ButtonStatus.Up)
        {
            isAttackActive = false;
            if (Mode == WeaponMode.Range)
            {
                rangeWeapon.FinishAttack();
            }
        }
    }

    private void Button_OnSecondaryButtonClicked(SecondaryButtonMode buttonMode)
    {
        // Acts on the mode chosen earlier by SetCollectable for the current collectible and
        // collectibleType.
        switch (buttonMode)
        {
            case SecondaryButtonMode.Switch:
                // Switching is not handled here; it comes from the hold timer fed by
                // SecondaryButton.onPressed.
                break;

            case SecondaryButtonMode.CollectBox:
                if (collectibleType == CollectibleType.AmmoBox)
                {
                    rangeWeapon.CollectAmmo();
                    UIScreenController.Instance.gameScreen.SetAmmoAmountText(rangeWeapon.Weapon.Data.ammo);
                    MapGenerator.Instance.ReturnBox(collectible);
                }
                else if (collectibleType == CollectibleType.HealthBox)
                {
                    AddHealth(Values.Instance.CollectHealthAmount);
                    MapGenerator.Instance.ReturnBox(collectible);
                }
                else if (collectibleType == CollectibleType.PowerUpBox)
                {
                    PowerUpCollectible powerUpCollectible = collectible.GetComponent<PowerUpCollectible>();
                    GetPowerUp(powerUpCollectible.PowerUpType);
                    powerUpCollectible.Collect();
                }
                else if (collectibleType == CollectibleType.EasterEgg)
                {
                    CollectEasterEgg(collectible);
                }
                else if (collectibleType == CollectibleType.GoldenEgg)
                {
                    CollectGoldenEgg(collectible);
                }
                break;

            case SecondaryButtonMode.ReplaceMelee:
            case SecondaryButtonMode.CollectMelee:
                // A fist is simply replaced and the ground item goes back to the pool. A real
                // weapon is swapped: the ground item receives data built from the old weapon.
                // SetCollectable then re-runs so the button reflects the weapon now lying there.
                if (meleeWeapon.Data.type == MeleeWeaponType.Fist)
                {
                    MapGenerator.Instance.ReturnMeleeWeapon(collectible.GetComponent<IdleMeleeWeapon>());
                    meleeWeapon.SetWeapon(collectible.GetComponent<IdleMeleeWeapon>().Data);
                }
                else
                {
                    IdleMeleeWeapon idleMeleeWeapon = collectible.GetComponent<IdleMeleeWeapon>();
                    MeleeWeaponData meleeWeaponData = new MeleeWeaponData(meleeWeapon.Data);
                    meleeWeapon.SetWeapon(idleMeleeWeapon.Data);

                    idleMeleeWeapon.SetData(meleeWeaponData);
                    SetCollectable(collectibleType, collectible);
                }
                // In range mode the new melee weapon is stored but not drawn.
                if (Mode == WeaponMode.Melee)
                {
                    EquipMeleeWeapon();
                }
                break;
            case SecondaryButtonMode.ReplaceRange:
            case SecondaryButtonMode.CollectRange:
                if (rangeWeapon.Weapon == null)
                {
                    MapGenerator.Instance.ReturnRangeWeapon(collectible.GetComponent<IdleRangeWeapon>());
                    rangeWeapon.SetWeapon(collectible.GetComponent<IdleRangeWeapon>().Data);
                }
                else
                {
                    IdleRangeWeapon idleRangeWeapon = collectible.GetComponent<IdleRangeWeapon>();
                    RangeWeaponData rangeWeaponData = new RangeWeaponData(rangeWeapon.Weapon.Data);
                    // Ammo is set explicitly so the weapon left on the ground keeps the rounds it
                    // had.
                    rangeWeaponData.ammo = rangeWeapon.Weapon.Data.ammo;
                    rangeWeapon.SetWeapon(idleRangeWeapon.Data);

                    idleRangeWeapon.SetData(rangeWeaponData);
                    SetCollectable(collectibleType, collectible);
                }
                // Picking up a range weapon always equips it, even from melee mode.
                EquipRangeWeapon();
                NotificationSystem.Instance.PushNotification(NotificationType.CollectWeapon, rangeWeapon.Weapon.Data.name, rangeWeapon.Weapon.Data.uiSprite);
                break;

            case SecondaryButtonMode.CollectSecondRange:
                //if player melee and range weapon is not null && inventory is null/ drop range weapon to the ground ->
                //ground range weapon is collected by player.
                if (Mode == WeaponMode.Melee && rangeWeapon.Weapon != null && Inventory == null)
                {
                    MapGenerator.Instance.ReturnRangeWeapon(collectible.GetComponent<IdleRangeWeapon>());
                    rangeWeapon.DropWeapon();
                    rangeWeapon.SetWeapon(collectible.GetComponent<IdleRangeWeapon>().Data);
                    EquipRangeWeapon();
                    NotificationSystem.Instance.PushNotification(NotificationType.CollectWeapon, rangeWeapon.Weapon.Data.name, rangeWeapon.Weapon.Data.uiSprite);
                }
                ///if player range and weapon is not null and inventory is null ->
                ///inventory is changed. 
                else if (Mode == WeaponMode.Range && rangeWeapon.Weapon != null && Inventory == null)
                {
                    MapGenerator.Instance.ReturnRangeWeapon(collectible.GetComponent<IdleRangeWeapon>());
                    Inventory = collectible.GetComponent<IdleRangeWeapon>().Data;
                    NotificationSystem.Instance.PushNotification(NotificationType.CollectWeapon, Inventory.name, Inventory.uiSprite);
                    secondaryButton.switchImage.sprite = Inventory.uiSprite;
                    InventoryContainer.SetSecondary(Inventory.uiSprite);
                }
                else if (Mode == WeaponMode.Melee && rangeWeapon.Weapon != null && Inventory != null)
                {
                    // Same as the first branch: the equipped range weapon is dropped and replaced,
                    // while the spare in Inventory is kept.
                    MapGenerator.Instance.ReturnRangeWeapon(collectible.GetComponent<IdleRangeWeapon>());
                    rangeWeapon.DropWeapon();
                    rangeWeapon.SetWeapon(collectible.GetComponent<IdleRangeWeapon>().Data);
                    EquipRangeWeapon();
                    NotificationSystem.Instance.PushNotification(NotificationType.CollectWeapon, rangeWeapon.Weapon.Data.name, rangeWeapon.Weapon.Data.uiSprite);
                }
                //If player range and weapon is not null and inventory is not null -> Inventory is full info showed.
                else if (Mode == WeaponMode.Range && rangeWeapon.Weapon != null && Inventory != null)
                {
                    // Both slots are full, so nothing is picked up; the button reverts to Switch.
                    NotificationSystem.Instance.PushNotification(NotificationType.InventoryFull);
                    secondaryButton.SetButtonMode(SecondaryButtonMode.Switch);
                }
                break;

        }
    }

    private void SwitchWeapon()
    {
        // Melee with a spare: the spare is loaded into the range slot, Inventory is emptied and
        // the character goes to range mode.
        if (Mode == WeaponMode.Melee && Inventory != null)
        {
            rangeWeapon.SetWeapon(Inventory);
            Inventory = null;
            EquipRangeWeapon();
            NotificationSystem.Instance.PushNotification(NotificationType.CollectWeapon, rangeWeapon.Weapon.Data.name, rangeWeapon.Weapon.Data.uiSprite, "Weapon replaced");
        }
        else if (Mode == WeaponMode.Range || Inventory != null)
        {
            if (Inventory == null)
            {
                //if player range and weapon is not null and inventory is null ->
                //weapon is changed with ground weapon and inventory/ground range weapon is collected by player.
                if (rangeWeapon.Weapon != null && Inventory == null && collectibleType == CollectibleType.IdleRangeWeapon)
                {
                    MapGenerator.Instance.ReturnRangeWeapon(collectible.GetComponent<IdleRangeWeapon>());
                    Inventory = rangeWeapon.Weapon.Data;
                    rangeWeapon.DropWeapon();
                    rangeWeapon.SetWeapon(collectible.GetComponent<IdleRangeWeapon>().Data);
                    EquipRangeWeapon();
                    NotificationSystem.Instance.PushNotification(NotificationType.CollectWeapon, rangeWeapon.Weapon.Data.name, rangeWeapon.Weapon.Data.uiSprite, "Weapon replaced");
                }
                else
                {
                    // No ground weapon: the equipped range weapon is parked in Inventory and the
                    // character goes to melee.
                    if (rangeWeapon.Weapon != null)
                    {
                        rangeWeapon.Weapon.FinishAttack();
                        Inventory = rangeWeapon.Weapon.Data;
                    }
                    EquipMeleeWeapon();
                }
            }
            else
            {
                // Both slots filled: the two swap, e.g. equipped A with spare B becomes equipped B
                // with spare A.
                RangeWeaponData cashInventory = rangeWeapon.Weapon.Data;
                rangeWeapon.SetWeapon(Inventory);
                Inventory = cashInventory;
                EquipRangeWeapon();
                NotificationSystem.Instance.PushNotification(NotificationType.CollectWeapon, rangeWeapon.Weapon.Data.name, rangeWeapon.Weapon.Data.uiSprite, "Weapon replaced");
            }
        }
    }

    private void AnalogController_OnAnalogstickValueChange(AnalogType type, AnalogData data)
    {
        if (type == AnalogType.Move)
        {
            // Only Move input is handled. Direction is normalized so speed doesn't depend on stick
            // deflection, and rotation starts only for non-zero input when auto-aim is off.
            if (data.isActive)
            {
                moveDirection = data.axes.normalized;
                if (data.axes != Utilities.v2_zero) { if (!isAutoAimActive) StartRotationLerp(); }
            }
            else
            {
                moveDirection = Vector2.zero;
            }
        }
    }

    public override void SetCollectable(CollectibleType collectibleType, Transform collectible)
    {
        // An ammo box with no range weapon is ignored entirely, and the stored collectible is left
        // unchanged.
        if (collectibleType == CollectibleType.AmmoBox && rangeWeapon.Weapon == null)
        {
            return;
        }
        this.collectibleType = collectibleType;
        this.collectible = collectible;

        switch (collectibleType)
        {
            case CollectibleType.IdleMeleeWeapon:

                if (Mode == WeaponMode.Range)
                {
                    secondaryButton.SetButtonMode(SecondaryButtonMode.ReplaceMelee);
                }
                else
                {
                    secondaryButton.SetButtonMode(SecondaryButtonMode.CollectMelee);
                }
                break;

            case CollectibleType.IdleRangeWeapon:
                // Both filled-slot cases map to CollectSecondRange, which sorts them out on click.
                // Range mode with no range weapon sets no mode here.
                if (Mode == WeaponMode.Melee && rangeWeapon.Weapon == null)
                {
                    secondaryButton.SetButtonMode(SecondaryButtonMode.CollectRange);
                }
                else if (Inventory == null && rangeWeapon.Weapon != null)
                {
                    secondaryButton.SetButtonMode(SecondaryButtonMode.CollectSecondRange);
                }
                else if (Inventory != null && rangeWeapon.Weapon != null)
                {
                    secondaryButton.SetButtonMode(SecondaryButtonMode.CollectSecondRange);
                }
                break;

            case CollectibleType.AmmoBox:
                NotificationSystem.Instance.PushNotification(NotificationType.Ammo);
                rangeWeapon.CollectAmmo();
                UIScreenController.Instance.gameScreen.SetAmmoAmountText(rangeWeapon.Weapon.Data.ammo);
                MapGenerator.Instance.ReturnBox(collectible);
                break;

            case CollectibleType.HealthBox:
                // At full health the box is left on the map and only a notice is shown.
                if (Health < Values.Instance.MaxCharacterHealth)
                {
                    NotificationSystem.Instance.PushNotification(NotificationType.Health);
                    AddHealth(Values.Instance.CollectHealthAmount);
                    MapGenerator.Instance.ReturnBox(collectible);
                }
                else
                {
                    NotificationSystem.Instance.PushNotification(NotificationType.HealthFull);
                }
                break;

            case CollectibleType.PowerUpBox:
                PowerUpCollectible powerUpCollectible = collectible.GetComponent<PowerUpCollectible>();
                GetPowerUp(powerUpCollectible.PowerUpType);
                powerUpCollectible.Collect();
                break;
            case CollectibleType.EasterEgg:
                CollectEasterEgg(collectible);
                break;

            case CollectibleType.GoldenEgg:
                CollectGoldenEgg(collectible);
                break;
            case CollectibleType.HalloweenCandy:
                CollectHalloweenCandy(collectible);
                break;
        }
    }

    public override void RemoveCollectable(CollectibleType collectibleType)
    {
        // Once nothing is under the player, the button falls back to Switch if a range weapon
        // exists, otherwise off.
        base.RemoveCollectable(collectibleType);
        if (rangeWeapon.Weapon != null)
        {
            secondaryButton.SetButtonMode(SecondaryButtonMode.Switch);
        }
        else
        {
            secondaryButton.SetButtonMode(SecondaryButtonMode.None);
        }
    }

    /// <summary>
    /// The secondary slot shows the range weapon a switch would bring back; with none it is
    /// disabled and shows the melee sprite. Ammo info is hidden in melee.
    /// </summary>
    public override void EquipMeleeWeapon()
    {
        base.EquipMeleeWeapon();
        primaryButton.sprite = meleeWeapon.Data.uiSprite;
        InventoryContainer.SetPrimary(meleeWeapon.Data.uiSprite);

        if (rangeWeapon.Weapon != null)
        {
            secondaryButton.switchImage.sprite = rangeWeapon.Weapon.Data.uiSprite;

            InventoryContainer.SetSecondary(rangeWeapon.Weapon.Data.uiSprite);
        }
        else
        {
            secondaryButton.SetButtonMode(SecondaryButtonMode.None);

            InventoryContainer.SetSecondary(meleeWeapon.Data.uiSprite);
            InventoryContainer.SecondaryEnable = false;
        }

        UIScreenController.Instance.gameScreen.HideAmmoInfo();
    }

    /// <summary>
    /// Requires rangeWeapon.Weapon to be set. The secondary slot shows the spare if there is one,
    /// otherwise the melee weapon, matching what SwitchWeapon would equip.
    /// </summary>
    public override void EquipRangeWeapon()
    {
        base.EquipRangeWeapon();
        primaryButton.sprite = rangeWeapon.Weapon.Data.uiSprite;
        InventoryContainer.SetPrimary(rangeWeapon.Weapon.Data.uiSprite);
        InventoryContainer.SecondaryEnable = true;

        if (Inventory == null)
        {
            secondaryButton.switchImage.sprite = meleeWeapon.Data.uiSprite;
            InventoryContainer.SetSecondary(meleeWeapon.Data.uiSprite);
        }
        else
        {
            secondaryButton.switchImage.sprite = Inventory.uiSprite;
            InventoryContainer.SetSecondary(Inventory.uiSprite);
        }

        UIScreenController.Instance.gameScreen.SetAmmoAmountText(rangeWeapon.Weapon.Data.ammo);
        UIScreenController.Instance.gameScreen.ShowAmmoInfo();
    }

    /// <summary>
    /// Guards against adding AddPowerUp2Screen to onComplete more than once, since GetPowerUp calls
    /// ActivatePowerUpListener on every power-up.
    /// </summary>
    private bool isPowerUpListenerActive = false;

    public override void GetPowerUp(PowerUpType powerUpType)
    {
        base.GetPowerUp(powerUpType);
        Debug.Log(PowerUpAnimScript.Instance);
        PowerUpAnimScript.Instance.ShowPowerUp(powerUpType);
        ActivatePowerUpListener();
    }

    private void AddPowerUp2Screen(PowerUpType powerUpType, int count)
    {
        // Adds one screen entry per count.
        for (int i = 0; i < count; i++)
        {
            UIScreenController.Instance.gameScreen.AddPowerUp(powerUpType);
        }
    }

    protected override void Die()
    {
        base.Die();
        Inventory = null;
        // Deactivating runs OnDisable, so input handlers are removed before stats are written.
        gameObject.SetActive(false);
        isAttackActive = false;
        int surviveTime = (int)(Time.time - playTimeStart);
        secondaryButton.SetButtonMode(SecondaryButtonMode.None);

        ScoreManager.LastKill = KillCount;
        // Rank is the player count before this death is subtracted, e.g. 5 left gives rank 5, then
        // the count drops to 4.
        ScoreManager.LastRank = GameManager.Instance.PlayerCount;
        ScoreManager.LastSurviveTime = surviveTime;
        ScoreManager.LastPowerUpCount = powerUpList.Count;

        playTimeStart = 0;
        GameManager.Instance.PlayerCount -= 1;

        ActivatePowerUpListener(false);

        GameScreen.Instance.EndGame();
    }

    /// <summary>
    /// Passing false always unsubscribes; removing a delegate that isn't attached is a no-op in C#.
    /// </summary>
    private void ActivatePowerUpListener(bool _status = true)
    {
        if (_status)
        {
            if (!isPowerUpListenerActive)
            {
                isPowerUpListenerActive = true;
                PowerUpAnimScript.Instance.onComplete += AddPowerUp2Screen;
            }
        }
        else
        {
            isPowerUpListenerActive = false;
            PowerUpAnimScript.Instance.onComplete -= AddPowerUp2Screen;
        }
    }

    public override IEnumerator PushBack()
    {
        // Starts a shake only if none is running, then returns the base enumerator, which the
        // caller must run.
        if(!CameraShake.Instance.isShaking) StartCoroutine(CameraShake.Instance.Shake());
        return base.PushBack();
    }

    public void GetAllPowerUps(int n)
    {
        for (int i = 0; i < n; i++)
        {
            // Random.Range with int bounds excludes the upper bound, giving 0 to PowerUpCount - 1;
            // repeats are possible.
            var powerUpType = (PowerUpType)Random.Range(0, GameManager.Instance.PowerUpCount);
            GetPowerUp(powerUpType);
        }
    }

    private void SetWebGLDirection()
    {
        var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        Vector2 axes = Vector2.zero;
        // Within 1.5 world units of the body the direction stays zero, so the character stops
        // under the cursor.
        if (Vector2.Distance(mousePos, rigidbody.position) > 1.5f)
        {
            Vector2 vPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
            // Offset of the cursor from the screen centre in viewport units, e.g. (0.8, 0.5) gives
            // (0.3, 0), normalized to (1, 0).
            axes.x = vPos.x - .5f;
            axes.y = vPos.y - .5f;

        }
        moveDirection = axes.normalized;
        // Unlike the analog handler, rotation starts even for a zero direction.
        if (!isAutoAimActive) StartRotationLerp();
    }

    private void CheckWebGLAttackStatus()
    {
        // Holding mouse 0 or Space attacks every frame; the release frame ends the attack like
        // PrimaryButton Up.
        if (Input.GetMouseButton(0) || Input.GetKey(KeyCode.Space))
        {
            Attack();
        }
        else if (Input.GetMouseButtonUp(0) || Input.GetKeyUp(KeyCode.Space))
        {
            isAttackActive = false;
            if (Mode == WeaponMode.Range)
            {
                rangeWeapon.FinishAttack();
            }
        }
    }

    // Collectables

    private void CollectEasterEgg(Transform collectible)
    {
        // Each pickup raises the lifetime total and the round counter, updates the screen, returns
        // the object through MapGenerator and checks the achievement against the lifetime total.
        ScoreManager.TotalCollectedEggCount++;
        easterEggCount++;
        UIScreenController.Instance.gameScreen.SetEasterEggCount(easterEggCount);
        MapGenerator.Instance.ReturnBox(collectible);
        DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(AchievementType.TotalEasterEgg, ScoreManager.TotalCollectedEggCount);
    }

    private void CollectGoldenEgg(Transform collectible)
    {
        // Same flow as CollectEasterEgg, using the golden egg counters and achievement.
        ScoreManager.TotalCollectedGoldenEggCount++;
        goldenEggCount++;
        UIScreenController.Instance.gameScreen.SetGoldenEggCount(goldenEggCount);
        MapGenerator.Instance.ReturnBox(collectible);
        DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(AchievementType.TotalGoldenEgg, ScoreManager.TotalCollectedGoldenEggCount);
    }

    private void CollectHalloweenCandy(Transform collectible)
    {
        ScoreManager.TotalCollectedHalloweenCandyCount++;
        halloweenCandyCount++;
        UIScreenController.Instance.gameScreen.SetHalloweenCandyCount(halloweenCandyCount);
        // Candy is also released from CandyPool before MapGenerator takes the object back.
        CandyPool.Instance.DeactivateCandy(collectible.GetComponent<Candy>());
        MapGenerator.Instance.ReturnBox(collectible);
        DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(AchievementType.TotalCandyCount, ScoreManager.TotalCollectedHalloweenCandyCount);
    }

    public override Vector2 GetNearestPetLocation(Vector2 pos)
    {
        // Starts at (5000, 5000) as a far default, which is returned unchanged when PetLocations
        // is empty. The strict less-than keeps the first of equally near points.
        Vector2 nearest = Vector2.one * 5000;

        for (int i = 0; i < PetLocations.Length; i++)
        {
            if (GameMath.DistanceCalculate(pos, PetLocations[i].position) < GameMath.DistanceCalculate(pos, nearest))
            {
                nearest = PetLocations[i].position;
            }
        }
        return nearest;
    }
}
