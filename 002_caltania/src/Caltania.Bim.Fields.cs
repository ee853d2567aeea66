/*
 * Routes Unicode normalisation through a replaceable delegate that defaults to string.Normalize.
 * It also maps forms to the names TextIndexer.ParseForm reads, so NameOf and ParseForm round-trip
 * for the four forms.
 */
using System;
using System.Text;

namespace Caltania.Bim.Fields
{
    /// <summary>
    /// Unicode normalisation; the host may install its own normaliser.
    /// </summary>
    public static class UnicodeForms
    {
        private static Func<string, NormalizationForm, string> normalizer = static (text, form) => text.Normalize(form);

        public static void UseHost(Func<string, NormalizationForm, string> normalize)
        {
            normalizer = normalize ?? throw new ArgumentNullException(Resources.StringTable.Ki());
        }

        /// <summary>
        /// Empty text is returned without calling the delegate.
        /// </summary>
        public static string Normalize(string text, NormalizationForm form) =>
            text.Length == 0 ? text : normalizer(text, form);

        public static string NameOf(NormalizationForm form) => form switch
        {
            NormalizationForm.FormKC => Resources.StringTable.jx(),
            NormalizationForm.FormKD => Resources.StringTable.Kf(),
            NormalizationForm.FormD => Resources.StringTable.KG(),
            _ => Resources.StringTable.KF(),
        };
    }
}
