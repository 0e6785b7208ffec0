using UnityEngine;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Request state of one ad unit and the coroutine that is requesting it.
    /// </summary>
    public class AdRequestData
    {
        public AdRequestStatus requestStatus;
        public Coroutine requestRoutine;

        public AdRequestData(AdRequestStatus requestStatus, Coroutine requestRoutine)
        {
            this.requestStatus = requestStatus;
            this.requestRoutine = requestRoutine;
        }
    }
}
