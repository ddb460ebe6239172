/*
 * Keeps one application-wide log file in isolated storage. The first access to Instance opens the
 * store and appends a header line. WriteLine either appends a line at once or holds it in memory
 * until Flush appends the whole buffer in one write. ReadLogFileContent returns the whole file,
 * SendLog puts that text into an email compose task and then truncates the file, and Close
 * flushes, appends an end marker and disposes the shared store. Most file operations swallow their
 * listed exceptions, so a failure shows up only as missing log lines.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Phone.Tasks;

namespace YoutubeUploader.Utils
{
    class PoormanLogger
    {
        /// <summary>
        /// Buffered lines, each ending in a newline. It starts as null, which string concatenation
        /// treats as empty, and Flush resets it to empty.
        /// </summary>
        private string logCache;
        /// <summary>
        /// Static store handle set only by the private constructor and used by every other method,
        /// so Instance must be reached before any logging call.
        /// </summary>
        private static IsolatedStorageFile myISO;
        private static PoormanLogger instance;
        /// <summary>
        /// Built once, when the single instance is constructed. It records UTC time and the current
        /// culture, and it already ends in a newline, so WriteLine leaves a blank line after it.
        /// </summary>
        private string headerText = "#LOG START:" + DateTime.UtcNow.ToString() + "(UTC),"+ System.Globalization.CultureInfo.CurrentCulture.ToString()+ "\n";
        private string logFileName = "YoutubeUpload.log";

        private PoormanLogger()
        {
            try
            {
                myISO = IsolatedStorageFile.GetUserStoreForApplication();
                // FileMode.Append creates the file if it is absent, so each run's header is added
                // after earlier runs' content rather than replacing it.
                using (IsolatedStorageFileStream rawStream = new IsolatedStorageFileStream(logFileName, FileMode.Append, FileAccess.Write, myISO))
                {
                    using (StreamWriter writer = new StreamWriter(rawStream))
                    {
                        writer.WriteLine(headerText);
                        writer.Close();
                    }
                }
            }
            catch (IsolatedStorageException)
            {
            }
            catch (ArgumentNullException)
            {
            }
            catch (ArgumentException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (IOException)
            {
            }
        }
        public static PoormanLogger Instance
        {
            get
            {
                // 背景: lazy initialization
                if (instance == null)
                {
                    instance = new PoormanLogger();
                }

                return instance;
            }
        }

        // flush = true: 直接寫
        // flush = false: 先 cache，待 Flush() 時才寫入: HDD is much more efficient when you write in chunk, not because HDD write rate is slow.
        public void WriteLine(string data, bool flush = false)
        {
            if (string.IsNullOrEmpty(data))
            { 
                return;
            }
            try
            {

                // The file is opened in both branches. If opening fails, the exception is caught
                // before the cache is updated, so even a buffered line is lost.
                using (IsolatedStorageFileStream rawStream = new IsolatedStorageFileStream(logFileName, FileMode.Append, FileAccess.Write, myISO))
                {                                       
                    if (flush)
                    {
                        using (StreamWriter writer = new StreamWriter(rawStream))
                        {
                            writer.WriteLine(data);
                            writer.Close();
                        }
                    }
                    else
                    {
                        // For example, WriteLine("a") then WriteLine("b") leaves the cache as
                        // "a\nb\n".
                        logCache += data + "\n";
                    }
                }
            }
            catch (IsolatedStorageException)
            {
            }
            catch (ArgumentNullException)
            {
            }
            catch (ArgumentException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (IOException)
            {
            }

        }

        public string ReadLogFileContent()
        {
            string content = string.Empty;
            try
            {
                // FileMode.Open requires an existing file. If it cannot be opened or read, the
                // catch blocks leave content as the empty string.
                using (StreamReader reader = new StreamReader(myISO.OpenFile(logFileName, FileMode.Open, FileAccess.Read)))
                {
                    content = reader.ReadToEnd();
                    reader.Close();
                }
            }
            catch (IsolatedStorageException)
            {
            }
            catch (ArgumentNullException)
            {
            }
            catch (ArgumentException)
            {
            }
            catch (OutOfMemoryException)
            {
            }
            catch (IOException)
            {
            }
            return content;
        }

        public void SendLog()
        {
            EmailComposeTask ect = new Microsoft.Phone.Tasks.EmailComposeTask();
            ect.Subject = "Youtube Upload log:<your name here>";
            ect.Body = ReadLogFileContent();
            ect.To = "uploader.logs@mail.example";
            try
            {
                // The truncation below runs only if Show returns without throwing. FileMode.Create
                // then cuts the existing file to zero length.
                ect.Show();

                // Email has send. Clear the log file content.
                using (IsolatedStorageFileStream rawStream = new IsolatedStorageFileStream(logFileName, FileMode.Create, FileAccess.Write, myISO))
                {
                    rawStream.Close();
                }
            }
            catch (Exception)
            {
                // NOT HANDLED
            }
        }

        public void Flush()
        {
            try
            {
                if (!string.IsNullOrEmpty(logCache))
                {
                    using (IsolatedStorageFileStream rawStream = new IsolatedStorageFileStream(logFileName, FileMode.Append, FileAccess.Write, myISO))
                    {
                        using (StreamWriter writer = new StreamWriter(rawStream))
                        {
                            // WriteLine adds its own newline after the cache's trailing one, so
                            // each flush ends with a blank line.
                            writer.WriteLine(logCache);
                            logCache = "";
                            writer.Close();
                        }
                    }
                }
            }
            catch (IsolatedStorageException)
            {
            }
            catch (ArgumentNullException)
            {
            }
            catch (ArgumentException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (IOException)
            {
            }
        }

        public void Close()
        {
            Flush();
            // This open sits outside the try, so a failure here reaches the caller, unlike in the
            // other methods.
            using (IsolatedStorageFileStream rawStream = new IsolatedStorageFileStream(logFileName, FileMode.Append, FileAccess.Write, myISO))
            {
                try
                {
                    using (StreamWriter writer = new StreamWriter(rawStream))
                    {
                        writer.WriteLine("#LOG END:" + DateTime.UtcNow.ToString());
                        // The cache was already emptied by Flush above, so this only keeps it
                        // empty if Flush had failed.
                        logCache = "";
                        writer.Close();
                    }
                    rawStream.Close();
                }
                catch (IsolatedStorageException)
                {
                }
                catch (ArgumentNullException)
                {
                }
                catch (ArgumentException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
                catch (IOException)
                {
                }
            } //using

            // Disposes the store shared through the static field. The instance itself stays cached
            // and is returned again by Instance.
            if (myISO != null)
            {
                myISO.Dispose();
            }
        }
    }
}
