/*
 * Keeps the app's user settings: plain values go in the application's IsolatedStorageSettings
 * dictionary, while three OAuth2 strings are encrypted with ProtectedData and each stored in its
 * own isolated-storage file. The constructor binds the settings dictionary and makes sure the
 * three secret files exist, so on first use the token getters read zero bytes and return an empty
 * string. Setters for dictionary values call AddOrUpdateValue and then Save, and getters fall back
 * to a default when the key is absent. A secret write overwrites its file whole; ClearAccount
 * truncates all three files, after which the token getters return empty strings. Storage failures
 * are mostly caught, leaving empty results rather than exceptions.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Security.Cryptography;

using Windows.Storage;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using System.Runtime.InteropServices.WindowsRuntime;

using YoutubeUploader.Utils;
using JeffWilcox.Utilities.ThirdParty;


namespace NTube
{
    public class YouTubeSettings
    {
        /// <summary>
        /// Property names
        /// </summary>
        const string UserNameKey = "UserNameSetting";
        /// <summary>
        /// Keys in the settings dictionary; renaming one makes values already saved under the old
        /// name unreachable, so the getter returns its default instead.
        /// </summary>
        const string UserIdKey = "UserIdSetting";
        const string PasswordKey = "PasswordSetting";
        const string VideoQualityKey = "VideoQualitySetting";
        const string AllowRunWhileLockedKey = "AllowRunWhileLockedSetting";
        const string SyncWithMusicAndVideoKey = "SyncWithMusicAndVideoSetting";
        const string FirstTimeLaunchAferRebrandingKey = "FirstTimeLaunchAferRebrandingSetting";

        /// <summary>
        /// Defaults
        /// </summary>
        const string UserNameDefault = "";
        const string UserIdDefault = "";
        const string PasswordDefault = "";
        const VideoQuality VideoQualityDefault = VideoQuality.HQ;
        /// <summary>
        /// Never assigned, so it holds false, which is the value AllowRunWhileLocked returns until
        /// a setting is stored.
        /// </summary>
        static bool AllowRunWhileLockedDefault;

        /// <summary>
        /// Bound once in the constructor; every dictionary read and write in this class goes
        /// through it.
        /// </summary>
        private IsolatedStorageSettings isolatedStore;

        /// <summary>
        /// Isolated-storage file names for the encrypted token bytes; each secret has its own file
        /// so one can be rewritten without touching the others.
        /// </summary>
        private string OAuth2TokenEncryptedFile = "_QOoT3ZvCoHaA3s5";
        private string OAuth2RefreshTokenEncryptedFile = "_wcCFfGlql7genkl";
        private string OAuth2UserNameEncryptedFile = "_jHdHPN4xMUeALUk";

        /// <summary>
        /// Public constructor
        /// </summary>
        public YouTubeSettings()
        {
            try
            {
                // InitializeEncryptedFiles runs after the dictionary is bound; any exception from
                // either step is caught, so construction itself does not throw.
                isolatedStore = IsolatedStorageSettings.ApplicationSettings;

                InitializeEncryptedFiles();

            }
            catch (Exception)
            {
            }
        }

        #region Always stored youtube username/password
        /// <summary>
        /// User name
        /// </summary>
        public string Username
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }
        /// <summary>
        /// UserId
        /// </summary>
        public string UserId
        {
            get
            {
                // Returns an empty string until a UserId has been stored.
                return GetValueOrDefault<string>(UserIdKey, UserIdDefault);
            }
            set
            {
                // AddOrUpdateValue only changes the in-memory dictionary; Save writes it to
                // storage, so both calls are needed for the value to survive a restart.
                AddOrUpdateValue(UserIdKey, value);
                Save();
            }
        }

        /// <summary>
        /// Password
        /// </summary>
        public string Password
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        #endregion

        #region OAuth2 token. Encrypted and stored to files.

        public string OAuth2Token
        {
            get
            {
                //get secret
                byte[] encryptedData = ReadSecretFromFile(OAuth2TokenEncryptedFile, EncryptionActionType.ACCESSTOKEN);
                // CreateSecretFiles leaves empty files, so a never-set token reads as zero bytes,
                // as does a missing file, and returns an empty string without calling Unprotect.
                if (encryptedData.Length > 0)
                {
                    // Unprotect is called with null entropy to match the setter's Protect call;
                    // the two must agree or decryption fails, and exceptions from Unprotect are
                    // not caught here, so they reach the caller.
                    byte[] data = ProtectedData.Unprotect(encryptedData, null);
                    return Encoding.UTF8.GetString(data, 0, data.Length);
                }
                return string.Empty;
            }
            // A null value makes Encoding.UTF8.GetBytes throw ArgumentNullException before
            // anything is written; an empty string still goes through Protect and is written.
            set
            {
                //set secret
                byte[] data = Encoding.UTF8.GetBytes(value);
                if (data.Length >= 0)
                {
                    // The protected bytes replace the file's whole previous content, so the file
                    // holds one encrypted value at a time.
                    byte[] encryptedData = ProtectedData.Protect(data, null);
                    WriteSecretToFile(encryptedData, OAuth2TokenEncryptedFile, EncryptionActionType.ACCESSTOKEN);
                }
            }
        }

        #endregion

        #region OAuth2 refresh token. Encrypted and stored to files.
        /// <summary>
        /// Uses the same encrypt-to-file scheme as OAuth2Token with its own file, so writing or
        /// clearing this value leaves the access token untouched.
        /// </summary>
        public string OAuth2RefreshToken
        {
            get
            {
                //get secret
                byte[] encryptedData = ReadSecretFromFile(OAuth2RefreshTokenEncryptedFile, EncryptionActionType.REFRESHTOKEN);
                // Zero bytes means the file was never written, was cleared or could not be read,
                // so an empty string is returned.
                if (encryptedData.Length > 0)
                {
                    byte[] data = ProtectedData.Unprotect(encryptedData, null);
                    return Encoding.UTF8.GetString(data, 0, data.Length);
                }
                return string.Empty;
            }
            set
            {
                //set secret
                byte[] data = Encoding.UTF8.GetBytes(value);
                if (data.Length >= 0)
                {
                    byte[] encryptedData = ProtectedData.Protect(data, null);
                    WriteSecretToFile(encryptedData, OAuth2RefreshTokenEncryptedFile, EncryptionActionType.REFRESHTOKEN);
                }
            }
        }
        #endregion

        #region OAuth2 user name. Encrypted and stored to files.
        /// <summary>
        /// Same scheme again with a third file; the user name is encrypted just like the tokens.
        /// </summary>
        public string OAuth2UserName
        {
            get
            {
                //get secret
                byte[] encryptedData = ReadSecretFromFile(OAuth2UserNameEncryptedFile, EncryptionActionType.OAUTH2USERNAME);
                // Zero bytes means the file was never written, was cleared or could not be read,
                // so an empty string is returned.
                if (encryptedData.Length > 0)
                {
                    byte[] data = ProtectedData.Unprotect(encryptedData, null);
                    return Encoding.UTF8.GetString(data, 0, data.Length);
                }
                return string.Empty;
            }
            set
            {
                //set secret
                byte[] data = Encoding.UTF8.GetBytes(value);
                if (data.Length >= 0)
                {
                    byte[] encryptedData = ProtectedData.Protect(data, null);
                    WriteSecretToFile(encryptedData, OAuth2UserNameEncryptedFile, EncryptionActionType.OAUTH2USERNAME);
                }
            }
        }
        #endregion

        /// <summary>
        /// Allow app run while device is locked. Default is false
        /// </summary>
        public bool AllowRunWhileLocked
        {
            get
            {
                // A missing key yields AllowRunWhileLockedDefault, which is false.
                return GetValueOrDefault(AllowRunWhileLockedKey, AllowRunWhileLockedDefault);
            }
            set
            {
                AddOrUpdateValue(AllowRunWhileLockedKey, value);
                Save();
                // The value is stored and saved first, then passed to
                // ApplicationIdleModeHelper.Current.RunsUnderLock, so the persisted setting and
                // the helper are updated together.
                ApplicationIdleModeHelper.Current.RunsUnderLock = value;
            }
        }

        /// <summary>
        /// Selected video quality
        /// </summary>
        public VideoQuality VideoQuality
        {
            get
            {
                // The enum is stored boxed and cast back by GetValueOrDefault; with no stored
                // value this returns HQ.
                return GetValueOrDefault(VideoQualityKey, VideoQualityDefault);
            }
            set
            {
                AddOrUpdateValue(VideoQualityKey, value);
                Save();
            }
        }

        /// <summary>
        /// IsFirstTimeLaunchAferRebranding
        /// </summary>
        public bool FirstTimeLaunchAferRebranding
        {
            get
            {
                // The default is true, so any read before a value has been stored reports a first
                // launch.
                return GetValueOrDefault(FirstTimeLaunchAferRebrandingKey, true);
            }
            set
            {
                AddOrUpdateValue(FirstTimeLaunchAferRebrandingKey, value);
                Save();
            }
        }
        /// <summary>
        /// Create the encrypted secret files in isolated storage, empty
        /// </summary>
        public bool ClearAccount()
        {
            // result stays false when GetUserStoreForApplication throws, because the catch skips
            // the assignment.
            bool result = false;

            try
            {

                using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // CreateSecretFiles truncates all three token files to zero bytes, which the
                    // getters read as no value.
                    result = CreateSecretFiles(file);
                }
            }
            catch (IsolatedStorageException) { }
            return result;
        }

        /// <summary>
        /// Add or update value in ISS
        /// </summary>
        /// <param name="Key">Key</param>
        /// <param name="value">object value</param>
        /// <returns>return true if success, false otherwise</returns>
        public bool AddOrUpdateValue(string key, object value)
        {
            // Returns true only when the dictionary actually changes; object.Equals compares boxed
            // values by value, so storing true over a stored true returns false. It does not save.
            bool valueChanged = false;
            if (isolatedStore.Contains(key))
            {
                if (!object.Equals(isolatedStore[key], value))
                {
                    isolatedStore[key] = value;
                    valueChanged = true;
                }
            }
            else
            {
                isolatedStore.Add(key, value);
                valueChanged = true;
            }

            return valueChanged;
        }

        /// <summary>
        /// Get value from ISS
        /// </summary>
        /// <typeparam name="valueType"></typeparam>
        /// <param name="Key">Key</param>
        /// <param name="defaultValue"></param>
        /// <returns>Returns requested value or default value if doesn't exist</returns>
        public valueType GetValueOrDefault<valueType>(string key, valueType defaultValue)
        {
            valueType value;

            if (isolatedStore.Contains(key))
            {
                // The cast throws InvalidCastException when the stored object is not of valueType,
                // for example reading as bool a key that holds an int.
                value = (valueType)isolatedStore[key];
            }
            else
            {
                value = defaultValue;
            }

            return value;
        }
        /// <summary>
        /// Save Locals Settings
        /// </summary>
        public void Save()
        {
            isolatedStore.Save();
        }

        /// <summary>
        /// Check if settings contains all credentials
        /// </summary>
        /// <returns>True if user name and password are not empty, false otherwise</returns>
        public bool HasCredentials()
        {
            if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password))
                return true;
            else
                return false;
        }
        /// <summary>
        /// FileMode.Create creates the file or truncates an existing one, so a shorter secret
        /// leaves no trailing bytes from a longer earlier one. The listed exceptions are caught, so
        /// a failed write returns silently.
        /// </summary>
        private void WriteSecretToFile(byte[] pinData, string filePath, EncryptionActionType action)
        {
            try
            {
                using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    IsolatedStorageFileStream stream = new IsolatedStorageFileStream(filePath, FileMode.Create, FileAccess.ReadWrite, file);
                    // BaseStream is the file stream itself, so the bytes go out raw with no text
                    // encoding, and disposing it closes the file stream before the explicit Close
                    // below.
                    using (System.IO.Stream storStream = new StreamWriter(stream).BaseStream)
                    {
                        storStream.Write(pinData, 0, pinData.Length);
                        storStream.Close();
                    }
                    stream.Close();

                }
            }
            catch (IsolatedStorageException) { }
            catch (ArgumentNullException) { }
            catch (ArgumentException) { }
        }
        /// <summary>
        /// Returns the file's full contents, or an empty array when opening or reading throws one
        /// of the listed exceptions, as happens when the file does not exist.
        /// </summary>
        private byte[] ReadSecretFromFile(string filePath, EncryptionActionType action)
        {
            try
            {
                using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
                {

                    IsolatedStorageFileStream stream = new IsolatedStorageFileStream(filePath, FileMode.Open, FileAccess.Read, file);

                    using (Stream storStream = new StreamReader(stream).BaseStream)
                    {

                        // The buffer is sized to the stream's length, so a zero-length file, as
                        // left by CreateSecretFiles, yields an empty array.
                        byte[] pinData = new byte[storStream.Length];
                        storStream.Read(pinData, 0, pinData.Length);

                        storStream.Close();
                        stream.Close();
                        return pinData;
                    }
                }
            }
            catch (IsolatedStorageException) { }
            catch (ArgumentNullException) { }
            catch (ArgumentOutOfRangeException) { }
            catch (ArgumentException) { }
            catch (NotSupportedException) { }
            catch (ObjectDisposedException) { }
            catch (IOException) { }

            return new byte[0];
        }
        private void InitializeEncryptedFiles()
        {

            try
            {
                // Any exception opening the store is caught, so the files may stay absent; reads
                // then return empty arrays through ReadSecretFromFile's handlers.
                using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // If any one of the three files is missing, all three are created again, empty.
                    if (!file.FileExists(OAuth2TokenEncryptedFile) || !file.FileExists(OAuth2RefreshTokenEncryptedFile) || !file.FileExists(OAuth2UserNameEncryptedFile))
                    {
                        CreateSecretFiles(file);
                    }
                }
            }
            catch (IsolatedStorageException) { }
            catch (ObjectDisposedException) { }
        }
        /// <summary>
        /// Returns false on IsolatedStorageException; files truncated before the failing step stay
        /// empty, while those after it are left as they were.
        /// </summary>
        private bool CreateSecretFiles(IsolatedStorageFile file)
        {
            try
            {
                // Create truncates, so an existing file loses its bytes.
                IsolatedStorageFileStream stream = new IsolatedStorageFileStream(OAuth2TokenEncryptedFile, FileMode.Create, FileAccess.ReadWrite, file);
                stream.Close();

                stream = new IsolatedStorageFileStream(OAuth2RefreshTokenEncryptedFile, FileMode.Create, FileAccess.ReadWrite, file);
                stream.Close();

                stream = new IsolatedStorageFileStream(OAuth2UserNameEncryptedFile, FileMode.Create, FileAccess.ReadWrite, file);
                stream.Close();
            }
            catch (IsolatedStorageException)
            {
                return false;
            }
            return true;
        }

        private enum EncryptionActionType
        {
            USERNAME, PASSWORD, ACCESSTOKEN, REFRESHTOKEN, OAUTH2USERNAME
        }
    }
}
