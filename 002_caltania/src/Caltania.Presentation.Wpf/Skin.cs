using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml.Linq;
using Caltania.Bim.Presentation;

namespace Caltania.Presentation.Wpf;

/// <summary>A screen skin: a XAML resource dictionary embedded in the add-in, whose keyed templates show the pane's view models.</summary>
public sealed class Skin
{
    private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

    private readonly string _text;

    private Skin(string text) => _text = text;

    /// <summary>Reads the skin resource of the named assembly; an absent resource is an empty skin.</summary>
    public static Skin Load(string assemblyName, string resourcePath)
    {
        var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName)
            ?? Assembly.Load(assemblyName);
        using var stream = assembly.GetManifestResourceStream(resourcePath);
        return new Skin(stream is null ? string.Empty : new StreamReader(stream).ReadToEnd());
    }

    /// <summary>The required keys that the skin does not hold.</summary>
    public IReadOnlyList<string> MissingKeys(string[] required)
    {
        var keys = _text.Length == 0
            ? new HashSet<string>()
            : new HashSet<string>(XDocument.Parse(_text).Descendants().Select(e => (string?)e.Attribute(Xaml + "Key")).OfType<string>());
        return required.Where(k => !keys.Contains(k)).ToList();
    }

    /// <summary>The view of the template under <paramref name="key"/>, bound to the pane's view model.</summary>
    public FrameworkElement CreateHost(ReviewPaneViewModel viewModel, string key)
    {
        var resources = (ResourceDictionary)XamlReader.Parse(_text);
        return new ContentControl { Resources = resources, Content = viewModel, ContentTemplate = (DataTemplate)resources[key] };
    }
}
