/*
 * Log takes a message and does nothing with it, so logging has no effect.
 */
using UnityEngine;

namespace DalraVo.TransportLayer.Development
{
	public partial class MoPubAdManager
	{
		void Log(string log)
		{
		}
	}
}
