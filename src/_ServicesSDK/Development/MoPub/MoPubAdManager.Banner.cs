/*
 * Keeps per-ad-unit banner state in two dictionaries that are always filled together: one holds
 * the request status and the other a shown flag, so any id in one is also in the other. Setup or
 * EnableBanner registers ids, and CreateBanner gives a registered id a randomly drawn status. Show
 * and Hide flip the flag only when that status is FILLED. Destroy, Disable and the class-wide
 * restart reset this state.
 */
using System;
using UnityEngine;

namespace DalraVo.TransportLayer.Development
{
	public partial class MoPubAdManager
	{
		public void SetupBanner(string[] bannerAdUnits)
		{
			if (bannerAdUnits != null)
			{
				for (int i = 0; i < bannerAdUnits.Length; i++)
				{
					var adUnitId = bannerAdUnits[i];
					// Duplicate ids are skipped, so a second call keeps the existing status and
					// flag. A null array registers nothing.
					if (!bannerAdUnitRequestMapping.ContainsKey(adUnitId))
					{
						bannerAdUnitRequestMapping.Add(adUnitId, new AdRequestData(AdRequestStatus.NONE, null));
						bannerAdUnitShownMapping.Add(adUnitId, true);
					}
				}
			}
		}

		public void CreateBanner(string adUnitId, AdPosition position, BannerType bannerType = BannerType.Size320x50)
		{
			if (!isEnabled)
				return;
			
			Log(string.Format("{0} - {1} - {2}", adUnitId, position, bannerType));
            
			AdRequestData adRequestData;
			if (bannerAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
			{
				// Range over ints excludes 100, so 0 to 84 gives FILLED (85 in 100), 85 to 94
				// gives NO_FILL and 95 to 99 gives ERROR. An unregistered id is ignored.
				int rand = UnityEngine.Random.Range(0, 100);
				if (rand < 85)
					adRequestData.requestStatus = AdRequestStatus.FILLED;
				else if (rand < 95)
					adRequestData.requestStatus = AdRequestStatus.NO_FILL;
				else
					adRequestData.requestStatus = AdRequestStatus.ERROR;

				bannerAdUnitShownMapping[adUnitId] = true;
			}
		}

		public bool IsBannerReady(string adUnitId)
		{
			AdRequestData adRequestData;
			return bannerAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData) && adRequestData.requestStatus == AdRequestStatus.FILLED;
		}

		public bool IsBannerShown(string adUnitId)
		{
			// The indexer cannot throw here, because IsBannerReady only succeeds for registered
			// ids and registration adds the id to both dictionaries.
			return IsBannerReady(adUnitId) && bannerAdUnitShownMapping[adUnitId];
		}
		
		public void ShowBanner(string adUnitId)
		{
			if (!isEnabled)
				return;

			Log(string.Format("ShowBanner -> adUnitId : {0} - shouldShow : true", adUnitId));

			if (IsBannerReady(adUnitId))
				bannerAdUnitShownMapping[adUnitId] = true;
		}

		public void HideBanner(string adUnitId)
		{
			Log(string.Format("ShowBanner -> adUnitId : {0} - shouldShow : false", adUnitId));

			if (IsBannerReady(adUnitId))
				bannerAdUnitShownMapping[adUnitId] = false;
		}

		public void RefreshBanner(string adUnitId, string keywords)
		{
			Log(string.Format("RefreshBanner -> adUnitId : {0}", adUnitId));
		}

		public void DestroyBanner(string adUnitId)
		{
			AdRequestData adRequestData;
			if (bannerAdUnitRequestMapping.TryGetValue(adUnitId, out adRequestData))
				adRequestData.requestStatus = AdRequestStatus.NONE;

			if (bannerAdUnitShownMapping.ContainsKey(adUnitId))
				bannerAdUnitShownMapping[adUnitId] = true;
		}

		public void DisableBanner()
		{
			Log("DisableBanner");

			// Every entry is reset before both dictionaries are emptied. After this,
			// IsBannerEnabled reports false until ids are registered again.
			RestartBanner();
			bannerAdUnitRequestMapping.Clear();
			bannerAdUnitShownMapping.Clear();
		}

		public void EnableBanner(string[] bannerAdUnits)
		{
			if (bannerAdUnits != null)
			{
				for (int i = 0; i < bannerAdUnits.Length; i++)
				{
					var adUnitId = bannerAdUnits[i];
					if (!bannerAdUnitRequestMapping.ContainsKey(adUnitId))
					{
						bannerAdUnitRequestMapping.Add(adUnitId, new AdRequestData(AdRequestStatus.NONE, null));
						bannerAdUnitShownMapping.Add(adUnitId, true);
					}
				}
			}
		}

		public bool IsBannerEnabled()
		{
			return bannerAdUnitRequestMapping.Count > 0;
		}
	}
}
