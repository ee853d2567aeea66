/*
 * Finds personal data in text and replaces each found piece with its category in square brackets,
 * keeping the rest of the text. Depersonalizer gets its rules from RuleSet by name. Find runs
 * every rule's regex, keeps the capture groups that pass the rule's optional validator, then sorts
 * the spans and merges overlapping ones. Clean copies the text around those spans. A regex timeout
 * makes Find treat the whole text as one span. The validators check digit counts, checksums, dates
 * and the Luhn sum, so that matches with the right shape but wrong content are rejected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Caltania.Privacy.Rules;
using Resources;

namespace Caltania.Privacy
{
/// <summary>
///     Обезличивание пользовательского текста:
///     каждый найденный ПД заменяется в выходном тексте плейсхолдером <c>[CAT]</c>,
///     НЕ удаляя остальное содержимое.
///     Детекторы — строгие валидаторы; ложноположительный риск приемлем.
/// </summary>
[Obsolete("reference, PRD 074 T74.7")]
public sealed class Depersonalizer: object
{
    /// <summary>
    /// Flat list of rules in the order the names were given. A name passed twice adds its rules
    /// twice, and the duplicate spans they produce are merged in Find.
    /// </summary>
    private readonly IReadOnlyList<PiiRule> rules;

    public Depersonalizer(IEnumerable<String> ruleNames) : base()
    {
      // An unknown name throws ArgumentException here, so construction fails instead of skipping
      // the name.
      this.rules = RuleSet.GetRules(ruleNames);
    }

    /// <summary>
    ///     Заменяет найденные ПД плейсхолдером [CAT] (не удаляет непрерывное содержимое).
    /// </summary>
    /// <returns>Текст с плейсхолдерами [ФИО] [ДАТА] и т. д.</returns>
    public String? Clean(String? text)
    {
      return this.Clean(text, out var _);
    }

    /// <summary>
    ///     Чистка + счётчик заменённых сущностей (сырьё для диагностики SOLICITED — оригинал
    ///     не логируется, только число).
    /// </summary>
    public String? Clean(String? text, out Int32 replaced)
    {
      replaced = 0;
      // Null and empty input come back unchanged, with replaced left at 0.
      if (String.IsNullOrEmpty(text))
        return text;
      IReadOnlyList<PiiSpan> readOnlyList = this.Find(text!);
      // When nothing is found, the same string instance is returned.
      if (readOnlyList.Count == 0)
        return text;
      StringBuilder stringBuilder = new StringBuilder((Int32) text!.Length);
      Int32 start = 0;
      foreach (PiiSpan item in (IEnumerable<PiiSpan>) readOnlyList)
      {
        // Find returns sorted spans that do not overlap, so item.Start is never behind start. For
        // example, in "ab 123 cd" a span with Start 3, Length 3 and category X gives "ab [X] cd"
        // and replaced 1.
        stringBuilder.Append(text, start, item.Start - start);
        stringBuilder.Append('[').Append(item.Category).Append(']');
        start = item.End;
        ++replaced;
      }
      // Copies the tail after the last span; the length is 0 when the last span reaches the end of
      // the text.
      stringBuilder.Append(text, start, text.Length - start);
      return stringBuilder.ToString();
    }

    /// <summary>Все найденные ПД, упорядоченные по позиции, с объединением пересекающихся.</summary>
    public IReadOnlyList<PiiSpan> Find(String text)
    {
      // Raw spans from all rules; they may overlap or repeat.
      List<PiiSpan> list = new List<PiiSpan>();
      foreach (PiiRule ruleName in this.rules)
      {
        List<Match> list1;
        try
        {
          // ToList reads every match inside the try, so a RegexMatchTimeoutException is raised
          // here and not later in the loop below.
          list1 = Enumerable.ToList<Match>(Enumerable.Cast<Match>((IEnumerable) ruleName.Pattern.Matches(text)));
        }
        catch (RegexMatchTimeoutException)
        {
          // On a timeout, spans already found by earlier rules are dropped. The whole text is
          // reported as one span with the timed-out rule's name, so Clean replaces all of it with
          // a single placeholder.
          return (IReadOnlyList<PiiSpan>) new PiiSpan[1]
          {
            new PiiSpan(0, (Int32) text.Length, StringTable.Hn(), ruleName.Name)
          };
        }
        foreach (Match match in list1)
        {
          // GroupIndex lets a pattern match surrounding context while only that group is replaced.
          // Success is false when an optional group did not take part in the match.
          Group group = match.Groups[ruleName.GroupIndex];
          // The validator sees only the group's text, not the whole match.
          if (group.Success && (ruleName.Validator == null || ruleName.Validator(@group.Value)))
            list.Add(new PiiSpan(@group.Index, @group.Length, ruleName.Category, ruleName.Name));
        }
      }
      List<PiiSpan> piiSpanList = new List<PiiSpan>();
      // Spans are ordered by start, and spans with the same start are ordered longest first. This
      // way the widest span at a position is taken first and the others fold into it.
      foreach (PiiSpan piiSpan in Enumerable.ThenByDescending<PiiSpan, Int32>(Enumerable.OrderBy<PiiSpan, Int32>((IEnumerable<PiiSpan>) list, span => span.Start), span => span.Length))
      {
        if (piiSpanList.Count > 0)
        {
          PiiSpan arg = piiSpanList[piiSpanList.Count - 1];
          // Spans only overlap when this one starts before the last one ends; touching spans
          // (Start == End) stay separate. For example, last [2,8) and next [5,12) become [2,12).
          if (piiSpan.Start < arg.End)
          {
            Int32 num = Math.Max(arg.End, piiSpan.End);
            // The category that sorts first by ordinal comparison wins, so the result does not
            // depend on the order of the rules. The merged span keeps the earlier span's Rule.
            String category = String.CompareOrdinal(piiSpan.Category, arg.Category) < 0 ? piiSpan.Category : arg.Category;
            piiSpanList[piiSpanList.Count - 1] = new PiiSpan(arg.Start, num - arg.Start, category, arg.Rule);
            continue;
          }
        }
        piiSpanList.Add(piiSpan);
      }
      return (IReadOnlyList<PiiSpan>) piiSpanList;
    }
}

/// <summary>
///     Найденный в тексте ПД (выход детектора поверх словаря правил):
///     вырезка Start/Length/Category/Rule.
/// </summary>
/// <param name="Start">Начало.</param>
/// <param name="Length">Длина.</param>
/// <param name="Category">Категория плейсхолдера [CAT].</param>
/// <param name="Rule">Правило Приложения D, сработавшее на спане.</param>
public readonly record struct PiiSpan(Int32 Start, Int32 Length, String Category, String? Rule)
{
    /// <summary>Конец спана.</summary>
    public Int32 End
    {
      // End is exclusive: Start 3 and Length 3 give End 6.
      get
      {
        return this.Start + this.Length;
      }
    }
}
}

namespace Caltania.Privacy.Rules
{
/// <summary>
///     Пул строгих правил детекции ПД: детерминированные валидаторы
///     (чексумма/дата/Луна).
/// </summary>
[Obsolete("reference, PRD 074 T74.7")]
internal static class RuleSet
{
    /// <summary>Выбирает правила по именам.</summary>
    public static IReadOnlyList<PiiRule> GetRules(IEnumerable<String> ruleNames)
    {
      // Rules are appended in the order of the names, and each name's rules in the order of its
      // array.
      List<PiiRule> list = new List<PiiRule>();
      foreach (String ruleName in ruleNames)
      {
        PiiRule[] ks;
        // The lookup uses the dictionary's ordinal comparer, so names are case-sensitive.
        if (!RuleSet.Rules.TryGetValue(ruleName, out ks))
          throw new ArgumentException(StringTable.aaL() + ruleName, StringTable.aal());
        list.AddRange((IEnumerable<PiiRule>) ks);
      }
      return (IReadOnlyList<PiiRule>) list;
    }

    public static IEnumerable<String> RuleNames
    {
      get
      {
        return (IEnumerable<String>) RuleSet.Rules.Keys;
      }
    }

    internal static Boolean IsValidSnils(String value)
    {
      // Separators are dropped, and only the count of digits matters.
      String str = new String(Enumerable.ToArray<Char>(Enumerable.Where<Char>((IEnumerable<Char>) value, new Func<Char, Boolean>(Char.IsDigit))));
      if (str.Length != 11)
        return false;
      String str1 = str.Substring(0, 9);
      Int32 int32 = Int32.Parse(str.Substring(9), (IFormatProvider) CultureInfo.InvariantCulture);
      // Numbers of 1001998 or lower are accepted without checking the checksum.
      if (Int64.Parse(str1, (IFormatProvider) CultureInfo.InvariantCulture) <= 1001998L)
        return true;
      Int32 num1 = 0;
      // Weights run from 9 down to 1. For example, 112233445 gives 9+8+14+12+15+12+12+8+5 = 95, so
      // check digits 95 pass.
      for (Int32 index = 0; index < 9; ++index)
        num1 += ((Int32) str1[index] - 48) * (9 - index);
      Int32 num2 = num1;
      // A sum of exactly 101 is not reduced here and becomes 0 below, like 100.
      if (num2 > 101)
        num2 %= 101;
      if (num2 == 100 || num2 == 101)
        num2 = 0;
      return num2 == int32;
    }

    internal static Boolean IsValidDatedId(String value)
    {
      String aa1 = new String(Enumerable.ToArray<Char>(Enumerable.Where<Char>((IEnumerable<Char>) value, new Func<Char, Boolean>(Char.IsDigit))));
      Int32 int32_1;
      String str;
      // Twelve digits give a four-digit year; ten digits give a two-digit year counted from 2000.
      if (aa1.Length == 12)
      {
        int32_1 = Int32.Parse(aa1.Substring(0, 4), (IFormatProvider) CultureInfo.InvariantCulture);
        str = aa1.Substring(4);
      }
      else
      {
        if (aa1.Length != 10)
          return false;
        int32_1 = 2000 + Int32.Parse(aa1.Substring(0, 2), (IFormatProvider) CultureInfo.InvariantCulture);
        str = aa1.Substring(2);
      }
      Int32 int32_2 = Int32.Parse(str.Substring(0, 2), (IFormatProvider) CultureInfo.InvariantCulture);
      Int32 int32_3 = Int32.Parse(str.Substring(2, 2), (IFormatProvider) CultureInfo.InvariantCulture);
      // Days above 60 have 60 removed before the date check, so 65 is checked as day 5.
      if (int32_3 > 60)
        int32_3 -= 60;
      // A year later than the current year is moved back a century; for example, a two-digit year
      // 99 gives 2099, which becomes 1999.
      if (int32_1 > DateTime.Today.Year)
        int32_1 -= 100;
      // DaysInMonth is only reached after the month is known to be between 1 and 12, because of
      // short-circuit evaluation.
      if (int32_1 < 1 || int32_2 < 1 || int32_2 > 12 || int32_3 < 1 || int32_3 > DateTime.DaysInMonth(int32_1, int32_2))
        return false;
      // Only the last ten digits go into the Luhn check, whatever the total length.
      return RuleSet.IsLuhnValid(aa1.Substring(aa1.Length - 10));
    }

    internal static Boolean IsValidInn(String value)
    {
      String str = new String(Enumerable.ToArray<Char>(Enumerable.Where<Char>((IEnumerable<Char>) value, new Func<Char, Boolean>(Char.IsDigit))));
      // Only 12-digit values are accepted.
      if (str.Length != 12)
        return false;
      Int32[] int32List = Enumerable.ToArray<Int32>(Enumerable.Select<Char, Int32>((IEnumerable<Char>) str, c => (Int32) c - 48));
      Int32 num1 = 0;
      // First pass uses weights 1 to 11. For example, eleven 1s give 66, and 66 % 11 = 0, so
      // 111111111110 passes.
      for (Int32 index = 0; index < 11; ++index)
        num1 += (index + 1) * int32List[index];
      Int32 num2 = num1 % 11;
      if (num2 == 10)
      {
        Int32 num3 = 0;
        for (Int32 index = 0; index < 11; ++index)
        {
          // Second pass uses weights 3 to 11, then 1 and 2; the value 0 from the modulo is mapped
          // to 11.
          Int32 num4 = (index + 3) % 11;
          num3 += (num4 == 0 ? 11 : num4) * int32List[index];
        }
        num2 = num3 % 11;
        // A remainder of 10 on both passes rejects the value.
        if (num2 == 10)
          return false;
      }
      return num2 == int32List[11];
    }

    private static Boolean IsLuhnValid(String digits)
    {
      Int32 num1 = 0;
      // Counts from the rightmost digit; every second digit is doubled, and 9 is subtracted when
      // the result has two digits. For example, 79927398713 sums to 70 and passes.
      for (Int32 index = 0; index < digits.Length; ++index)
      {
        Int32 num3 = (Int32) digits[digits.Length - 1 - index] - 48;
        if (index % 2 == 1)
        {
          num3 *= 2;
          if (num3 > 9)
            num3 -= 9;
        }
        num1 += num3;
      }
      return num1 % 10 == 0;
    }

    /// <summary>Имя → правила Приложения D.</summary>
    private static readonly Dictionary<String, PiiRule[]> Rules = new Dictionary<String, PiiRule[]>((IEqualityComparer<String>) StringComparer.Ordinal)
    {
      [StringTable.hK()] = new PiiRule[1]
      {
        new PiiRule(StringTable.aaM(), StringTable.Hn(), StringTable.aam())
      },
      [StringTable.hk()] = new PiiRule[1]
      {
        new PiiRule(StringTable.aaN(), StringTable.aan(), StringTable.aaO(), 0, true)
      },
      [StringTable.hL()] = new PiiRule[2]
      {
        new PiiRule(StringTable.aao(), StringTable.aan(), StringTable.aaP()),
        new PiiRule(StringTable.aap(), StringTable.aan(), StringTable.aaQ())
      },
      [StringTable.hl()] = new PiiRule[21]
      {
        new PiiRule(StringTable.aaq(), StringTable.Hn(), StringTable.aaR()),
        new PiiRule(StringTable.aar(), StringTable.Hn(), StringTable.aaS(), 1, true),
        new PiiRule(StringTable.aas(), StringTable.Hn(), StringTable.aaT(), 1, true),
        new PiiRule(StringTable.aat(), StringTable.Hn(), StringTable.aaU(), 0, false, new Func<String, Boolean>(RuleSet.IsValidSnils)),
        new PiiRule(StringTable.aau(), StringTable.Hn(), StringTable.aaV()),
        new PiiRule(StringTable.aav(), StringTable.Hn(), StringTable.aaW()),
        new PiiRule(StringTable.aaw(), StringTable.Hn(), StringTable.aaX()),
        new PiiRule(StringTable.aax(), StringTable.aaY(), StringTable.aay(), 1, true),
        new PiiRule(StringTable.aaZ(), StringTable.aaY(), StringTable.aaz(), 1, true),
        new PiiRule(StringTable.aBA(), StringTable.aaY(), StringTable.aBa(), 1, true),
        new PiiRule(StringTable.aBB(), StringTable.aaY(), StringTable.aBb(), 1, true),
        new PiiRule(StringTable.aBC(), StringTable.aan(), StringTable.aBc()),
        new PiiRule(StringTable.aBD(), StringTable.aan(), StringTable.aBd()),
        new PiiRule(StringTable.aBE(), StringTable.Hn(), StringTable.aBe()),
        new PiiRule(StringTable.aBF(), StringTable.Hn(), StringTable.aBf()),
        new PiiRule(StringTable.aBG(), StringTable.Hn(), StringTable.aBg()),
        new PiiRule(StringTable.aBH(), StringTable.Hn(), StringTable.aBh()),
        new PiiRule(StringTable.aBI(), StringTable.aaY(), StringTable.aBi()),
        new PiiRule(StringTable.aBJ(), StringTable.aaY(), StringTable.aBj()),
        new PiiRule(StringTable.aBK(), StringTable.Hn(), StringTable.aBk(), 1),
        new PiiRule(StringTable.aBL(), StringTable.Hn(), StringTable.aBl(), 1)
      },
      [StringTable.hz()] = new PiiRule[1]
      {
        new PiiRule(StringTable.aBM(), StringTable.Hn(), StringTable.aBm(), 0, false, new Func<String, Boolean>(RuleSet.IsValidDatedId))
      },
      [StringTable.IA()] = new PiiRule[1]
      {
        new PiiRule(StringTable.aBN(), StringTable.Hn(), StringTable.aBn())
      },
      [StringTable.Ie()] = new PiiRule[1]
      {
        new PiiRule(StringTable.aBO(), StringTable.Hn(), StringTable.aBo(), 0, false, new Func<String, Boolean>(RuleSet.IsValidInn))
      },
      [StringTable.aBP()] = new PiiRule[2]
      {
        new PiiRule(StringTable.aBp(), StringTable.aaY(), StringTable.aBQ()),
        new PiiRule(StringTable.aBq(), StringTable.aaY(), StringTable.aBR())
      }
    };
}

/// <summary>
/// Immutable description of one detection rule: a name, the category used in the placeholder, a
/// compiled pattern, the capture group to replace and an optional validator.
/// </summary>
[Obsolete("reference, PRD 074 T74.7")]
internal sealed class PiiRule: object
{
    private readonly String name;

    private readonly String category;

    private readonly Regex pattern;

    private readonly Int32 groupIndex;

    private readonly Func<String, Boolean>? validator;

    /// <param name="ignoreCase">Case-insensitive.</param>
    public PiiRule(String name, String category, String pattern, Int32 groupIndex = 0, Boolean ignoreCase = false, Func<String, Boolean>? validator = null)
    {
      this.name = name;
      this.category = category;
      this.groupIndex = groupIndex;
      this.validator = validator;
      // CultureInvariant makes case-insensitive matching independent of the current culture.
      RegexOptions k = RegexOptions.CultureInvariant;
      if (ignoreCase)
        k = k | RegexOptions.IgnoreCase;
      // Each match operation may run for at most one second. When it runs longer, Find falls back
      // to treating the whole text as one span.
      this.pattern = new Regex(pattern, k, TimeSpan.FromSeconds(1.0));
    }

    public String Name
    {
      get
      {
        return this.name;
      }
    }

    public String Category
    {
      get
      {
        return this.category;
      }
    }

    public Regex Pattern
    {
      get
      {
        return this.pattern;
      }
    }

    public Int32 GroupIndex
    {
      get
      {
        return this.groupIndex;
      }
    }

    public Func<String, Boolean>? Validator
    {
      get
      {
        return this.validator;
      }
    }
}
}
