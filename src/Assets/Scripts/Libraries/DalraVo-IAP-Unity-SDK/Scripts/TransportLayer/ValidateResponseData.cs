using System;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// The validation server's answer: state 0 means the receipt is valid; status holds a ValidationResponseCode.
    /// </summary>
    [Serializable]
    public class ValidateResponseData
    {
        public int status;
        public int state;
    }
}
