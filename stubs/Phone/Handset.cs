// Stand-in for a phone's screen and touch: carries out the typed commands on the app's views and
// prints what the screen shows.
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Preferences;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Phone
{
    public sealed class Handset
    {
        int logShown;

        public Handset(string dataDir)
        {
            OnUiThread(() => Host.Start(Assembly.Load("Homeboy.Droid"), dataDir));
        }

        /// <summary>Carries out one command, lets the UI thread run until it is idle, and prints the screen.</summary>
        public string Command(string line)
        {
            string error = null;
            OnUiThread(() =>
            {
                try { error = Execute(line.Trim()); }
                catch (Exception ex) { Host.Log("crash: " + ex.GetType().Name + ": " + ex.Message); }
                Host.Ui.Run(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(30));
            });
            return (error == null ? "" : "error: " + error + "\n") + Render();
        }

        static void OnUiThread(Action action)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Host.Ui);
            try { action(); }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        static string Execute(string line)
        {
            var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length > 0 ? words[0] : "show", arg = words.Length > 1 ? words[1] : null;
            var top = Host.Top;
            if (top == null && verb != "show" && verb != "wait") return "the app is closed";

            switch (verb)
            {
                case "show":
                    return null;
                case "type" when Find(arg) is EditText field:
                    field.RequestFocus();
                    Host.KeyboardShown = true;
                    field.Text = words.Length > 2 ? words[2] : "";
                    return null;
                case "tap" when Find(arg) is View view:
                    view.PerformClick();
                    return null;
                case "done" when Find(arg) is TextView field:
                    field.PerformEditorAction();
                    return null;
                case "slide" when Find(arg) is SeekBar bar && words.Length > 2:
                    bar.Slide(int.Parse(words[2]));
                    return null;
                case "row" when Shown<RecyclerView>(top.ContentView) is RecyclerView list && int.TryParse(arg, out int row) && row < list.Rows.Count:
                    list.Rows[row].ItemView.PerformClick();
                    return null;
                case "tab" when Shown<TabLayout>(top.ContentView) is TabLayout tabs && int.TryParse(arg, out int tab) && tab < tabs.Tabs.Count:
                    tabs.Select(tab);
                    return null;
                case "pick" when Shown<Spinner>(top.ContentView) is Spinner spinner && int.TryParse(arg, out int item) && item < spinner.Items.Count:
                    spinner.SetSelection(item);
                    return null;
                case "menu" when top.Menu?.Items.FirstOrDefault(i => Host.IdName(i.ItemId) == arg) is Android.Views.MenuItem menuItem:
                    top.OnOptionsItemSelected(menuItem);
                    return null;
                case "pref" when top.Fragments.OfType<PreferenceFragment>().Any(f => f.Click(arg)):
                    return null;
                case "ok" when Host.Dialog != null:
                    Host.Dialog.ButtonHandler?.Invoke(Host.Dialog, new DialogClickEventArgs());
                    Host.Dialog = null;
                    return null;
                case "back":
                    if (Host.Dialog != null) Host.Dialog = null;
                    else top.OnBackPressed();
                    return null;
                case "wait" when double.TryParse(arg, System.Globalization.CultureInfo.InvariantCulture, out double seconds):
                    Host.Ui.RunFor(TimeSpan.FromSeconds(seconds));
                    return null;
                case "type" or "tap" or "done" or "slide":
                    return "no view #" + arg + " on the screen";
                default:
                    return "can't do '" + line + "' here";
            }
        }

        /// <summary>A view with the given id name that is shown on the top activity's screen.</summary>
        static View Find(string idName)
        {
            int id;
            try { id = Host.IdOf("id", idName ?? ""); }
            catch (InvalidOperationException) { return null; }
            var view = Host.Top.FindViewById(id);
            return view != null && view.IsShown ? view : null;
        }

        static T Shown<T>(View view) where T : View
        {
            if (view == null || view.Visibility != ViewStates.Visible) return null;
            if (view is T found) return found;
            if (view is ViewGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++)
                {
                    if (Shown<T>(group.GetChildAt(i)) is T inner) return inner;
                }
            }
            return null;
        }

        string Render()
        {
            var text = new StringBuilder();
            var top = Host.Top;
            if (top == null)
            {
                text.AppendLine("== (the app is closed)");
            }
            else
            {
                var bar = (top as AppCompatActivity)?.SupportActionBar;
                string title = bar == null ? top.Title : bar.ShowTitle ? bar.TitleText ?? top.Title : "";
                text.AppendLine("== " + top.GetType().Name + ": " + title);
                RenderView(text, top.ContentView, 1, null);
                if (top.Menu?.Items.Count > 0)
                    text.AppendLine("menu: " + string.Join(" | ", top.Menu.Items.Select(i => i.Title + " #" + Host.IdName(i.ItemId))));
                if (Host.Dialog != null && Host.Dialog.Owner == top)
                    text.AppendLine($"dialog: {Host.Dialog.TitleText}: {Host.Dialog.MessageText} [{Host.Dialog.ButtonText}]");
            }

            if (Host.Snackbar != null) text.AppendLine("snackbar: " + Host.Snackbar);
            Host.Snackbar = null;
            if (Host.KeyboardShown) text.AppendLine("keyboard: up");
            for (; logShown < Host.LogLines.Count; logShown++)
            {
                string line = Host.LogLines[logShown].Split('\n')[0].Trim();
                text.AppendLine("log: " + (line.Length > 160 ? line.Substring(0, 160) + "…" : line));
            }
            return text.ToString().TrimEnd();
        }

        static void RenderView(StringBuilder text, View view, int depth, string prefix)
        {
            if (view == null || view.Visibility != ViewStates.Visible) return;
            var line = new StringBuilder(new string(' ', depth * 2) + prefix + view.GetType().Name);
            if (Host.IdName(view.Id) is string id) line.Append(" #" + id);
            if (view is TextView textView)
            {
                if (textView.Text.Length > 0) line.Append(" \"" + textView.Text + "\"");
                if (view is CompoundButton button) line.Append(button.Checked ? " [x]" : " [ ]");
                if (textView.TextColor is Android.Graphics.Color color) line.Append(" (" + color.Name + ")");
            }
            if (view.Background.Filter is Android.Graphics.Color filter) line.Append(" (field " + filter.Name + ")");
            if (view is ImageView image && image.ImageResource != 0) line.Append(" <" + Host.NameOf(image.ImageResource).name + ">");
            if (view is SeekBar seekBar) line.Append(" at " + seekBar.Progress);
            if (view is Spinner spinner && spinner.SelectedItemPosition >= 0 && spinner.Items.GetView(spinner.SelectedItemPosition, null, spinner) is TextView choice)
                line.Append(": " + choice.Text);
            if (view is TabLayout tabs)
                line.Append(": " + string.Join(" | ", tabs.Tabs.Select(t => t.Position == tabs.Selected ? "[" + t.Text + "]" : t.Text)));
            text.AppendLine(line.ToString());

            if (view is ViewGroup group && view is not Spinner)
            {
                for (int i = 0; i < group.ChildCount; i++)
                    RenderView(text, group.GetChildAt(i), depth + 1, view is RecyclerView ? "row " + i + ": " : null);
            }
        }
    }
}
