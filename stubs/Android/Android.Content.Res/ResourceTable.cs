// Part of the plain stand-in for Android, which can't be had here: the resource table that Android's build puts into
// the app. The app's ids are those of its designer class (_Microsoft.Android.Resource.Designer.Resource, which the
// build writes from Resources/); its files are read from the Resources folder the build copies beside the program
// (layouts, menus and drawables from their folders, strings and colours from values/). The framework's own ids are
// those of Android.Resource, and its layouts are built into this assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Content.Res
{
    internal static class ResourceTable
    {
        /// <summary>
        /// The namespace of android: attributes.
        /// </summary>
        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        private const string DesignerName = "_Microsoft.Android.Resource.Designer.Resource";
        private const string FrameworkPrefix = "android/";

        private static readonly object Lock = new object();
        private static readonly Dictionary<Type, Table> Tables = new Dictionary<Type, Table>();
        private static Dictionary<string, string> _strings;
        private static Dictionary<string, string> _colors;

        private static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Reads the XML file of a layout, menu or drawable id.
        /// </summary>
        internal static XElement LoadXml(int id)
        {
            var (table, type, name) = Find(id);
            if (table.Framework)
            {
                var assembly = typeof(ResourceTable).Assembly;
                var folder = FrameworkPrefix + type.ToLowerInvariant() + "/";
                var file = assembly.GetManifestResourceNames()
                    .FirstOrDefault(n => n.StartsWith(folder, StringComparison.Ordinal)
                                         && Normalize(Path.GetFileNameWithoutExtension(n)) == Normalize(name));
                using (var stream = file == null ? null : assembly.GetManifestResourceStream(file))
                {
                    return stream == null ? throw NotFound(id) : XDocument.Load(stream).Root;
                }
            }

            var path = FindFile(type, name, ".xml") ?? throw NotFound(id);
            return XDocument.Load(path).Root;
        }

        internal static string GetString(int id)
        {
            var (_, type, name) = Find(id);
            return type == "String" && Values().Strings.TryGetValue(name, out var text) ? text : throw NotFound(id);
        }

        internal static Color GetColor(int id)
        {
            var (_, type, name) = Find(id);
            return type == "Color" ? ColorOf("@color/" + name) : throw NotFound(id);
        }

        internal static Drawable GetDrawable(int id)
        {
            var (_, type, name) = Find(id);
            return type == "Drawable" || type == "Mipmap" ? LoadDrawable(type, name) : throw NotFound(id);
        }

        /// <summary>
        /// The text an attribute gives: a literal, or a string resource (@string/name).
        /// </summary>
        internal static string Text(string value)
        {
            return value.StartsWith("@string/", StringComparison.Ordinal)
                ? Values().Strings[value.Substring("@string/".Length)]
                : value;
        }

        /// <summary>
        /// The id an attribute names: @+id/name or @id/name (the app's), @android:id/name (the framework's).
        /// </summary>
        internal static int IdOf(string reference)
        {
            var match = Regex.Match(reference, @"^@(\+?)(android:)?id/(\w+)$");
            if (!match.Success)
            {
                throw new Resources.NotFoundException("Not an id reference: " + reference);
            }

            var table = match.Groups[2].Success ? FrameworkTable() : AppTable();
            return table.ByName.TryGetValue(table.Key("Id", match.Groups[3].Value), out var id)
                ? id
                : throw new Resources.NotFoundException("No id " + reference);
        }

        /// <summary>
        /// The drawable an attribute names (@drawable/name, @mipmap/name).
        /// </summary>
        internal static Drawable DrawableOf(string reference)
        {
            var match = Regex.Match(reference, @"^@(drawable|mipmap)/(\w+)$");
            return match.Success
                ? LoadDrawable(match.Groups[1].Value == "drawable" ? "Drawable" : "Mipmap", match.Groups[2].Value)
                : throw new Resources.NotFoundException("Not a drawable reference: " + reference);
        }

        private static Drawable LoadDrawable(string type, string name)
        {
            var path = FindFile(type, name, ".xml");
            var root = path == null ? null : XDocument.Load(path).Root;
            if (root?.Name.LocalName != "layer-list")
            {
                return new Drawable { ResourceName = name };
            }

            // A layer list: one drawable per item, found by the item's id.
            var layers = new LayerDrawable { ResourceName = name };
            foreach (var item in root.Elements("item"))
            {
                var layerId = (string)item.Attribute(AndroidNs + "id");
                var drawable = (string)item.Attribute(AndroidNs + "drawable");
                layers.AddLayer(layerId == null ? -1 : IdOf(layerId),
                                drawable == null ? new Drawable() : DrawableOf(drawable));
            }

            return layers;
        }

        private static Color ColorOf(string value)
        {
            while (value.StartsWith("@color/", StringComparison.Ordinal))
            {
                value = Values().Colors[value.Substring(7)];
            }

            return Color.ParseColor(value);
        }

        /// <summary>
        /// Finds a resource's file: in its folder (layout/, menu/, drawable/ ...) or in a folder of that type with
        /// qualifiers (layout-land/ ...).
        /// </summary>
        private static string FindFile(string type, string name, string extension)
        {
            var folder = type.ToLowerInvariant();
            if (!Directory.Exists(Folder))
            {
                return null;
            }

            return Directory.GetDirectories(Folder)
                .Where(d => Path.GetFileName(d) == folder
                            || Path.GetFileName(d).StartsWith(folder + "-", StringComparison.Ordinal))
                .OrderBy(d => d.Length)
                .Select(d => Path.Combine(d, name + extension))
                .FirstOrDefault(File.Exists);
        }

        private static (Table Table, string Type, string Name) Find(int id)
        {
            foreach (var table in new[] { FrameworkTable(), AppTable() })
            {
                if (table.ById.TryGetValue(id, out var entry))
                {
                    return (table, entry.Type, entry.Name);
                }
            }

            throw NotFound(id);
        }

        private static Table FrameworkTable() => TableOf(typeof(Android.Resource), true);

        /// <summary>
        /// The app's table: of the loaded assemblies with a designer, the one no other of them references (an
        /// app references its libraries, which have designers of their own).
        /// </summary>
        private static Table AppTable()
        {
            var designers = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(DesignerName, false))
                .Where(t => t != null)
                .ToList();
            var app = designers.FirstOrDefault(d => !designers.Any(other => other != d
                && other.Assembly.GetReferencedAssemblies().Any(r => r.Name == d.Assembly.GetName().Name)));
            return app == null
                ? throw new Resources.NotFoundException("No app resources: no loaded assembly has " + DesignerName)
                : TableOf(app, false);
        }

        private static Table TableOf(Type designer, bool framework)
        {
            lock (Lock)
            {
                if (!Tables.TryGetValue(designer, out var table))
                {
                    Tables[designer] = table = new Table(designer, framework);
                }

                return table;
            }
        }

        private static (Dictionary<string, string> Strings, Dictionary<string, string> Colors) Values()
        {
            lock (Lock)
            {
                if (_strings == null)
                {
                    var values = Path.Combine(Folder, "values");
                    var elements = Directory.Exists(values)
                        ? Directory.GetFiles(values, "*.xml").SelectMany(f => XDocument.Load(f).Root.Elements())
                            .ToList()
                        : new List<XElement>();
                    _colors = elements.Where(e => e.Name.LocalName == "color")
                        .ToDictionary(e => (string)e.Attribute("name"), e => e.Value.Trim());
                    _strings = elements.Where(e => e.Name.LocalName == "string")
                        .ToDictionary(e => (string)e.Attribute("name"), e => Unescape(e.Value));
                }

                return (_strings, _colors);
            }
        }

        /// <summary>
        /// A string resource's text as Android gives it: without enclosing double quotes, and with \n, \t and
        /// escaped characters (\' \" \\ \@ ...) resolved.
        /// </summary>
        private static string Unescape(string text)
        {
            if (text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"')
            {
                text = text.Substring(1, text.Length - 2);
            }

            return Regex.Replace(text, @"\\(.)", m =>
                m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value);
        }

        /// <summary>
        /// A framework resource's name as its file and XML spell it (simple_spinner_item, text1) and as
        /// Android.Resource spells it (SimpleSpinnerItem, Text1) come to the same key.
        /// </summary>
        private static string Normalize(string name) => name.Replace("_", string.Empty).ToLowerInvariant();

        private static Resources.NotFoundException NotFound(int id)
        {
            return new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        /// <summary>
        /// The ids of a designer class: one nested class per resource type, one constant per resource.
        /// </summary>
        private sealed class Table
        {
            public Table(Type designer, bool framework)
            {
                Framework = framework;
                foreach (var type in designer.GetNestedTypes())
                {
                    var constants = type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral);
                    foreach (var field in constants)
                    {
                        var id = (int)field.GetRawConstantValue();
                        ById[id] = (type.Name, field.Name);
                        ByName[Key(type.Name, field.Name)] = id;
                    }
                }
            }

            public bool Framework { get; }

            public Dictionary<int, (string Type, string Name)> ById { get; } = new Dictionary<int, (string, string)>();

            public Dictionary<string, int> ByName { get; } = new Dictionary<string, int>();

            /// <summary>
            /// The app's names are matched as spelt (FabSave and fab_save are two ids); the framework's loosely.
            /// </summary>
            public string Key(string type, string name) => type + "/" + (Framework ? Normalize(name) : name);
        }
    }
}
