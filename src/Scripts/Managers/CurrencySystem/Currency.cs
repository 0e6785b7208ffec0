/*
 * Holds one currency total saved in PlayerPrefs under "Currency_<id>". Subclasses call Init to
 * load it. Earn and Spend both go through SetTotalAmount, which saves the total and then sends it
 * to OnCurrencyChanged.
 */
using System;
using UnityEngine;

namespace DalraVo.Currency
{
	public class Currency
	{
		protected string name;
		public string Name
		{
			get
			{
				return name;
			}
		}

		protected string id;
		protected string saveTag;

		protected int totalAmount;
		public int TotalAmount
		{
			get
			{
				return totalAmount;
			}
		}

		public Action<int> OnCurrencyChanged;

		protected void Init(string name, string id)
		{
			this.name = name;
			this.id = id;
			saveTag = string.Format("Currency_{0}", id);
			totalAmount = PlayerPrefs.GetInt(saveTag, 0);
		}

		public virtual void Earn(int amount)
		{
			SetTotalAmount(totalAmount + amount);
		}

		public virtual bool Spend(int amount)
		{
			if (CanSpend(amount))
			{
				SetTotalAmount(totalAmount - amount);
				return true;
			}

			return false;
		}

		protected bool CanSpend(int amount)
		{
			// Spending the whole total is allowed: with a total of 5, spending 5 leaves 0, and
			// spending 6 is refused.
			if (amount > totalAmount)
				return false;

			return true;
		}

		protected virtual void SetTotalAmount(int amount)
		{
			totalAmount = amount;
			PlayerPrefs.SetInt(saveTag, totalAmount);

			if (OnCurrencyChanged != null)
				OnCurrencyChanged(totalAmount);
		}
	}
}
