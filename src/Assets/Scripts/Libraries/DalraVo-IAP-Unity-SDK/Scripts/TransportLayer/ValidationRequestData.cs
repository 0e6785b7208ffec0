using System;

namespace DalraVo.TransportLayer
{
    [Serializable]
    public class ValidationRequestData
    {
        public IAPValidationMeta meta;
        public string receipt;

        public ValidationRequestData(IAPValidationMeta meta, string receipt)
        {
            this.meta = meta;
            this.receipt = receipt;
        }
    }
}
