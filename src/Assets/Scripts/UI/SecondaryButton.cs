/*
 * A context action button whose layout depends on SecondaryButtonMode; clicking it raises
 * OnSecondaryButtonPressed with the current mode. SetButtonMode hides the previous mode's layout,
 * then shows the new one. It fills the layout's images from the player character's weapons, its
 * inventory or the collectible it is near. Some modes raise the press event right away without a
 * click. The static onPressed action separately reports pointer down as true and pointer up as
 * false.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SecondaryButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public delegate void SecondaryButtonEvent(SecondaryButtonMode mode);

	private SecondaryButtonMode mode;

	public Button button;

	public Image buttonImage;

	public GameObject switchContainer;

	public Image switchImage;

	public GameObject replaceSmallContainer;

	public Image replaceSmallWeapon;

	public Image replaceSmallNext;

	public GameObject collectWeapon;

	public Image collectImage;

	public GameObject boxImage;

	public Image WeaponDropBack;

	/// <summary>
	/// A public static field, so any code may assign or replace it; it fires on pointer down and up
	/// whether or not a click follows.
	/// </summary>
	public static System.Action<bool> onPressed;

	public SecondaryButtonMode Mode
	{
		get
		{
			return mode;
		}
		set
		{
			mode = value;
		}
	}

	public static event SecondaryButtonEvent OnSecondaryButtonPressed;

	private void Awake()
	{
		button.onClick.AddListener(HandleButtonClick);
	}

	/// <summary>
	/// Listeners receive the stored mode, so they see whatever SetButtonMode last set.
	/// </summary>
	private void HandleButtonClick()
	{
		if (OnSecondaryButtonPressed != null)
		{
			OnSecondaryButtonPressed(mode);
		}
	}

	public void SetButtonMode(SecondaryButtonMode mode)
	{
		// The first switch undoes the old mode's visuals; for None that means turning the button
		// back on, since None turns it off.
		switch (this.mode)
		{
		case SecondaryButtonMode.None:
			button.enabled = true;
			buttonImage.enabled = true;
			break;
		case SecondaryButtonMode.Switch:
			switchContainer.SetActive(false);
			break;
		case SecondaryButtonMode.ReplaceMelee:
		case SecondaryButtonMode.ReplaceRange:
			replaceSmallContainer.SetActive(false);
			break;
		case SecondaryButtonMode.CollectMelee:
		case SecondaryButtonMode.CollectRange:
			collectWeapon.SetActive(false);
			break;
		case SecondaryButtonMode.CollectBox:
			boxImage.SetActive(false);
			break;
		// CollectSecondRange uses the same container as Switch.
		case SecondaryButtonMode.CollectSecondRange:
			switchContainer.SetActive(false);
			break;
		}
		// The new mode is stored before the second switch, so the HandleButtonClick calls inside
		// it report the new mode.
		this.mode = mode;
		switch (mode)
		{
		case SecondaryButtonMode.None:
			button.enabled = false;
			buttonImage.enabled = false;
			break;
		case SecondaryButtonMode.Switch:
			switchContainer.gameObject.SetActive(true);
			// The image shows the weapon a switch would go to: the range weapon in melee mode,
			// otherwise the inventory item, or the melee weapon if the inventory is null.
			if (GameManager.Instance.playerCharacter.Mode == WeaponMode.Melee)
			{
				switchImage.sprite = GameManager.Instance.playerCharacter.rangeWeapon.Weapon.Data.uiSprite;
			}
			else if (GameManager.Instance.playerCharacter.Inventory == null)
			{
				switchImage.sprite = GameManager.Instance.playerCharacter.meleeWeapon.Data.uiSprite;
			}
			else
			{
				switchImage.sprite = GameManager.Instance.playerCharacter.Inventory.uiSprite;
			}
			break;
		case SecondaryButtonMode.CollectMelee:
			collectWeapon.SetActive(true);
			// The sprite comes from the IdleMeleeWeapon component on the player's current
			// collectible.
			collectImage.sprite = GameManager.Instance.playerCharacter.Collectible.GetComponent<IdleMeleeWeapon>().Data.uiSprite;
			break;
		case SecondaryButtonMode.CollectRange:
			collectWeapon.SetActive(true);
			collectImage.sprite = GameManager.Instance.playerCharacter.Collectible.GetComponent<IdleRangeWeapon>().Data.uiSprite;
			// When the player is not in range mode, the collect is raised immediately.
			if (GameManager.Instance.playerCharacter.Mode != WeaponMode.Range)
			{
				HandleButtonClick();
			}
			break;
		case SecondaryButtonMode.CollectBox:
			boxImage.SetActive(true);
			break;
		case SecondaryButtonMode.ReplaceMelee:
			replaceSmallContainer.gameObject.SetActive(true);
			replaceSmallNext.sprite = GameManager.Instance.playerCharacter.Collectible.GetComponent<IdleMeleeWeapon>().Data.uiSprite;
			replaceSmallWeapon.sprite = GameManager.Instance.playerCharacter.meleeWeapon.Data.uiSprite;
			// When the mode is anything but Range, the replace is raised immediately.
			if (GameManager.Instance.playerCharacter.Mode != WeaponMode.Range)
			{
				HandleButtonClick();
			}
			break;
		case SecondaryButtonMode.ReplaceRange:
			// The small layout shows the weapon to be picked up next to the one it would replace.
			replaceSmallContainer.gameObject.SetActive(true);
			replaceSmallNext.sprite = GameManager.Instance.playerCharacter.Collectible.GetComponent<IdleRangeWeapon>().Data.uiSprite;
			replaceSmallWeapon.sprite = GameManager.Instance.playerCharacter.rangeWeapon.Weapon.Data.uiSprite;
			// The replace is raised automatically only when holding melee with a range weapon
			// whose ammo is 0.
			if (GameManager.Instance.playerCharacter.Mode == WeaponMode.Melee && GameManager.Instance.playerCharacter.rangeWeapon != null && GameManager.Instance.playerCharacter.rangeWeapon.Weapon.Data.ammo == 0)
			{
				HandleButtonClick();
			}
			break;
		case SecondaryButtonMode.CollectSecondRange:
			switchContainer.gameObject.SetActive(true);
			// The image shows the range weapon from melee mode, or the melee weapon from range
			// mode when the inventory is null.
			if (GameManager.Instance.playerCharacter.Mode == WeaponMode.Melee && GameManager.Instance.playerCharacter.rangeWeapon != null)
			{
				switchImage.sprite = GameManager.Instance.playerCharacter.rangeWeapon.Weapon.Data.uiSprite;
			}
			else if (GameManager.Instance.playerCharacter.Mode == WeaponMode.Range && GameManager.Instance.playerCharacter.rangeWeapon != null && GameManager.Instance.playerCharacter.Inventory == null)
			{
				switchImage.sprite = GameManager.Instance.playerCharacter.meleeWeapon.Data.uiSprite;
			}
			// With a range weapon, these branches raise the event in melee mode, in range mode
			// with a null inventory, or whenever the inventory is not null. With no range weapon,
			// nothing is raised.
			if (GameManager.Instance.playerCharacter.Mode == WeaponMode.Melee && GameManager.Instance.playerCharacter.rangeWeapon != null)
			{
				HandleButtonClick();
			}
			else if (GameManager.Instance.playerCharacter.Mode == WeaponMode.Range && GameManager.Instance.playerCharacter.rangeWeapon != null && GameManager.Instance.playerCharacter.Inventory == null)
			{
				HandleButtonClick();
			}
			else if (GameManager.Instance.playerCharacter.rangeWeapon != null && GameManager.Instance.playerCharacter.Inventory != null)
			{
				HandleButtonClick();
			}
			break;
		}
	}

	public void HandleForChangeWeapon(SecondaryButtonMode mode)
	{
		// The layout is set first, so the following event carries the new mode, as if the button
		// had been clicked.
		SetButtonMode(mode);
		HandleButtonClick();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// This runs alongside Button.onClick and reports the press as soon as the pointer goes
		// down.
		if (onPressed != null)
		{
			onPressed(true);
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (onPressed != null)
		{
			onPressed(false);
		}
	}
}
