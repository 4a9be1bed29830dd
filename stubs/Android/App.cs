// Stand-in for Mono.Android's application, content and OS types that the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using StandIn;

namespace Java.Lang
{
    public interface ICharSequence { }

    public class Object : IDisposable
    {
        public void Dispose() { }

        public static implicit operator Object(string value) => new String(value);
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value) { this.value = value; }

        public override string ToString() => value;
    }
}

namespace Android
{
    /// <summary>The framework's own resource ids.</summary>
    public partial class Resource
    {
        public partial class Attribute
        {
            public const int SeekBarStyle = 0x0101007b;
        }

        public partial class Id
        {
            public const int List = 0x0102000a;
            public const int Text1 = 0x01020014;
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public interface IBinder { }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}

namespace Android.Util
{
    public interface IAttributeSet { }

    /// <summary>The attributes of one XML element, by local name.</summary>
    internal sealed class XmlAttributes : IAttributeSet
    {
        public readonly Dictionary<string, string> Values;

        public XmlAttributes(System.Xml.Linq.XElement element)
        {
            Values = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToDictionary(a => a.Name.LocalName, a => a.Value);
        }

        public static string Get(IAttributeSet set, string name) =>
            (set as XmlAttributes)?.Values.TryGetValue(name, out var value) == true ? value : null;
    }
}

namespace Android.Content
{
    public enum ActivityFlags { ClearTop = 0x4000000 }

    public class ContentResolver : Java.Lang.Object { }

    public class DialogClickEventArgs : EventArgs { }

    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        public string GetString(int resId) => Host.GetString(resId);

        public string PackageName => Host.PackageName;

        public PackageManager PackageManager { get; } = new PackageManager();

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Resources Resources { get; } = new Resources();

        /// <summary>
        /// defStyleAttr and defStyleRes are ignored, so only values written on the element itself
        /// are read; Android also falls back to styles and themes.
        /// </summary>
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) =>
            new TypedArray(attrs.Select(a => XmlAttributes.Get(set, Host.NameOf(a).name)).ToArray());
    }

    public class Intent : Java.Lang.Object
    {
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent() { }

        public Intent(Context packageContext, Type type) { Component = type; }

        public Net.Uri Data { get; private set; }
        internal Type Component { get; }

        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }

        public Intent PutExtra(string name, int value) { extras[name] = value; return this; }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value as string : null;

        /// <summary>
        /// The flags are dropped, so ClearTop does not remove the activities above the target as it
        /// does on Android.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags) => this;

        public Intent SetData(Net.Uri data) { Data = data; return this; }
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutString(string key, string value);
        void Apply();
    }

    /// <summary>The default shared preferences, a JSON file in the phone's data folder.</summary>
    internal sealed class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        readonly Dictionary<string, object> changes = new Dictionary<string, object>();

        public bool GetBoolean(string key, bool defValue) => Host.TryGetPreference(key, out var value) ? Convert.ToBoolean(value) : defValue;

        public string GetString(string key, string defValue) => Host.TryGetPreference(key, out var value) ? value as string : defValue;

        public ISharedPreferencesEditor Edit() => new SharedPreferences();

        public ISharedPreferencesEditor PutBoolean(string key, bool value) { changes[key] = value; return this; }

        public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }

        /// <summary>
        /// Writes the whole preference set to disk before returning, while Android's Apply writes
        /// in the background.
        /// </summary>
        public void Apply() => Host.SavePreferences(changes);
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// packageName is ignored, and this always gives the app's own launcher activity.
        /// </summary>
        public Intent GetLaunchIntentForPackage(string packageName) => new Intent(Host.AppContext, Host.Launcher);

        public PackageInfo GetPackageInfo(string packageName, int flags) =>
            new PackageInfo { VersionName = Host.VersionName, VersionCode = Host.VersionCode };
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public int GetDimensionPixelSize(int id) => (int)Host.GetDimension(id);
    }

    public class TypedArray : Java.Lang.Object
    {
        readonly string[] values;

        internal TypedArray(string[] values) { this.values = values; }

        public bool GetBoolean(int index, bool defValue) => values[index] == null ? defValue : bool.Parse(values[index]);

        public void Recycle() { }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class System
        {
            /// <summary>The phone has no system settings for the app.</summary>
            public static string GetString(ContentResolver resolver, string name) => null;
        }
    }
}

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public static class Application
    {
        public static Context Context => Host.AppContext;
    }

    public class Activity : Context
    {
        internal Activity Caller;
        internal int? RequestCode;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal Menu Menu;
        internal View ContentView;
        internal readonly List<Fragment> Fragments = new List<Fragment>();

        public Intent Intent { get; set; }
        public string Title { get; set; }
        internal bool IsFinishing;
        public View CurrentFocus { get; internal set; }
        public Context BaseContext => Host.AppContext;
        public MenuInflater MenuInflater => new MenuInflater();
        public FragmentManager FragmentManager { get; }

        public Activity() { FragmentManager = new FragmentManager(this); }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }

        protected internal virtual void OnDestroy() { }

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        internal void OnBackPressed() => Finish();

        public void SetContentView(int layoutResID) => ContentView = LayoutInflater.From(this).Inflate(layoutResID, null, false);

        public View FindViewById(int id) => ContentView?.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public void StartActivity(Type type) => Host.StartActivity(new Intent(this, type), this, null);

        public void StartActivity(Intent intent) => Host.StartActivity(intent, this, null);

        public void StartActivityForResult(Intent intent, int requestCode) => Host.StartActivity(intent, this, requestCode);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void Finish() => Host.Finish(this);

        /// <summary>
        /// Any name other than the input method gives null, unlike Android, which returns the
        /// matching system service.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == InputMethodService ? new InputMethodManager() : null;
    }

    /// <summary>The native fragment that the preference screen builds on.</summary>
    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public Views.View View { get; internal set; }

        public virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnActivityCreated(Bundle savedInstanceState) { }

        public string GetString(int resId) => Host.GetString(resId);
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;

        internal FragmentManager(Activity activity) { this.activity = activity; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(activity);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly Activity activity;
        readonly List<(int, Fragment)> replacements = new List<(int, Fragment)>();

        internal FragmentTransaction(Activity activity) { this.activity = activity; }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            replacements.Add((containerViewId, fragment));
            return this;
        }

        /// <summary>Carries the transaction out once the caller's code has returned.</summary>
        public int Commit()
        {
            Host.Ui.Post(() =>
            {
                foreach (var (containerId, fragment) in replacements)
                {
                    var container = activity.FindViewById<ViewGroup>(containerId);
                    container.RemoveAllViews();
                    fragment.Activity = activity;
                    activity.Fragments.Add(fragment);
                    fragment.OnCreate(null);
                    fragment.View = fragment.OnCreateView(LayoutInflater.From(activity), container, null);
                    container.AddView(fragment.View);
                    fragment.OnActivityCreated(null);
                }
            });
            // Always returns 0; Android returns a back-stack id, or a negative number when the
            // transaction is not added to the back stack.
            return 0;
        }
    }

    public class AlertDialog : Java.Lang.Object
    {
        internal Activity Owner;
        internal string TitleText, MessageText, ButtonText;
        internal EventHandler<DialogClickEventArgs> ButtonHandler;

        public void Show()
        {
            // Nothing is drawn: the dialog is only recorded as the one showing, and it replaces
            // any earlier one.
            Host.Dialog = this;
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context) { dialog.Owner = context as Activity; }

            public Builder SetTitle(string title) { dialog.TitleText = title; return this; }

            public Builder SetMessage(string message) { dialog.MessageText = message; return this; }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.ButtonText = text;
                dialog.ButtonHandler = handler;
                return this;
            }

            public AlertDialog Create() => dialog;
        }
    }
}
