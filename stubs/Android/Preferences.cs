// Stand-in for Android's preference screens: built from the app's preference XML, shown as a list,
// and a check box preference keeps its value in the default shared preferences.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Android.Preferences
{
    /// <summary>
    /// Turns a preference XML resource into a flat list of Preference rows, which
    /// PreferenceFragment shows in a ListView. A tap found by key runs that preference's Click and
    /// then rebuilds every row. GetDefaultSharedPreferences here ignores its context and returns a
    /// new SharedPreferences on each call.
    /// </summary>
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => new SharedPreferences();
    }

    public class Preference : Java.Lang.Object
    {
        internal readonly List<Preference> Children = new List<Preference>();

        public Preference(Context context) { }

        public Preference(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public Preference(Context context, IAttributeSet attrs, int defStyleAttr)
        {
            Key = Host.Text(XmlAttributes.Get(attrs, "key"));
            Title = Host.Text(XmlAttributes.Get(attrs, "title"));
            Summary = Host.Text(XmlAttributes.Get(attrs, "summary"));
        }

        internal string Key { get; }
        internal string Title { get; }
        public string Summary { get; set; }
        public Intent Intent { get; internal set; }

        /// <summary>The preference's row, with its title, summary and, for a check box, its state.</summary>
        internal virtual View CreateRow(Context context)
        {
            var row = new LinearLayout(context);
            row.AddView(new TextView(context) { Text = Title });
            if (Summary != null) row.AddView(new TextView(context) { Text = Summary });
            OnBindView(row);
            return row;
        }

        protected internal virtual void OnBindView(View view) { }

        internal virtual void Click(Activity activity)
        {
            if (Intent != null) activity.StartActivity(Intent);
        }
    }

    public class PreferenceCategory : Preference
    {
        public PreferenceCategory(Context context) : base(context) { }
        public PreferenceCategory(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public PreferenceCategory(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }

    public class CheckBoxPreference : Preference
    {
        readonly bool defaultValue;

        public CheckBoxPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            defaultValue = XmlAttributes.Get(attrs, "defaultValue") == "true";
        }

        internal bool Checked => new SharedPreferences().GetBoolean(Key, defaultValue);

        internal override View CreateRow(Context context)
        {
            var row = base.CreateRow(context);
            ((ViewGroup)row).AddView(new CheckBox(context, null) { Checked = Checked });
            return row;
        }

        internal override void Click(Activity activity) => new SharedPreferences().Edit().PutBoolean(Key, !Checked).Apply();
    }

    public class PreferenceFragment : Fragment
    {
        readonly List<Preference> preferences = new List<Preference>();
        ListView list;

        public void AddPreferencesFromResource(int preferencesResId)
        {
            foreach (var element in Host.LoadXml(preferencesResId).Elements()) preferences.Add(Create(element));
        }

        Preference Create(XElement element)
        {
            var type = Host.ViewType(element.Name.LocalName, "Android.Preferences");
            var preference = (Preference)System.Activator.CreateInstance(type, Activity, new XmlAttributes(element));
            foreach (var child in element.Elements())
            {
                // An intent element becomes an empty Intent whatever its attributes say, unlike
                // Android, which reads the intent's action and target from them.
                if (child.Name.LocalName == "intent") preference.Intent = new Intent();
                else preference.Children.Add(Create(child));
            }
            return preference;
        }

        IEnumerable<Preference> All => preferences.SelectMany(p => new[] { p }.Concat(p.Children));

        public Preference FindPreference(string key) => All.FirstOrDefault(p => p.Key == key);

        /// <summary>A view that holds the list of preferences under @android:id/list.</summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            list = new ListView(Activity) { Id = Android.Resource.Id.List };
            ShowRows();
            return list;
        }

        void ShowRows()
        {
            list.RemoveAllViews();
            foreach (var preference in All) list.AddView(preference.CreateRow(Activity));
        }

        /// <summary>A tap on the preference with the given key.</summary>
        internal bool Click(string key)
        {
            var preference = FindPreference(key);
            if (preference == null) return false;
            preference.Click(Activity);
            ShowRows();
            return true;
        }
    }
}
