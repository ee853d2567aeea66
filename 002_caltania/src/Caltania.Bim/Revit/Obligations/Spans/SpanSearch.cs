/*
 * Finds character spans in a text by running patterns held by a lexicon object and then filtering,
 * extending, trimming, splitting or merging the matches. All results are start/end pairs used as
 * half-open ranges, so an end offset is one past the last character. The simple finders supply
 * spans that callers can pass to SubtractSpans as keep regions, or to FindRuleMatches as forbidden
 * regions. The small predicates (IsFullPatternMatch, HasWordMatch, IsInExclusionList,
 * MatchesCodePattern) are reused by the extension and trimming steps further down. No state is
 * kept between calls; every setting comes from the lexicon argument.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Resources;

namespace Obligations.Spans
{
    static class SpanSearch
    {
        /// <summary>
        /// The three finders differ only in the lexicon pattern they run; each returns every match
        /// span in match order, with no filtering or de-duplication.
        /// </summary>
        public static List<(int, int)> FindSpansPrimary(Caltania.Privacy.Engine.Lexicon aa, string ab) =>
            aa.MediaPattern().FindIter(ab).Select(m => m.Span()).ToList();

        public static List<(int, int)> FindSpansSecondary(Caltania.Privacy.Engine.Lexicon aa, string ab) =>
            aa.SocialPattern().FindIter(ab).Select(m => m.Span()).ToList();

        public static List<(int, int)> FindSpansTertiary(Caltania.Privacy.Engine.Lexicon aa, string ab) =>
            aa.AddressPattern().FindIter(ab).Select(m => m.Span()).ToList();

        /// <summary>
        /// Removes every keep range from [aa, ab) and returns what is left. Each keep range is
        /// applied to all current pieces in turn: a piece it misses stays whole, and a piece it
        /// overlaps is cut into its left and right leftovers. Example: (0,10) minus (3,5) gives
        /// (0,3),(5,10); then minus (4,8) gives (0,3),(8,10).
        /// </summary>
        public static List<(int, int)> SubtractSpans(int aa, int ab, IReadOnlyList<(int, int)> keep)
        {
            var parts = new List<(int, int)>{(aa, ab)};
            foreach (var (ae, af) in keep)
            {
                var next = new List<(int, int)>();
                foreach (var (ai, aj) in parts)
                {
                    // Ranges that only touch do not overlap because ends are exclusive, so keep
                    // (3,5) leaves piece (0,3) whole.
                    if (af <= ai || aj <= ae)
                        next.Add((ai, aj));
                    else
                    {
                        // Only non-empty leftovers are added, so a keep range that covers a piece
                        // entirely makes it vanish.
                        if (ai < ae)
                            next.Add((ai, ae));
                        if (af < aj)
                            next.Add((af, aj));
                    }
                }
                parts = next;
            }
            return parts;
        }

        /// <summary>
        /// Keeps a device-id match only when the cookie pattern occurs in its text and the session
        /// pattern does not cover the whole text. It must also satisfy one of three conditions: the
        /// session pattern is absent, the coordinate pattern is present, or the location pattern
        /// matches at least MaxCoordinateDigits times.
        /// </summary>
        public static List<(int, int)> FindFilteredSpans(Caltania.Privacy.Engine.Lexicon aa, string ab)
        {
            var ac = new List<(int, int)>();
            foreach (Caltania.Privacy.Engine.PyMatch ae in aa.DeviceIdPattern().FindIter(ab))
            {
                // A match whose value is null is tested as the fallback string, so the pattern
                // checks never receive null.
                string af   = ae.Value() ?? StringTable.ResourceString930();
                if (aa.CookiePattern().Found(af) && !aa.SessionPattern().IsFullMatch(af)
                    && (!aa.SessionPattern().Found(af) || aa.CoordinatePattern().Found(af) || aa.LocationPattern().FindIter(af).Count() >= aa.MaxCoordinateDigits()))
                    ac.Add(ae.Span());
            }
            return ac;
        }

        /// <summary>
        /// Characters in VaultLabel count +1 and characters in VaultTitle count -1. Separator hits
        /// are counted only when VaultSeparator is exactly one character. Because % binds tighter
        /// than +, only the parity of the separator count is added: two openers, one closer and
        /// three separators give 1 + 1 = 2.
        /// </summary>
        static int BracketBalance(Caltania.Privacy.Engine.Lexicon aa, string ab)
        {
            int ac = 0, ad = 0;
            foreach (char ag in ab)
            {
                if (aa.VaultLabel().IndexOf(ag) >= 0) ac++;
                else if (aa.VaultTitle().IndexOf(ag) >= 0) ac--;
                else if (aa.VaultSeparator().Length == 1 && ag == aa.VaultSeparator()[0]) ad++;
            }
            return ac + ad % 2;
        }

        /// <summary>
        /// Tells whether line ac continues the text ab before it; a blank next line never joins. A
        /// join happens when the earlier text still has a positive balance, or when the next line
        /// starts with a VaultSuffix character and has a negative balance of its own. It also
        /// happens when the earlier text matches VaultThirdPattern and the next line starts with a
        /// VaultPrefix character, or when the next line starts lowercase.
        /// </summary>
        static bool JoinsPrimaryLine(Caltania.Privacy.Engine.Lexicon aa, string ab, string ac)
        {
            string ad = TextHelpers.TrimWhitespace(ab);
            string ae = TextHelpers.TrimWhitespace(ac);
            if (ae.Length == 0) return false;
            if (BracketBalance(aa, ad) > 0) return true;
            if (aa.VaultSuffix().IndexOf(ae[0]) >= 0 && BracketBalance(aa, ae) < 0) return true;
            if (aa.VaultThirdPattern().Found(ad) && aa.VaultPrefix().IndexOf(ae[0]) >= 0) return true;
            return TextHelpers.IsLowerChar(ae[0]);
        }

        /// <summary>
        /// A next line joins when it matches VaultPattern outright. Otherwise it joins only when
        /// the earlier text ends with one of VaultWords and the next line either matches
        /// VaultAltPattern or starts lowercase.
        /// </summary>
        static bool JoinsSecondaryLine(Caltania.Privacy.Engine.Lexicon aa, string ab, string ac)
        {
            string ad = TextHelpers.TrimWhitespace(ab);
            string ae = TextHelpers.TrimWhitespace(ac);
            if (ae.Length == 0) return false;
            if (aa.VaultPattern().IsMatch(ae)) return true;
            return TextHelpers.EndsWithAny(ad, aa.VaultWords()) && (aa.VaultAltPattern().IsMatch(ae) || TextHelpers.IsLowerChar(ae[0]));
        }

        /// <summary>
        /// Spans without a newline, or of any kind other than the two resource kinds, come back
        /// unchanged as a single span. Otherwise the span is split into non-blank lines, and
        /// consecutive lines are merged greedily using the join rule picked by ae. When more than
        /// one group remains, only groups where the kind's pattern is found are kept.
        /// </summary>
        public static List<(int, int)> SplitMultilineSpan(Caltania.Privacy.Engine.Lexicon aa, string ab, int ac, int ad, string ae)
        {
            string af      = ab.Substring(ac, ad - ac);
            if (af.IndexOf('\n') < 0 || ae != StringTable.ResourceString2804() && ae != StringTable.ResourceString2783())
                return new List<(int, int)>{(ac, ad)};
            var parts = new List<(int, int)>();
            int ai = ac;
            foreach (string ah in af.Split('\n'))
            {
                if (!TextHelpers.IsAllWhitespace(ah))
                    parts.Add((ai, ai + ah.Length));
                // The +1 accounts for the newline removed by Split. Example: a span starting at 10
                // with text "ab\ncd" yields (10,12) and (13,15).
                ai += ah.Length + 1;
            }
            var ak = new List<(int, int)>();
            foreach (var (ap, aq) in parts)
            {
                // The join test sees the whole accumulated group, including any blank lines inside
                // it, not just the last line added.
                if (ak.Count > 0 &&
                    (ae == StringTable.ResourceString2804()
                        ? JoinsPrimaryLine(aa, SliceBySpan(ab, ak[ak.Count - 1]), ab.Substring(ap, aq - ap))
                        : JoinsSecondaryLine(aa, SliceBySpan(ab, ak[ak.Count - 1]), ab.Substring(ap, aq - ap))))
                    ak[ak.Count - 1] = (ak[ak.Count - 1].Item1, aq);
                else
                    ak.Add((ap, aq));
            }
            if (ak.Count < 2) return ak;
            var aj      = ae == StringTable.ResourceString2804() ? aa.VaultFourthPattern() : aa.VaultFifthPattern();
            var al      = ak.Where(p => aj.Found(SliceBySpan(ab, p))).ToList();
            // If no group passes the pattern, only the first group is returned rather than none.
            return al.Count > 0 ? al : ak.Take(1).ToList();
        }

        /// <summary>
        /// Collects matches of every weighted pattern, passing the entry's second item to Span.
        /// Spans from different patterns may overlap or repeat.
        /// </summary>
        public static List<(int, int)> FindPatternSpans(Caltania.Privacy.Engine.Lexicon aa, string ab)
        {
            var ac = new List<(int, int)>();
            foreach (var (ae, af) in aa.WeightedPatterns)
                foreach (Caltania.Privacy.Engine.PyMatch ah in ae.FindIter(ab))
                    ac.Add(ah.Span(af));
            return ac;
        }

        /// <summary>
        /// The term is lowercased and rewritten with ReplacementPairs before lookup. It passes on
        /// an exact hit, or as a strict prefix of a longer term once it reaches RegionalMinLength.
        /// Example: with minimum 3, "abc" passes if "abcdef" is a term.
        /// </summary>
        static bool IsKnownRegionalTerm(Caltania.Privacy.Engine.Lexicon aa, string ab)
        {
            string ac = Caltania.Privacy.Engine.Lexicon.ReplaceAll(TextHelpers.ToLower(ab), aa.ReplacementPairs);
            if (aa.RegionalTerms().Contains(ac)) return true;
            return ac.Length >= aa.RegionalMinLength() && aa.RegionalTerms().Any(a => a.Length > ac.Length && TextHelpers.StartsWithOrdinal(a, ac));
        }

        /// <summary>
        /// Builds two variants of the text by replacing RegionalAltPattern matches with two
        /// different strings. Either variant succeeds only if RegionalPattern finds at least one
        /// match and every match is a known regional term; no matches counts as failure.
        /// </summary>
        public static bool IsSubstitutionCovered(Caltania.Privacy.Engine.Lexicon aa, string ab)
        {
            foreach (string af in new[]{aa.RegionalAltPattern().Sub(StringTable.ResourceString930(), ab), aa.RegionalAltPattern().Sub(StringTable.ResourceString21(), ab)})
            {
                var ag = aa.RegionalPattern().FindAll(af);
                if (ag.Count > 0 && ag.All(a => IsKnownRegionalTerm(aa, a))) return true;
            }
            return false;
        }

        public static bool IsFullPatternMatch(Caltania.Privacy.Engine.Lexicon aa, string ab) => aa.LocaleAltPattern().IsFullMatch(ab);

        /// <summary>
        /// An all-capitals token is tested in title case, so a capitalised form in the pattern
        /// still matches text in capitals.
        /// </summary>
        public static bool HasWordMatch(Caltania.Privacy.Engine.Lexicon aa, string ab) =>
            aa.LocalePattern().IsFullMatch(TextHelpers.IsAllUpper(ab) ? TextHelpers.ToTitleCase(ab) : ab);

        /// <summary>
        /// Uses the same title-case conversion for all-capitals input before the exclusion lookup.
        /// </summary>
        public static bool IsInExclusionList(Caltania.Privacy.Engine.Lexicon aa, string ab) =>
            aa.RuleDocument().GetExclusions().Contains(TextHelpers.IsAllUpper(ab) ? TextHelpers.ToTitleCase(ab) : ab);

        public static bool MatchesCodePattern(Caltania.Privacy.Engine.Lexicon aa, string ab) => aa.LocaleThirdPattern().IsFullMatch(TextHelpers.ToLower(ab));

        /// <summary>
        /// Empty pieces from leading, trailing or doubled hyphens are skipped. The method returns
        /// true at the first piece that is excluded, word-matched or code-matched.
        /// </summary>
        public static bool ContainsAnyTokenMatch(Caltania.Privacy.Engine.Lexicon aa, string ab)
        {
            foreach (string ae in ab.Split('-'))
                if (ae.Length > 0 && (IsInExclusionList(aa, ae) || HasWordMatch(aa, ae) || MatchesCodePattern(aa, ae))) return true;
            return false;
        }

        public static bool ContainsKeyword(Caltania.Privacy.Engine.Lexicon aa, string ab) => aa.LocaleFourthPattern().Found(ab);

        /// <summary>
        /// Returns the new end after a code-like word that follows position ac, or null if no
        /// extension applies. At least one resource-listed joining character must follow ac. The
        /// IdPattern match found from there must not run straight into a letter, must satisfy the
        /// code pattern and must not be excluded.
        /// </summary>
        static int? ExtendForward(Caltania.Privacy.Engine.Lexicon aa, string ab, int ac)
        {
            int ad = ac;
            while (ad < ab.Length && StringTable.ResourceString3222().IndexOf(ab[ad]) >= 0) ad++;
            if (ad == ac) return null;
            var ae      = aa.IdPattern().Match(ab, ad);
            // && binds tighter than ||, so the next-letter test only runs when the match ends
            // before the text does.
            if (ae == null || ae.End() < ab.Length && TextHelpers.IsLetterChar(ab[ae.End()])) return null;
            string af   = ae.Value() ?? StringTable.ResourceString930();
            if (!MatchesCodePattern(aa, af) || IsInExclusionList(aa, af)) return null;
            return ae.End();
        }

        /// <summary>
        /// Mirror of ExtendForward for the start. It skips joining characters leftwards, then takes
        /// the run of letters and hyphens before them, which must fully match IdPattern, satisfy
        /// the code pattern and not be excluded. It returns that run's start.
        /// </summary>
        static int? ExtendBackward(Caltania.Privacy.Engine.Lexicon aa, string ab, int ac)
        {
            int ad = ac;
            while (ad > 0 && StringTable.ResourceString3222().IndexOf(ab[ad - 1]) >= 0) ad--;
            if (ad == ac) return null;
            int ae = ad;
            while (ae > 0 && (TextHelpers.IsLetterChar(ab[ae - 1]) || ab[ae - 1] == '-')) ae--;
            string af = ab.Substring(ae, ad - ae);
            if (af.Length == 0 || !aa.IdPattern().IsFullMatch(af)) return null;
            if (!MatchesCodePattern(aa, af) || IsInExclusionList(aa, af)) return null;
            return ae;
        }

        /// <summary>
        /// Each rule-document span keeps its original bound on any side where the extension returns
        /// null.
        /// </summary>
        public static List<(int, int)> FindRefinedSpans(Caltania.Privacy.Engine.Lexicon aa, string ab)
        {
            var ac = new List<(int, int)>();
            foreach (var (ad, ae) in aa.RuleDocument().FindMatchSpans(ab))
                ac.Add((ExtendBackward(aa, ab, ad) ?? ad, ExtendForward(aa, ab, ae) ?? ae));
            return ac;
        }

        /// <summary>
        /// Lazy iterator: pattern names are looked up as enumeration reaches them. An unknown name
        /// throws only then, after spans for earlier names have already been yielded. A match is
        /// yielded only when the paired validator passes its text.
        /// </summary>
        public static IEnumerable<(int, int)> EnumerateMatchSpans(Caltania.Privacy.Engine.Lexicon aa, string ab,
            IReadOnlyList<string> ac)
        {
            foreach (string af in ac)
            {
                if (!aa.DigitChecks.TryGetValue(af, out var ah)) throw new Caltania.Privacy.Engine.PackException(StringTable.ResourceString4107() + af);
                foreach (Caltania.Privacy.Engine.PyMatch ai in ah.Item1.FindIter(ab))
                {
                    var aj = ai.Value() ?? StringTable.ResourceString930();
                    if (ah.Item2.Passes(aj))
                        yield return ai.Span();
                }
            }
        }

        /// <summary>
        /// The set drops spans found by both patterns, and the result is ordered by start, then
        /// end.
        /// </summary>
        public static List<(int, int)> FindSortedUniqueSpans(Caltania.Privacy.Engine.Lexicon aa, string ab)
        {
            var ac      = new HashSet<(int, int)>();
            foreach (Caltania.Privacy.Engine.PyMatch ae in aa.TokenPattern().FindIter(ab)) ac.Add(ae.Span());
            foreach (Caltania.Privacy.Engine.PyMatch af in aa.SecretPattern().FindIter(ab)) ac.Add(af.Span());
            return ac.OrderBy(p => p.Item1).ThenBy(p => p.Item2).ToList();
        }

        /// <summary>
        /// Returns the trimmed value of the first listed group that is non-empty, else the fallback
        /// string. Trimming follows the emptiness test, so a whitespace-only group is chosen and
        /// returned trimmed rather than skipped.
        /// </summary>
        static string FirstGroupValue(Caltania.Privacy.Engine.PyMatch aa, IReadOnlyList<int> ab)
        {
            foreach (int ad in ab)
            {
                string? ae = aa.Value(ad);
                if (!string.IsNullOrEmpty(ae)) return TextHelpers.TrimWhitespace(ae);
            }
            return StringTable.ResourceString930();
        }

        /// <summary>
        /// Length is checked before normalisation, and keys are compared ordinally after
        /// NormalizeLower.
        /// </summary>
        public static HashSet<string> CollectKeys(Caltania.Privacy.Engine.Lexicon aa, string ab)
        {
            var ac = new HashSet<string>(StringComparer.Ordinal);
            foreach (Caltania.Privacy.Engine.PyMatch af in aa.KeyPattern().FindIter(ab))
            {
                string ae = FirstGroupValue(af, aa.KeyOffsets());
                if (ae.Length >= aa.SecretLength()) ac.Add(TextHelpers.NormalizeLower(ae));
            }
            return ac;
        }

        /// <summary>
        /// Spans come from three sources: every KeyPattern match, TokenPattern matches whose token
        /// value normalises to a known key, and literal occurrences of each key. Caller keys in ac
        /// are added unnormalised when long enough. With no keys at all, the key-match spans are
        /// returned unsorted.
        /// </summary>
        public static List<(int, int)> FindSpansWithKeys(Caltania.Privacy.Engine.Lexicon aa, string ab,
            IEnumerable<string> ac)
        {
            var ad      = new List<(int, int)>();
            var ae      = new HashSet<string>(StringComparer.Ordinal);
            foreach (Caltania.Privacy.Engine.PyMatch ag in aa.KeyPattern().FindIter(ab))
            {
                // The key-match span is recorded even when its value is too short to become a key.
                ad.Add(ag.Span(aa.KeyLength()));
                string ah   = FirstGroupValue(ag, aa.KeyOffsets());
                if (ah.Length >= aa.SecretLength()) ae.Add(TextHelpers.NormalizeLower(ah));
            }
            foreach (string aj in ac)
                if (aj.Length >= aa.SecretLength()) ae.Add(aj);
            if (ae.Count == 0) return ad;
            foreach (Caltania.Privacy.Engine.PyMatch ak in aa.TokenPattern().FindIter(ab))
                if (ae.Contains(TextHelpers.NormalizeLower(FirstGroupValue(ak, aa.TokenOffsets()))))
                    ad.Add(ak.Span());

            // Key order does not change the output, because the final Distinct and sort by start
            // then end fix the result.
            var ai = ae.OrderByDescending(a => a.Length).ThenBy(a => a, StringComparer.Ordinal);
            foreach (string av in ai)
            {
                // The key is escaped before one resource substring is swapped for another, so key
                // characters are matched literally by the built pattern.
                var al      = TextHelpers.EscapeSpecialChars(av).Replace(StringTable.ResourceString3223(), StringTable.ResourceString3224());
                foreach (Caltania.Privacy.Engine.PyMatch am in aa.GetLiteralPattern(al).FindIter(ab))
                    ad.Add(am.Span());
            }
            return ad.Distinct().OrderBy(p => p.Item1).ThenBy(p => p.Item2).ToList();
        }

        /// <summary>
        /// Scans only entries whose detail is in ac and reads bounds using each entry's limit. A
        /// match is dropped when it is shorter than PatternMinLength, is rejected by the entry's
        /// validator (entries without one skip this check), or overlaps any forbidden range. Ranges
        /// that only touch are allowed.
        /// </summary>
        public static List<(int, int, string, string)> FindRuleMatches(Caltania.Privacy.Engine.Lexicon aa, string ab,
            ICollection<string> ac, IReadOnlyList<(int, int)> forbidden)
        {
            var r = new List<(int, int, string, string)>();
            foreach (var h in aa.PatternEntries())
            {
                if (!ac.Contains(h.GetDetail())) continue;
                foreach (Caltania.Privacy.Engine.PyMatch ah in h.GetPattern().FindIter(ab))
                {
                    int ac0 = ah.Start(h.GetLimit());
                    int a   = ah.End(h.GetLimit());
                    if (a - ac0 < aa.PatternMinLength()) continue;
                    if (h.Validator != null && !h.Validator.Passes(ab.Substring(ac0, a - ac0))) continue;
                    if (forbidden.Any(z => ac0 < z.Item2 && z.Item1 < a)) continue;
                    r.Add((ac0, a, h.GetDetail(), h.GetLabel()));
                }
            }
            return r;
        }

        /// <summary>
        /// The tertiary spans are added to the caller's forbidden ranges before matching.
        /// Overlapping results are merged, and each merged span keeps the detail of its first item;
        /// labels are dropped. Example: (0,5,A),(3,8,B),(8,10,C) become (0,8,A),(8,10,C), since
        /// touching spans are not merged.
        /// </summary>
        public static List<(int, int, string)> FindMergedRuleMatches(Caltania.Privacy.Engine.Lexicon aa, string ab,
            ICollection<string> ac, IEnumerable<(int, int)> forbidden)
        {
            var fb = FindSpansTertiary(aa, ab);
            fb.AddRange(forbidden);
            var r          = FindRuleMatches(aa, ab, ac, fb);
            // Among matches with equal starts, the longer one sorts first, so its detail is the
            // one kept.
            var items      = r.OrderBy(o => o.Item1).ThenBy(o => -(o.Item2 - o.Item1)).ToList();
            var merged     = new List<(int, int, string)>();
            foreach (var (ac0, a, b, _) in items)
            {
                if (merged.Count > 0 && ac0 < merged[merged.Count - 1].Item2)
                {
                    var prev = merged[merged.Count - 1];
                    merged[merged.Count - 1] = (prev.Item1, Math.Max(prev.Item2, a), prev.Item3);
                }
                else
                    merged.Add((ac0, a, b));
            }
            return merged;
        }

        /// <summary>
        /// A token needs at least NetworkMinA characters and no digits, then any of four patterns.
        /// The last pattern counts only from NetworkMinB characters.
        /// </summary>
        static bool IsNetworkToken(Caltania.Privacy.Engine.Lexicon aa, string ab)
        {
            if (ab.Length < aa.NetworkMinA()) return false;
            if (ab.Any(c => TextHelpers.IsNumericDigit(c))) return false;
            return aa.NetworkFifthPattern().Found(ab) || aa.NetworkThirdPattern().Found(ab)
                || aa.NetworkFourthPattern().Found(ab) || ab.Length >= aa.NetworkMinB() && aa.NetworkAltPattern().Found(ab);
        }

        /// <summary>
        /// True only when NetworkPattern finds exactly one match and its lowercase form is in
        /// NetworkTerms.
        /// </summary>
        public static bool IsSingleKnownEntry(Caltania.Privacy.Engine.Lexicon aa, string ab)
        {
            var ac = aa.NetworkPattern().FindAll(ab);
            return ac.Count == 1 && aa.NetworkTerms().Contains(TextHelpers.ToLower(ac[0]));
        }

        /// <summary>
        /// After one resource-string replacement, the text is split into words. A segment qualifies
        /// when at least NetworkMinC words are an uppercase letter plus a period. Otherwise it
        /// needs at least NetworkMinD capitalised words, and the last of them, lowercased, must end
        /// with one of NetworkWords.
        /// </summary>
        static bool LooksLikeSegment(Caltania.Privacy.Engine.Lexicon aa, string ab)
        {
            var ac      = TextHelpers.SplitWords(ab.Replace(StringTable.ResourceString730(), StringTable.ResourceString2261()));
            if (ac.Count(a => a.Length == 2 && TextHelpers.IsUpperChar(a[0]) && a[1] == '.') >= aa.NetworkMinC()) return true;
            var ad = ac.Where(a => a.Length >= 1 && TextHelpers.IsAllUpper(a.Substring(0, 1)) && TextHelpers.IsAllLower(a.Substring(1))).ToList();
            return ad.Count >= aa.NetworkMinD() && TextHelpers.EndsWithAny(TextHelpers.ToLower(ad[ad.Count - 1]), aa.NetworkWords());
        }

        /// <summary>
        /// Network-token matches act as separators, and the text before, between and after them is
        /// tested as candidate segments. Returns null when no separator is found, or a possibly
        /// empty list otherwise.
        /// </summary>
        public static List<(int, int)>? FindSegmentBoundaries(Caltania.Privacy.Engine.Lexicon aa, string ab)
        {
            var boundaries = aa.NetworkPattern().FindIter(ab).Where(m => IsNetworkToken(aa, m.Value() ?? StringTable.ResourceString930()))
                .Select(m => m.Span()).ToList();
            if (boundaries.Count == 0) return null;
            var ac = new List<(int, int)>();
            int ad = 0;
            // The sentinel at the text end makes the trailing segment get tested. Example:
            // separators (5,8),(20,23) in 30 characters give candidates (0,5),(8,20),(23,30).
            boundaries.Add((ab.Length, ab.Length));
            foreach (var (ah, am) in boundaries)
            {
                string ai = TextHelpers.Slice(ab, ad, ah);
                if (!TextHelpers.IsAllWhitespace(ai) && LooksLikeSegment(aa, ai)) ac.Add((ad, ah));
                ad        = am;
            }
            return ac;
        }

        /// <summary>
        /// Returns the span unchanged when ScopedPhonePattern has no match. Otherwise it keeps the
        /// text after that match and ScopedPrefix characters, cut at ScopedSecondaryPattern or at a
        /// last space, then trimmed and extended by ExtendClause. Returns null if that text is
        /// empty or not capitalised.
        /// </summary>
        public static (int, int)? TrimSpanBounds(Caltania.Privacy.Engine.Lexicon aa, string ab, int ac, int ad)
        {
            string ae       = ab.Substring(ac, ad - ac);
            var af          = aa.ScopedPhonePattern().Match(ae);
            if (af == null) return (ac, ad);
            int ag          = af.End();
            while (ag < ae.Length && aa.ScopedPrefix().IndexOf(ae[ag]) >= 0) ag++;
            string ah       = ae.Substring(ag);
            var ai          = aa.ScopedSecondaryPattern().Search(ah);
            if (ai != null) ah = ah.Substring(0, ai.Start());
            else if (ae.Length >= aa.ScopedMinLength() && ad < ab.Length && TextHelpers.IsLetterChar(ab[ad]) && ah.IndexOf(' ') >= 0)
                ah = Head(ah, TextHelpers.TrimTrailingWhitespace(ah).LastIndexOf(' '));
            ah = ExtendClause(aa, TextHelpers.TrimEndChars(ah, aa.ScopedSuffix()));
            if (ah.Length == 0 || !TextHelpers.IsUpperChar(ah[0])) return null;
            // Offsets are made absolute again. Example: span (100,140), kept text at offset 7 and
            // 12 long, gives (107,119).
            return (ac + ag, ac + ag + ah.Length);
        }

        static string Head(string aa, int ab) => TextHelpers.Slice(aa, 0, ab);

        /// <summary>
        /// Always keeps the first word, then adds words until the earlier word ends in a separator
        /// or the current word fails every test. A word passes on a full pattern match, an excluded
        /// or word-matched hyphen piece, or a word-matched next word. That last test lets an
        /// unmatched word bridge to a matching one.
        /// </summary>
        static string ExtendClause(Caltania.Privacy.Engine.Lexicon aa, string ab)
        {
            string ad      = aa.ScopedSeparator();
            var ae         = TextHelpers.FindWordSpans(ab);
            if (ae.Count == 0) return ab;
            int af         = ae[0].Item2;
            for (int ag = 1; ag < ae.Count; ag++)
            {
                string ah       = SliceBySpan(ab, ae[ag - 1]);
                string ai       = SliceBySpan(ab, ae[ag]);
                if (ad.IndexOf(ah[ah.Length - 1]) >= 0) break;
                string aj       = ag + 1 < ae.Count ? TextHelpers.TrimEndChars(SliceBySpan(ab, ae[ag + 1]), ad) : StringTable.ResourceString930();
                string ak       = TextHelpers.TrimEndChars(ai, ad);
                var al          = ak.Split('-').Where(s => s.Length > 0).ToList();
                if (!IsFullPatternMatch(aa, ak) &&
                    !al.Any(a => IsInExclusionList(aa, a) || HasWordMatch(aa, a)) &&
                    !(aj.Length > 0 && HasWordMatch(aa, aj))) break;
                af              = ae[ag].Item2;
            }
            return TextHelpers.TrimEndChars(ab.Substring(0, af), ad);
        }

        /// <summary>
        /// Despite its name this only narrows the span, and may return an empty one. A full email
        /// or id match gives (ac, ac), and a leading email match moves the start past it. The end
        /// moves back to the account pattern when text after the span starts with ScopedTitle, then
        /// to the card pattern.
        /// </summary>
        public static (int, int) ExpandSpanBounds(Caltania.Privacy.Engine.Lexicon aa, string ab, int ac,
            int ad)
        {
            string ae       = TextHelpers.Slice(ab, ac, ad);
            if (aa.ScopedEmailPattern().IsFullMatch(ae) || aa.ScopedIdPattern().IsFullMatch(ae))
                return (ac, ac);
            var af          = aa.ScopedEmailPattern().Match(ae);
            if (af != null)
            {
                ac += af.End();
                ae  = TextHelpers.Slice(ab, ac, ad);
            }
            if (TextHelpers.StartsWithOrdinal(TextHelpers.TrimStartChars(TextHelpers.ToLower(TextHelpers.Slice(ab, ad, ad + aa.ScopedMaxDigits())), aa.ScopedLabel()), aa.ScopedTitle()))
            {
                var ah      = aa.ScopedAccountPattern().Search(ae);
                if (ah != null)
                {
                    ad  = ac + ah.Start();
                    ae  = TextHelpers.Slice(ab, ac, ad);
                }
            }
            var ai          = aa.ScopedCardPattern().Search(ae);
            if (ai != null) ad = ac + ai.Start();
            return (ac, ad);
        }

        /// <summary>
        /// Slices the text from the span's start to its end using TextHelpers.Slice.
        /// </summary>
        internal static string SliceBySpan(string aa, (int, int) span) => TextHelpers.Slice(aa, span.Item1, span.Item2);
    }
}
