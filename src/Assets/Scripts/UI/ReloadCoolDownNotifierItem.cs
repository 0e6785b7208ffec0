using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DalraVo.Character
{
	// The reload ring of the player's weapon: fills while the held weapon cools down; with a range weapon it also shows
	// the ammo left.
	public class ReloadCoolDownNotifierItem : MonoBehaviour
	{
		public Image status;

		public TextMeshProUGUI ammoText;

		public void SetStatus(float amount, WeaponMode mode, int ammo)
		{
			status.fillAmount = amount;

			if (mode == WeaponMode.Range)
			{
				ammoText.text = ammo.ToString();
			}
			else
			{
				ammoText.text = string.Empty;
			}
		}

		public void Show()
		{
			base.gameObject.SetActive(true);
		}

		public void Hide()
		{
			base.gameObject.SetActive(false);
		}
	}
}
