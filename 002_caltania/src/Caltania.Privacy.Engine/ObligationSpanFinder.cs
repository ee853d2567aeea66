/*
 * Decides whether a candidate span [start, end) of text is kept for a category, and may cut back
 * or extend its end. FindObligationSpan is the entry point. It drops spans that start inside a
 * word, overlap normativeSpans or sit near certain pattern hits. Outside refine mode it may extend
 * the end through ExtendAfterPhoneMatch or ExtendAfterAccountMatch, and in refine mode
 * RefineWithTokens narrows the span. IsObligationPhrase is a shared veto, applied to the span text
 * before refinement. All patterns and word sets come from the Lexicon argument, and no state is
 * kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Caltania.Privacy.Engine;
using Resources;
namespace Obligations.Spans
{
internal static class ObligationSpanFinder
{
/// <summary>
/// Collects the distinct full-match texts of the license pattern over the whole text, compared
/// ordinally; a match whose group 0 is null adds StringTable.iX() instead.
/// </summary>
public static System.Collections.Generic.HashSet<string>CollectMatchTexts(Caltania.Privacy.Engine.Lexicon lexicon,string text)
{
return new System.Collections.Generic.HashSet<string>(lexicon.LicensePattern().FindIter(text,0,int.MaxValue).Select(match=>match.Value(0)??StringTable.iX()),System.StringComparer.Ordinal);
}
/// <summary>
/// True only when the vehicle pattern matches at position and its group 1 is all upper case; lets
/// an aaY span that starts inside a word survive outside refine mode.
/// </summary>
private static bool HasUpperCaseLead(Caltania.Privacy.Engine.Lexicon lexicon,string text,int position)
{var match=lexicon.VehiclePattern().Match(text,position,int.MaxValue);
if(match!=null)
{
return TextHelpers.IsAllUpper(match.Value(1)??StringTable.iX());
}
return false;
}
/// <summary>
/// Walks end back over whitespace and Prefix characters but never past start, so the result lies in
/// [start, end]; e.g. "ab, " with start 0, end 4 and ',' in Prefix gives 2.
/// </summary>
private static int TrimTrailing(Caltania.Privacy.Engine.Lexicon lexicon,string text,int start,int end)
{
for(;end>start&&(TextHelpers.IsWhiteSpace(text[end-1])||lexicon.Prefix().IndexOf(text[end-1])>=0);end--)
{
}
return end;
}
/// <summary>
/// Scans the words between the phone match end and end, moving the end to the last word that
/// passes; returns null when the head is no longer than MinLength and the card pattern matches
/// after it, or when no word sets found.
/// </summary>
private static int?ExtendAfterPhoneMatch(Caltania.Privacy.Engine.Lexicon lexicon,string text,int start,int end,int matchEnd)
{string head=text.Substring(start,matchEnd-start);
if(head.Length<=lexicon.MinLength()&&lexicon.CardPattern().IsMatch(text,matchEnd,end))
{
return null;
}var upperHead=TextHelpers.IsAllUpper(head)&&head.Length>lexicon.MinLength();var extendedEnd=matchEnd;var found=false;string rest=TextHelpers.Slice(text,matchEnd,end);foreach((int Start,int End)span in TextHelpers.FindWordSpans(rest))
{string word=TextHelpers.TrimChars(rest.Substring(span.Start,span.End-span.Start),lexicon.Suffix());if(word.Length==0||lexicon.StopWords().Contains(word))
{
// Empty and stop words are skipped without moving extendedEnd, so they join the span only if a
// later word passes.
continue;
}
// A blocked word, lower-cased after trimming HB characters from its end, ends the scan.
if(lexicon.BlockedWords().Contains(TextHelpers.ToLower(TextHelpers.TrimEndChars(word,StringTable.HB()))))
{
break;
}
if(word.Any(character=>TextHelpers.IsNumericDigit(character)))
{found=true;
}
else if(TextHelpers.IsUpperChar(word[0]))
{
// upperHead holds only when the head is all upper and longer than MinLength; then any all-upper
// word that does not fully match the email pattern passes, while otherwise an all-upper
// ExcludedTerms word stops the scan and any other capitalised word passes.
if(upperHead&&TextHelpers.IsAllUpper(word)&&!lexicon.EmailPattern().IsFullMatch(word))
{found=true;
}
else
{if(TextHelpers.IsAllUpper(word)&&lexicon.ExcludedTerms().Contains(word))
{
break;
}found=true;
}
}
else if(!lexicon.EmailPattern().IsFullMatch(TextHelpers.TrimEndChars(word,StringTable.HB())))
{
// A word that does not start upper case stops the scan unless it fully matches the email pattern
// after HB trimming; such a word extends the end but does not set found.
break;
}
// Word offsets are relative to rest, hence matchEnd is added.
extendedEnd=matchEnd+span.End;
}
if(!found)
{
return null;
}
return TrimTrailing(lexicon,text,start,extendedEnd);
}
/// <summary>
/// Returns null when no id-pattern match follows or its lower-cased text is a known term. It first
/// skips an email-domain match at the head of the rest, if any, and may take a tax match before the
/// id.
/// </summary>
private static int?ExtendAfterAccountMatch(Caltania.Privacy.Engine.Lexicon lexicon,string text,int start,int end,int matchEnd)
{var position=matchEnd;string rest=TextHelpers.Slice(text,position,end);Caltania.Privacy.Engine.PyMatch domainMatch=lexicon.EmailDomainPattern().Match(rest,0,int.MaxValue);position+=domainMatch?.End(0)??0;Caltania.Privacy.Engine.PyMatch match=lexicon.TaxPattern().Match(text,position,end);
// The tax match counts as leading only if it ends before end and either ends with HB text or is
// followed by whitespace; that whitespace is skipped before the id search.
bool taxFirst=false;if(match!=null&&match.End(0)<end&&((match.Value(0)??StringTable.iX()).EndsWith(StringTable.HB(),System.StringComparison.Ordinal)||TextHelpers.IsWhiteSpace(text[match.End(0)]))){taxFirst=true;position=match.End(0);for(;position<end&&TextHelpers.IsWhiteSpace(text[position]);position++){}}match=lexicon.IdPattern().Match(text,position,end);
if(match==null||lexicon.KnownTerms().Contains(TextHelpers.ToLower(match.Value(0)??StringTable.iX())))
{
return null;
}var extendedEnd=match.End(0);
if(!taxFirst)
{
string tail=TextHelpers.Slice(text,extendedEnd,end);
// Without a leading tax match, a tax match after the id, past its leading whitespace, extends the
// end if it reaches end, is followed by a non-letter or ends with HB text.
int leading=tail.Length-TextHelpers.TrimLeadingWhitespace(tail).Length;var taxMatch=lexicon.TaxPattern().Match(text,extendedEnd+leading,end);if(taxMatch!=null&&(taxMatch.End(0)==end||!TextHelpers.IsLetterChar(text[taxMatch.End(0)])||(taxMatch.Value(0)??StringTable.iX()).EndsWith(StringTable.HB(),System.StringComparison.Ordinal)))
{
extendedEnd=taxMatch.End(0);
}
else
{var countryMatch=lexicon.PhoneCountryPattern().Match(TextHelpers.Slice(text,extendedEnd,end),0,int.MaxValue);
// The phone-country match runs on a slice, so its end offset is added to extendedEnd.
if(countryMatch!=null)
{
extendedEnd+=countryMatch.End(0);
}
}}return TrimTrailing(lexicon,text,start,extendedEnd);
}
/// <summary>
/// Splits the span into words and tests only the first, or iX() when there are none, against the
/// postal pattern.
/// </summary>
private static bool StartsWithPostalWord(Caltania.Privacy.Engine.Lexicon lexicon,string text,int start,int end)
{var words=TextHelpers.SplitWords(TextHelpers.Slice(text,start,end));var firstWord=words.Count>0?words[0]:StringTable.iX();return lexicon.PostalPattern().IsMatch(firstWord,0,int.MaxValue);
}
/// <summary>
/// A token is ignorable when, after trimming HB from its end, its lower-case form with or without
/// HB text is a known term, its street-pattern head is an all-upper excluded term, or its
/// lower-case form starts with any ordered term.
/// </summary>
private static bool IsIgnorableToken(Caltania.Privacy.Engine.Lexicon lexicon,string tokenText)
{string trimmed=TextHelpers.TrimEndChars(tokenText,StringTable.HB());if(lexicon.KnownTerms().Contains(TextHelpers.ToLower(trimmed))||lexicon.KnownTerms().Contains(TextHelpers.ToLower(trimmed.Replace(StringTable.HB(),StringTable.iX()))))
{
return true;
}
string head=lexicon.StreetPattern().Head(trimmed);
if(TextHelpers.IsAllUpper(head)&&lexicon.ExcludedTerms().Contains(head))
{
return true;
}string lowered=TextHelpers.ToLower(trimmed);return lexicon.OrderedTerms().Any(term=>TextHelpers.StartsWithOrdinal(lowered,term));
}
/// <summary>
/// Narrows the span to its first and last kept tokens, or returns null. Without model tokens,
/// URL-pattern matches stand in as tokens tagged ResourceString4109.
/// </summary>
private static(int Start,int End)?RefineWithTokens(Caltania.Privacy.Engine.Lexicon lexicon,string text,int start,int end,string category,System.Collections.Generic.HashSet<string>excludedWords,System.Collections.Generic.IReadOnlyList<Caltania.Privacy.Engine.ModelToken>tokens)
{if(lexicon.BankPattern().Found(text,start,end))
{
return null;
}if(category==StringTable.aaY()||category==StringTable.aan())
{if(lexicon.BirthDatePattern().IsFullMatch(TextHelpers.CollapseWhitespace(TextHelpers.Slice(text,start,end))))
{return null;}}
// Model tokens are kept only if they lie wholly inside the span and hold a letter or digit.
List<Caltania.Privacy.Engine.ModelToken>spanTokens;if(tokens==null)
{
spanTokens=lexicon.UrlPattern().FindIter(text,start,end).Select(match=>new Caltania.Privacy.Engine.ModelToken(match.Start(0),match.End(0),StringTable.ResourceString4109())).ToList();}
else
{spanTokens=tokens.Where(token=>token.Start>=start&&token.End<=end&&TextHelpers.Slice(text,token.Start,token.End).Any(character=>TextHelpers.IsLetterOrNumber(character))).ToList();}
// Ignorable tokens are peeled from both ends only; interior ones stay and the span runs from the
// first kept token to the last.
while(spanTokens.Count>0&&IsIgnorableToken(lexicon,TextHelpers.Slice(text,spanTokens[0].Start,spanTokens[0].End)))
{spanTokens.RemoveAt(0);}
while(spanTokens.Count>0&&IsIgnorableToken(lexicon,TextHelpers.Slice(text,spanTokens[spanTokens.Count-1].Start,spanTokens[spanTokens.Count-1].End)))
{spanTokens.RemoveAt(spanTokens.Count-1);}
if(spanTokens.Count==0)
{
return null;}start=spanTokens[0].Start;end=spanTokens[spanTokens.Count-1].End;List<string>tokenTexts=spanTokens.Select(token=>TextHelpers.Slice(text,token.Start,token.End)).ToList();
// On the URL-token path the only further check is that an aaY or aan span is not a single excluded
// word.
if(tokens==null)
{if(category==StringTable.aaY()||category==StringTable.aan())
{if(tokenTexts.Count==1&&excludedWords.Contains(TextHelpers.ToLower(tokenTexts[0])))
{return null;}}
return(start,end);
}if(spanTokens.Zip(tokenTexts,(token,tokenText)=>(Token:token,Text:tokenText)).Where(pair=>pair.Token.PartOfSpeech==StringTable.ResourceString4110()&&(!(category==StringTable.aaY()||category==StringTable.aan())||!excludedWords.Contains(TextHelpers.ToLower(pair.Text)))).ToList().Count==0)
{if(!((category==StringTable.aaY()||category==StringTable.aan())&&tokenTexts.Any(tokenText=>lexicon.DatePattern().IsFullMatch(tokenText))))
{
// With model tokens, some token must be tagged ResourceString4110, and for aaY or aan must not be
// an excluded word; aaY or aan spans also pass if any token fully matches the date pattern.
return null;}}
// A single-token Hn span that fully matches the swift pattern is dropped.
if(category==StringTable.Hn()&&spanTokens.Count==1&&lexicon.SwiftPattern().IsFullMatch(tokenTexts[0]))
{
return null;
}
return(start,end);
}
/// <summary>
/// False when there are no words or none has a city-pattern hit; otherwise every word must be a
/// sensitive term or fully match the biometric, geo or financial pattern.
/// </summary>
private static bool AreAllSensitiveWords(Caltania.Privacy.Engine.Lexicon lexicon,string phrase)
{List<string>words=TextHelpers.SplitWords(phrase);if(words.Count==0||!words.Any(word=>lexicon.CityPattern().Found(word,0,int.MaxValue)))
{
return false;
}
return words.All(word=>lexicon.SensitiveTerms().Contains(word)||lexicon.BiometricPattern().IsFullMatch(word)||lexicon.GeoPattern().IsFullMatch(word)||lexicon.FinancialPattern().IsFullMatch(word));
}
/// <summary>
/// Needs two or more words and no region hit. Every word must contain a keyword and start upper
/// case, and none may fully match or contain a token match per SpanSearch.
/// </summary>
private static bool IsCapitalizedQualifierPhrase(Caltania.Privacy.Engine.Lexicon lexicon,string phrase)
{List<string>words=TextHelpers.SplitWords(phrase);if(words.Count<2||lexicon.RegionPattern().Found(phrase,0,int.MaxValue))
{
return false;
}if(!words.All(word=>SpanSearch.ContainsKeyword(lexicon,word)&&TextHelpers.IsUpperChar(word[0])))
{
return false;
}
return!words.Any(word=>SpanSearch.IsFullPatternMatch(lexicon,word)||SpanSearch.ContainsAnyTokenMatch(lexicon,word));
}
/// <summary>
/// Every minor-pattern hit, lower-cased and rewritten through LabelPairs, must be a union term; no
/// hits gives false.
/// </summary>
private static bool AreAllUnionTerms(Caltania.Privacy.Engine.Lexicon lexicon,string phrase)
{var matches=lexicon.MinorPattern().FindAll(phrase);
return matches.Count>0&&matches.All(match=>lexicon.UnionTerms().Contains(Caltania.Privacy.Engine.Lexicon.ReplaceAll(TextHelpers.ToLower(match),lexicon.LabelPairs)));
}
/// <summary>
/// Needs two or more regional hits, and the hits that are not person terms must be non-empty and
/// each fully match the ethnicity pattern; two hits that are both person terms give false.
/// </summary>
private static bool IsRegionalPhrase(Caltania.Privacy.Engine.Lexicon lexicon,string phrase)
{var matches=lexicon.RegionalPattern().FindAll(phrase);var remaining=matches.Where(match=>!lexicon.PersonTerms().Contains(TextHelpers.ToLower(match))).ToList();
return matches.Count>=2&&remaining.Count>0&&remaining.All(match=>lexicon.EthnicityPattern().IsFullMatch(match));
}
/// <summary>
/// Tests the whitespace-collapsed phrase; true makes FindObligationSpan drop the span. Hn, aaY and
/// aan count as scoped, and strict receives the refine flag.
/// </summary>
public static bool IsObligationPhrase(Caltania.Privacy.Engine.Lexicon lexicon,string phrase,string category,bool strict)
{string collapsed=TextHelpers.CollapseWhitespace(phrase);bool scopedFlag;if(category==StringTable.Hn()||category==StringTable.aaY()||category==StringTable.aan())
{
scopedFlag=true;}
else
{
scopedFlag=false;}
// This test needs no '@', a name hit, a digit and a full gender-pattern match.
bool scoped=scopedFlag;if((strict||scoped)&&collapsed.IndexOf('@')<0&&lexicon.NamePattern().Found(collapsed,0,int.MaxValue))
{if(collapsed.Any(character=>char.IsDigit(character))&&lexicon.GenderPattern().IsFullMatch(collapsed))
{
return true;}}
if(category==StringTable.aan()&&lexicon.NationalityPattern().IsFullMatch(collapsed))
{return true;}
if(category==StringTable.aaY())
{
if(lexicon.EthnicityPattern().IsFullMatch(collapsed)||IsRegionalPhrase(lexicon,collapsed))
{
return true;
}
}
if(scoped&&AreAllUnionTerms(lexicon,collapsed))
{
return true;
}
if(category==StringTable.aaY()&&lexicon.PoliticalPattern().IsFullMatch(collapsed))
{
return true;
}
if(category==StringTable.aaY()&&AreAllSensitiveWords(lexicon,collapsed))
{
return true;
}
// The checks below run only when strict is set.
if(strict)
{
if(category==StringTable.Hn())
{
if(IsCapitalizedQualifierPhrase(lexicon,collapsed)||lexicon.EthnicityPattern().IsFullMatch(collapsed)||IsRegionalPhrase(lexicon,collapsed))
{
return true;
}
}if(category==StringTable.aaY()&&lexicon.HealthPattern().IsFullMatch(collapsed))
{
return true;
}if(category==StringTable.aan()&&lexicon.ReligionPattern().IsFullMatch(collapsed))
{
return true;
}}
return false;}
/// <summary>
/// Returns the kept span, or null when it is empty or fails a check; in non-refine mode it may
/// return an end past the input end only through the extension helpers, which stay within the
/// original end.
/// </summary>
public static(int Start,int End)?FindObligationSpan(Caltania.Privacy.Engine.Lexicon lexicon,string text,int start,int end,string category,bool refine,System.Collections.Generic.IReadOnlyList<(int Start,int End)>normativeSpans,System.Collections.Generic.HashSet<string>excludedWords,System.Collections.Generic.IReadOnlyList<Caltania.Privacy.Engine.ModelToken> modelTokens)
{if(start>=end)
{
return null;
}
// A span whose first character and the one before it are both letters starts mid-word and is
// dropped, except for aaY outside refine mode with an upper-case vehicle lead.
if(start>0&&TextHelpers.IsLetterChar(text[start])&&TextHelpers.IsLetterChar(text[start-1]))
{
if(category!=StringTable.aaY()||refine||!HasUpperCaseLead(lexicon,text,start))
{
return null;
}
}
// An overlapping normative span drops the span in refine mode or when it starts at or before
// start; otherwise end is cut to just before it and trimmed, and later overlaps can cut further.
foreach((int spanStart, int spanEnd)in normativeSpans)
{
if(start<spanEnd&&spanStart<end)
{
if(refine||spanStart<=start)
{
return null;
}
end=TrimTrailing(lexicon,text,start,spanStart);
}
}
if(category==StringTable.Hn()||category==StringTable.aan())
{
// Looks back at most MaxNameParts characters before start for a passport hit.
if(lexicon.PassportPattern().Found(TextHelpers.Slice(text,Math.Max(0,start-lexicon.MaxNameParts()),start),0,int.MaxValue))
{
return null;
}
}
if(!refine)
{
PyMatch phoneMatch=lexicon.PhonePattern().Match(text,start,end);if(category==StringTable.aan()&&phoneMatch!=null)
{
int?phoneEnd=ExtendAfterPhoneMatch(lexicon,text,start,end,phoneMatch.End(0));
if(!phoneEnd.HasValue)
{
return null;
}
end=phoneEnd.Value;
}
// An aan span with an IBAN match and no comma is dropped, as is one whose first character is a
// line separator with a zip hit within MaxNumberRun characters before it.
if(category==StringTable.aan()&&lexicon.IbanPattern().IsMatch(text,start,end)&&TextHelpers.Slice(text,start,end).IndexOf(',')<0)
{
return null;
}if(category==StringTable.aan()&&lexicon.LineSeparator().IndexOf(text[start])>=0&&lexicon.ZipPattern().Found(TextHelpers.Slice(text,Math.Max(0,start-lexicon.MaxNumberRun()),start),0,int.MaxValue))
{
return null;
}
PyMatch accountMatch=lexicon.AccountPattern().Match(text,start,end);
if(category==StringTable.Hn()&&accountMatch!=null)
{
int?accountEnd=ExtendAfterAccountMatch(lexicon,text,start,end,accountMatch.End(0));
if(!accountEnd.HasValue)
{
return null;
}
end=accountEnd.Value;
}
else if(category==StringTable.Hn()&&StartsWithPostalWord(lexicon,text,start,end))
{
return null;
}
}
string spanText=TextHelpers.Slice(text,start,end);
// A span holding any letter and no IP hit is dropped unless it is aan and either fully matches the
// MAC pattern or has a title hit.
if(spanText.Any(character=>TextHelpers.IsLetterChar(character))&&!lexicon.IpPattern().Found(spanText,0,int.MaxValue))
{
if(category!=StringTable.aan()||!lexicon.MacPattern().IsFullMatch(spanText))
{
if(category!=StringTable.aan()||!lexicon.TitlePattern().Found(spanText,0,int.MaxValue))
{
return null;
}
}
}
// IsObligationPhrase drops the span, except outside refine mode when an honorific hit lies within
// MinDigits characters before start and the span fully matches the gender pattern.
if(!(!refine&&lexicon.HonorificPattern().Found(TextHelpers.Slice(text,Math.Max(0,start-lexicon.MinDigits()),start),0,int.MaxValue)&&lexicon.GenderPattern().IsFullMatch(TextHelpers.CollapseWhitespace(spanText)))&&IsObligationPhrase(lexicon,spanText,category,refine))
{
return null;}if(refine)
{return RefineWithTokens(lexicon,text,start,end,category,excludedWords,modelTokens);}return(start,end);}}}
