/*
 * Keeps the User records in one process-wide object backed by an encrypted file. GetInstance
 * builds the file path, creates or swaps the single instance, and writes the current list back to
 * disk on every call. The constructor reads and decrypts the file once. AddUser and DeleteUser
 * then change only the in-memory list, and only SaveToDisk or ClearStorage writes it out. Users
 * are matched by WindowsUserName ignoring case, and every member locks on the static instance,
 * which is the same object GetInstance locks.
 */
using Newtonsoft.Json;
using FenvoTor.Properties;
using FenvoTor.ServiceOperationContract.Licensing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UtilsLib.Core;
using UtilsLib.Core.Logging;
using ToolsBox = TaldaTor.Toolbox.WinCryptoWrapper;

namespace FenvoTor.UserStorage
{
    class LocalUserStorage : ILocalUserStorage, IEnumerable<User>
    {
        #region Singleton
        /// <summary>
        /// Replaced, not only created, when GetInstance is given a different folder; callers still
        /// holding the old reference keep using the old object.
        /// </summary>
        private static LocalUserStorage instance;
        private static readonly object creationLock = new object();

        private readonly string pathToStorage;
        private readonly ToolsBox cryptoWrapper;
        private List<User> userStorage;
        #endregion

        public static LocalUserStorage GetInstance(string path = null)
        {
            // The argument is a folder, not a file: D:\Data gives D:\Data\ followed by
            // Configuration.CacheFileName. A null argument uses the folder of the executing
            // assembly.
            var pathToStorage = (path ?? Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))
                + "\\" + Configuration.CacheFileName;

            lock (creationLock)
            {
                if (instance == null)
                {
                    instance = new LocalUserStorage(pathToStorage);
                }
            }
            lock (instance)
            {
                // A different folder first saves the current list to the old file and then loads a
                // new instance from the new one. The same folder keeps the list already loaded.
                if (pathToStorage != instance.pathToStorage)
                {
                    instance.SaveToDisk(false);
                    instance = new LocalUserStorage(pathToStorage);
                }

                // Every call writes the in-memory list to disk, so unsaved changes are written
                // even by a caller that only wanted the instance; a failed write is logged and its
                // code ignored here.
                instance.SaveToDisk(false);
                return instance;
            }
        }

        [JsonIgnore]
        public bool IsUpdateRequired { get; set; }

        private LocalUserStorage(string pathToStorage)
        {
            try
            {
                cryptoWrapper = new ToolsBox(DataProtectionScope.LocalMachine);

                // FileMode.Append creates the file when it is missing, so a first run gets an
                // empty file. The open throws when the file cannot be opened for writing, which
                // lands in the catch below.
                FileStream fs = File.Open(pathToStorage, FileMode.Append);
                if (!fs.CanWrite) throw new AccessViolationException("File is blocked for write.");
                fs.Close();

                // Any failure while opening, reading, decrypting or deserializing ends in the
                // catch with an empty list. The file itself is left as it was until the next save
                // overwrites it.
                userStorage = DecryptStorage(ReadDataFromDisk(pathToStorage));
            }
            catch (Exception e)
            {
                Logger.WriteLine("Error:" + e.Message + "\nUnable to load userstorage, trying to create new storage.");
                userStorage = new List<User>();
            }
            // Set after the try so the instance keeps its path even when loading failed, which
            // lets a later save write the file again.
            this.pathToStorage = pathToStorage;
        }

        #region Interface methods

        /// <summary>
        /// Adds a new user to storage [returns code] if successful or not.
        /// </summary>
        /// <param name="user">User to add.</param>
        public int AddUser(User user)
        {
            lock (instance)
            {
                if (user == null)
                {
                    throw new ArgumentNullException("user");
                }

                // Duplicates are judged by WindowsUserName with an invariant, case-insensitive
                // compare, so UserA and usera count as one. The stored record is then kept and 1
                // returned; a new user gives 0. The change stays in memory until SaveToDisk.
                if (userStorage.Exists((x) => x.WindowsUserName.Equals(user.WindowsUserName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    return 1;
                }
                userStorage.Add(user);
                return 0;
            }
        }

        public int ClearStorage()
        {
            lock (instance)
            {
                userStorage = new List<User>();
                return SaveToDisk(false);
            }
        }

        /// <summary>
        /// Deletes user from storage via specified windows users name [returns code] if successful or not.
        /// </summary>
        /// <param name="windowsUserName">WindowsUserName of the user who will be deleted.</param>
        public int DeleteUser(string windowsUserName)
        {
            lock (instance)
            {
                if (String.IsNullOrWhiteSpace(windowsUserName))
                {
                    throw new ArgumentException(Resources.Value_cannot_be_null_or_whitespace, "windowsUserName");
                }
                // RemoveAll deletes every case-insensitive match, so 0 means at least one record
                // went and 1 means none matched.
                return userStorage.RemoveAll((x) => x.WindowsUserName.Equals(windowsUserName, StringComparison.InvariantCultureIgnoreCase)) > 0 ? 0 : 1;
            }
        }

        /// <summary>
        /// Find user in storage via windows users name [returns null] when it has not been found
        /// </summary>
        /// <param name="windowsUserName">WindowsUserName of the user which will be searched.</param>
        public User FindUser(string windowsUserName)
        {
            lock (instance)
            {
                if (String.IsNullOrWhiteSpace(windowsUserName))
                {
                    throw new ArgumentException(Resources.Value_cannot_be_null_or_whitespace, "windowsUserName");
                }
                return userStorage.Find((x) => x.WindowsUserName.Equals(windowsUserName, StringComparison.InvariantCultureIgnoreCase));
            }
        }

        /// <summary>
        /// Save storage to disk [returns code] if successful or not.
        /// </summary>
        public int SaveToDisk()
        {
            return SaveToDisk(true);
        }

        /// <summary>
        /// Pass false only when the caller already holds the lock on instance, as GetInstance and
        /// ClearStorage do. Both branches encrypt the whole list and overwrite the file, returning
        /// 0, or 1 after logging any exception.
        /// </summary>
        private int SaveToDisk(bool locking)
        {
            if (locking)
            {
                lock (instance)
                {
                    try
                    {
                        WriteOnDisk(pathToStorage, EncryptStorage(userStorage));
                        return 0;
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLine("Error:" + e.Message + "\nUnable to save userstorage to disk.");
                        return 1;
                    }
                }
            }
            else
            {
                try
                {
                    WriteOnDisk(pathToStorage, EncryptStorage(userStorage));
                    return 0;
                }
                catch (Exception e)
                {
                    Logger.WriteLine("Error:" + e.Message + "\nUnable to save userstorage to disk.");
                    return 1;
                }
            }
        }

        public IEnumerator<User> GetEnumerator()
        {
            // Enumerates the live in-memory list, unsaved changes included, without taking the
            // lock.
            return userStorage.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Helper methods

        private List<User> DecryptStorage(byte[] encryptedStorage)
        {
            // Uses the same cryptoWrapper and UTF-8 encoding as EncryptStorage, so the two must
            // change together or saved files stop loading.
            string decryptedStorageStr = cryptoWrapper.DecryptString(encryptedStorage, Encoding.UTF8);
            return Serialization.Deserialize<List<User>>(decryptedStorageStr);
        }

        private static byte[] ReadDataFromDisk(string path)
        {
            return File.ReadAllBytes(path);
        }

        private byte[] EncryptStorage(List<User> storage)
        {
            string storageJson = Serialization.Serialize(storage, Serialization.SerializationTargets.Default);
            return cryptoWrapper.Encrypt(storageJson, Encoding.UTF8);
        }

        private static void WriteOnDisk(string path, byte[] data)
        {
            // WriteAllBytes replaces the whole file on each save.
            File.WriteAllBytes(path, data);
        }

        #endregion
    }
}
