/*
 * Settings screen: an activity whose layout hosts a preference fragment built from the Defaults
 * preference XML. OnCreate restarts the app through App.Restart when App.Initialize has not run,
 * builds the view and records a screen hit. Exceptions on that path are reported to analytics
 * instead of crashing the app. The nested fragment fills in the connected house name and app
 * version as summaries. It also points the website, privacy and support entries at their URIs,
 * reading the house name through the outer class's static view model.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Widget;
using GalaSoft.MvvmLight.Views;
using Homeboy.Insteon.Services;
using Homeboy.Shared;
using Homeboy.Shared.Services;
using Homeboy.Shared.ViewModels;

namespace Homeboy.Droid
{
    [Activity(Label = "Settings", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SettingsActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            try
            {
                // App.Restart finishes this activity and relaunches the package's launch intent
                // with ClearTop.
                if (!App.IsAppInitialized)
                {
                    App.Restart(this);
                }
                
                CreateView();
                Analytics.Instance.SendPageHit(Strings.SettingsScreenLabel);
            }
            catch (Exception ex)
            {
                Analytics.Instance.SendException(ex.ToString(), false);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        
        private void CreateView()
        {
            SetContentView(Resource.Layout.SettingsView);
            
            SetupToolbar();
            
            // Add PrefsFragment to settings layout container
            var fragmentManager = FragmentManager;
            // The framework FragmentManager is used because PrefsFragment derives from the
            // framework PreferenceFragment, not a support fragment.
            var transaction     = fragmentManager.BeginTransaction();
            var prefsFragment   = new PrefsFragment();
            
            // Replace rather than Add, so the container holds only one preferences fragment.
            transaction.Replace(Resource.Id.SettingsFrameLayout, prefsFragment);
            transaction.Commit();
        }

        private void SetupToolbar()
        {
            var toolbar = (Android.Support.V7.Widget.Toolbar) FindViewById(Resource.Id.toolbarView);
            SetSupportActionBar(toolbar);
        }
        
        /// <summary>
        /// Static so the nested PrefsFragment can read it without holding a reference to the
        /// activity.
        /// </summary>
        protected static SettingsViewModel ViewModel => App.Locator.Settings;

        public class PrefsFragment : PreferenceFragment
        {
            public override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                // Every preference key looked up below must exist in this XML. FindPreference
                // returns null for a missing key, and the line after it would then throw.
                AddPreferencesFromResource(Resource.Xml.Defaults);

                // update
                var registeredMobileHouseNamePref = FindPreference(GetString(Resource.String.preferences_connected_home_tag));
                registeredMobileHouseNamePref.Summary = ViewModel.HouseName;
                
                var versionPref = FindPreference(GetString(Resource.String.preferences_version_tag));
                versionPref.Summary = App.AppVersion;

                // click
                var aboutHomeboyPref = FindPreference(GetString(Resource.String.preferences_homeboy_web_tag));
                // Only the data URI is set here; each preference's intent comes from the XML, and
                // tapping the entry starts it.
                aboutHomeboyPref.Intent.SetData(Android.Net.Uri.Parse(Strings.HomeboyWebsite));

                var privacyPref = FindPreference(GetString(Resource.String.preferences_privacy_tag));
                privacyPref.Intent.SetData(Android.Net.Uri.Parse(Strings.HomeboyWebsitePrivacyPolicy));

                var contactPref = FindPreference(GetString(Resource.String.preferences_support_tag));
                contactPref.Intent.SetData(Android.Net.Uri.Parse(Strings.HomeboySupportNewTicket));
            }
            
            public override void OnActivityCreated(Bundle savedInstanceState)
            {
                base.OnActivityCreated(savedInstanceState);
                
                // remove divider
                var view = View;
                // By OnActivityCreated the fragment's View exists, and a PreferenceFragment lists
                // its entries in the ListView carrying the platform list id.
                var list = view.FindViewById<ListView>(Android.Resource.Id.List);
                list.Divider = null;
            }
        }
    }
}
