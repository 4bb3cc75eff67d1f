// Builds a scene from its text file (example/Scenes/NAME.txt): objects, components, inspector values and
// button wiring, as the Unity editor would have saved them. One object a line, children indented by two
// spaces: `Name +Type -inactive #tag=T *N` (or `*N:Name{i}`); below it `@pos=(x,y) @size=(w,h) @rot=deg
// @scale=(x,y)`, `!popup`, and `.Type.member = value` where member may be `a.b[2].c` and value is a path
// ("Root/Child", "Root/Row[3]", "." or "./Child" from the object itself), a number, "text", true/false,
// (x,y), an enum name, $SERVER, $SERVER+sms, Resources:path, [v, v, ...] or, for a UnityEvent,
// `PATH:Type.Method` with an optional constant `(arg)` (Type may be GameObject). On a `*N` object a
// [list] given to a single value (or to @pos/@size) hands one item to each copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.Events;

/// <summary>
/// Keeps state across loads in static fields: roots, the type cache, the file name for messages,
/// and self and copy for value conversion. Load runs in four passes: parse, build every object,
/// assign every value, then activate. Assigning after building lets a value name an object that
/// appears later in the file.
/// </summary>
public static class SceneLoader
{
    /// <summary>
    /// One object line with its following @, ! and . lines. Built holds every copy made: Count per
    /// copy of the parent, so a *3 child under a *2 parent ends with 6.
    /// </summary>
    class Node
    {
        public string Name, Tag, Format;
        public int Count = 1, Line;
        public bool Inactive, Popup;
        public List<string> Types = new List<string>(), Layout = new List<string>();
        public List<(string member, string value, int line)> Fields = new List<(string, string, int)>();
        public List<Node> Children = new List<Node>();
        public List<GameObject> Built = new List<GameObject>();
    }

    /// <summary>
    /// Used for $SERVER values; Player.Start overwrites it.
    /// </summary>
    public static string Server = "http://127.0.0.1:5080/";
    /// <summary>
    /// Roots of earlier scenes stay listed while they exist; destroyed ones compare equal to null
    /// and are dropped at the next Load.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();   // every root built, kept ones included
    /// <summary>
    /// Misses are cached as null too, so an unknown name is searched only once.
    /// </summary>
    static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
    /// <summary>
    /// The current file's name, used as the prefix of error messages, e.g. "LoginScene.txt:12: ".
    /// </summary>
    static string file;

    /// <summary>Builds the scene of that file; its root objects become active at the end, as a loaded scene.</summary>
    public static void Load(string path)
    {
        file = Path.GetFileName(path);
        roots.RemoveAll(r => r == null);
        var top = Parse(File.ReadAllLines(path));
        // This file's roots; Resolve tries them before older roots, and they enable "." paths.
        var mine = new List<GameObject>();
        foreach (var n in top) Build(n, null, mine);
        foreach (var n in top) Assign(n, mine);
        // Roots stay inactive through building and assignment; only here do those not marked
        // -inactive become active, each copy separately.
        foreach (var n in top) for (int i = 0; i < n.Built.Count; i++) if (!n.Inactive) n.Built[i].SetActive(true);
    }

    static List<Node> Parse(string[] lines)
    {
        var top = new List<Node>();
        var stack = new List<Node>();
        Node last = null;
        for (int i = 0; i < lines.Length; i++)
        {
            string raw = lines[i].TrimEnd(), s = raw.TrimStart();
            if (s.Length == 0 || s.StartsWith("#")) continue;
            // An @ line attaches to the last object line and is cut before each "@": "@pos=(0,0)
            // @size=(10,20)" gives "@pos=(0,0)" and "@size=(10,20)".
            if (last != null && s[0] == '@') { last.Layout.AddRange(System.Text.RegularExpressions.Regex.Split(s, @"\s+(?=@)")); continue; }
            if (last != null && s == "!popup") { last.Popup = true; continue; }
            if (last != null && s[0] == '.')
            {
                // The member is the text between the leading dot and the first " = ": ".Text.text
                // = \"Hi\"" gives "Text.text" and "\"Hi\"".
                int eq = s.IndexOf(" = ");
                if (eq < 0) throw new FormatException(Where(i + 1) + "expected '.Type.member = value'");
                last.Fields.Add((s.Substring(1, eq - 1).Trim(), s.Substring(eq + 3).Trim(), i + 1));
                continue;
            }
            // Depth is the leading spaces divided by two, rounded down. The stack holds the
            // current ancestors: a deeper line may go down only one level, and a shallower line
            // drops the levels below it.
            int level = (raw.Length - s.Length) / 2;
            var node = new Node { Line = i + 1 };
            var toks = s.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            node.Name = toks[0];
            foreach (var t in toks.Skip(1))
            {
                if (t[0] == '+') node.Types.Add(t.Substring(1));
                else if (t == "-inactive") node.Inactive = true;
                else if (t.StartsWith("#tag=")) node.Tag = t.Substring(5);
                else if (t[0] == '*')
                {
                    // "*3" gives Count 3; "*3:Row{i}" also sets Format, so the copies are named
                    // Row0, Row1 and Row2.
                    var p = t.Substring(1).Split(':', 2);
                    node.Count = int.Parse(p[0]);
                    if (p.Length > 1) node.Format = p[1];
                }
                else throw new FormatException(Where(i + 1) + "unknown token " + t);
            }
            if (level > stack.Count) throw new FormatException(Where(i + 1) + "indented too far");
            stack.RemoveRange(level, stack.Count - level);
            (level == 0 ? top : stack[level - 1].Children).Add(node);
            stack.Add(node);
            last = node;
        }
        return top;
    }

    static string Where(int line) => file + ":" + line + ": ";

    static void Build(Node n, GameObject parent, List<GameObject> mine)
    {
        for (int k = 0; k < n.Count; k++)
        {
            var go = new GameObject(n.Format == null ? n.Name : n.Format.Replace("{i}", k.ToString()));
            // Roots start inactive and are recorded both for this load and for later ones.
            // Children keep local values because worldPositionStays is false.
            if (parent == null) { go.SetActive(false); mine.Add(go); roots.Add(go); }
            else go.transform.SetParent(parent.transform, false);
            if (n.Inactive) go.SetActive(false);
            if (n.Tag != null) go.tag = n.Tag;
            foreach (var tn in n.Types)
            {
                var t = FindType(tn) ?? throw new FormatException(Where(n.Line) + "no component type " + tn);
                go.AddComponent(t);
            }
            // The popup printer is added after the listed component types.
            if (n.Popup) go.AddComponent<PopupPrinter>();
            var rt = (RectTransform)go.transform;
            foreach (var l in n.Layout)
            {
                var kv = l.Substring(1).Split('=', 2);
                // A bracketed layout value gives item k to copy k: "@pos=[(0,0),(0,50)]" on *2
                // puts copy 1 at (0,50). Fewer items than copies throws.
                if (kv[1].StartsWith("[")) kv[1] = Split(kv[1].Substring(1, kv[1].Length - 2))[k];   // one value a copy
                switch (kv[0])
                {
                    case "pos": rt.anchoredPosition = Vec(kv[1]); break;
                    case "size": rt.sizeDelta = Vec(kv[1]); break;
                    // Rotation is only about the z axis, in degrees.
                    case "rot": rt.localRotation = Quaternion.Euler(0, 0, Num(kv[1])); break;
                    case "scale": rt.localScale = Vec(kv[1]); break;
                    default: throw new FormatException(Where(n.Line) + "unknown layout " + l);
                }
            }
            n.Built.Add(go);
            // Each copy gets the whole child subtree, built after the copy's own components.
            foreach (var c in n.Children) Build(c, go, mine);
        }
    }

    static GameObject self;     // the object whose values are being set: "." and "./Child" paths start there
    static int copy;            // which of the `*N` copies it is: a [list] value gives each copy one item

    /// <summary>
    /// self and copy are reset before every field because Convert and Resolve read them, and Assign
    /// on the children overwrites them. Any error that is not a FormatException is rethrown with
    /// the field's own file and line.
    /// </summary>
    static void Assign(Node n, List<GameObject> mine)
    {
        for (int k = 0; k < n.Built.Count; k++)
            foreach (var (member, value, line) in n.Fields)
            {
                var go = n.Built[k];
                self = go;
                // k % Count gives the copy number even when Built holds the copies of several
                // parent copies: k = 4 under *3 is copy 1. A Count of 1 gives -1, so bracket
                // values go to list members unchanged.
                copy = n.Count > 1 ? k % n.Count : -1;
                try { SetMember(go, member, value, mine); }
                catch (Exception e) when (!(e is FormatException)) { throw new FormatException(Where(line) + e.Message, e); }
            }
        foreach (var c in n.Children) Assign(c, mine);
    }

    public static Type FindType(string name)
    {
        if (types.TryGetValue(name, out var t)) return t;
        // Only concrete, non-generic Component types whose name matches exactly count. On a clash
        // the type from the assembly named "Game" wins.
        t = new[] { typeof(DataManager).Assembly, typeof(GameObject).Assembly, typeof(SceneLoader).Assembly }.SelectMany(a => a.GetTypes())
            .Where(x => x.Name == name && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericTypeDefinition)
            .OrderBy(x => x.Assembly.GetName().Name == "Game" ? 0 : 1).FirstOrDefault();
        return types[name] = t;
    }

    // ---- members: ".Type.field.sub[2].x = value" ----
    static void SetMember(GameObject go, string member, string value, List<GameObject> mine)
    {
        // "Button.onClick" names the component Button and the member onClick; "GameObject" as the
        // first part sets a member on the object itself.
        var parts = member.Split('.');
        object target = parts[0] == "GameObject" ? (object)go
            : go.GetComponent(FindType(parts[0]) ?? throw new Exception("no component type " + parts[0]))
              ?? throw new Exception(go.name + " has no " + parts[0]);
        Set(target, parts, 1, value, mine);
    }

    /// <summary>
    /// Walks the member path one part at a time from k. It returns the object it changed so the
    /// caller writes it back, which keeps changes to struct values such as vectors. A null
    /// intermediate value is first created with its parameterless constructor.
    /// </summary>
    static object Set(object obj, string[] parts, int k, string value, List<GameObject> mine)
    {
        string seg = parts[k];
        int index = -1, b = seg.IndexOf('[');
        // "items[2]" gives index 2 and the member "items".
        if (b >= 0) { index = int.Parse(seg.Substring(b + 1, seg.Length - b - 2)); seg = seg.Substring(0, b); }
        var (type, get, set) = Member(obj.GetType(), seg);
        bool lastSeg = k == parts.Length - 1;
        if (index < 0)
        {
            // An event as the last part gets a listener instead of an assignment, so each such
            // line adds one more.
            if (lastSeg && typeof(UnityEventBase).IsAssignableFrom(type)) { AddListener(get(obj), value, mine); return obj; }
            object v = lastSeg ? Convert(value, type, mine) : Set(get(obj) ?? Activator.CreateInstance(type), parts, k + 1, value, mine);
            set(obj, v);
            return obj;
        }
        var coll = get(obj);
        var elem = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
        if (type.IsArray)
        {
            var arr = (Array)coll ?? Array.CreateInstance(elem, 0);
            // An array grows to index + 1 and keeps its items: length 1 with index 3 becomes
            // length 4, the old item at 0 and defaults at 1 and 2.
            if (arr.Length <= index) { var bigger = Array.CreateInstance(elem, index + 1); Array.Copy(arr, bigger, arr.Length); arr = bigger; }
            arr.SetValue(lastSeg ? Convert(value, elem, mine) : Set(arr.GetValue(index) ?? Activator.CreateInstance(elem), parts, k + 1, value, mine), index);
            set(obj, arr);
        }
        else
        {
            var list = (IList)(coll ?? Activator.CreateInstance(type));
            while (list.Count <= index) list.Add(elem.IsValueType ? Activator.CreateInstance(elem) : null);
            list[index] = lastSeg ? Convert(value, elem, mine) : Set(list[index] ?? Activator.CreateInstance(elem), parts, k + 1, value, mine);
            set(obj, list);
        }
        return obj;
    }

    /// <summary>
    /// Searches each type from the most derived down, declared members only, so private members of
    /// base classes are found. A field wins over a property at the same level, and a property with
    /// no setter takes a setter that does nothing.
    /// </summary>
    static (Type, Func<object, object>, Action<object, object>) Member(Type t, string name)
    {
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        for (var x = t; x != null; x = x.BaseType)
        {
            var f = x.GetField(name, all | BindingFlags.DeclaredOnly);
            if (f != null) return (f.FieldType, f.GetValue, f.SetValue);
            var p = x.GetProperty(name, all | BindingFlags.DeclaredOnly);
            if (p != null) return (p.PropertyType, p.GetValue, p.CanWrite ? p.SetValue : (o, v) => { });
        }
        throw new Exception(t.Name + " has no member " + name);
    }

    // ---- values ----
    static object Convert(string s, Type t, List<GameObject> mine)
    {
        // "null" gives null for any member type.
        if (s == "null") return null;
        // On a *N copy, a list given to a non-list member picks this copy's item: ".Text.text =
        // [\"A\",\"B\"]" on *2 gives copy 1 the string "B".
        if (copy >= 0 && s.StartsWith("[") && !(t.IsArray || typeof(IList).IsAssignableFrom(t)))
            s = Split(s.Substring(1, s.Length - 2))[copy];
        if (s.StartsWith("[") && (t.IsArray || typeof(IList).IsAssignableFrom(t)))
        {
            var elem = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            // Items are converted one by one to the element type, so lists of paths, numbers or
            // nested lists work.
            var items = Split(s.Substring(1, s.Length - 2)).Select(x => Convert(x, elem, mine)).ToList();
            if (t.IsArray) { var a = Array.CreateInstance(elem, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
            var list = (IList)Activator.CreateInstance(t);
            foreach (var x in items) list.Add(x);
            return list;
        }
        // Strips the outer quotes and turns \n into a newline and \" into a quote; other
        // backslashes stay as written.
        if (s.StartsWith("\"")) return s.Substring(1, s.Length - 2).Replace("\\n", "\n").Replace("\\\"", "\"");
        if (s == "$SERVER") return Server;
        if (s == "$SERVER+sms") return Server + "sms";
        // Calls the generic Resources.Load with the member's own type as T and the path after
        // "Resources:".
        if (s.StartsWith("Resources:"))
            return typeof(Resources).GetMethods().First(m => m.Name == "Load" && m.IsGenericMethod && m.GetParameters().Length == 1)
                .MakeGenericMethod(t).Invoke(null, new object[] { s.Substring(10) });
        if (t == typeof(bool)) return bool.Parse(s);
        if (t.IsEnum) return Enum.Parse(t, s);
        if (t == typeof(Vector2)) return (Vector2)Vec(s);
        if (t == typeof(Vector3)) return Vec(s);
        // Numbers are parsed as double and then converted, so "2" suits an int field and "2.6"
        // becomes 3.
        if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(double.Parse(s, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
        if (t == typeof(string)) return s;
        // Anything not matched above is a path; the member's type decides whether it gets the
        // object, its transform or one of its components.
        var go = Resolve(s, mine) ?? throw new Exception("no object " + s);
        if (t == typeof(GameObject) || t == typeof(Object)) return go;
        if (t == typeof(Transform)) return go.transform;
        return go.GetComponent(t) ?? throw new Exception(s + " has no " + t.Name);
    }

    /// <summary>
    /// Splits at commas that are outside quotes and brackets: "(1,2), \"a,b\", [3,4]" gives
    /// "(1,2)", "\"a,b\"" and "[3,4]". Empty items are dropped, so "[]" gives an empty list.
    /// </summary>
    static List<string> Split(string s)
    {
        var list = new List<string>();
        int depth = 0, start = 0;
        bool quote = false;
        for (int i = 0; i <= s.Length; i++)
        {
            if (i == s.Length || (s[i] == ',' && depth == 0 && !quote))
            {
                var item = s.Substring(start, i - start).Trim();
                if (item.Length > 0) list.Add(item);
                start = i + 1;
            }
            else if (s[i] == '"') quote = !quote;
            else if (!quote && (s[i] == '(' || s[i] == '[')) depth++;
            else if (!quote && (s[i] == ')' || s[i] == ']')) depth--;
        }
        return list;
    }

    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    static Vector3 Vec(string s)
    {
        // "(1,2)" gives (1,2,0); a third number sets z.
        var c = s.Trim('(', ')').Split(',').Select(Num).ToArray();
        return new Vector3(c[0], c[1], c.Length > 2 ? c[2] : 0);
    }

    // ---- persistent listeners: "PATH:Type.Method" or "PATH:Type.Method(arg)" ----
    static void AddListener(object evt, string value, List<GameObject> mine)
    {
        // "Canvas/Panel:Menu.Open(2)" gives the path "Canvas/Panel", the call "Menu.Open" and the
        // argument "2". The parenthesis is searched for only after the last colon.
        int colon = value.LastIndexOf(':'), paren = value.IndexOf('(', colon);
        string path = value.Substring(0, colon), call = paren < 0 ? value.Substring(colon + 1) : value.Substring(colon + 1, paren - colon - 1);
        string arg = paren < 0 ? null : value.Substring(paren + 1, value.Length - paren - 2);
        var dot = call.LastIndexOf('.');
        var go = Resolve(path, mine) ?? throw new Exception("no object " + path);
        object target = call.Substring(0, dot) == "GameObject" ? (object)go
            : go.GetComponent(FindType(call.Substring(0, dot)) ?? throw new Exception("no component type " + call.Substring(0, dot)))
              ?? throw new Exception(path + " has no " + call.Substring(0, dot));
        var name = call.Substring(dot + 1);
        // Takes a public instance method of that name with at most one parameter, preferring one
        // whose parameter count matches whether an argument was given.
        var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .Where(m => m.Name == name && m.GetParameters().Length <= 1)
            .OrderBy(m => m.GetParameters().Length == (arg == null ? 0 : 1) ? 0 : 1).FirstOrDefault()
            ?? throw new Exception(target.GetType().Name + " has no public method " + name);
        var ps = method.GetParameters();
        // fixedArgs is empty for a parameterless method, a converted constant when an argument is
        // given, and null when the method takes one parameter but none was given, so the event's
        // own value is passed instead.
        object[] fixedArgs = ps.Length == 0 ? new object[0] : arg == null ? null : new[] { Convert(arg, ps[0].ParameterType, mine) };
        var add = evt.GetType().GetMethod("AddListener");
        var actionType = add.GetParameters()[0].ParameterType;
        // Bound straight to the method where it can be, so that Instantiate re-points it to the copy.
        Delegate d = fixedArgs == null || fixedArgs.Length == 0 ? Delegate.CreateDelegate(actionType, target, method, false) : null;
        if (d != null) { }
        else if (!actionType.IsGenericType)
            d = (UnityAction)(() => Invoke(method, target, fixedArgs ?? new object[] { null }));
        else
            d = (Delegate)typeof(SceneLoader).GetMethod(nameof(Dynamic), BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(actionType.GetGenericArguments()).Invoke(null, new object[] { method, target, fixedArgs });
        add.Invoke(evt, new object[] { d });
    }

    static UnityAction<T> Dynamic<T>(MethodInfo m, object target, object[] fixedArgs)
        => a => Invoke(m, target, fixedArgs ?? new object[] { a });

    static void Invoke(MethodInfo m, object target, object[] args)
    {
        // A destroyed target is skipped. An exception from the method is logged, not thrown to
        // whoever raised the event.
        if (target is Object o && o == null) return;
        try { m.Invoke(target, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }

    // ---- paths: "Root/Child/Name" or "Root/Row[3]" (the fourth child named Row), inactive objects too ----
    public static GameObject Resolve(string path, List<GameObject> prefer = null)
    {
        // "." and "./Child" work only while a file is loading (prefer is given) and start at self.
        if (prefer != null && (path == "." || path.StartsWith("./")))
            return path == "." ? self : self.transform.Find(path.Substring(2))?.gameObject;
        var parts = path.Trim('/').Split('/');
        var (rootName, rootIndex) = Part(parts[0]);
        // Candidates are this file's roots first, then every recorded root newest first, without
        // duplicates and only those still at the top with the right name. "Panel[1]/X" skips the
        // first Panel; if X is missing under one candidate, the next one is tried before falling
        // back to GameObject.Find.
        var candidates = (prefer ?? new List<GameObject>()).Concat(roots.AsEnumerable().Reverse()).Distinct().Where(r => r != null && r.transform.parent == null && r.name == rootName);
        foreach (var r in candidates.Skip(rootIndex))
        {
            var t = r.transform;
            for (int i = 1; i < parts.Length && t != null; i++)
            {
                var (n, idx) = Part(parts[i]);
                // "Row[3]" takes the fourth child named Row, inactive ones included.
                t = t.Cast<Transform>().Where(c => c.gameObject.name == n).Skip(idx).FirstOrDefault();
            }
            if (t != null) return t.gameObject;
        }
        return GameObject.Find(path);
    }

    static (string, int) Part(string p)
    {
        int b = p.IndexOf('[');
        // "Row[3]" gives ("Row", 3) and "Row" gives ("Row", 0); a name without a closing bracket
        // is used whole with index 0.
        return b < 0 || !p.EndsWith("]") ? (p, 0) : (p.Substring(0, b), int.Parse(p.Substring(b + 1, p.Length - b - 2)));
    }
}

/// <summary>Prints the texts under its object each time the object appears (the `!popup` objects).</summary>
public class PopupPrinter : MonoBehaviour
{
    bool shown;
    /// <summary>
    /// Each enable arms one print, so showing the object again prints it again.
    /// </summary>
    void OnEnable() => shown = true;
    void LateUpdate()
    {
        if (!shown) return;
        shown = false;
        // Prints in LateUpdate, after the frame's updates, so texts set in the same frame the
        // object appeared are included; empty texts are left out.
        Player.Print("[popup] " + string.Join(" | ", Player.Texts(gameObject).Where(t => t.Length > 0)));
    }
}
