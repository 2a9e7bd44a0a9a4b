/*
 * Asynchronous storage keyed by an id inside a named folder: it can check whether an item exists,
 * save a stream and load it back.
 */
using System.IO;
using System.Threading.Tasks;

namespace SalesAcademy
{    
    public interface ICacheProvider
    {
        Task<bool> Exists(string id, string folderName);
        Task<bool> SaveAsync(Stream data, string id, string folderName);
        Task<Stream> LoadAsync(string id, string folderName);
    }
}
