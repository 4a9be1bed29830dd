/*
 * Makes the compound buttons placed in this layout act as a radio group. Each added child that is
 * a CompoundButton gets a checked-change handler. When one of them is checked, the handler
 * unchecks every other CompoundButton child; when one is unchecked, it checks it again. The
 * isUpdating flag keeps the handler from reacting to the changes it makes itself.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Homeboy.Droid.Widget
{
    /// <summary>
    /// A row of toggle buttons of which one stays checked: checking one unchecks the others, and
    /// the checked one can't be unchecked by itself.
    /// </summary>
    public class ToggleGroup : LinearLayout
    {
        /// <summary>
        /// Set while the handler changes buttons, because each of those changes raises
        /// CheckedChange again.
        /// </summary>
        private bool isUpdating;

        public ToggleGroup(Context context) : base(context) { }
        public ToggleGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
            var toggle = child as CompoundButton;
            // Children that are not CompoundButtons are still laid out, but they take no part in
            // the group.
            if (toggle != null)
            {
                toggle.CheckedChange += OnToggleCheckedChange;
            }
        }

        private void OnToggleCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (isUpdating)
            {
                return;
            }

            isUpdating = true;
            var toggle = (CompoundButton)sender;
            if (e.IsChecked)
            {
                for (int i = 0; i < ChildCount; i++)
                {
                    var other = GetChildAt(i) as CompoundButton;
                    if (other != null && other != toggle)
                    {
                        other.Checked = false;
                    }
                }
            }
            else
            {
                // Undoes an uncheck so one button stays checked; for example, tapping the checked
                // button leaves it checked.
                toggle.Checked = true;
            }
            isUpdating = false;
        }
    }
}
