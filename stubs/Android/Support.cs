// Stand-in for the Android support libraries (v4, v7 appcompat and recyclerview, design) that the
// app calls.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Android.Support.V4.App
{
    /// <summary>
    /// Pages hold fragments: a FragmentPagerAdapter keeps each page's fragment in the
    /// FragmentManager by tag, and ViewPager creates and shows only the current one in a posted UI
    /// callback. TabLayout mirrors the pager's pages, RecyclerView binds every row at once, and
    /// Snackbar records its text for Host.
    /// </summary>
    public class FragmentActivity : Activity
    {
        public FragmentManager SupportFragmentManager { get; } = new FragmentManager();
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly Dictionary<string, Fragment> Fragments = new Dictionary<string, Fragment>();
    }

    public class Fragment : Java.Lang.Object
    {
        internal bool Created;

        public FragmentActivity Activity { get; internal set; }
        public Android.Views.View View { get; internal set; }

        public virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnDestroyView() { }

        public virtual void OnDestroy() { }

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
    }

    public abstract class FragmentPagerAdapter : PagerAdapter
    {
        readonly FragmentManager fragmentManager;

        protected FragmentPagerAdapter(FragmentManager fm) { fragmentManager = fm; }

        public abstract Fragment GetItem(int position);

        /// <summary>Hands back the page's fragment, made through GetItem the first time only.</summary>
        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            string tag = "android:switcher:" + container.Id + ":" + position;
            if (!fragmentManager.Fragments.TryGetValue(tag, out var fragment))
                fragmentManager.Fragments[tag] = fragment = GetItem(position);
            return fragment;
        }
    }
}

namespace Android.Support.V4.View
{
    using Android.Support.V4.App;

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
    }

    public class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        Fragment shown;
        int shownPosition = -1;
        bool pending;

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int CurrentItem { get; private set; }

        public PagerAdapter Adapter
        {
            get => adapter;
            set { adapter = value; Populate(); }
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            CurrentItem = item;
            Populate();
        }

        /// <summary>Shows the current page in the next layout pass, making its fragment and view.</summary>
        void Populate()
        {
            if (pending) return;
            pending = true;
            // Android's ViewPager also builds the pages next to the current one, one on each side
            // by default. This stub creates a fragment and view only for the current page.
            Host.Ui.Post(() =>
            {
                pending = false;
                if (adapter == null || shownPosition == CurrentItem || ((Activity)Context).IsFinishing) return;
                if (shown != null)
                {
                    shown.OnDestroyView();
                    RemoveAllViews();
                }

                var fragment = (Fragment)adapter.InstantiateItem(this, CurrentItem);
                fragment.Activity = (FragmentActivity)Context;
                if (!fragment.Created)
                {
                    fragment.Created = true;
                    fragment.OnCreate(null);
                }
                fragment.View = fragment.OnCreateView(LayoutInflater.From(Context), this, null);
                AddView(fragment.View);
                shown = fragment;
                shownPosition = CurrentItem;
            });
        }
    }
}

namespace Android.Support.V7.App
{
    using Android.Support.V4.App;

    public class ActionBar : Java.Lang.Object
    {
        internal string TitleText;
        internal bool ShowTitle = true;

        public void SetTitle(int resId) => TitleText = Host.GetString(resId);

        public void SetDisplayShowTitleEnabled(bool showTitle) => ShowTitle = showTitle;
    }

    public class AppCompatActivity : FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        /// <summary>
        /// The toolbar argument is ignored. A fresh ActionBar only stores the title and its shown
        /// flag, and nothing is drawn.
        /// </summary>
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) => SupportActionBar = new ActionBar();
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }
    }

    public class DefaultItemAnimator : RecyclerView.ItemAnimator
    {
        public bool SupportsChangeAnimations { get; set; }
    }

    /// <summary>
    /// Binds a row for each item when the adapter is set and when the adapter notifies a change,
    /// never by itself.
    /// </summary>
    public class RecyclerView : ViewGroup
    {
        Adapter adapter;

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// The layout manager and item animator are dropped. Android's RecyclerView lays out no
        /// rows without a layout manager, while this stub binds every row whenever the adapter is
        /// set or notifies, with no recycling.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout) { }

        public void SetItemAnimator(ItemAnimator animator) { }

        public void SetAdapter(Adapter adapter)
        {
            if (this.adapter != null)
            {
                this.adapter.Attached = null;
                this.adapter.OnDetachedFromRecyclerView(this);
            }
            this.adapter = adapter;
            if (adapter != null) adapter.Attached = this;
            BindAll();
        }

        internal readonly List<ViewHolder> Rows = new List<ViewHolder>();

        internal void BindAll()
        {
            RemoveAllViews();
            Rows.Clear();
            for (int position = 0; adapter != null && position < adapter.ItemCount; position++)
            {
                var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(position));
                holder.AdapterPosition = position;
                adapter.OnBindViewHolder(holder, position);
                Rows.Add(holder);
                AddView(holder.ItemView);
            }
        }

        internal void Bind(int position)
        {
            if (position >= 0 && position < Rows.Count) adapter.OnBindViewHolder(Rows[position], position);
        }

        public abstract class LayoutManager : Java.Lang.Object { }

        public abstract class ItemAnimator : Java.Lang.Object { }

        public class ViewHolder : Java.Lang.Object
        {
            public ViewHolder(View itemView) { ItemView = itemView; }

            public View ItemView { get; }
            public int AdapterPosition { get; internal set; } = -1;
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal RecyclerView Attached;

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position) => 0;

            public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView) { }

            public void NotifyDataSetChanged() => Attached?.BindAll();

            public void NotifyItemChanged(int position) => Attached?.Bind(position);
        }
    }
}

namespace Android.Support.Design.Widget
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        readonly string text;

        Snackbar(string text) { this.text = text; }

        public static Snackbar Make(View view, string text, int duration)
        {
            // Android's Snackbar throws IllegalArgumentException when no parent is found. The stub
            // throws ArgumentNullException instead.
            if (view == null) throw new ArgumentNullException(nameof(view), "No suitable parent found from the given view.");
            return new Snackbar(text);
        }

        /// <summary>
        /// Show ignores the duration and only records the text. A real Snackbar displays the text
        /// and hides it after that duration.
        /// </summary>
        public void Show() => Host.Snackbar = text;
    }

    public class TabLayout : ViewGroup
    {
        readonly List<IOnTabSelectedListener> listeners = new List<IOnTabSelectedListener>();
        internal readonly List<Tab> Tabs = new List<Tab>();
        internal int Selected;
        ViewPager pager;

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>One tab per page, titled by the pager's adapter; the pager's page is selected.</summary>
        public void SetupWithViewPager(ViewPager viewPager)
        {
            pager = viewPager;
            Tabs.Clear();
            for (int i = 0; i < pager.Adapter.Count; i++)
                Tabs.Add(new Tab { Position = i, Text = pager.Adapter.GetPageTitleFormatted(i)?.ToString() });
            Selected = pager.CurrentItem;
        }

        public void AddOnTabSelectedListener(IOnTabSelectedListener listener) => listeners.Add(listener);

        /// <summary>A tap on a tab.</summary>
        internal void Select(int position)
        {
            var old = Tabs[Selected];
            Selected = position;
            pager?.SetCurrentItem(position, true);
            foreach (var listener in listeners)
            {
                if (old.Position == position)
                {
                    listener.OnTabReselected(old);
                    continue;
                }
                listener.OnTabUnselected(old);
                listener.OnTabSelected(Tabs[position]);
            }
        }

        public class Tab : Java.Lang.Object
        {
            public int Position { get; internal set; }
            public string Text { get; internal set; }
        }

        public interface IOnTabSelectedListener
        {
            void OnTabSelected(Tab tab);
            void OnTabUnselected(Tab tab);
            void OnTabReselected(Tab tab);
        }
    }
}
