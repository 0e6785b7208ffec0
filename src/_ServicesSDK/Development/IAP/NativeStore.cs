/*
 * Simulates opening a store page by formatting the URL into a message for an empty Log method.
 */
using UnityEngine;

namespace DalraVo.TransportLayer.Development
{
    public class NativeStore : INativeStore
    {
        #region Contructor
        public NativeStore()
        {
        }
        #endregion

        public void OpenStore(string url)
        {
            Log(string.Format("OpenStore -> url : {0}", url));
        }

        void Log(string log)
        {
        }
    }
}
