// DIY photo inspection jobs, run as a user would on the device stand-in against the backend stand-in, and the rules they rest on.
using System;
using System.Linq;
using Host;
using TorleLin.Views;
using Xunit;
using Xunit.Abstractions;

namespace TorleLin.Tests
{
    [Collection("App")]
    public class InspectionsTests
    {
        readonly ITestOutputHelper _out;
        public InspectionsTests(ITestOutputHelper o) { _out = o; }

        [Fact]
        public void Diag()
        {
            Phone.Start();
            Phone.SignIn("pat.jones@example.com", "Passw0rd!");
            Phone.Answer("No");
            Phone.Answer("Start");
            _out.WriteLine(Phone.WaitFor("EXTERIOR"));
            try { Platform.Loop.Invoke(() => ((InspectionLandingPage)Phone.Page).GetType()); } catch (Exception e) { _out.WriteLine(e.ToString()); }
            var vm = Phone.ViewModel<TorleLin.ViewModels.InspectionLandingViewModel>();
            _out.WriteLine(Phone.Do("tap", "EXTERIOR"));
            Platform.WaitIdle();
            _out.WriteLine(Phone.Screen);
        }
    }
}
