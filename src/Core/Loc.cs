/*
 * Holds English and German text tables for the log window's labels and tracks the current
 * language. The starting language is the UI culture's two-letter code when a table exists for it,
 * otherwise English. Setting Lang raises Changed so open windows can relabel, and T reads from the
 * current table. A language set without a table makes T return the key itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace RemoteEnet.Core;

public static class Loc
{
    /// <summary>
    /// Both tables hold the same nine keys, so a label exists in one language exactly when it
    /// exists in the other.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, string>> Tables = new()
    {
        ["en"] = new()
        {
            ["log.title"] = "Log",
            ["log.events"] = "Events",
            ["log.verbose.on"] = "Verbose: on",
            ["log.verbose.off"] = "Verbose: off",
            ["log.follow.on"] = "Follow: on",
            ["log.follow.off"] = "Follow: off",
            ["log.clear"] = "Clear",
            ["log.download"] = "Download",
            ["log.save"] = "Save log"
        },
        ["de"] = new()
        {
            ["log.title"] = "Protokoll",
            ["log.events"] = "Ereignisse",
            ["log.verbose.on"] = "Ausführlich: an",
            ["log.verbose.off"] = "Ausführlich: aus",
            ["log.follow.on"] = "Mitlaufen: an",
            ["log.follow.off"] = "Mitlaufen: aus",
            ["log.clear"] = "Leeren",
            ["log.download"] = "Herunterladen",
            ["log.save"] = "Protokoll speichern"
        }
    };

    /// <summary>
    /// A German UI culture gives "de"; a French one has no table and gives "en".
    /// </summary>
    private static string _lang = Tables.ContainsKey(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
        ? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName : "en";

    public static event Action? Changed;

    public static string Lang
    {
        get => _lang;
        // Changed fires on every set, even when the value is unchanged.
        set { _lang = value; Changed?.Invoke(); }
    }

    // The current language's text for a key, or the key itself where the language has none.
    public static string T(string key)
        => Tables.TryGetValue(_lang, out var table) && table.TryGetValue(key, out var text) ? text : key;
}
