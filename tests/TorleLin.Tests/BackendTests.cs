// Tests of the data layer (AccountProvider) against the account backend stand-in, run in-process on 127.0.0.1.
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Refit;
using TorleLin.Contracts.MyAccount;
using TorleLin.Data.MyAccount;
using Xunit;

namespace TorleLin.Tests
{
    /// <summary>
    /// NewProvider sets a process-wide environment variable, so the tests in this collection must
    /// not run side by side.
    /// </summary>
    [Collection("Backend")]
    public class BackendTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own backend. Port 0
        /// lets the system pick a free port, and Dispose stops the server.
        /// </summary>
        readonly WebApplication _backend = Backend.Server.Start("http://127.0.0.1:0");

        AccountProvider NewProvider()
        {
            // Urls.First() gives the address the server actually bound, port included, and the
            // Localhost API choice below is the one this variable serves.
            Environment.SetEnvironmentVariable("TORLELIN_LOCALHOST_URL", _backend.Urls.First() + "/MyAccountServices/");
            return new AccountProvider(null, true, EnvironmentMode.Mdl, EnvironmentApi.Localhost);
        }

        [Fact]
        public async Task WrongPasswordFailsWithTheBackendsMessage()
        {
            // The failure message is expected word for word, so it must reach the caller unchanged
            // from the backend.
            var result = await NewProvider().Authenticate("pat.jones@example.com", "wrong", "1.0");

            Assert.False(result.Success);
            Assert.Equal("The e-mail address or password you entered is incorrect.", result.FailureMessage);
        }

        [Fact]
        public async Task SignedInCallsCarryTheTokenAndGetOnlyThatUsersPolicies()
        {
            var provider = NewProvider();
            var result = await provider.Authenticate("sam.lee@example.com", "Secret123", "1.0");

            Assert.True(result.Success);
            Assert.False(result.IsReadOnly);
            Assert.True(provider.IsAuthenticated());
            // The backend holds other users' policies too (A1000001 belongs to another account in
            // the billing tests). An exact match on A1000005 shows that the token picks out this
            // user and filters the list.
            Assert.Equal(new[] { "A1000005" }, (await provider.GetPolicyAccountSummary()).Select(p => p.Number));
        }

        [Fact]
        public async Task ImpersonationSignsInReadOnly()
        {
            var result = await NewProvider().Authenticate("viewer@example.com", "Viewer123", "1.0");

            Assert.True(result.Success);
            Assert.True(result.IsReadOnly);
        }

        [Fact]
        public async Task CallsAfterLogOutAreRefused()
        {
            var provider = NewProvider();
            // Signing in must succeed first, so the refusal below is due to LogOut and not to a
            // missing session.
            Assert.True((await provider.Authenticate("pat.jones@example.com", "Passw0rd!", "1.0")).Success);
            await provider.LogOut();

            // Refit reports the refused call as an ApiException carrying the HTTP status, and 401
            // is expected here.
            var ex = await Assert.ThrowsAsync<ApiException>(() => provider.GetProfile());
            Assert.Equal(HttpStatusCode.Unauthorized, ex.StatusCode);
        }

        /// <summary>
        /// xUnit's Dispose cannot await, so the stop is waited on synchronously before the next
        /// test starts its own server.
        /// </summary>
        public void Dispose() => _backend.StopAsync().GetAwaiter().GetResult();
    }
}
