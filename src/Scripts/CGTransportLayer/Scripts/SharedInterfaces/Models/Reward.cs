/*
 * Label and amount of a reward, the same fields MoPubBase.Reward has.
 */
using System;

namespace DalraVo.TransportLayer
{
    [Serializable]
    public class Reward
    {
        public string Label;
        public int Amount;
    }
}
