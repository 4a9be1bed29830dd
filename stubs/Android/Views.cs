// Stand-in for Mono.Android's views, widgets, graphics and text types that the app calls. Layout
// XML is inflated into these objects; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text.Method;
using Android.Util;
using Android.Widget;
using StandIn;

namespace Android.Graphics
{
    /// <summary>A colour by its name, which the phone prints.</summary>
    public struct Color
    {
        internal readonly string Name;

        Color(string name) { Name = name; }

        public static Color Red => new Color("red");
        public static Color Gray => new Color("gray");
        public static Color DarkGray => new Color("dark gray");
        public static Color White => new Color("white");

        /// <summary>
        /// Android's ParseColor parses the string into an ARGB value and throws
        /// IllegalArgumentException on an unknown colour. This stub keeps any string as the name
        /// and never throws.
        /// </summary>
        public static Color ParseColor(string colorString) => new Color(colorString);
    }

    public static class PorterDuff
    {
        public enum Mode { SrcIn = 5 }
    }

    public class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;

        public int Height() => Bottom - Top;

        public float ExactCenterX() => (Left + Right) * 0.5f;
    }

    public class Typeface : Java.Lang.Object
    {
        public static Typeface Default { get; } = new Typeface();
    }

    public class Paint : Java.Lang.Object
    {
        public enum Style { Fill }

        public enum Align { Center }

        public Color Color { get; set; }
        public bool AntiAlias { get; set; }
        public float TextSize { get; set; }
        public Align TextAlign { get; set; }

        public void SetStyle(Style style) { }

        public Typeface SetTypeface(Typeface typeface) => typeface;

        /// <summary>
        /// The bounds are left untouched, where Android fills them with the text's measured box, so
        /// a Rect passed here keeps whatever it held.
        /// </summary>
        public void GetTextBounds(string text, int start, int end, Rect bounds) { }
    }

    public class Canvas : Java.Lang.Object
    {
        public void DrawCircle(float cx, float cy, float radius, Paint paint) { }

        public void DrawText(string text, float x, float y, Paint paint) { }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal Color? Filter;

        public Rect Bounds { get; } = new Rect();

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => Filter = color;

        public void ClearColorFilter() => Filter = null;
    }
}

namespace Android.Text
{
    public class TextPaint : Paint { }
}

namespace Android.Text.Method
{
    public interface IMovementMethod { }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum MotionEventActions { Down = 0, Up = 1, Cancel = 3 }

    public class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(MotionEventActions action) { Action = action; }

        public MotionEventActions Action { get; }
    }

    public class View : Java.Lang.Object
    {
        internal event Action<string> Written;

        public View(Context context) { Context = context; }

        public View(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
            Id = Host.Id(XmlAttributes.Get(attrs, "id"));
            Visibility = XmlAttributes.Get(attrs, "visibility") switch
            {
                "gone" => ViewStates.Gone,
                "invisible" => ViewStates.Invisible,
                _ => ViewStates.Visible
            };
        }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public ViewGroup Parent { get; internal set; }
        public bool Enabled { get; set; } = true;
        /// <summary>
        /// Height is fixed at 0 and WindowToken at null because nothing is laid out or attached to
        /// a window. On Android these come from layout and from the attached window.
        /// </summary>
        public int Height => 0;
        public Resources Resources => Context.Resources;
        public Drawable Background { get; set; } = new Drawable();
        public IBinder WindowToken => null;

        public event EventHandler Click;

        /// <summary>Shown only when it and every view above it are visible in the activity's content.</summary>
        public bool IsShown
        {
            get
            {
                View view = this;
                while (view.Parent != null && view.Visibility == ViewStates.Visible) view = view.Parent;
                return view.Visibility == ViewStates.Visible && (Context as Activity)?.ContentView == view;
            }
        }

        public virtual View FindViewById(int id) => Id == id ? this : null;

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        /// <summary>
        /// Always takes focus and returns true, whereas Android returns false when the view cannot
        /// be focused.
        /// </summary>
        public bool RequestFocus()
        {
            if (Context is Activity activity) activity.CurrentFocus = this;
            return true;
        }

        public void ClearFocus()
        {
            if (Context is Activity activity && activity.CurrentFocus == this) activity.CurrentFocus = null;
        }

        protected internal virtual void OnDraw(Canvas canvas) { }

        public virtual bool OnTouchEvent(MotionEvent e) => true;

        /// <summary>A tap on the view.</summary>
        internal virtual void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

        /// <summary>Tells bindings that a property of the view was written.</summary>
        internal void OnWritten(string property) => Written?.Invoke(property);
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => children[index];

        /// <summary>
        /// A child that already has a parent is re-parented here without any check. Android throws
        /// IllegalStateException in that case.
        /// </summary>
        public void AddView(View child)
        {
            child.Parent = this;
            children.Add(child);
            OnViewAdded(child);
        }

        public void RemoveAllViews()
        {
            foreach (var child in children) child.Parent = null;
            children.Clear();
        }

        public virtual void OnViewAdded(View child) { }

        public override View FindViewById(int id) =>
            base.FindViewById(id) ?? children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;

        LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        /// <summary>
        /// With attachToRoot true, Android returns the root rather than the inflated view. This
        /// stub always returns the inflated view.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Create(Host.LoadXml(resource));
            if (attachToRoot) root.AddView(view);
            return view;
        }

        View Create(XElement element)
        {
            var type = Host.ViewType(element.Name.LocalName, "Android.Widget", "Android.Views");
            var view = (View)Activator.CreateInstance(type, context, new XmlAttributes(element));
            foreach (var child in element.Elements()) ((ViewGroup)view).AddView(Create(child));
            return view;
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    public interface IMenu { }

    internal sealed class MenuItem : IMenuItem
    {
        public int ItemId { get; set; }
        public string Title { get; set; }
    }

    internal sealed class Menu : IMenu
    {
        public readonly List<MenuItem> Items = new List<MenuItem>();
    }

    public class MenuInflater : Java.Lang.Object
    {
        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var item in Host.LoadXml(menuRes).Elements())
            {
                var attributes = new XmlAttributes(item);
                ((Menu)menu).Items.Add(new MenuItem
                {
                    ItemId = Host.Id(XmlAttributes.Get(attributes, "id")),
                    Title = Host.Text(XmlAttributes.Get(attributes, "title"))
                });
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ShowFlags { Forced = 2 }

    public enum HideSoftInputFlags { NotAlways = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Sets the keyboard flag and returns true whether or not the view has focus. Android
        /// returns false when the view is not the one taking input.
        /// </summary>
        public bool ShowSoftInput(View view, ShowFlags flags) => Host.KeyboardShown = true;

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            Host.KeyboardShown = false;
            return true;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class TextView : View
    {
        string text;

        public TextView(Context context) : base(context) { }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            text = Host.Text(XmlAttributes.Get(attrs, "text"));
        }

        public string Text
        {
            get => text ?? "";
            set { text = value; OnWritten(nameof(Text)); }
        }

        internal Color? TextColor;

        public IMovementMethod MovementMethod { get; set; }

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetText(int resid) => Text = Host.GetString(resid);

        public void SetTextColor(Color color) => TextColor = color;

        /// <summary>The keyboard's enter key.</summary>
        internal void PerformEditorAction() => EditorAction?.Invoke(this, new EditorActionEventArgs());

        public class EditorActionEventArgs : EventArgs { }
    }

    public class EditText : TextView
    {
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CompoundButton : Button
    {
        bool isChecked;

        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            isChecked = XmlAttributes.Get(attrs, "checked") == "true";
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                OnWritten(nameof(Checked));
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        /// <summary>A tap flips the button, then clicks it.</summary>
        internal override void PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        internal int ImageResource;

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void SetImageResource(int resId) => ImageResource = resId;
    }

    public class ProgressBar : View
    {
        int progress;

        public ProgressBar(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Max = int.Parse(XmlAttributes.Get(attrs, "max") ?? "100");
            progress = int.Parse(XmlAttributes.Get(attrs, "progress") ?? "0");
        }

        internal int Max { get; }

        public int Progress
        {
            get => progress;
            set
            {
                value = Math.Clamp(value, 0, Max);
                if (progress == value) return;
                progress = value;
                OnWritten(nameof(Progress));
            }
        }
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public Drawable Thumb { get; } = new Drawable();
        public int ThumbOffset { get; set; }

        /// <summary>
        /// Android's SeekBar also raises ProgressChanged and StartTrackingTouch during a drag. This
        /// stub has neither event, so Slide only writes Progress and raises StopTrackingTouch.
        /// </summary>
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        /// <summary>A finger put down on the bar, dragged to a value and lifted.</summary>
        internal void Slide(int value)
        {
            OnTouchEvent(new MotionEvent(MotionEventActions.Down));
            Progress = value;
            OnTouchEvent(new MotionEvent(MotionEventActions.Up));
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
        }

        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }

            public SeekBar SeekBar { get; }
        }
    }

    /// <summary>
    /// Android's ListView is an AdapterView whose AddView throws UnsupportedOperationException.
    /// This stub takes rows as plain child views, which is how PreferenceFragment adds them.
    /// </summary>
    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context) { }

        public Drawable Divider { get; set; }
    }

    public interface ISpinnerAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, ISpinnerAdapter
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal abstract ISpinnerAdapter Items { get; }

        public Java.Lang.Object GetItemAtPosition(int position) => Items.GetItem(position);

        public interface IOnItemSelectedListener
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
            void OnNothingSelected(AdapterView parent);
        }
    }

    public class Spinner : AdapterView
    {
        ISpinnerAdapter adapter;

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override ISpinnerAdapter Items => adapter;

        public IOnItemSelectedListener OnItemSelectedListener { get; set; }

        internal int SelectedItemPosition { get; private set; } = -1;

        /// <summary>Setting an adapter with items selects the first one, as the phone's layout pass does.</summary>
        public ISpinnerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                if (adapter != null && adapter.Count > 0) Host.Ui.Post(() => SetSelection(0));
            }
        }

        internal void SetSelection(int position)
        {
            SelectedItemPosition = position;
            // The id argument is the position here, where Android passes the adapter's GetItemId
            // for that position. The view is also a fresh GetView rather than the one shown.
            OnItemSelectedListener?.OnItemSelected(this, adapter.GetView(position, null, this), position, position);
        }
    }
}
