using System.IO;
using System.Text;
using Xamarin.Forms;

[assembly: Dependency(typeof(SalesAcademy.Helpers.MediaManager))]
namespace SalesAcademy.Helpers
{
    /// <summary>
    /// Duration in whole seconds of a recorded WAV file, read from its header: the size of the
    /// "data" chunk divided by the byte rate of the "fmt " chunk.
    /// </summary>
    public class MediaManager : IMediaManager
    {
        public int GetDuration(string path)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                    throw new InvalidDataException("Not a WAV file: " + path);
                reader.ReadUInt32();
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")
                    throw new InvalidDataException("Not a WAV file: " + path);

                uint byteRate = 0;
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    var chunkId = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    var chunkSize = reader.ReadUInt32();
                    var next = reader.BaseStream.Position + chunkSize + (chunkSize % 2);

                    if (chunkId == "fmt ")
                    {
                        reader.ReadUInt16(); // format
                        reader.ReadUInt16(); // channels
                        reader.ReadUInt32(); // sample rate
                        byteRate = reader.ReadUInt32();
                    }
                    else if (chunkId == "data")
                    {
                        if (byteRate == 0)
                            break;
                        // A recorder still writing may leave the size unset: use what is there.
                        long dataSize = chunkSize == 0 || chunkSize == uint.MaxValue ? reader.BaseStream.Length - reader.BaseStream.Position : chunkSize;
                        return (int)(dataSize / byteRate);
                    }

                    reader.BaseStream.Position = next;
                }
                throw new InvalidDataException("WAV file without format or data: " + path);
            }
        }
    }
}
