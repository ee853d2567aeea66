using System.Text;
using Caltania.Bim.Inventory.V2;
using Caltania.Bim.Markets;
using Caltania.Bim.Privacy;
using Caltania.Foundation;
using Caltania.Privacy;
using Caltania.Privacy.Fields;
using Caltania.Privacy.Engine;
using Caltania.Privacy.Packs;

namespace Caltania.Bim.Revit.Tests;

public class PrivacyTests
{
    /// <summary>
    /// Holds a name, a phone and an email, plus a wall thickness whose digits must survive masking.
    /// </summary>
    private const string Text = "Исполнитель: Иванов И.И., тел. +7 912 345-67-89, почта ivanov.ii@example.ru; стена 200 мм.";

    /// <summary>
    /// Each access loads the embedded pack again and throws if it fails.
    /// </summary>
    private static PiiPack Pack => BimPack.Embedded.ValueOrThrow();

    private static Dictionary<string, byte[]> EmbeddedFiles()
    {
        var assembly = typeof(BimPack).Assembly;
        return BimPack.EmbeddedPaths(assembly).ToDictionary(p => p, p =>
        {
            using var stream = assembly.GetManifestResourceStream(BimPack.ResourcePrefix + p)!;
            using var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            return buffer.ToArray();
        });
    }

    /// <summary>The embedded pack's files with <paramref name="path"/> replaced and the manifest sealed again.</summary>
    private static Dictionary<string, byte[]> Resealed(string path, Func<string, string> edit)
    {
        var files = EmbeddedFiles();
        files[path] = Encoding.UTF8.GetBytes(edit(Encoding.UTF8.GetString(files[path])));
        // The manifest is left out of its own listing. Each other file is listed by its SHA-256
        // hex, and the digest covers that listing, so the edited pack is consistent again.
        var listed = files.Keys.Where(p => p != PackLoader.Manifest).ToDictionary(p => p, p => PackLoader.Sha256Hex(files[p]));
        var entries = string.Join(",", listed.Select(p => "\"" + p.Key + "\":\"" + p.Value + "\""));
        files[PackLoader.Manifest] = Encoding.UTF8.GetBytes("{\"schema\":\"" + PackLoader.Schema + "\",\"kind\":\"depersonalization_pack\",\"version\":\"" + Pack.Version
            + "\",\"files\":{" + entries + "},\"digest\":\"" + PackLoader.ComputeDigest(listed) + "\"}");
        return files;
    }

    [Fact]
    public void PackDepersonalizerMasksNamePhoneAndEmailAndLeavesTheRest()
    {
        var guard = PackDepersonalizer.Create(Pack, "RU", "all").ValueOrThrow();

        Assert.Equal("Исполнитель: [NAME], тел. [PHONE], почта [EMAIL]; стена 200 мм.", guard.Clean(Text, out var replaced));
        Assert.Equal(3, replaced);
        // Rules are reported in the order their matches appear in the text.
        Assert.Equal(new[] { "ru.surname_initials", "contact.phone", "contact.email" }, guard.Find(Text).Select(s => s.Rule));
        Assert.True(guard.HasPersonalData(Text));
    }

    [Fact]
    public void CleanTextPassesUnchanged()
    {
        const string clean = "Стена 200 мм, этаж 3, помещение 12: кладка, отметка +3.600.";
        var guard = PackDepersonalizer.Create(Pack, "RU", "all").ValueOrThrow();

        // Text with nothing to mask comes back as the same instance, not as a copy.
        Assert.Same(clean, guard.Clean(clean));
        Assert.False(guard.HasPersonalData(clean));
    }

    [Fact]
    public void ModeMarketAndHostStringsDecideWhatIsMasked()
    {
        var contacts = PackDepersonalizer.Create(Pack, "RU", "contacts").ValueOrThrow();
        Assert.Equal("Исполнитель: Иванов И.И., тел. [PHONE], почта [EMAIL]; стена 200 мм.", contacts.Clean(Text));

        var sweden = PackDepersonalizer.Create(Pack, "SE", "all").ValueOrThrow();
        Assert.Equal("id [ID], inte 198112189877", sweden.Clean("id 19811218-9876, inte 198112189877"));

        // Host strings match regardless of case, and every occurrence gets the same token. The
        // one-letter host string is left unmasked.
        var hosts = PackDepersonalizer.Create(Pack, "RU", "all", new FirstLineOptions { HostStrings = [new HostString("ACME Bygg"), new HostString("A")] }).ValueOrThrow();
        Assert.Equal("[D1] и [D1], A", hosts.Clean("ACME Bygg и acme bygg, A"));

        // An unknown market or mode comes back as a failure code, not an exception.
        Assert.Equal("market_unknown", PackDepersonalizer.Create(Pack, "NO", "all").FailureOrNull!.Code);
        Assert.Equal("mode_unknown", PackDepersonalizer.Create(Pack, "RU", "none").FailureOrNull!.Code);
    }

    [Fact]
    public void PackWhoseDigestOrFilesDoNotMatchIsRefused()
    {
        var files = Resealed("rules/kz.json", text => text.Replace("12", "11"));
        Assert.True(PackLoader.Load(files).IsSuccess);
        // A resealed pack loads on its own. Only pinning the embedded pack's digest refuses it.
        Assert.Equal("expected_digest_mismatch", PackLoader.Load(files, Pack.Digest).FailureOrNull!.Code);

        // This file is changed after sealing, so its hash no longer matches the manifest.
        files["rules/ru.json"] = Encoding.UTF8.GetBytes("{}");
        Assert.Equal("file_hash_mismatch", PackLoader.Load(files).FailureOrNull!.Code);
    }

    [Fact]
    public void RuleOutsideTheRegexSubsetIsRefused()
    {
        // Inside the JSON the four backslashes become one, so the SNILS rule now begins with \w.
        // The pack still loads; the rule is refused only when a depersonalizer is built from it.
        var pack = PackLoader.Load(Resealed("rules/ru.json", text => text.Replace("{digit}{3}-{digit}{3}", "\\\\w{3}-{digit}{3}"))).ValueOrThrow();

        var failure = PackDepersonalizer.Create(pack, "RU", "all").FailureOrNull!;
        Assert.Equal("word-class", failure.Code);
        Assert.StartsWith("ru.snils: ", failure.Detail);
    }

    [Fact]
    public void WhitelistRefusesAFieldOutsideItAndFingerprintsAnAllowedOne()
    {
        var whitelist = FieldWhitelist.Load(Pack).ValueOrThrow();
        var key = Fingerprint.NewKey();

        var refused = whitelist.Read("door.comments", FieldValue.Of("Иванов И.И."), "RU", key);
        Assert.Equal("unknown", refused.Failure!.Code);
        Assert.Equal(new[] { "door.comments: не из перечня" }, whitelist.Check("door.comments", refused, "RU"));

        // Whitespace is trimmed and collapsed before fingerprinting: "  ДГ 21-9   Иванов " is
        // fingerprinted as "ДГ 21-9 Иванов", 32 long. Only the fingerprint part is kept, and a
        // different key gives a different fingerprint.
        var typeName = whitelist.Read("door.type_name", FieldValue.Of("  ДГ 21-9   Иванов "), "RU", key);
        Assert.Equal(new[] { "fingerprint" }, typeName.Names);
        Assert.Equal(Fingerprint.Of(key, "ДГ 21-9 Иванов", 32), typeName.Fingerprint);
        Assert.NotEqual(typeName.Fingerprint, whitelist.Read("door.type_name", FieldValue.Of("ДГ 21-9 Иванов"), "RU", Fingerprint.NewKey()).Fingerprint);
        Assert.Empty(whitelist.Check("door.type_name", typeName, "RU"));
    }

    [Fact]
    public void WhitelistCodesValuesFromTheMarketsDictionariesAndRules()
    {
        var whitelist = FieldWhitelist.Load(Pack).ValueOrThrow();
        var key = Fingerprint.NewKey();

        var room = whitelist.Read("room.name", FieldValue.Of("Коридор 101"), "RU", key);
        Assert.Equal(("corridor", "step"), (room.Code, room.Source));
        var level = whitelist.Read("level.name", FieldValue.Of("Этаж 3 (Петров)"), "RU", key);
        // The floor number 3 is kept while the words in brackets are dropped.
        Assert.Equal(("floor", "fallback_codes", 3), (level.Code, level.Source, level.Number));
        Assert.Equal("unknown", whitelist.Read("room.name", FieldValue.Of("Кабинет Петрова"), "RU", key).Code);
        Assert.Equal("EI 60", whitelist.Read("door.fire_rating", FieldValue.Of("ЕI60"), "RU", key).Code);
        Assert.Equal("ambiguous", whitelist.Read("wall.fire_rating", FieldValue.Of("REI 90 / EI 60"), "RU", key).Code);
        Assert.Equal(2400.0, whitelist.Read("door.height_mm", FieldValue.Of(2400L), "RU", key).Value);
        // A negative height is dropped rather than kept.
        Assert.Null(whitelist.Read("door.height_mm", FieldValue.Of(-1.0), "RU", key).Value);
        Assert.Equal("unknown_market", whitelist.Read("room.name", FieldValue.Of("Коридор"), "NO", key).Failure!.Code);
        Assert.Equal(new[] { "corridor", "stair", "toilet", "office", "apartment", "hall", "technical" }, whitelist.DictionaryCodes("SE", "room_names"));
    }

    [Fact]
    public void WhitelistCheckFlagsPartsTheFieldDoesNotAllow()
    {
        var whitelist = FieldWhitelist.Load(Pack).ValueOrThrow();

        Assert.Equal(new[] { "door.type_name: поле «text» вне допустимого перечня" },
            whitelist.Check("door.type_name", new FieldParts { Text = "Иванов" }, "RU"));
        Assert.Equal(new[] { "wall.function: поле «code» — код вне перечня значений поля" },
            whitelist.Check("wall.function", new FieldParts { Code = "garden" }, "RU"));
        Assert.Equal(new[] { "door.fire_rating: поле «code» — код не из правила вывода кода" },
            whitelist.Check("door.fire_rating", new FieldParts { Code = "Иванов" }, "RU"));
    }

    [Fact]
    public void InventoryPrivacyReadsModelValuesThenChecksAndStampsThePackage()
    {
        var privacy = InventoryPrivacy.Create(Pack, BimMarkets.Russia, ["ACME Bygg"]).ValueOrThrow();
        var fields = privacy.ForRun(MemoryFingerprintKeys.NewKey(), projectCodeAllowed: true);
        Assert.Equal("corridor", fields.Code("room.name", "Коридор 101"));
        Assert.Equal(900.0, fields.Number("door.width_mm", 900));
        Assert.Equal("AB-12", fields.ProjectCode("AB-12"));
        // A project code that contains a host string is withheld: it comes back empty and the
        // withheld flag is set.
        Assert.Equal("", fields.ProjectCode("ACME Bygg 2"));
        Assert.True(fields.ProjectCodeWithheld);

        var package = new InventoryPackage { ProjectInfo = new ProjectInfoSection(), Elements = new ElementsSection() };
        package.ProjectInfo.Warnings.Add(new ModelWarning { Severity = "warning", Text = "Иванов: стены пересекаются" });
        package.Elements.Rooms.Add(new Room { UniqueId = "0a1b2c3d-0000-1111-2222-333344445555-000a1b2c", Name = "corridor", NameSource = CodeSource.Whole, AreaM2 = 12.5 });
        package.Elements.Rooms.Add(new Room { Name = "unknown" });
        package.Elements.Levels.Add(new Level { Name = "floor", NameSource = CodeSource.Phrase, NameNumber = 3 });
        package.Elements.Doors.Add(new Door { TypeName = new string('a', 32), FromRoomUniqueId = "0a1b2c3d-0000-1111-2222-333344445555-000a1b2c", WidthMm = 900 });
        // Stamp copies the pack's version and digest onto the package and counts the "unknown"
        // codes per field. Here one room name is "unknown".
        privacy.Stamp(package);

        Assert.Equal((Pack.Version, Pack.Digest), (package.DataVersion, package.DataDigest));
        Assert.Equal(("room.name", 1), (package.UnknownCounts.Single().Field, package.UnknownCounts.Single().Count));
        Assert.Equal(new[] { "project_info.warnings[0].text: model_warning.text: not in the whitelist" }, privacy.CheckPackage(package, projectCodeAllowed: true));
        package.Elements.Levels[0].NameSource = (CodeSource)9;
        Assert.Contains("elements.levels[0].name_source: level.name_source: unknown code source", privacy.CheckPackage(package, projectCodeAllowed: true));
    }

#pragma warning disable CS0618
    [Fact]
    public void OlderDepersonalizerMasksWithItsNamedRules()
    {
        var depersonalizer = new Depersonalizer(["email", "phone"]);

        Assert.Equal("почта [CONTACT], тел. [CONTACT]", depersonalizer.Clean("почта a.b@example.se, тел. +46 70 123 45 67"));
        // An unknown rule name throws at construction.
        Assert.Throws<ArgumentException>(() => new Depersonalizer(["none"]));
    }
#pragma warning restore CS0618

    [Fact]
    public void LexiconMasksNamePhoneAndEmailAndLeavesTheRest()
    {
        var lexicon = Lexicon.Build(EnginePack.From(Pack), "ru");
        // false leaves the second layer off, so no model is needed.
        var mode = new DepersonalizationMode(lexicon.Modes["all"], false, "RU");
        var result = DepersonalizationEngine.Run(lexicon, Text, mode);
        Assert.Equal("Исполнитель: [NAME], тел. [PHONE], почта [EMAIL]; стена 200 мм.", result.Text);
        Assert.Equal(new[] { "Иванов И.И.", "+7 912 345-67-89", "ivanov.ii@example.ru" }, result.Findings.Select(f => f.Original));

        const string numbers = "СНИЛС 112-233-445 95, не 112-233-445 96";
        // With market RU, only the first number is masked; the one that differs in its last two
        // digits stays. With no market, neither is masked.
        Assert.Equal("СНИЛС [ID], не 112-233-445 96", DepersonalizationEngine.Run(lexicon, numbers, mode).Text);
        Assert.Equal(numbers, DepersonalizationEngine.Run(lexicon, numbers, new DepersonalizationMode(lexicon.Modes["all"], false, null)).Text);
        // Searching with a digit set that has no digit check throws instead of matching without a
        // check.
        Assert.Equal("no digit check for the digit set kz_iin", Assert.Throws<PackException>(() => Obligations.Spans.SpanSearch.EnumerateMatchSpans(lexicon, numbers, ["kz_iin"]).ToList()).Message);
    }

    /// <summary>The test's own NER model: the spans it is told to find, a proper noun a token unless marked otherwise.</summary>
    private static Func<string, IReadOnlyList<NerSpan>> Model(params (string Text, string Label, string Tag)[] spans) => text =>
        spans.Select(s => (Start: text.IndexOf(s.Text, StringComparison.Ordinal), s)).Select(p => new NerSpan(p.Start, p.Start + p.s.Text.Length, p.s.Label,
            [.. s_words.Matches(p.s.Text).Cast<System.Text.RegularExpressions.Match>().Select(m => new ModelToken(p.Start + m.Index, p.Start + m.Index + m.Length, p.s.Tag))])).ToList();

    private static readonly System.Text.RegularExpressions.Regex s_words = new(@"\w+");

    [Fact]
    public void SecondLayerMasksTheNamesTheModelFindsBeyondTheRules()
    {
        const string text = "Исполнитель: Иванов И.И., тел. +7 912 345-67-89; проверил Пётр Сидоров, Москва.";
        var lexicon = Lexicon.Build(EnginePack.From(Pack), "ru");
        var mode = new DepersonalizationMode(lexicon.Modes["all"], true, "RU");
        // The word tagged NOUN is labelled PER and still stays unmasked. The LOC span stays
        // unmasked too; only the PER proper nouns are masked.
        var model = Model(("Иванов И.И.", "PER", "PROPN"), ("Пётр Сидоров", "PER", "PROPN"), ("Москва", "LOC", "PROPN"), ("Исполнитель", "PER", "NOUN"));

        var result = DepersonalizationEngine.Run(lexicon, text, mode, model);

        Assert.Equal("Исполнитель: [NAME], тел. [PHONE]; проверил [NAME], Москва.", result.Text);
        Assert.Equal(new[] { "Иванов И.И.", "+7 912 345-67-89", "Пётр Сидоров" }, result.Findings.Select(f => f.Original));
        Assert.Equal(0, result.ResidueAfterModel);
        // Asking for the second layer without a model throws.
        Assert.Throws<NoSecondLayerException>(() => DepersonalizationEngine.Run(lexicon, text, mode));
    }

    [Fact]
    public void ResidueTheRulesLeaveIsCountedAndRefusedAfterTheSecondLayer()
    {
        // A set holding only the name and phone patterns replaces ru_contact in the server list,
        // so the email is left for the model.
        var files = Resealed("pii/shared/sets.json", text => text.Replace("\"server\": [\n      \"ru_contact\"", "\"server\": [\"ru_rules\"")
            .Replace("\"sets\": {", "\"sets\": {\"ru_rules\": {\"patterns\": [\"ru.name\", \"ru.phone\"]},"));
        var lexicon = Lexicon.Build(EnginePack.From(PackLoader.Load(files).ValueOrThrow()), "ru");

        var result = DepersonalizationEngine.Run(lexicon, Text, new DepersonalizationMode(lexicon.Modes["all"], false, "RU"));
        Assert.Equal("Исполнитель: [NAME], тел. [PHONE], почта ivanov.ii@example.ru; стена 200 мм.", result.Text);
        Assert.Equal(1, result.ResidueAfterModel);

        // The model finds nothing, so with the second layer on, the leftover email is refused,
        // with its count and its check.
        var refused = Assert.Throws<ResidueNotClosedException>(() => DepersonalizationEngine.Run(lexicon, Text, new DepersonalizationMode(lexicon.Modes["all"], true, "RU"), Model()));
        Assert.Equal(1, refused.Count);
        Assert.Equal(new[] { "ru.email" }, refused.Checks);
    }
}
