/*
 * Shows a save dialog with a default name, filter and localized title for choosing a .tep target,
 * returning the path or null on cancel.
 */
using System.Windows;
using Microsoft.Win32;

namespace Caltania.Bim.Host.Ids
{
    public static class TepFilePicker
    {
        /// <summary>
        /// An existing file can be chosen without an overwrite prompt.
        /// </summary>
        public static string? PickTarget()
        {
            var dialog = new SaveFileDialog
            {
                FileName = Strings.TepFilePicker_DefaultFileName,
                Filter = Strings.TepFilePicker_Filter,
                DefaultExt = "tep",
                AddExtension = true,
                OverwritePrompt = false,
                Title = HostRuntime.Strings[Caltania.Bim.Presentation.UiKeys.TepFillDialogTitle],
            };

            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
