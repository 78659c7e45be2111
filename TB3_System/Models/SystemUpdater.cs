using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

using TB3_System.Properties;

namespace TB3_System.Models
{
    /// <summary>
    /// Update check and download. The server is the user setting UpdateServer (a base address such
    /// as "http://host/update/"; empty: no update). It holds "version.txt", whose first line is the
    /// newest version and whose second line is the file name of its installer, relative to the
    /// same address. Touches no WPF type: the UpdateViewModel shows the dialog.
    /// </summary>
    internal static class SystemUpdater
    {
        private const string VERSION_FILE = "version.txt";
        private const int TIMEOUT_MILLIS = 5000;

        /// <summary>
        /// The installer is downloaded here, and the log of the last check/download is kept here.
        /// </summary>
        public static readonly string UpdateDirectory = Path.Combine(Path.GetTempPath(), "TB3_System");
        public static readonly string UpdateLogPath = Path.Combine(UpdateDirectory, "update.log");

        /// <summary>
        /// Newest version found by the last UpdateCheck that returned true; null otherwise.
        /// </summary>
        public static string NewVersion { get; private set; }

        private static string setupFile;

        /// <summary>
        /// Deletes the log of the previous check (called at start, before UpdateCheck).
        /// </summary>
        public static void DeleteUpdateLog()
        {
            if (File.Exists(UpdateLogPath))
                File.Delete(UpdateLogPath);
        }

        /// <summary>
        /// True when the server offers a newer version than sysVersion. No server, no answer or a
        /// malformed answer count as "no update".
        /// </summary>
        public static bool UpdateCheck(string sysVersion)
        {
            NewVersion = null;
            setupFile = null;

            var server = Settings.Default.UpdateServer;
            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(sysVersion))
                return false;

            try
            {
                string[] lines;
                using (var res = CreateRequest(VERSION_FILE).GetResponse())
                using (var reader = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
                {
                    lines = reader.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                }
                if (lines.Length < 2)
                {
                    WriteLog("malformed " + VERSION_FILE);
                    return false;
                }

                var latest = lines[0].Trim();
                if (!IsNewer(latest, sysVersion))
                {
                    WriteLog("no update: " + sysVersion + " / " + latest);
                    return false;
                }

                NewVersion = latest;
                setupFile = lines[1].Trim();
                WriteLog("update found: " + sysVersion + " -> " + latest);
                return true;
            }
            catch (Exception e)
            {
                WriteLog("check failed: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Downloads the installer named by the last successful UpdateCheck into UpdateDirectory and
        /// returns its path, or null on failure. progress gets 0-100.
        /// </summary>
        public static string DownloadUpdate(Action<int> progress)
        {
            if (setupFile == null)
                return null;

            try
            {
                Directory.CreateDirectory(UpdateDirectory);
                var path = Path.Combine(UpdateDirectory, Path.GetFileName(setupFile));
                using (var res = CreateRequest(setupFile).GetResponse())
                using (var src = res.GetResponseStream())
                using (var dst = File.Create(path))
                {
                    long length = res.ContentLength;
                    long done = 0;
                    var buffer = new byte[81920];
                    int n;
                    while ((n = src.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        dst.Write(buffer, 0, n);
                        done += n;
                        if (length > 0 && progress != null)
                            progress((int)(done * 100 / length));
                    }
                    // A cut connection ends the stream early: such a file must not be started.
                    if (length > 0 && done != length)
                        throw new IOException("incomplete download " + done + "/" + length);
                }
                if (progress != null)
                    progress(100);
                WriteLog("downloaded: " + path);
                return path;
            }
            catch (Exception e)
            {
                WriteLog("download failed: " + e.Message);
                return null;
            }
        }

        private static WebRequest CreateRequest(string relative)
        {
            var server = Settings.Default.UpdateServer;
            if (!server.EndsWith("/"))
                server += "/";
            var req = WebRequest.Create(new Uri(new Uri(server), relative));
            req.Timeout = TIMEOUT_MILLIS;
            return req;
        }

        /// <summary>
        /// Compares the version numbers in both texts (e.g. "Ver 3.1.0" and "3.0.2"); texts without
        /// a dotted number are newer whenever they differ.
        /// </summary>
        private static bool IsNewer(string latest, string current)
        {
            Version l, c;
            if (Version.TryParse(VersionNumber(latest), out l) && Version.TryParse(VersionNumber(current), out c))
                return l > c;
            return !latest.Equals(current.Trim());
        }

        private static string VersionNumber(string text)
        {
            var m = Regex.Match(text, @"\d+(\.\d+)+");
            return m.Success ? m.Value : text;
        }

        private static void WriteLog(string text)
        {
            try
            {
                Directory.CreateDirectory(UpdateDirectory);
                File.AppendAllText(UpdateLogPath, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " " + text + Environment.NewLine);
            }
            catch (Exception)
            {
                // The log is only a help; a failure to write it never stops the update.
            }
        }
    }
}
