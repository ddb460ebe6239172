using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage;

namespace MediaList
{
    public enum E_MEDIAMSG
    {
        MSG_OK,
        MSG_FAILED
    }

    /// <summary>
    /// The phone's videos (.mp4 and .wmv files in the subfolders of Saved Pictures and the
    /// Pictures library). GetVideoList reads the list again and rewinds it; Next walks it until
    /// -1. Each duration in ms comes from the file's own header.
    /// </summary>
    public class CMediaList
    {
        private static readonly Guid AsfHeaderObject = new Guid("75B22630-668E-11CF-A6D9-00AA0062CE6C");
        private static readonly Guid AsfFilePropertiesObject = new Guid("8CABDCA1-A947-11CF-8EE4-00C00C205365");

        private List<string> videoFiles = new List<string>();
        private int position = -1;

        public E_MEDIAMSG GetVideoList()
        {
            try
            {
                // Run on the thread pool, so no caller's context is needed to finish the reads.
                videoFiles = Task.Run(() => ReadVideoFilesAsync()).Result;
                position = -1;
                return E_MEDIAMSG.MSG_OK;
            }
            catch (Exception)
            {
                return E_MEDIAMSG.MSG_FAILED;
            }
        }

        public int Next()
        {
            if (position + 1 >= videoFiles.Count)
            {
                return -1;
            }
            return ++position;
        }

        public string GetFileName(int pos)
        {
            return videoFiles[pos];
        }

        public E_MEDIAMSG GetDuration(int pos, out int duration)
        {
            duration = 0;
            try
            {
                using (BinaryReader reader = new BinaryReader(new FileStream(videoFiles[pos], FileMode.Open, FileAccess.Read)))
                {
                    long durationInMS;
                    byte[] guid = reader.ReadBytes(16);
                    if (guid.Length == 16 && new Guid(guid) == AsfHeaderObject)
                    {
                        durationInMS = ReadAsfDuration(reader, reader.ReadInt64());
                    }
                    else
                    {
                        reader.BaseStream.Position = 0;
                        durationInMS = ReadMp4Duration(reader, reader.BaseStream.Length);
                    }

                    if (durationInMS < 0 || durationInMS > int.MaxValue)
                    {
                        return E_MEDIAMSG.MSG_FAILED;
                    }
                    duration = (int)durationInMS;
                    return E_MEDIAMSG.MSG_OK;
                }
            }
            catch (Exception)
            {
                return E_MEDIAMSG.MSG_FAILED;
            }
        }

        private static async Task<List<string>> ReadVideoFilesAsync()
        {
            List<string> files = new List<string>();
            foreach (StorageFolder library in new StorageFolder[] { KnownFolders.SavedPictures, KnownFolders.PicturesLibrary })
            {
                foreach (StorageFolder folder in await library.GetFoldersAsync())
                {
                    foreach (StorageFile file in await folder.GetFilesAsync())
                    {
                        string extension = Path.GetExtension(file.Path).ToLowerInvariant();
                        if (extension == ".mp4" || extension == ".wmv")
                        {
                            files.Add(file.Path);
                        }
                    }
                }
            }
            return files;
        }

        /// <summary>
        /// Walks the boxes up to end, goes into moov and reads mvhd (version 0: 32-bit times and
        /// duration, version 1: 64-bit). Returns -1 when there is none.
        /// </summary>
        private static long ReadMp4Duration(BinaryReader reader, long end)
        {
            while (reader.BaseStream.Position + 8 <= end)
            {
                long start = reader.BaseStream.Position;
                long size = ReadBigEndian(reader, 4);
                string type = Encoding.UTF8.GetString(reader.ReadBytes(4));
                if (size == 1)
                {
                    size = ReadBigEndian(reader, 8);
                }
                else if (size == 0)
                {
                    size = end - start;
                }

                if (size < 8)
                {
                    return -1;
                }
                if (type == "moov")
                {
                    return ReadMp4Duration(reader, start + size);
                }
                if (type == "mvhd")
                {
                    int version = reader.ReadByte();
                    reader.ReadBytes(3 + (version == 1 ? 16 : 8)); // flags, creation and modification times
                    long timescale = ReadBigEndian(reader, 4);
                    long duration = ReadBigEndian(reader, version == 1 ? 8 : 4);
                    return timescale > 0 ? duration * 1000 / timescale : -1;
                }
                reader.BaseStream.Position = start + size;
            }
            return -1;
        }

        /// <summary>
        /// Looks through the ASF header's objects for File Properties: play duration (100 ns
        /// units) less preroll (ms). Returns -1 when there is none.
        /// </summary>
        private static long ReadAsfDuration(BinaryReader reader, long headerSize)
        {
            reader.ReadBytes(4 + 2); // object count, reserved
            while (reader.BaseStream.Position + 24 <= headerSize)
            {
                long start = reader.BaseStream.Position;
                Guid id = new Guid(reader.ReadBytes(16));
                long size = reader.ReadInt64();
                if (id == AsfFilePropertiesObject)
                {
                    reader.ReadBytes(16 + 8 + 8 + 8); // file id, file size, creation date, data packets count
                    long playDuration = reader.ReadInt64();
                    reader.ReadInt64(); // send duration
                    long preroll = reader.ReadInt64();
                    return playDuration / 10000 - preroll;
                }
                if (size < 24)
                {
                    return -1;
                }
                reader.BaseStream.Position = start + size;
            }
            return -1;
        }

        private static long ReadBigEndian(BinaryReader reader, int count)
        {
            long value = 0;
            foreach (byte b in reader.ReadBytes(count))
            {
                value = (value << 8) | b;
            }
            return value;
        }
    }
}
