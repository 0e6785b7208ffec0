namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Codes of the receipt-validation server: SUCCESS and SYSTEM_ERROR are compared with the HTTP response code
    /// (0 = no answer: network error or timeout), the others with the "status" of the response body.
    /// </summary>
    public static class ValidationResponseCode
    {
        public const int SYSTEM_ERROR = 0;
        public const int SUCCESS = 200;
        public const int INTERNAL_SERVER_ERROR = 500;

        public const int PRODUCT_MISMATCH_ERROR = 1001;
        public const int TOKEN_NOT_FOUND_ERROR = 1002;
        public const int INVALID_TOKEN_ERROR = 1003;
        public const int CONFIG_NOT_FOUND = 1004;
        public const int TIMEOUT = 1005;
    }
}
