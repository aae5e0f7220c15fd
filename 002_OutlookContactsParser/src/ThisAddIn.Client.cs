namespace OutlookContactsParser
{
    /// <summary>
    /// The Bitrix24 edition's part of the add-in: its CRM client, whose saved sign-in is restored
    /// at start.
    /// </summary>
    public sealed partial class ThisAddIn
    {
        public Bitrix24 bitrix24_client;

        partial void StartCrmClient()
        {
            bitrix24_client = new Bitrix24(this);
            bitrix24_client.Authenticator.load();
            Bitrix24Authenticator.AuthenticationResult result = bitrix24_client.Authenticator.getAuthResult();
            ConnectionState = result != null ? result.State : Bitrix24Authenticator.AuthenticationResult.ResultState.NoData;
        }

        partial void FinishCrmClient()
        {
            bitrix24_client.Finish();
        }
    }
}
