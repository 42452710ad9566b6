// Typed commands turned into input and calls: frames, click, drag, hold, key, call, show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Play keeps no state of its own: each command line goes through Execute, which hands it to
    /// the input helpers, to Call or to Show, and all of these act on StandInEngine and the loaded
    /// scene.
    /// </summary>
    public static class Play
    {
        static void Print(string line) => StandInEngine.Print(line);

        // ---- Input: one frame at a time, the press handlers (Buttons) fired as the button goes down.

        static void Frame(Vector2 point, bool down, bool press = false)
        {
            // The position is set before Buttons.Press and the frame, so the press handlers and
            // the scripts in that frame see the same point; the press handlers fire only when
            // press is true, which the callers pass just on the frame where the button goes down.
            StandInEngine.MousePosition = new Vector3(point.x, point.y, 0);
            if (press) Buttons.Press(point);
            StandInEngine.SetMouseButton(0, down);
            StandInEngine.RunFrames(1);
        }

        /// <summary>Button down at the point for one frame, then up for one frame.</summary>
        public static void Click(float x, float y)
        {
            var point = new Vector2(x, y);
            // Only the first frame passes press, so a click fires the press handlers once.
            Frame(point, true, true);
            Frame(point, false);
        }

        /// <summary>Down at the start for a frame, moved in 10 frames to the end, a frame there, up.</summary>
        public static void Drag(float x1, float y1, float x2, float y2, int steps = 10)
        {
            Vector2 from = new Vector2(x1, y1), to = new Vector2(x2, y2);
            Frame(from, true, true);
            // i runs from 1 to steps, so the fraction goes from 1/steps up to 1 and the last step
            // already lands on the end; from (0,0) to (10,0) with 10 steps visits x = 1, 2, ...,
            // 10. A drag therefore takes steps + 3 frames, and with steps of 0 or less the pointer
            // jumps straight to the end.
            for (int i = 1; i <= steps; i++) Frame(Vector2.Lerp(from, to, i / (float)steps), true);
            Frame(to, true);
            Frame(to, false);
        }

        /// <summary>The button down at the point for n frames, then up for one.</summary>
        public static void Hold(float x, float y, int frames)
        {
            var point = new Vector2(x, y);
            // Math.Max(1, frames) makes a hold of 0 or a negative count still keep the button down
            // for one frame, and only i == 0 fires the press handlers.
            for (int i = 0; i < Math.Max(1, frames); i++) Frame(point, true, i == 0);
            Frame(point, false);
        }

        /// <summary>The key down for one frame, then up for one.</summary>
        public static void Key(string name)
        {
            // The key name is parsed without regard to case; an unknown name throws
            // ArgumentException, which Execute prints with its stack trace because it is not a
            // CommandException.
            StandInEngine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), name, true));
            StandInEngine.RunFrames(2);
        }

        // ---- Commands

        public const string Usage = "commands: frames N | click X Y | drag X1 Y1 X2 Y2 | hold X Y N | key NAME | " +
            "call PATH METHOD [ARGS] | call TYPE.METHOD [ARGS] | show [PATH]   (a path segment [n] is child n; quote names with spaces)";

        /// <summary>Runs one command line and prints its result; a failure is printed, not thrown.</summary>
        public static void Execute(string line)
        {
            // A blank line, or one holding only spaces, gives no tokens and does nothing.
            var tokens = Tokenize(line);
            if (tokens.Count == 0) return;
            try
            {
                // a holds the arguments after the command word. A missing argument throws
                // IndexOutOfRangeException, and a bad number throws FormatException; the catch
                // below prints either one.
                string[] a = tokens.Skip(1).ToArray();
                // Only the command word is lowercased, so arguments such as object paths keep
                // their case.
                switch (tokens[0].ToLowerInvariant())
                {
                    case "frames":
                        // Without an argument, frames runs a single frame.
                        StandInEngine.RunFrames(a.Length > 0 ? int.Parse(a[0]) : 1);
                        Print($"= {Now()}");
                        break;
                    case "click":
                        Click(F(a[0]), F(a[1]));
                        Print($"= clicked {a[0]} {a[1]}, {Now()}");
                        break;
                    case "drag":
                        Drag(F(a[0]), F(a[1]), F(a[2]), F(a[3]));
                        Print($"= dragged {a[0]} {a[1]} -> {a[2]} {a[3]}, {Now()}");
                        break;
                    case "hold":
                        Hold(F(a[0]), F(a[1]), int.Parse(a[2]));
                        Print($"= held {a[0]} {a[1]} for {a[2]} frames, {Now()}");
                        break;
                    case "key":
                        Key(a[0]);
                        Print($"= key {a[0]}, {Now()}");
                        break;
                    case "call":
                        Print("= " + Call(a));
                        break;
                    case "show":
                        Show(a.Length > 0 ? a[0] : null);
                        break;
                    case "help":
                        Print(Usage);
                        break;
                    default:
                        Print("? unknown command. " + Usage);
                        break;
                }
            }
            catch (Exception e)
            {
                // MethodInfo.Invoke wraps an exception thrown inside the called method in
                // TargetInvocationException. Unwrapping it reports the method's own exception type
                // and message.
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Print($"! {e.GetType().Name}: {e.Message}");
                // A CommandException is a refused or unresolvable command, so its message alone is
                // enough; every other exception also prints its stack trace.
                if (!(e is CommandException)) Print(e.StackTrace);
            }
        }

        class CommandException : Exception
        {
            public CommandException(string message) : base(message) { }
        }

        /// <summary>
        /// Now() gives the scene and the time since the level loaded with two decimals in the
        /// invariant culture, e.g. "scene Menu, time 3.50 s".
        /// </summary>
        static string Now() => $"scene {Scene.current}, time {Time.timeSinceLevelLoad.ToString("0.00", CultureInfo.InvariantCulture)} s";

        /// <summary>
        /// F() parses with the invariant culture, so coordinates are written with a dot as the
        /// decimal mark on any machine locale.
        /// </summary>
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>Splits on blanks; "double quotes" keep blanks in a token.</summary>
        public static List<string> Tokenize(string line)
        {
            // A quote character toggles quoting wherever it stands and is itself dropped. `call
            // "Main Menu" Start` gives call, Main Menu and Start, and a"b c"d gives the one token
            // ab cd. An unclosed quote keeps the rest of the line in one token.
            var tokens = new List<string>();
            var current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                // Setting any on a quote lets "" produce an empty token instead of nothing.
                if (c == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any) tokens.Add(current.ToString());
                    current.Clear();
                    any = false;
                }
                else { current.Append(c); any = true; }
            }
            // The last token has no blank after it, so it is added here.
            if (any) tokens.Add(current.ToString());
            return tokens;
        }

        // ---- call

        /// <summary>
        /// call PATH METHOD ARGS: the public method of that name and argument count on a component of
        /// the object at PATH (else on the GameObject); call TYPE.METHOD ARGS: a public static method.
        /// Returns the printed result.
        /// </summary>
        public static string Call(string[] a)
        {
            if (a.Length == 0) throw new CommandException("call needs a path and a method");
            // The static form is tried first. It needs no '/', at least one '.', and text before
            // the last dot that FindType resolves; "A.B.M" means method M of type A.B. Any other
            // first argument, or a dotted name that names no type, is taken as an object path.
            if (!a[0].Contains('/') && a[0].Contains('.') && FindType(a[0].Substring(0, a[0].LastIndexOf('.'))) is Type type)
            {
                string name = a[0].Substring(a[0].LastIndexOf('.') + 1);
                var statics = type.GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.Name == name);
                return Invoke(statics.Select(m => (m, (object)null)), a.Skip(1).ToArray(), a[0]);
            }
            if (a.Length < 2) throw new CommandException("call needs a path and a method");
            var go = Find(a[0]) ?? throw new CommandException("no object at " + a[0]);
            // The components come first and the GameObject last, so on a tie in score a
            // component's method wins over a GameObject method of the same name.
            var targets = go.GetComponents<Component>().Cast<object>().Append(go);
            var candidates = targets.SelectMany(t => t.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == a[1]).Select(m => (m, t)));
            return Invoke(candidates, a.Skip(2).ToArray(), a[0] + " " + a[1]);
        }

        /// <summary>
        /// Invoke picks the overload among the candidates. It skips those whose parameter count
        /// differs, converts every argument with Convert and sums the per-argument scores, and the
        /// lowest sum wins; on a tie the first candidate wins. With Foo(int) and Foo(string), "5"
        /// scores 0 against 3 and picks the int version, while "abc" fails for int and picks
        /// string.
        /// </summary>
        static string Invoke(IEnumerable<(MethodInfo method, object target)> candidates, string[] args, string what)
        {
            (MethodInfo method, object target, object[] values, int score) best = default;
            // Because the score starts at int.MaxValue, any fitting candidate replaces best;
            // best.method stays null when none fit.
            best.score = int.MaxValue;
            foreach (var (method, target) in candidates)
            {
                var parameters = method.GetParameters();
                if (parameters.Length != args.Length) continue;
                var values = new object[args.Length];
                int score = 0;
                bool ok = true;
                // The loop stops at the first argument that fails to convert.
                for (int i = 0; i < args.Length && ok; i++)
                {
                    ok = Convert(args[i], parameters[i].ParameterType, out values[i], out int s);
                    score += s;
                }
                if (ok && score < best.score) best = (method, target, values, score);
            }
            if (best.method == null)
                throw new CommandException($"no public method {what} taking {args.Length} argument(s) that fit [{string.Join(", ", args)}]");
            // The store alone answers a purchase (and removes the ads), and only the game writes its saves.
            if (best.method.DeclaringType == typeof(RemoveAds) || best.method.DeclaringType == typeof(PlayerPrefs) || best.method == typeof(MainMenu).GetMethod(nameof(MainMenu.EnablePro)))
                throw new CommandException($"{what} is not a button of the scene");
            object result = best.method.Invoke(best.target, best.values);
            // For a static method best.target is null. A void method reports "Type.Method done"
            // with the scene time, and any other method returns its result through Format.
            return best.method.ReturnType == typeof(void) ? $"{best.method.DeclaringType.Name}.{best.method.Name} done, {Now()}" : Format(result);
        }

        static Type FindType(string name)
        {
            // The three assemblies are searched in this order and the first match is returned. A
            // type matches by full name, by full name with nested '+' written as '.', or by its
            // simple name, so a simple name shared by several types resolves to the first one
            // found.
            var assemblies = new[] { typeof(Progress).Assembly, typeof(GameObject).Assembly, typeof(Play).Assembly };
            foreach (var assembly in assemblies)
                foreach (var type in assembly.GetTypes())
                    if (type.FullName == name || type.FullName?.Replace('+', '.') == name || type.Name == name)
                        return type;
            return null;
        }

        /// <summary>A typed argument: numbers, true/false, words (string, char, enum), #RRGGBB[AA], x,y[,z], object paths, null.</summary>
        static bool Convert(string s, Type type, out object value, out int score)
        {
            // The score is the cost of a match: 0 for numbers, bools, colours, vectors and
            // objects, 1 for enums and null, 2 for char and 3 for string, so the more specific
            // parameter type wins in Invoke.
            value = null;
            score = 0;
            var inv = CultureInfo.InvariantCulture;
            // "null" fits only reference types. A string parameter given "null" therefore receives
            // null and not the word.
            if (s == "null" && !type.IsValueType) { score = 1; return true; }
            if (type == typeof(int) && int.TryParse(s, NumberStyles.Integer, inv, out int i)) { value = i; return true; }
            if (type == typeof(byte) && byte.TryParse(s, NumberStyles.Integer, inv, out byte b)) { value = b; return true; }
            if (type == typeof(uint) && uint.TryParse(s, NumberStyles.Integer, inv, out uint u)) { value = u; return true; }
            if (type == typeof(long) && long.TryParse(s, NumberStyles.Integer, inv, out long l)) { value = l; return true; }
            if (type == typeof(float) && float.TryParse(s, NumberStyles.Float, inv, out float f)) { value = f; return true; }
            if (type == typeof(double) && double.TryParse(s, NumberStyles.Float, inv, out double d)) { value = d; return true; }
            if (type == typeof(bool) && bool.TryParse(s, out bool bo)) { value = bo; return true; }
            if (type.IsEnum)
            {
                // An enum accepts a member name in any case, or any integer text; an integer is
                // accepted even when no member has that value.
                if (!Enum.GetNames(type).Any(n => string.Equals(n, s, StringComparison.OrdinalIgnoreCase)) && !int.TryParse(s, out _)) return false;
                value = Enum.Parse(type, s, true);
                score = 1;
                return true;
            }
            // "#RRGGBB" or "#RRGGBBAA", with alpha 255 when it is left out. "#FF8000" gives
            // Color32(255, 128, 0, 255), which as a Color is about (1, 0.502, 0, 1).
            if ((type == typeof(Color) || type == typeof(Color32)) && s.StartsWith("#") && (s.Length == 7 || s.Length == 9))
            {
                byte Hex(int at) => byte.Parse(s.Substring(at, 2), NumberStyles.HexNumber);
                var c = new Color32(Hex(1), Hex(3), Hex(5), s.Length == 9 ? Hex(7) : (byte)255);
                value = type == typeof(Color) ? (object)(Color)c : c;
                return true;
            }
            if (type == typeof(Vector2) || type == typeof(Vector3))
            {
                // "1.5,-2" gives (1.5, -2) with z of 0. A third value is dropped for a Vector2,
                // values past the third are ignored, and fewer than two parts fail.
                var parts = s.Split(',');
                var n = new float[3];
                for (int k = 0; k < parts.Length && k < 3; k++)
                    if (!float.TryParse(parts[k], NumberStyles.Float, inv, out n[k])) return false;
                if (parts.Length < 2) return false;
                value = type == typeof(Vector2) ? (object)new Vector2(n[0], n[1]) : new Vector3(n[0], n[1], n[2]);
                return true;
            }
            // A single character scores 2, so "x" goes to a char overload before a string one.
            if (type == typeof(char) && s.Length == 1) { value = s[0]; score = 2; return true; }
            if (type == typeof(string)) { value = s; score = 3; return true; }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = Find(s);
                if (!go) return false;
                // A component parameter receives the first component of that type on the object
                // found at the path.
                value = type == typeof(GameObject) ? go : (object)go.GetComponent(type);
                // The check uses Unity's overloaded truth test on Object, which is false for a
                // destroyed object, so a missing or destroyed component fails the match.
                return value != null && !(value is Object o && !o);
            }
            return false;
        }

        public static string Format(object value)
        {
            // Order matters here. The destroyed check must come before Component and GameObject,
            // and string must come before IEnumerable, or "ab" would print as [a, b]. Collections
            // format each item recursively. A float 1.23456 prints as 1.235 and 2f as 2.
            switch (value)
            {
                case null: return "null";
                case Object o when !o: return "null (destroyed)";
                case Component c: return $"{c.GetType().Name} on {PathOf(c.transform)}";
                case GameObject g: return PathOf(g.transform);
                case string s: return "\"" + s + "\"";
                case float f: return f.ToString("0.###", CultureInfo.InvariantCulture);
                case IEnumerable e: return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
                default: return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        // ---- Objects by path

        public static string PathOf(Transform t) => t.parent ? PathOf(t.parent) + "/" + t.name : t.name;

        /// <summary>Root objects of the loaded scene and the kept (DontDestroyOnLoad) ones, inactive ones too.</summary>
        public static IEnumerable<GameObject> Roots()
            => UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects()
                .Concat(UnityEngine.SceneManagement.SceneManager.GetSceneByBuildIndex(-1).GetRootGameObjects());

        /// <summary>
        /// The object at a path: GameObject.Find for active objects, else a walk from the roots by name
        /// (inactive objects too); a segment "[n]" is child n.
        /// </summary>
        public static GameObject Find(string path)
        {
            // GameObject.Find is used only when the path has no index segment, and only for active
            // objects. Anything else, including an inactive target, falls through to the walk from
            // the roots.
            if (!path.Contains('[') && GameObject.Find(path) is GameObject found && found) return found;
            // Leading and trailing slashes are trimmed, so "/Canvas/Button/" and "Canvas/Button"
            // are the same path.
            var segments = path.Trim('/').Split('/');
            foreach (var root in Roots())
            {
                // Each root is tested with index 0, so a first segment "[0]" matches every root
                // and another index matches none. Roots are tried in order until the rest of the
                // path resolves from one of them.
                if (!Matches(root.transform, segments[0], 0)) continue;
                var t = root.transform;
                // Child returns the first child that matches, with no retry among same-named
                // siblings, and the walk stops at the first segment that finds nothing.
                for (int i = 1; i < segments.Length && t; i++) t = Child(t, segments[i]);
                if (t) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// "[2]" matches the child at index 2 whatever its name. A child literally named "[2]" also
        /// matches by name.
        /// </summary>
        static bool Matches(Transform t, string segment, int index)
            => t.name == segment || (segment.StartsWith("[") && segment == "[" + index + "]");

        static Transform Child(Transform parent, string segment)
        {
            for (int i = 0; i < parent.childCount; i++)
                if (Matches(parent.GetChild(i), segment, i)) return parent.GetChild(i);
            return null;
        }

        // ---- show

        /// <summary>A parent with more active children than this shows only the first few (the map's tiles).</summary>
        const int manyChildren = 12, shownOfMany = 3;

        /// <summary>Active objects under path (the roots without one), indented, with position and text.</summary>
        public static void Show(string path)
        {
            // Without a path, the listing starts at depth 1 under the scene header and skips roots
            // that are not active themselves.
            if (path == null)
            {
                Print($"scene {Scene.current}:");
                foreach (var root in Roots().Where(r => r.activeSelf)) Show(root.transform, 1);
                return;
            }
            var go = Find(path) ?? throw new CommandException("no object at " + path);
            // With a path, the object is listed at depth 0, so its own children escape the
            // truncation below even when there are many of them.
            Show(go.transform, 0);
        }

        static void Show(Transform t, int depth)
        {
            var p = t.position;
            var line = new StringBuilder();
            line.Append(' ', depth * 2).Append(t.name)
                .Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##}, {2:0.##})", p.x, p.y, p.z));
            // The listing descends only through children that are active themselves, so this flag
            // mostly marks an object shown by path that is inactive or sits under an inactive
            // ancestor.
            if (!t.gameObject.activeInHierarchy) line.Append(" [inactive]");
            var text = t.GetComponent<UnityEngine.UI.Text>();
            if (text && !string.IsNullOrEmpty(text.text)) line.Append(" \"").Append(text.text).Append('"');
            Print(line.ToString());
            var children = new List<Transform>();
            for (int i = 0; i < t.childCount; i++)
                if (t.GetChild(i).gameObject.activeSelf) children.Add(t.GetChild(i));
            // Below depth 0, a parent with more than 12 active children lists only the first 3.
            // Forty map tiles under a root print 3 lines and then "... 37 more (show path)", and
            // running that show lists all 40 at depth 0.
            int shown = depth == 0 || children.Count <= manyChildren ? children.Count : shownOfMany;
            foreach (var child in children.Take(shown)) Show(child, depth + 1);
            if (children.Count > shown)
                Print(new string(' ', depth * 2 + 2) + $"... {children.Count - shown} more (show {PathOf(t)})");
        }
    }
}
