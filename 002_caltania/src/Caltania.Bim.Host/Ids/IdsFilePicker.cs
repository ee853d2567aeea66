/*
 * Shows Windows open-file dialogs for choosing an IDS document or export mapping files, returning
 * null when the user cancels. The IDS document is read into memory with a size cap, so very large
 * files are never fully loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caltania.Bim.Ids;
using Caltania.Bim.Ids.V1;
using Caltania.Bim.Presentation.Ids;
using Microsoft.Win32;

namespace Caltania.Bim.Host.Ids
{
    public static class IdsFilePicker
    {
        private const string Filter = "IDS nagydokumentumok (*.xml;*.ids)|*.xml;*.ids|Minden fájl (*.*)|*.*";

        public static IdsFile? Pick()
        {
            var dialog = new OpenFileDialog
            {
                Filter = Filter,
                CheckFileExists = true,
                Multiselect = false,
            };

            if (dialog.ShowDialog() != true) return null;

            // The cap is one byte above the limit, so an oversized file shows up as content longer
            // than the maximum. For example, with a maximum of 1000, a 5000-byte file yields 1001
            // bytes.
            var bytes = ReadFileBytes(dialog.FileName, IdsLimits.Default.MaxFileBytes + 1);
            return new IdsFile(Path.GetFileName(dialog.FileName), bytes, IdsSource.Local, Strings.IdsFilePicker_LocalOrigin);
        }

        public static IReadOnlyList<string>? PickExportMapping()
        {
            var dialog = new OpenFileDialog
            {
                Filter = "Exportálási mapping (*.txt;*.csv;*.mapping)|*.txt;*.csv;*.mapping",
                CheckFileExists = true,
                Multiselect = true,
            };
            // Only the first two selected names are kept.
            return dialog.ShowDialog() == true ? dialog.FileNames.Take(2).ToList() : null;
        }

        // Bounded read: never materialize more than the cap, however large the file.
        internal static byte[] ReadFileBytes(string path, int cap)
        {
            using var stream = File.OpenRead(path);
            // The buffer is the smaller of the cap and the file length, with the length clamped to
            // int range first. For example, a cap of 1001 and a 300-byte file give a 300-byte
            // buffer.
            var buf = new byte[Math.Min(cap, (int)Math.Min(stream.Length, int.MaxValue))];
            var read = 0;
            while (read < buf.Length)
            {
                var n = stream.Read(buf, read, buf.Length - read);
                // A zero read means end of stream. If fewer bytes arrive than expected, the loop
                // stops and the result is trimmed to what was read.
                if (n == 0) break;
                read += n;
            }
            return read == buf.Length ? buf : buf.Take(read).ToArray();
        }
    }
}
