/*
 * A PreferenceCategory exposing the three standard constructors so it can be created in code or
 * inflated from XML with attributes and a style. Its binding simply defers to the base class.
 */
using Android.Content;
using Android.Preferences;
using Android.Util;
using Android.Views;

namespace Homeboy.Droid.UI
{
    public class CustomPreferenceCategory : PreferenceCategory
    {
        public CustomPreferenceCategory(Context context) : base(context) { }
        public CustomPreferenceCategory(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CustomPreferenceCategory(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        /// <summary>
        /// Calls the base binding unchanged, so the category renders like a plain
        /// PreferenceCategory.
        /// </summary>
        protected override void OnBindView(View view)
        {
            base.OnBindView(view);
        }

    }
}
