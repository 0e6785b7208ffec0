using UnityEngine;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Runs the coroutines of a manager that is not a MonoBehaviour itself (TransportLayer makes one per manager).
    /// </summary>
    public class CoroutineRunner : MonoBehaviour
    {
    }
}
