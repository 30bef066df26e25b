// Stand-in for the Unity player (not rebuilt here): loads the first scene and reads typed commands that stand for the user's screen, mouse and keyboard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Player
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        public static TextReader Input = TextReader.Null;

        public static string ReadDialogLine() => Input.ReadLine();

        public static void Run(TextReader input)
        {
            Input = input;
            Start();
            string line;
            while ((line = Input.ReadLine()) != null) Execute(line);
        }

        public static void Start()
        {
            Runtime.LoadNow(Runtime.sceneOrder[0]);
            RunUntilIdle();
        }

        public static void RunUntilIdle()
        {
            var clock = Stopwatch.StartNew();
            do
            {
                Runtime.Frame();
                System.Threading.Thread.Sleep(0);
            } while (Runtime.Busy && clock.Elapsed.TotalSeconds < 10);
        }

        public static string Execute(string line)
        {
            string output = null;
            var words = Split(line.Trim());
            try
            {
                if (words.Count > 0 && !words[0].StartsWith("#")) output = Command(words, line.Trim());
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                output = "Exception: " + e;
            }
            if (output != null) Console.WriteLine(output);
            if (words.Count > 0 && !words[0].StartsWith("#")) RunUntilIdle();
            return output;
        }

        static string Command(List<string> words, string line)
        {
            switch (words[0])
            {
                case "call":
                    return Call(words[1], words.Skip(2).ToList());
                case "set":
                    string value = line.Substring(line.IndexOf(words[1], 4, StringComparison.Ordinal) + words[1].Length);
                    return Set(words[1], value.StartsWith(" ") ? value.Substring(1) : value);
                case "show":
                    return Format(Resolve(words[1], out _));
                case "key":
                    UnityEngine.Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    return null;
                case "mouse":
                    UnityEngine.Input.Mouse(Number(words[1]), Number(words[2]), words.Count > 3 ? words[3] : null);
                    return null;
                case "scroll":
                    UnityEngine.Input.Scroll(Number(words[1]));
                    return null;
                case "frames":
                    for (int i = int.Parse(words[1]); i > 0; i--) Runtime.Frame();
                    return null;
                default:
                    return "Unknown command: " + words[0];
            }
        }

        static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in line)
            {
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (ch == ' ' && !quoted)
                {
                    if (any) words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else { word.Append(ch); any = true; }
            }
            if (any) words.Add(word.ToString());
            return words;
        }

        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        public static Component Find(string target)
        {
            string[] parts = target.Split('#');
            int index = parts.Length > 1 ? int.Parse(parts[1]) : 0;
            var found = Object.FindObjectsOfType<Component>().Where(c => IsA(c.GetType(), parts[0])).ElementAtOrDefault(index);
            if (found == null) throw new ArgumentException("No active " + target + " in the scene");
            return found;
        }

        static bool IsA(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.Name == name) return true;
            return false;
        }

        static object Resolve(string path, out Component target)
        {
            string[] parts = path.Split('.');
            target = Find(parts[0]);
            object value = target;
            foreach (string part in parts.Skip(1)) value = Member(value, part);
            return value;
        }

        static object Member(object value, string name)
        {
            if (value == null) throw new NullReferenceException("null before ." + name);
            if (value is IList list && int.TryParse(name, out int i)) return list[i];
            for (var t = value.GetType(); t != null; t = t.BaseType)
            {
                var field = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (field != null) return field.GetValue(value);
                var property = t.GetProperty(name, Members | BindingFlags.DeclaredOnly);
                if (property != null) return property.GetValue(value);
            }
            throw new MissingMemberException(value.GetType().Name, name);
        }

        static string Call(string path, List<string> args)
        {
            int dot = path.LastIndexOf('.');
            var owner = Resolve(path.Substring(0, dot), out var target);
            string name = path.Substring(dot + 1);
            foreach (var method in owner.GetType().GetMethods(Members).Where(m => m.Name == name))
            {
                var parameters = method.GetParameters();
                if (args.Count > parameters.Length || parameters.Skip(args.Count).Any(p => !p.IsOptional)) continue;
                var values = new object[parameters.Length];
                bool fits = true;
                for (int i = 0; i < parameters.Length && fits; i++)
                    fits = i < args.Count ? Convert(args[i], parameters[i].ParameterType, target, out values[i]) : (values[i] = parameters[i].DefaultValue) != null || true;
                if (!fits) continue;
                var result = method.Invoke(owner, values);
                if (result is IEnumerator routine) { ((MonoBehaviour)target).StartCoroutine(routine); return null; }
                return method.ReturnType == typeof(void) ? null : Format(result);
            }
            throw new MissingMethodException(owner.GetType().Name, name + " with " + args.Count + " argument(s)");
        }

        static bool Convert(string text, Type type, Component target, out object value)
        {
            value = null;
            if (text == "null" && !type.IsValueType && type != typeof(string)) return true;
            try
            {
                value = text.Split('.').Aggregate((object)target, Member);
                if (value == null || type.IsInstanceOfType(value)) return true;
            }
            catch (Exception) { }
            try
            {
                if (type == typeof(string)) value = text;
                else if (type == typeof(bool)) value = bool.Parse(text);
                else if (type.IsEnum) value = Enum.Parse(type, text, true);
                else value = System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static string Set(string path, string value)
        {
            int dot = path.LastIndexOf('.');
            var owner = Resolve(path.Substring(0, dot), out _);
            object current = Member(owner, path.Substring(dot + 1));
            if (current is Object widget && widget.SetFromUser(value)) return null;
            for (var t = owner.GetType(); t != null; t = t.BaseType)
            {
                var field = t.GetField(path.Substring(dot + 1), Members | BindingFlags.DeclaredOnly);
                if (field == null) continue;
                Convert(value, field.FieldType, null, out object converted);
                field.SetValue(owner, converted);
                return null;
            }
            return "Cannot set " + path;
        }

        public static string Format(object value)
        {
            switch (value)
            {
                case null: return "null";
                case Object obj: return obj ? obj.Show() : "null (destroyed)";
                case string text: return text;
                case IFormattable number: return number.ToString(null, CultureInfo.InvariantCulture);
                case IList list: return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
                default:
                    return value.GetType().IsDefined(typeof(SerializableAttribute), false) ? JsonUtility.ToJson(value) : value.ToString();
            }
        }
    }
}
