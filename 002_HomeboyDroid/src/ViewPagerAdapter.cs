/*
 * Supplies the four tabs of the main pager, Favorites, Devices, Scenes and Groups, each backed by
 * its own list fragment. The base FragmentPagerAdapter calls GetItem only when no fragment yet
 * exists for a position. InstantiateItem may instead return a fragment the FragmentManager
 * restored, so both paths store their result in the matching field and the fields point at the
 * fragments actually shown.
 */
using Android.Support.V4.App;
using Java.Lang;
using Android.Views;

namespace Homeboy.Droid
{
    public class ViewPagerAdapter : FragmentPagerAdapter
    {
        static readonly string[] titles = new string[] { "Favorites", "Devices", "Scenes", "Groups" };
        /// <summary>
        /// Count comes from the titles array, so adding a tab means adding a title and a case in
        /// each switch.
        /// </summary>
        static int tabSize = titles.Length;
        FavoriteListFragment favoriteListFragment;
        DeviceListFragment deviceListFragment;
        SceneListFragment sceneListFragment;
        GroupListFragment groupListFragment;

        public ViewPagerAdapter(FragmentManager fm) : base(fm)
        {
        }

        public override Fragment GetItem(int position)
        {
            switch (position)
            {
                case 0:
                    return favoriteListFragment = new FavoriteListFragment();
                case 1:
                    return deviceListFragment = new DeviceListFragment();
                case 2:
                    return sceneListFragment = new SceneListFragment();
                case 3:
                    return groupListFragment = new GroupListFragment();
                default:
                    // Not reached for positions below Count; any other position yields another
                    // groups fragment.
                    return groupListFragment = new GroupListFragment();
            }
        }

        public override Object InstantiateItem(ViewGroup container, int position)
        {
            var frag = (Fragment) base.InstantiateItem(container, position);

            switch (position)
            {
                case 0:
                    favoriteListFragment = (FavoriteListFragment) frag;
                    break;
                case 1:
                    deviceListFragment = (DeviceListFragment) frag;
                    break;
                case 2:
                    sceneListFragment = (SceneListFragment) frag;
                    break;
                case 3:
                    groupListFragment = (GroupListFragment) frag;
                    break;
            }

            return frag;
        }

        public override int Count
        {
            get { return tabSize; }
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            // A position outside the titles array throws IndexOutOfRangeException.
            return new String(titles[position]);
        }
    }
}
