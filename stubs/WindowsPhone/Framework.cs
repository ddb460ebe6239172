// Stands in for phone-only framework members: IsolatedStorageSettings (kept in the real isolated user store),
// System.Net.HttpUtility, the phone's two-argument ProtectedData (AES-GCM with a per-device key), Nokia.Analytics,
// JeffWilcox's ApplicationIdleModeHelper, and one type for each namespace the app only imports.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        const string FileName = "__ApplicationSettings";
        static IsolatedStorageSettings application;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings => application ??= Load();

        public object this[string key]
        {
            get => values[key];
            set => values[key] = value;
        }

        public void Add(string key, object value) => values.Add(key, value);
        public bool Contains(string key) => values.ContainsKey(key);

        // Writes every value with its type to the settings file of the app's user store.
        public void Save()
        {
            // Nothing saves on its own, while the platform also writes the settings when the app
            // shuts down; and each value is stored as JSON next to its type's assembly-qualified
            // name rather than through DataContractSerializer as on the platform, so a type that
            // JSON serialization cannot rebuild from its public properties comes back different or
            // fails to load.
            var saved = values.ToDictionary(v => v.Key, v => v.Value == null ? new string[0] : new[] { v.Value.GetType().AssemblyQualifiedName, JsonSerializer.Serialize(v.Value, v.Value.GetType()) });
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = new IsolatedStorageFileStream(FileName, FileMode.Create, FileAccess.Write, store))
            {
                JsonSerializer.Serialize(stream, saved);
            }
        }

        static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) return settings;
                using (var stream = new IsolatedStorageFileStream(FileName, FileMode.Open, FileAccess.Read, store))
                {
                    foreach (var v in JsonSerializer.Deserialize<Dictionary<string, string[]>>(stream))
                    {
                        settings.values[v.Key] = v.Value.Length == 0 ? null : JsonSerializer.Deserialize(v.Value[1], Type.GetType(v.Value[0], true));
                    }
                }
            }
            return settings;
        }
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string url) => WebUtility.UrlEncode(url);
    }
}

namespace System.Security.Cryptography
{
    // Encrypts with AES-GCM under a key this device (machine user) keeps; the entropy is authenticated with the data.
    public static class ProtectedData
    {
        static byte[] key;

        public static byte[] Protect(byte[] userData, byte[] optionalEntropy)
        {
            if (userData == null) throw new ArgumentNullException(nameof(userData));
            byte[] nonce = RandomNumberGenerator.GetBytes(12), tag = new byte[16], cipher = new byte[userData.Length];
            using (var aes = new AesGcm(DeviceKey(), 16)) aes.Encrypt(nonce, userData, cipher, tag, optionalEntropy);
            return nonce.Concat(tag).Concat(cipher).ToArray();
        }

        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy)
        {
            if (encryptedData == null) throw new ArgumentNullException(nameof(encryptedData));
            if (encryptedData.Length < 28) throw new CryptographicException("The data is not protected data.");
            byte[] plain = new byte[encryptedData.Length - 28];
            using (var aes = new AesGcm(DeviceKey(), 16)) aes.Decrypt(encryptedData.AsSpan(0, 12), encryptedData.AsSpan(28), encryptedData.AsSpan(12, 16), plain, optionalEntropy);
            return plain;
        }

        static byte[] DeviceKey()
        {
            if (key != null) return key;
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WindowsPhoneStandIn", "device.key");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            try { File.WriteAllBytes(path + ".tmp", RandomNumberGenerator.GetBytes(32)); File.Move(path + ".tmp", path, false); }
            catch (IOException) { }
            return key = File.ReadAllBytes(path);
        }
    }
}

namespace Nokia.Analytics
{
    public class AnalyticsCustomParameters : Dictionary<string, string> { }

    // Records each session start and logged activity for the host to read (Logged); nothing is sent.
    public class AnalyticsHandleAsyncProxy
    {
        public static readonly List<(string ScreenName, string EventId, AnalyticsCustomParameters Parameters)> Logged = new List<(string, string, AnalyticsCustomParameters)>();

        public AnalyticsHandleAsyncProxy(string applicationId, string applicationVersion) { ApplicationId = applicationId; ApplicationVersion = applicationVersion; }
        public string ApplicationId { get; }
        public string ApplicationVersion { get; }
        public bool SessionStarted { get; private set; }
        public void StartSession() => SessionStarted = true;

        public void LogUserActivity(string screenName, string eventId, AnalyticsCustomParameters parameters)
        {
            lock (Logged) Logged.Add((screenName, eventId, parameters));
        }
    }
}

namespace JeffWilcox.Utilities.ThirdParty
{
    // Runs under lock by turning the phone's application idle detection off.
    public class ApplicationIdleModeHelper
    {
        public static ApplicationIdleModeHelper Current { get; } = new ApplicationIdleModeHelper();
        bool runsUnderLock;

        public bool RunsUnderLock
        {
            get => runsUnderLock;
            set
            {
                runsUnderLock = value;
                if (Microsoft.Phone.Shell.PhoneApplicationService.Current != null)
                    Microsoft.Phone.Shell.PhoneApplicationService.Current.ApplicationIdleDetectionMode = value ? Microsoft.Phone.Shell.IdleDetectionMode.Disabled : Microsoft.Phone.Shell.IdleDetectionMode.Enabled;
            }
        }
    }
}

// Namespaces the app's files import without using any of their members.
namespace System.Windows.Ink { public sealed class Stroke { } }
namespace System.Windows.Documents { public sealed class LineBreak { } }
namespace System.Windows.Shapes { public sealed class Rectangle : System.Windows.FrameworkElement { } }
namespace Windows.Security.Cryptography { public static class CryptographicBuffer { } }
namespace Windows.Security.Cryptography.Core { public static class HashAlgorithmNames { } }
namespace System.Runtime.InteropServices.WindowsRuntime { public static class WindowsRuntimeBufferExtensions { } }
