/*
 * Owns the single StarCurrency and links it to achievements. A star change checks TotalStarCount
 * achievements against the new total and is then raised again as OnStarCurrencyChanged. Collecting
 * an achievement earns its reward in stars, which in turn checks the star achievements again.
 */
using UnityEngine;
using DalraVo.Achievement;

namespace DalraVo.Currency
{
    public class CurrencyManager : MonoBehaviour
    {
        private static CurrencyManager instance;
        public static CurrencyManager Instance
        {
            get
            {
                return instance;
            }
        }

        public delegate void CurrencyChangeAction(int amount);
        public static event CurrencyChangeAction OnStarCurrencyChanged;

        private StarCurrency starCurrency;
        public StarCurrency StarCurrency
        {
			get
			{
                return starCurrency;
			}
        }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                DestroyImmediate(gameObject);
            }

            starCurrency = new StarCurrency();
        }

        void OnEnable()
        {
            // Awake runs before OnEnable, so starCurrency exists here. OnDisable removes both
            // handlers so the static event drops this object.
            starCurrency.OnCurrencyChanged += Handle_StarCurrencyChanges;
            AchievementSystem.OnAchievementCollected += Handle_AchievementCollected;
        }

        void OnDisable()
        {
            starCurrency.OnCurrencyChanged -= Handle_StarCurrencyChanges;
            AchievementSystem.OnAchievementCollected -= Handle_AchievementCollected;
        }

        void Handle_StarCurrencyChanges(int amount)
		{
            // amount is the new total, not the change.
            AchievementSystem.Instance.CheckAchievement(AchievementType.TotalStarCount, amount);

            if (OnStarCurrencyChanged != null)
                OnStarCurrencyChanged(amount);
        }

        void Handle_AchievementCollected(string name, string description, int amount)
        {
            starCurrency.Earn(amount);
        }
    }
}
