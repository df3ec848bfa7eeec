using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TorleLin.Droid.DeviceServices;
using TorleLin.Helpers;
using TorleLin.UI;
using Xamarin.Forms;

[assembly: Dependency(typeof(CompanyService))]
[assembly: Dependency(typeof(VersionHelper))]
[assembly: Dependency(typeof(MetricsManager))]
[assembly: Dependency(typeof(EncryptionService))]
namespace TorleLin.Droid.DeviceServices
{
    /// <summary>The brand this build runs as: the setting TORLELIN_BRAND (Brameren, the default, or Integrity).</summary>
    public class CompanyService : ICompanyService
    {
        public bool IsBrameren() =>
            !string.Equals(Environment.GetEnvironmentVariable("TORLELIN_BRAND"), "Integrity", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The app's version: the version of this (the app package's) assembly.</summary>
    public class VersionHelper : IVersionHelper
    {
        public string GetCodeBuildVersion() => typeof(VersionHelper).Assembly.GetName().Version.ToString(3);
    }

    /// <summary>Stand-in for the analytics service: writes each event to the console.</summary>
    public class MetricsManager : IMetricsManager
    {
        public void TrackEvent(string eventName) => Console.WriteLine("metrics: " + eventName);

        public void TrackEvent(string eventName, Dictionary<string, string> properties) =>
            Console.WriteLine($"metrics: {eventName} {{{string.Join(", ", properties.Select(p => p.Key + "=" + p.Value))}}}");
    }

    /// <summary>AES (CBC) with a 256-bit key taken from the caller's key text; the random IV leads the Base64 text.</summary>
    public class EncryptionService : IEncryptionService
    {
        public string Encrypt(string clearValue, string encryptionKey)
        {
            using var aes = Create(encryptionKey);
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(clearValue), aes.IV);
            return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
        }

        public string Decrypt(string encryptedValue, string encryptionKey)
        {
            using var aes = Create(encryptionKey);
            var data = Convert.FromBase64String(encryptedValue);
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
        }

        static Aes Create(string key)
        {
            var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            return aes;
        }
    }
}
