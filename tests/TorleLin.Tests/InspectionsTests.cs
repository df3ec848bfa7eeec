// DIY photo inspection jobs, run as a user would on the device stand-in against the backend stand-in, and the rules they rest on.
using System;
using System.IO;
using System.Linq;
using Host;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.Models;
using TorleLin.ViewModels;
using TorleLin.Views;
using Xunit;

namespace TorleLin.Tests
{
    /// <summary>
    /// Drives the DIY photo inspection screens end to end. Landing writes two small JPEGs to a
    /// camera folder, starts the app, signs in and accepts the inspection prompt. The tests then
    /// tap through categories and requirements through Phone, reading counts both from the rendered
    /// screen text and from the bound view models. Requirement reads the view model of whatever
    /// page is on top, so it works only while a category list is showing. The class is in the "App"
    /// collection and runs one test at a time against the process-wide app and backend.
    /// </summary>
    [Collection("App")]
    public class InspectionsTests
    {
        /// <summary>Pat with a camera of two pictures, started from the Policies tab prompt: the inspection landing.</summary>
        static string Landing()
        {
            var dir = Path.Combine(Path.GetTempPath(), "torlelin-tests-camera");
            Directory.CreateDirectory(dir);
            foreach (var (name, red) in new[] { ("a.jpg", 40), ("b.jpg", 220) })
                using (var img = new Image<Rgb24>(8, 8, new Rgb24((byte)red, 0, 0))) img.SaveAsJpeg(Path.Combine(dir, name));
            // Set before Phone.Start so that the app started next sees it.
            Environment.SetEnvironmentVariable("TORLELIN_CAMERA_DIR", dir);
            Phone.Start();
            Phone.SignIn("pat.jones@example.com", "Passw0rd!");
            // The first alert after sign-in is the fingerprint offer, which is declined, as in the
            // login tests; Start then accepts the DIY prompt.
            Phone.Answer("No");
            Phone.Answer("Start");
            // WaitFor gives up after about 20 seconds and returns whatever is showing, so callers
            // still assert on the text.
            return Phone.WaitFor("EXTERIOR 2 photo(s) remaining");
        }

        /// <summary>
        /// A null reply from the platform means the back command was accepted. The screen is read
        /// at once, without waiting for the page to settle.
        /// </summary>
        static string Back() { Assert.Null(Platform.Do("back")); return Phone.Screen; }

        /// <summary>
        /// Single throws unless exactly one requirement has this label. The cast inside ViewModel
        /// throws if the top page is not a category list.
        /// </summary>
        static PhotoRequirement Requirement(string label) =>
            Phone.ViewModel<InspectionCategoryListViewModel>().CategoryRequirements.Requirements.Single(r => r.Label == label);

        /// <summary>Takes every required photo: the exterior two, then the interior one; back on the landing.</summary>
        static string AllRequiredPhotos()
        {
            Phone.Do("tap", "EXTERIOR");
            Phone.Do("tap", "Front of home");
            Phone.Do("tap", "Back of home");
            Back();
            // Waits for the landing to refresh the exterior card before opening the interior one.
            Phone.WaitFor("EXTERIOR Complete");
            Phone.Do("tap", "INTERIOR");
            Phone.Do("tap", "Electrical panel");
            Back();
            // Submit appears only when every mandatory photo is in, so waiting for it confirms the
            // whole set.
            return Phone.WaitFor("button: Submit");
        }

        /// <summary>
        /// One tap on an empty requirement adds one thumbnail. The exterior card counts down from 2
        /// to 1 to Complete, and Submit shows only once both categories are complete.
        /// </summary>
        [Fact]
        public void PromptOpensTheLandingWhoseCardsCountDownAsPhotosUploadUntilSubmitShows()
        {
            var screen = Landing();
            Assert.IsType<InspectionLandingPage>(Phone.Page);
            Assert.Contains("INTERIOR 1 photo(s) remaining", screen);

            screen = Phone.Do("tap", "EXTERIOR");
            Assert.Contains("If applicable Roof", screen);
            Phone.Do("tap", "Front of home");
            Assert.Single(Requirement("Front of home").Thumbnails);
            Assert.NotNull(Requirement("Front of home").FirstThumbnail);
            Assert.Empty(Requirement("Back of home").Thumbnails);
            Back();
            screen = Phone.WaitFor("EXTERIOR 1 photo(s) remaining");
            Assert.DoesNotContain("Submit", screen);
            // Checks the view model flag as well as the text, so the assertion does not rest on
            // rendering alone.
            Assert.False(Phone.ViewModel<InspectionLandingViewModel>().ShowSubmitButton);

            Phone.Do("tap", "EXTERIOR");
            Phone.Do("tap", "Back of home");
            Back();
            screen = Phone.WaitFor("EXTERIOR Complete");
            Assert.Contains("[exterior_complete.png]", screen);
            Assert.DoesNotContain("Submit", screen);
            Phone.Do("tap", "INTERIOR");
            Phone.Do("tap", "Electrical panel");
            Back();
            Assert.Contains("INTERIOR Complete", Phone.WaitFor("button: Submit"));
        }

        [Fact]
        public void DetailButtonAndThePropertyListOpenTheLandingOfThatInspection()
        {
            Phone.Start();
            Phone.SignIn("pat.jones@example.com", "Passw0rd!");
            Phone.Answer("No");
            Phone.Answer("Later");
            Phone.Do("tap", "tap: [g_logoicon.png] Homeowners");
            Assert.Contains("EXTERIOR 2 photo(s) remaining", Phone.Do("tap", "Start inspection"));
            Back();

            // Uses the backend's own summary for the homeowners policy to feed the property list
            // page, which is pushed on the platform loop.
            var home = Phone.App.AccountProvider.GetPolicyAccountSummary().Result.Where(p => p.Number == "H2000002").ToList();
            var page = Phone.Page;
            Platform.Loop.Invoke(() => page.Navigation.PushAsync(new InspectionPolicyListPage(home)));
            // WaitIdle lets the push and the first layout finish before the screen is read.
            Platform.WaitIdle();
            var screen = Phone.Screen;
            Assert.Contains("12 Elm Street", screen);
            Assert.Contains(home[0].DiyInspectionSummary.DaysRemainingMessage, screen);
            Phone.Do("tap", "12 Elm Street");
            Assert.IsType<InspectionLandingPage>(Phone.Page);
        }

        [Fact]
        public void GalleryFillsTheSecondSlotAndRetakeReplacesThatPhotoInTheBackend()
        {
            Landing();
            Phone.Do("tap", "EXTERIOR");
            Phone.Do("tap", "Front of home");
            var front = Requirement("Front of home");
            // A second tap on a requirement that already has a photo opens its gallery instead of
            // the camera. Item 4 is the empty slot, shown only as a placeholder image, so it is
            // tapped by its screen number.
            var screen = Phone.Do("tap", "Front of home");
            Assert.IsType<InspectionPhotoGalleryPage>(Phone.Page);
            Assert.Contains("[cameraplaceholder.png]", screen);
            Phone.Do("tap", "4");
            Assert.Equal(2, front.Thumbnails.Count);
            Assert.NotNull(front.SecondImage);

            // Keeps a reference to the thumbnail object itself, so the checks below can see
            // whether the retake changed that same object's bytes.
            var second = front.Thumbnails[1];
            var before = second.ImageBytes;
            Phone.Do("tap", "4");
            Assert.IsType<InspectionPhotoRetakePage>(Phone.Page);
            Phone.Do("tap", "Retake");
            Assert.IsType<InspectionPhotoGalleryPage>(Phone.Page);
            Assert.NotEqual(before, second.ImageBytes);
            Assert.Equal(second.ImageBytes, front.SecondImage);
            // GetFullImage fetches by the photo's backend index. These two checks show that the
            // backend holds the retaken second photo and the unchanged first one.
            Assert.Equal(second.ImageBytes, Phone.App.AccountProvider.GetFullImage(second.Index).Result.PhotoBytes);
            Assert.Equal(front.FirstThumbnail, Phone.App.AccountProvider.GetFullImage(front.Thumbnails[0].Index).Result.PhotoBytes);
        }

        [Fact]
        public void SubmitShowsTheConfirmationWhoseViewPhotosIsReadOnlyAndOkReturnsToTheTabs()
        {
            Assert.DoesNotContain("Submit", Landing());
            var landing = Phone.ViewModel<InspectionLandingViewModel>();
            // Runs the command directly because the Submit button is not on screen yet. With no
            // photos taken, the app lists every missing mandatory photo.
            Platform.Loop.Invoke(() => landing.SubmitCommand.Execute(null));
            Assert.Contains("Please add photos of: Front of home, Back of home, Electrical panel.", Phone.WaitFor("Please add"));
            Phone.Answer("Ok");
            AllRequiredPhotos();

            var screen = Phone.Do("tap", "Submit");
            Assert.IsType<InspectionSubmittedPage>(Phone.Page);
            Assert.Contains("Your photos have been submitted", screen);
            // The read-only view lists only requirements that have photos; the optional Roof was
            // never photographed, so it is absent.
            screen = Phone.Do("tap", "VIEW PHOTOS");
            Assert.Contains("toolbar: Close", screen);
            Assert.Contains("Electrical panel", screen);
            Assert.DoesNotContain("Roof", screen);
            Phone.Do("tap", "Close");
            Phone.Do("tap", "OK");
            Assert.IsType<MainTabbed>(Phone.App.MainPage);
            Assert.NotNull(Phone.App.AccountProvider.GetInspection("H2000002").Result.DateTimeUserSubmittedPhotos);
            Phone.Do("tap", "tap: [g_logoicon.png] Homeowners");
            Assert.Contains("row: Electrical panel", Phone.Do("tap", "View photos"));
            Assert.IsType<InspectionPhotoGalleryPage>(Phone.Page);
        }

        [Fact]
        public void ReadOnlySessionIsRefusedAndAFailedUploadShowsItsPopup()
        {
            Landing();
            Phone.Do("tap", "EXTERIOR");
            // IsReadOnly is changed on the platform loop. While it is set, taking a photo shows
            // the refusal popup and adds no thumbnail.
            Platform.Loop.Invoke(() => Phone.App.IsReadOnly = true);
            Assert.Contains("All data is read-only while impersonating users.", Phone.Do("tap", "Front of home"));
            Phone.Answer("Ok");
            Assert.Empty(Requirement("Front of home").Thumbnails);

            Platform.Loop.Invoke(() => Phone.App.IsReadOnly = false);
            // Photo type id 99 is not one of this policy's types, and the test expects its upload
            // to fail.
            var unknown = new PhotoRequirement(new PhotoType { PhotoTypeId = 99, Name = "Attic", IsMandatory = true }, new System.Collections.Generic.List<Photo>());
            var list = Phone.ViewModel<InspectionCategoryListViewModel>();
            // Calls TypeSelected directly with a requirement that no page shows, as a tap would.
            // WaitIdle lets the failed upload's popup appear.
            Platform.Loop.Invoke(() => list.TypeSelected(unknown));
            Platform.WaitIdle();
            Assert.Contains("Error uploading image, please try again.", Phone.Screen);
            Assert.Empty(unknown.Thumbnails);
        }
    }
}
