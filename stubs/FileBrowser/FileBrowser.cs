// Stand-in for the asset-store file dialog (Crosstales.FB), not served here: it asks for the path on the console.
using System;
using System.IO;
using System.Linq;
using Crosstales.FB.Demo.Util;

namespace Crosstales.FB
{
    public static class FileBrowser
    {
        public static string OpenSingleFile(string title, string directory, params ExtensionFilter[] extensions)
        {
            string path = Ask(title, directory, extensions);
            if (path.Length == 0 || !HasExtension(title, path, extensions))
                return "";
            if (!File.Exists(path))
                return Refuse(title, "no such file: " + path);
            return path;
        }

        /// <summary>
        /// Returns at most one path, while the library's OpenFiles lets the user pick several
        /// files.
        /// </summary>
        public static string[] OpenFiles(string title, string directory, params ExtensionFilter[] extensions)
        {
            string path = OpenSingleFile(title, directory, extensions);
            return path.Length == 0 ? new string[0] : new[] { path };
        }

        public static string SaveFile(string title, string directory, string defaultName, params ExtensionFilter[] extensions)
        {
            // defaultName only appears in the prompt, so the typed path must name the file itself;
            // the library's save dialog prefills that name instead.
            string path = Ask(title + " (" + defaultName + ")", directory, extensions);
            if (path.Length == 0 || !HasExtension(title, path, extensions))
                return "";
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!Directory.Exists(folder))
                return Refuse(title, "no such folder: " + folder);
            return path;
        }

        public static string OpenSingleFolder(string title, string directory)
        {
            string path = Ask(title, directory, new ExtensionFilter[0]);
            if (path.Length == 0)
                return "";
            if (!Directory.Exists(path))
                return Refuse(title, "no such folder: " + path);
            return path;
        }

        static string Ask(string title, string directory, ExtensionFilter[] extensions)
        {
            string filter = string.Join(", ", extensions.Select(e => e.Name + " (" + string.Join(", ", e.Extensions) + ")"));
            Console.WriteLine("[" + title + "] folder: " + directory + (filter.Length > 0 ? "; files: " + filter : "") + "; type a path, empty to cancel");
            string line = UnityEngine.Player.ReadDialogLine();
            if (string.IsNullOrWhiteSpace(line))
                return "";
            return Path.Combine(directory ?? "", line.Trim());
        }

        static bool HasExtension(string title, string path, ExtensionFilter[] extensions)
        {
            string extension = Path.GetExtension(path).TrimStart('.');
            string[] allowed = extensions.SelectMany(e => e.Extensions).ToArray();
            if (allowed.Length == 0 || allowed.Any(a => string.Equals(a, extension, StringComparison.OrdinalIgnoreCase)))
                return true;
            Refuse(title, "extension must be " + string.Join(", ", allowed) + ": " + path);
            return false;
        }

        static string Refuse(string title, string reason)
        {
            Console.WriteLine("[" + title + "] refused, " + reason);
            return "";
        }
    }
}

namespace Crosstales.FB.Demo.Util
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string name, params string[] extensions)
        {
            Name = name;
            Extensions = extensions;
        }
    }
}
