using System;
using System.Threading;
using OutlookContactsParser;
using Xunit;

namespace Bitrix24.Tests
{
    /// <summary>
    /// Joining the collection gives this class the shared fixture, and xUnit runs the collection's
    /// classes one after another rather than in parallel.
    /// </summary>
    [Collection("add-in")]
    public class AuthenticatorTests
    {
        readonly ThisAddIn addIn;

        public AuthenticatorTests(AddInFixture fixture)
        {
            addIn = fixture.AddIn;
        }

        [Fact]
        public void CodeIsExchangedForSavedTokensWhichRefresh()
        {
            // This is a separate authenticator from the add-in's own, and its outcome is read back
            // only through its getters and the saved settings.
            var authenticator = new Bitrix24Authenticator();

            authenticator.requestAccessToken("demo", AddInFixture.NewCode());
            string token = authenticator.getAccessToken();

            Assert.Equal(Bitrix24Authenticator.AuthenticationResult.ResultState.Valid, authenticator.getAuthResult().State);
            // The short portal name passed to requestAccessToken comes back with the default
            // domain appended.
            Assert.Equal("demo.bitrix24.ru", authenticator.getBitrixPortal());
            Assert.Equal(token, OutlookContactsParser.Properties.Settings.Default.AccessToken);
            Assert.NotEmpty(token);

            // A refresh must produce a new token that is both returned and saved in place of the
            // old one.
            authenticator.updateAccessToken("demo");

            Assert.Equal(Bitrix24Authenticator.AuthenticationResult.ResultState.Valid, authenticator.getAuthResult().State);
            Assert.NotEqual(token, authenticator.getAccessToken());
            Assert.Equal(authenticator.getAccessToken(), OutlookContactsParser.Properties.Settings.Default.AccessToken);
        }

        [Fact]
        public void WrongCodeIsRefusedWithItsMessage()
        {
            var authenticator = new Bitrix24Authenticator();

            authenticator.requestAccessToken("demo", "wrong-code");

            Assert.Equal(Bitrix24Authenticator.AuthenticationResult.ResultState.InValid, authenticator.getAuthResult().State);
            Assert.Equal("Возможно неправильно задан код авторизации", authenticator.getAuthResult().Error);
            // On a refused code the token reads as an empty string, not null.
            Assert.Equal("", authenticator.getAccessToken());
        }

        [Fact]
        public void ExpiredRefreshTokenEndsInTheExpiredNotice()
        {
            // Both tokens are already past expiry, the access token 40 days ago and the refresh
            // token 10 days ago, so neither can be used or renewed.
            var settings = OutlookContactsParser.Properties.Settings.Default;
            settings.BitrixPortal = "demo";
            settings.AccessToken = "expired-access";
            settings.AccessTokenExpiresTime = DateTime.UtcNow.AddDays(-40);
            settings.RefreshToken = "expired-refresh";
            settings.RefreshTokenExpiresTime = DateTime.UtcNow.AddDays(-10);
            // The client's Authenticator.load() below reads the settings just written.
            var client = new OutlookContactsParser.Bitrix24(addIn);
            var expired = new ManualResetEventSlim();
            // The handler is kept in a variable so that the same delegate can be removed in the
            // finally block.
            VoidCallback notice = () => expired.Set();
            addIn.AuthenticationExpired += notice;
            try
            {
                client.Authenticator.load();
                Assert.Equal(Bitrix24Authenticator.AuthenticationResult.ResultState.InValid, client.Authenticator.getAuthResult().State);

                // This lookup in the InValid state is what should bring the notice; the contacts
                // callback itself is not checked.
                client.GetClientStringByEmails(new[] { "ivan.petrov@romashka.example" }, contacts => { });

                // The notice may come from another thread, so the test blocks on the event for up
                // to 10 seconds instead of checking at once.
                Assert.True(expired.Wait(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                // The handler is removed so that later tests on the shared add-in are not
                // signalled, and the client is finished.
                addIn.AuthenticationExpired -= notice;
                client.Finish();
            }
        }
    }
}
