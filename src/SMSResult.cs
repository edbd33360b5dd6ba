namespace ApplicationEngine
{
    /// <summary>
    /// Class SMSResult :  for fetching SMS server result
    /// </summary>
    public class SMSResult
    {
        /// <summary>
        /// ErrorCode 0 means success in both gateways, and -1 in Balance marks an unknown balance.
        /// </summary>
        public bool Success;
        public int ErrorCode;
        public string ErrorMessage;
        public double Balance;
        public double TotalCreditPurchased;
        public string Validity;
    }//End Class SMSResult
}
