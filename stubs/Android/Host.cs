// Stand-in for the Android host: the phone's one UI thread, the app's resources, the activity
// stack, the default shared preferences and the phone's log. The phone in stubs/Phone drives it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Support.V7.App;
using Android.Views;
using Newtonsoft.Json;

namespace StandIn
{
    /// <summary>The one UI thread's queue: every lifecycle call, click and continuation runs here.</summary>
    internal sealed class UiContext : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        public override SynchronizationContext CreateCopy() => this;

        public void Post(Action action) => queue.Add(action);

        /// <summary>Runs posted work until nothing was posted for idle, or until max has passed.</summary>
        public void Run(TimeSpan idle, TimeSpan max)
        {
            var total = Stopwatch.StartNew();
            while (total.Elapsed < max)
            {
                var wait = max - total.Elapsed;
                if (!queue.TryTake(out var action, wait < idle ? wait : idle)) return;
                Invoke(action);
            }
        }

        /// <summary>Lets the given time pass, running what is posted meanwhile.</summary>
        public void RunFor(TimeSpan time)
        {
            var total = Stopwatch.StartNew();
            while (total.Elapsed < time)
            {
                if (queue.TryTake(out var action, time - total.Elapsed)) Invoke(action);
            }
        }

        static void Invoke(Action action)
        {
            // An exception in posted work is logged as a crash and the loop goes on, whereas on
            // Android an uncaught exception ends the app's process.
            try { action(); }
            catch (Exception ex) { Host.Log("crash: " + ex.GetType().Name + ": " + ex.Message); }
        }
    }

    /// <summary>The phone's state as the app sees it.</summary>
    internal static class Host
    {
        public static readonly UiContext Ui = new UiContext();
        public static readonly List<string> LogLines = new List<string>();
        public static readonly List<Activity> Stack = new List<Activity>();
        public static Context AppContext;
        public static string ResourceDir, PackageName, VersionName, DataDir;
        public static int VersionCode;
        public static Type Launcher;
        public static AlertDialog Dialog;
        public static string Snackbar;
        public static bool KeyboardShown;

        static readonly Dictionary<int, (string type, string name)> names = new Dictionary<int, (string, string)>();
        static readonly Dictionary<(string type, string name), int> ids = new Dictionary<(string, string), int>();
        static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        static readonly Dictionary<string, float> dimens = new Dictionary<string, float>();
        static Dictionary<string, object> prefs;
        static readonly Assembly[] viewAssemblies = new Assembly[2];

        public static void Log(string line) => LogLines.Add(line);

        public static Activity Top => Stack.LastOrDefault();

        /// <summary>Loads the app's resources and manifest and starts its MainLauncher activity.</summary>
        public static void Start(Assembly app, string dataDir)
        {
            DataDir = dataDir;
            Directory.CreateDirectory(dataDir);
            string appDir = Path.GetDirectoryName(app.Location);
            ResourceDir = Path.Combine(appDir, "Resources");
            viewAssemblies[0] = typeof(View).Assembly;
            viewAssemblies[1] = app;

            var resource = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            AddIds(resource, "");
            AddIds(typeof(Android.Resource), "android:");
            foreach (var file in Directory.GetFiles(Path.Combine(ResourceDir, "values"), "*.xml"))
            {
                foreach (var e in XDocument.Load(file).Root.Elements())
                {
                    if (e.Name.LocalName == "string") strings[(string)e.Attribute("name")] = e.Value;
                    // Only the leading number is kept, so 16dp gives 16 and the unit is dropped;
                    // Android scales dp and sp by screen density.
                    if (e.Name.LocalName == "dimen") dimens[(string)e.Attribute("name")] = float.Parse(new string(e.Value.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray()), System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            var manifest = XDocument.Load(Path.Combine(appDir, "Properties", "AndroidManifest.xml")).Root;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            PackageName = (string)manifest.Attribute("package");
            VersionName = (string)manifest.Attribute(android + "versionName");
            VersionCode = (int)manifest.Attribute(android + "versionCode");

            string prefsFile = Path.Combine(DataDir, "shared_prefs.json");
            prefs = File.Exists(prefsFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(prefsFile))
                : new Dictionary<string, object>();

            Launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            AppContext = new Context();
            StartActivity(new Intent(AppContext, Launcher), null, null);
        }

        static void AddIds(Type resource, string prefix)
        {
            foreach (var kind in resource.GetNestedTypes())
            {
                string type = kind.Name switch { "Attribute" => "attr", "Dimension" => "dimen", _ => kind.Name.ToLowerInvariant() };
                foreach (var field in kind.GetFields().Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                {
                    int id = (int)field.GetValue(null);
                    string name = prefix == "" ? field.Name : field.Name.ToLowerInvariant();
                    names[id] = (type, prefix + name);
                    ids[(type, prefix + name)] = id;
                }
            }
        }

        public static (string type, string name) NameOf(int id) =>
            names.TryGetValue(id, out var n) ? n : throw new InvalidOperationException($"Resource 0x{id:x8} not found");

        public static string IdName(int id) => id != 0 && names.TryGetValue(id, out var n) ? n.name : null;

        public static int IdOf(string type, string name) =>
            ids.TryGetValue((type, name), out var id) ? id : throw new InvalidOperationException($"Resource {type}/{name} not found");

        public static string GetString(int id) => strings[NameOf(id).name];

        public static float GetDimension(int id) => dimens[NameOf(id).name];

        public static XElement LoadXml(int id)
        {
            var (type, name) = NameOf(id);
            return XDocument.Load(Path.Combine(ResourceDir, type, name + ".xml")).Root;
        }

        /// <summary>Resolves a resource reference written in XML: @string/x, @+id/x, @id/x, @android:id/x.</summary>
        public static string Text(string value) =>
            value != null && value.StartsWith("@string/") ? strings[value.Substring(8)] : value;

        public static int Id(string value)
        {
            if (value == null) return 0;
            string reference = value.Replace("@+", "@").TrimStart('@');
            bool framework = reference.StartsWith("android:");
            if (framework) reference = reference.Substring(8);
            int slash = reference.IndexOf('/');
            return IdOf(reference.Substring(0, slash), (framework ? "android:" : "") + reference.Substring(slash + 1));
        }

        /// <summary>Finds the class of a layout or preference element: a framework name or the app's own class.</summary>
        public static Type ViewType(string element, params string[] namespaces)
        {
            var candidates = element.Contains('.') ? new[] { element } : namespaces.Select(n => n + "." + element);
            foreach (var name in candidates)
            {
                foreach (var assembly in viewAssemblies)
                {
                    var type = assembly.GetTypes().FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase));
                    if (type != null) return type;
                }
            }
            throw new InvalidOperationException("No view class for <" + element + ">");
        }

        // Activities

        public static void StartActivity(Intent intent, Activity caller, int? requestCode)
        {
            if (intent.Component == null)
            {
                // An intent with no component is only logged here; Android would resolve it to an
                // app that handles its data.
                Log("opened " + intent.Data);
                return;
            }

            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.Title = intent.Component.GetCustomAttribute<ActivityAttribute>()?.Label;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            Stack.Add(activity);
            // Only OnCreate and the options menu are called, because this stub has no OnStart or
            // OnResume steps, unlike Android.
            Ui.Post(() =>
            {
                activity.OnCreate(null);
                if (!activity.IsFinishing)
                {
                    activity.Menu = new Menu();
                    activity.OnCreateOptionsMenu(activity.Menu);
                }
            });
        }

        public static void Finish(Activity activity)
        {
            if (activity.IsFinishing) return;
            activity.IsFinishing = true;
            Stack.Remove(activity);
            if (Dialog?.Owner == activity) Dialog = null;
            Ui.Post(() =>
            {
                activity.OnDestroy();
                if (activity.Caller != null && activity.RequestCode.HasValue)
                    activity.Caller.OnActivityResult(activity.RequestCode.Value, activity.ResultCode, activity.ResultData);
            });
        }

        // Default shared preferences, kept in the phone's data folder.

        public static bool TryGetPreference(string key, out object value) => prefs.TryGetValue(key, out value);

        public static void SavePreferences(IDictionary<string, object> changes)
        {
            foreach (var change in changes)
            {
                if (change.Value == null) prefs.Remove(change.Key);
                else prefs[change.Key] = change.Value;
            }
            File.WriteAllText(Path.Combine(DataDir, "shared_prefs.json"), JsonConvert.SerializeObject(prefs, Formatting.Indented));
        }
    }
}
