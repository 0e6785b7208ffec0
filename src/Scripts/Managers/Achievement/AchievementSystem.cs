/*
 * Tracks achievements by type and reports unlocks and collections. Awake fills a list for every
 * AchievementType value in the data store's order, and later calls look up these lists, so Awake
 * must run first. CheckAchievement unlocks entries as points arrive and CollectAchievement hands
 * out rewards; both raise static events and send analytics. CurrencyManager listens to
 * OnAchievementCollected to pay out stars. The UI queries pick at most one current entry per type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.Achievement
{
	public class AchievementSystem : MonoBehaviour
	{
		public delegate void AchievementAction(string name, string description, int reward);
		public static event AchievementAction OnAchievementUnlocked;
		public static event AchievementAction OnAchievementCollected;

		void SendAchievementUnlockEvent(string name, string description, int reward)
		{
			if (OnAchievementUnlocked != null)
			{
				OnAchievementUnlocked(name, description, reward);
			}
		}

		void SendAchievementCollectEvent(string name, string description, int reward)
		{
			if (OnAchievementCollected != null)
			{
				OnAchievementCollected(name, description, reward);
			}
		}

		static AchievementSystem instance;

		public static AchievementSystem Instance
		{
			get
			{
				return instance;
			}
		}

		public AchievementDataStore AchievementDataStore;

		private Dictionary<AchievementType, List<AchievementData>> AchievementsDictionary;

		private int achievementTypeCount;
		public int AchievementTypeCount
		{
			get
			{
				return achievementTypeCount;
			}
		}

		/// <summary>
		/// Mono
		/// -----------------------------------------
		/// </summary>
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

			AchievementDataStore.Init();

			AchievementsDictionary = new Dictionary<AchievementType, List<AchievementData>>();

			// Every enum value gets a list, even one with no data, so lookups by type never miss a
			// key.
			Array temp = Enum.GetValues(typeof(AchievementType));
			achievementTypeCount = temp.Length;

			for (int i = 0, iMax = temp.Length; i < iMax; i++)
			{
				AchievementsDictionary.Add((AchievementType)temp.GetValue(i), new List<AchievementData>());
			}

			foreach (var item in AchievementDataStore.Achievements)
			{
				AchievementsDictionary[item.Type].Add(item);
			}
		}

		/// <summary>
		/// Public Methods
		/// -----------------------------------------
		/// </summary>
		public void CheckAchievement(AchievementType type, int point)
		{
			// Entries that are already unlocked are skipped, and the walk stops at the first entry
			// that stays locked. With statuses Unlocked, Locked, Locked, only the second entry is
			// tested when the points fall short.
			foreach (var item in AchievementsDictionary[type])
			{
				if (item.GetAchievementStatus() != AchievementStatus.Unlocked)
				{
					if (item.CheckPoint(point) == AchievementStatus.Unlocked)
					{
						SendAchievementUnlockEvent(item.DisplayName, item.Description, item.Reward);
						SendAchievementAnalytic(item.Id, "Unlock");
					}
					else
					{
						break;
					}
				}
			}
		}

		public bool CollectAchievement(AchievementType type, string achievementId)
		{
			// Only the first entry with this id that can still pay out is tried. The result of
			// CollectReward is returned as is; false also means no such entry exists.
			foreach (var item in AchievementsDictionary[type])
			{
				if (item.Id.Equals(achievementId) && item.CanCollectReward())
				{
					if (item.CollectReward())
					{
						SendAchievementCollectEvent(item.DisplayName, item.Description, item.Reward);
						SendAchievementAnalytic(item.Id, "Collect");
						return true;
					}
					else
					{
						return false;
					}
				}
			}

			return false;
		}

		public AchievementData[] GetAchievementDataForUI()
		{
			List<AchievementData> data = new List<AchievementData>();

			// For each type, keeps the first Classic or current-season entry that is locked or has
			// an uncollected reward. If the walk reaches the last entry and it matches the season,
			// that entry is kept whatever its state.
			foreach (var type in AchievementsDictionary)
			{
				for (int i = 0, iMax = type.Value.Count; i < iMax; i++)
				{
					if (type.Value[i].Season.Equals("Classic") || ClownEvents.Instance.CurrentEvent.EventName.Equals(type.Value[i].Season))
					{
						if (i == iMax-1)
						{
							data.Add(type.Value[i]);
							break;
						}
						else if (type.Value[i].GetAchievementStatus() == AchievementStatus.Locked || type.Value[i].CanCollectReward())
						{
							data.Add(type.Value[i]);
							break;
						}
					}
				}
			}

			return data.ToArray();
		}

		public AchievementData GetNextAchievementDataForType(AchievementType type)
		{
			List<AchievementData> data = AchievementsDictionary[type];

			// Makes the same choice without the season filter; an empty list gives null.
			for (int i = 0, iMax = data.Count; i < iMax; i++)
			{
				if (i == iMax-1)
				{
					return data[i];
				}
				else if (data[i].GetAchievementStatus() == AchievementStatus.Locked || data[i].CanCollectReward())
				{
					return data[i];
				}
			}

			return null;
		}

		public bool CanCollectAnyReward()
		{
			foreach (var type in AchievementsDictionary)
			{
				// Only the unlocked run at the front of each list is checked; returns true as soon
				// as one has its reward still waiting.
				for (int i = 0, iMax = type.Value.Count; i < iMax; i++)
				{
					if (type.Value[i].GetAchievementStatus() == AchievementStatus.Unlocked)
					{
						if (!type.Value[i].IsRewardCollected())
						{
							return true;
						}
					}
					else
					{
						break;
					}
				}
			}

			return false;
		}


		void SendAchievementAnalytic(string id, string status) // unlock/collect
		{
			try
			{
				// Status "Unlock" and id "a1" send "GD_Player_Achievement_Unlock_a1". Errors are
				// only logged, so the unlock or collect goes on.
				AnalyticUtility.SendEvent(string.Format("GD_Player_Achievement_{0}_{1}", status, id));
				AnalyticUtility.LogGD_PlayerAchievementEvent(id, status);
			}
			catch (Exception e)
			{
				Debug.Log("error : " + e);
			}
		}
	}
}
