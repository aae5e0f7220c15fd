namespace OutlookContactsParser
{
    /// <summary>
    /// The amoCRM edition's part of the add-in: its CRM client, whose saved sign-in (the account
    /// and the refresh token kept as Password) is refreshed at start.
    /// </summary>
    public sealed partial class ThisAddIn
    {
        public AmoCRM amocrm_client;

        partial void StartCrmClient()
        {
            amocrm_client = new AmoCRM(this);
            var settings = Properties.Settings.Default;
            AmoCRM.AuthenticationResult result;
            if (settings.CRMAccount.Length == 0 || settings.Password.Length == 0)
                result = new AmoCRM.AuthenticationResult(AmoCRM.AuthenticationResult.ResultState.NoData);
            else
                result = amocrm_client.OAuthRefreshToken(settings.CRMAccount, settings.Password);
            // The two result enums share Valid, InValid and NoData in that order.
            ConnectionState = (Bitrix24Authenticator.AuthenticationResult.ResultState)result.State;
        }

        partial void FinishCrmClient()
        {
            amocrm_client.Finish();
        }
    }
}
