// The app started the way the Android start does it, on the device stand-in (stubs/Host), and its Android services.
using System;
using System.IO;
using Host;
using Plugin.Fingerprint;
using TorleLin.UI;
using TorleLin.UI.Android;
using Xamarin.Forms;
using Xunit;

namespace TorleLin.Tests
{
    /// <summary>
    /// Every test in the App collection restarts the one shared Phone, so xUnit runs them one at a
    /// time rather than in parallel.
    /// </summary>
    [Collection("App")]
    public class AppStartTests
    {
        [Fact]
        public void MainActivitySetsTheBrandsFingerprintDialog()
        {
            // Phone.Start reads the brand from TORLELIN_BRAND. The finally clears the variable
            // even when the assert fails, so the start below, like any later test, gets the
            // default brand and its dialog fragment.
            try
            {
                Environment.SetEnvironmentVariable("TORLELIN_BRAND", "Integrity");
                Phone.Start();
                Assert.Equal(typeof(CustomFingerprintDialogFragmentIntegrity), CrossFingerprint.DialogFragmentType);
            }
            finally { Environment.SetEnvironmentVariable("TORLELIN_BRAND", null); }
            Phone.Start();
            Assert.Equal(typeof(CustomFingerprintDialogFragmentBrameren), CrossFingerprint.DialogFragmentType);
        }

        [Fact]
        public void ASavedDocumentOpensInTheViewerFromTheFolderItWasSavedIn()
        {
            Phone.Start();
            var files = DependencyService.Get<IFileOperations>();
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Saving and opening run on the UI loop, and Wait blocks until the open has
                // finished, so the output is complete before the asserts.
                Platform.Loop.Invoke(() => { files.SaveBytes("card-test.pdf", new byte[] { 37, 80, 68, 70 }); return files.OpenFile("card-test.pdf"); }).Wait();
            }
            finally { Console.SetOut(console); }

            Assert.True(File.Exists(files.GetPath("card-test.pdf")));
            // Matching the full line shows that the file opened is the one at the saved path, with
            // the PDF type taken from the file.
            Assert.Contains($"view {files.GetPath("card-test.pdf")} as application/pdf", output.ToString());
        }
    }
}
