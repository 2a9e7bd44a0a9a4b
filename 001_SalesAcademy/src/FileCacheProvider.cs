/*
 * Saves and reads cached streams as files named by id inside a named folder of the app's local
 * storage. Every method first opens that folder and creates it if it is missing, so even Exists
 * and LoadAsync can leave an empty folder behind.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using PCLStorage;
using Newtonsoft.Json;

namespace SalesAcademy
{
    public class FileCacheProvider : ICacheProvider
    {
        /// <summary>
        /// Returns true only when id names a file; a subfolder with that name counts as absent.
        /// </summary>
        public async Task<bool> Exists(string id, string folderName)
        {
            IFolder rootFolder = FileSystem.Current.LocalStorage;
            IFolder folder = await rootFolder.CreateFolderAsync(folderName, CreationCollisionOption.OpenIfExists);
            ExistenceCheckResult result = await folder.CheckExistsAsync(id);
            return result == ExistenceCheckResult.FileExists;
        }

        /// <summary>
        /// Returns an open read stream, which the caller must dispose, or null when the file is
        /// missing.
        /// </summary>
        public async Task<Stream> LoadAsync(string id, string folderName)
        {
            IFolder rootFolder = FileSystem.Current.LocalStorage;
            IFolder folder = await rootFolder.CreateFolderAsync(folderName, CreationCollisionOption.OpenIfExists);
            ExistenceCheckResult result = await folder.CheckExistsAsync(id);
            if (result == ExistenceCheckResult.FileExists)
            {
                IFile file = await folder.GetFileAsync(id);
                return await file.OpenAsync(PCLStorage.FileAccess.Read);
            }

            return null;
        }

        /// <summary>
        /// Overwrites any existing file. The input is read into one buffer of data.Length bytes, so
        /// the stream must support Length. Any exception, including one thrown while creating the
        /// folder, is turned into false.
        /// </summary>
        public async Task<bool> SaveAsync(Stream data, string id, string folderName)
        {
            try
            {
                IFolder rootFolder = FileSystem.Current.LocalStorage;
                IFolder folder = await rootFolder.CreateFolderAsync(folderName, CreationCollisionOption.OpenIfExists);
                IFile file = await folder.CreateFileAsync(id, CreationCollisionOption.ReplaceExisting);
                var bytes = new byte[data.Length];
                data.Read(bytes, 0, bytes.Length);
                using (var stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
