/*
 * Serves as the base activity for item screens. On creation it restarts the app if the app is not
 * initialized. It gives subclasses a toolbar setup step, a snackbar message helper and a busy
 * indicator. It also holds a Bindings list that subclasses fill and that is detached when the
 * activity is destroyed.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Android.Support.Design.Widget;
using Homeboy.Shared.Services;
using GalaSoft.MvvmLight.Helpers;

namespace Homeboy.Droid
{
    public class ItemActivity : AppCompatActivity
    {
        public IDataService DataService { get; set; }
        public string ItemID { get; set; }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // This check runs after base.OnCreate, and control still returns to the subclass's
            // OnCreate after App.Restart is called.
            if(!App.IsAppInitialized)
            {
                App.Restart(this);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Detaching each binding that subclasses added stops view-model changes from reaching
            // this activity's views once it is destroyed.
            foreach(var b in Bindings)
            {
                b.Detach();
            }
        }

        protected void SetupToolbar()
        {
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return base.OnCreateOptionsMenu(menu);
        }

        protected void OnNoResponse()
        {
            Toast("No response.", true);
        }

        protected void Toast(string message, bool isQuick)
        {
            // The snackbar is anchored on the view with id container, so every layout a subclass
            // sets must contain that view.
            var view = FindViewById(Resource.Id.container);
            var length = isQuick ? Snackbar.LengthShort : Snackbar.LengthLong;
            Snackbar.Make(view, message, length).Show();
        }

        public bool IsBusy
        {
            get { return BusyIndicator.IsShown; }
            set
            {
                // Gone is used rather than Invisible, so the hidden bar takes no layout space. The
                // getter reads IsShown, which is also false when an ancestor view is hidden.
                if(value)
                    BusyIndicator.Visibility = ViewStates.Visible;
                else
                    BusyIndicator.Visibility = ViewStates.Gone;
            }
        }

        protected ProgressBar BusyIndicator { get { return FindViewById<ProgressBar>(Resource.Id.progressBar_IsBusy); } }
        protected ImageView Image { get { return FindViewById<ImageView>(Resource.Id.imageView_Image); } }
        protected List<Binding> Bindings = new List<Binding>();
    }
}
