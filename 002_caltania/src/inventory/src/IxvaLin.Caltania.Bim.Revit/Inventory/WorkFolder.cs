using System;
using System.Globalization;
using System.IO;
using Caltania.Bim.Markets;
using Caltania.Foundation;

namespace Caltania.Bim.Inventory
{
    /// <summary>
    /// The root under which each export run gets its own dated subfolder.
    /// </summary>
    public sealed class WorkFolder
    {
        /// <summary>
        /// Fixed for the process from BimMarkets.Current as read when the type is initialized.
        /// </summary>
        private static readonly WorkFolder current =
            new(BimMarkets.Current);

        public WorkFolder(string root) => Root = root;

        public WorkFolder(BimMarket market) : this(
            Path.Combine(Path.GetTempPath(), market.Platform.LocalFolderName))
        { }

        public static WorkFolder Current => current;
        public string Root { get; }

        public string Create(out string runId)
        {
            // Sortable: UTC to the second plus a short random suffix.
            runId = DateTime.UtcNow.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture)
                  + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);

            var path = Path.Combine(Root, runId);
            // CreateDirectory does not fail on an existing folder, so a repeated runId would reuse
            // it.
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>The run's folder, only if it is inside <see cref="Root"/> and exists.</summary>
        public string? Resolve(string runId)
        {
            // Path separators are invalid file-name characters, so a rooted or nested runId is
            // refused and Path.Combine stays under Root.
            if (string.IsNullOrEmpty(runId) ||
                runId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ||
                runId.Contains(".."))
                return null;

            var path = Path.Combine(Root, runId);
            return Directory.Exists(path) ? path : null;
        }

        /// <summary>
        /// Best-effort: a failed delete is ignored.
        /// </summary>
        public void Delete(string runId)
        {
            var path = Resolve(runId);
            if (path is not null)
                DeleteTree(path);
        }

        /// <summary>Deletes runs older than <paramref name="age"/>. Best-effort.</summary>
        public int CleanupOlderThan(TimeSpan age)
        {
            // A missing root means nothing to clean, not an error.
            if (!Directory.Exists(Root)) return 0;

            var removed = 0;
            var cutoff = DateTime.UtcNow - age;

            foreach (var dir in Directory.GetDirectories(Root))
            {
                // Age is the folder's last write time, not the run id's timestamp, and every
                // subfolder of Root counts, whether or not Create made it.
                if (Directory.GetLastWriteTimeUtc(dir) < cutoff && DeleteTree(dir))
                    removed++;
            }

            return removed;
        }

        /// <summary>
        /// Only IO and access errors are swallowed; any other exception propagates. Returns whether
        /// the tree was removed.
        /// </summary>
        private static bool DeleteTree(string path)
        {
            try
            {
                Directory.Delete(path, recursive: true);
                return true;
            }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }
    }
}
