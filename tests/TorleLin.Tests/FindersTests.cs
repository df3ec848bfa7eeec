// Find a repair shop, find an agent and contact us, run as a user would on the device stand-in against the backend stand-in, and the rules they rest on.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using Akavache;
using TorleLin.Contracts.MyAccount;
using TorleLin.Data.MyAccount;
using TorleLin.Models;
using TorleLin.ViewModels.FindRepairShopViewModels;
using TorleLin.Views;
using TorleLin.Views.FindAgentViews;
using TorleLin.Views.FindRepairShopViews;
using Xamarin.Forms;
using Xunit;
using Map = Xamarin.Forms.Maps.Map;

namespace TorleLin.Tests
{
    [Collection("App")]
    public class FindersTests
    {
        /// <summary>The finder addresses the app asked for (path and query).</summary>
        static readonly List<string> Sent = new List<string>();

        /// <summary>
        /// The static constructor subscribes once to all diagnostic listeners. For the HTTP handler
        /// listener, it reads the Request property of each outgoing-request start payload by
        /// reflection. It records the path and query only for requests whose path starts with
        /// /finder/.
        /// </summary>
        static FindersTests() => DiagnosticListener.AllListeners.Subscribe(Observer.Create<DiagnosticListener>(l =>
        {
            if (l.Name == "HttpHandlerDiagnosticListener")
                l.Subscribe(Observer.Create<KeyValuePair<string, object>>(e =>
                {
                    // With ?., payloads that lack a Request property are skipped rather than
                    // throwing.
                    if (e.Key.EndsWith("HttpRequestOut.Start") && e.Value.GetType().GetProperty("Request")?.GetValue(e.Value) is HttpRequestMessage r
                        && r.RequestUri.AbsolutePath.StartsWith("/finder/"))
                        lock (Sent) Sent.Add(r.RequestUri.PathAndQuery);
                }));
        }));

        static string Search(string text)
        {
            // The log is cleared first, so LastSent reflects only this search and the taps that
            // follow it.
            lock (Sent) Sent.Clear();
            Phone.Do("type", "entry \"ZIP code or name\"", text);
            return Phone.Do("tap", "button: Search");
        }

        /// <summary>
        /// Last throws if no finder request was recorded, which fails the test.
        /// </summary>
        static string LastSent { get { lock (Sent) return Sent.Last(); } }

        /// <summary>Points the finder's address at a page the backend doesn't have, so its requests fail.</summary>
        static void Gone(UrlType finder)
        {
            // The options are fetched by blocking on Result. The chosen finder's URL gets "/gone"
            // appended, and the options are written back into the in-memory cache under the
            // GetSelectOptions name.
            var options = Phone.App.AccountProvider.GetSelectOptions().Result;
            options.DomainUrls.First(u => u.Type == finder).Url += "/gone";
            // Wait blocks until the insert completes, so the next tap already uses the broken
            // address.
            System.Reactive.Linq.Observable.Wait(BlobCache.InMemory.InsertObject(nameof(CacheKeyType.GetSelectOptions), options));
        }

        static Map Map(string name) => Steps.OnLoop(() => Phone.Page.FindByName<Map>(name));

        [Fact]
        public void RepairShopsFromHelpByZipAndTextWithPinsPagingAndMessages()
        {
            Phone.Start();
            Phone.Do("tap", "Help");
            Assert.Contains("Sorry, we could not detect your current location. Please try to enter your zip code.", Phone.Do("tap", "Find a repair shop"));

            var zip = Search("43215");
            // A ZIP search sends an empty search text, the ZIP with its coordinates, and page 1.
            Assert.Equal("/finder/repairshops?search=&zip=43215&zipLat=39.9612&zipLng=-83.0007&page=1", LastSent);
            Assert.Contains("Downtown Collision Center 400 W Broad Street Columbus, OH 43215 0.7 mi", zip);
            Assert.Contains("Showing 1–10", zip);
            // There is one pin per result on the page, ten in all.
            Assert.Equal(10, Map("repairShopsMap").Pins.Count);

            var second = Phone.Do("tap", "button: Next");
            Assert.EndsWith("&page=2", LastSent);
            Assert.Contains("Canal Winchester Auto Glass", second);
            // The second page has no Next button, so the results end there.
            Assert.DoesNotContain("button: Next", second);
            // A new search starts again at page 1: Next is shown and Back is not.
            var again = Search("43081");
            Assert.Contains("button: Next", again);
            Assert.DoesNotContain("button: Back", again);

            var text = Search("Short North");
            // A text search URL-encodes the space as %20 and sends zip=0 with no coordinates.
            Assert.Equal("/finder/repairshops?search=Short%20North&zip=0&page=1", LastSent);
            Assert.Contains("Short North Auto Body", text);
            Assert.DoesNotContain("Downtown Collision Center", text);
            Assert.DoesNotContain("button: Next", text);
            Assert.Contains("No shops found based on your search criteria.", Search("zzzz"));

            // Paging while the service fails shows the error and clears the busy overlay.
            Search("43215");
            // The address is broken only after the first page has loaded, so paging in either
            // direction then fails.
            Gone(UrlType.RepairShopLocator);
            Assert.Contains("Oops! Something went wrong", Phone.Do("tap", "button: Next"));
            Assert.Contains("Oops! Something went wrong", Phone.Do("tap", "button: Back"));
        }

        [Fact]
        public void RepairShopFromTheClaimsTabNearestFirstWithCallDirectionsAndWebsite()
        {
            Steps.SignedIn();
            // A fixed device location is supplied for this search. The finally block restores a
            // null location, the case the other tests rely on.
            Xamarin.Essentials.Geolocation.Current = () => new Xamarin.Essentials.Location(40.09, -83.11);
            Steps.Tab(3);
            string near;
            try { near = Phone.Do("tap", "Find a repair shop"); }
            finally { Xamarin.Essentials.Geolocation.Current = () => null; }
            // Shops appear nearest first, judged by where each name occurs in the screen text.
            Assert.True(near.IndexOf("Dublin Auto Body") < near.IndexOf("Hilliard Body Works") && near.IndexOf("Hilliard Body Works") < near.IndexOf("Whitehall Collision"));

            var map = Map("repairShopsMap");
            Assert.Equal("Dublin Auto Body", map.Pins[0].Label);
            // Tapping the first pin opens that shop's detail page.
            Steps.OnLoop(() => map.Pins[0].SendMarkerClick());
            Assert.IsType<RepairShopInformationPage>(Phone.Page);
            Assert.Contains("Dublin, OH 43017 1 mi", Phone.Screen);
            Assert.Contains("open tel:16145550167", Steps.Opened(() => Phone.Do("tap", "tap: 6145550167")));
            // Directions open as a geo URI whose query is the form-encoded address.
            Assert.Contains("open geo:0,0?q=6000+Frantz+Road+Dublin%2C+OH+43017", Steps.Opened(() => Phone.Do("tap", "tap: Directions")));
            Assert.Contains("/pages/home", Steps.Opened(() => Phone.Do("tap", "tap: Website")));
        }

        [Fact]
        public void AgentsFromHelpByZipAndTextWithAgencyDetail()
        {
            Phone.Start();
            Phone.Do("tap", "Help");
            Assert.Contains("Please try to enter your zip code or agency name.", Phone.Do("tap", "Find an agent"));

            var zip = Search("43017");
            Assert.Equal("/finder/agents?search=&zip=43017&zipLat=40.0992&zipLng=-83.1141&page=1", LastSent);
            Assert.Contains("Showing 1–10", zip);
            Assert.Equal(10, Map("agentsMap").Pins.Count);
            Assert.Contains("Grove City Insurance", Phone.Do("tap", "button: Next"));
            Assert.Contains("Showing 1–10", Phone.Do("tap", "button: Back"));

            var text = Search("Buckeye & Co");
            // The ampersand in the agency name is encoded as %26, so it is not taken as a query
            // separator.
            Assert.Equal("/finder/agents?search=Buckeye%20%26%20Co&zip=0&page=1", LastSent);
            Assert.Contains("No agents found based on your search criteria.", text);
            var few = Search("insurance agency");
            Assert.Contains("Lakeside Insurance Agency", few);
            Assert.DoesNotContain("button: Next", few);

            // The detail page for this agency must not show "0 mi".
            Assert.DoesNotContain("0 mi", Phone.Do("tap", "row: Lakeside"));
            Assert.IsType<AgencyInformationPage>(Phone.Page);
            Assert.Contains("open tel:14195550148", Steps.Opened(() => Phone.Do("tap", "tap: 4195550148")));
            Assert.Contains("open geo:0,0?q=300+Madison+Avenue+Toledo%2C+OH+43604", Steps.Opened(() => Phone.Do("tap", "tap: Directions")));
            Assert.Contains("/pages/agent", Steps.Opened(() => Phone.Do("tap", "tap: Website")));

            Steps.Back();
            Search("43017");
            Gone(UrlType.AgencyLocator);
            Assert.Contains("Oops! Something went wrong", Phone.Do("tap", "button: Next"));
        }

        [Fact]
        public void ContactUsTabsDialOpenTheFormAndOfferLogInOnlyWhenSignedOut()
        {
            Phone.Start();
            Phone.Do("tap", "Help");
            var phones = Phone.Do("tap", "Contact us");
            Assert.Contains("General information", phones);
            Assert.Contains("button: Log in", phones);
            Assert.Contains("open tel:18005550113", Steps.Opened(() => Phone.Do("tap", "tap: 8005550113")));
            Phone.Do("tap", "button: Email");
            Assert.Contains("/pages/contact", Steps.Opened(() => Phone.Do("tap", "Visit our website")));
            Assert.Contains("PO Box 1000, Columbus, OH 43216", Phone.Do("tap", "button: Address"));
            Phone.Do("tap", "button: Phone");
            Phone.Do("tap", "button: Log in");
            Assert.IsType<LoginPage>(Phone.Page);

            // After signing in, Contact us is reached from the menu, and it no longer offers Log
            // in.
            Steps.SignedIn();
            Phone.Do("tap", "toolbar: Menu");
            var signedIn = Phone.Do("tap", "CONTACT US");
            Assert.IsType<ContactUsLandingPage>(Phone.Page);
            Assert.Contains("Customer care", signedIn);
            Assert.DoesNotContain("Log in", signedIn);
        }

        [Fact]
        public void ResultsKeepTheServiceOrderWithMilesAndHideAZeroDistance()
        {
            // Calls the static translation directly, without the UI. A distance of 0 sets
            // ShowDistance to false, and 2.5 is shown as "2.5 mi".
            var list = FindRepairShopPageViewModel.TranslateServiceLocationsToRepairShopInformationViewModel(new FindRepairShopInformationResponse
            {
                MoreResultsAvailable = true,
                Locations = new List<LocationInformation> { new LocationInformation { Name = "Near", Distance = 0 }, new LocationInformation { Name = "Far", Distance = 2.5 } }
            });

            Assert.Equal(new[] { "Near", "Far" }, list.Select(s => s.Name));
            Assert.Equal(new[] { false, true }, list.Select(s => s.ShowDistance));
            Assert.Equal("2.5 mi", list[1].Distance);
            // The translation call also copies MoreResultsAvailable into this static property.
            Assert.True(FindRepairShopPageViewModel.MoreResultsAvailable);
        }
    }
}
