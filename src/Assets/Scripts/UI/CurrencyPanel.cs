/*
 * Shows the star currency total with its name, adding a plural "s" unless the count is 1. It
 * refreshes on enable and on each CurrencyManager change while enabled.
 */
using DalraVo.Currency;
using TMPro;
using UnityEngine;

public class CurrencyPanel : MonoBehaviour
{
	public TextMeshProUGUI currencyCountText;

	public TextMeshProUGUI currencyTypeText;

	private void OnEnable()
	{
		ShowPanel();
		// The handler is removed again in OnDisable, so a disabled panel is not updated.
		CurrencyManager.OnStarCurrencyChanged += Handle_StarCountChanges;
	}

	private void OnDisable()
	{
		CurrencyManager.OnStarCurrencyChanged -= Handle_StarCountChanges;
	}

	public void ShowPanel()
	{
		int totalAmount = CurrencyManager.Instance.StarCurrency.TotalAmount;
		UpdateCount(totalAmount);
	}

	private void Handle_StarCountChanges(int count)
	{
		UpdateCount(count);
	}

	private void UpdateCount(int count)
	{
		currencyCountText.text = count.ToString();
		// Only exactly 1 is singular; 0 and negative counts get the plural.
		if (count == 1)
		{
			currencyTypeText.text = CurrencyManager.Instance.StarCurrency.Name;
		}
		else
		{
			currencyTypeText.text = CurrencyManager.Instance.StarCurrency.Name + "s";
		}
	}
}
