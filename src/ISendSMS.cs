namespace ApplicationEngine
{
    /// <summary>
    /// Bulk SMS Sending Api
    /// </summary>
    public interface ISendSMS
    {
        /// <summary>
        /// destinationaddr may hold several comma-separated numbers, as SMSUtility passes them.
        /// </summary>
        SMSResult sendSMS(string msgsender, string destinationaddr, string message);
        SMSResult CheckCreditBalance();
    }
}
