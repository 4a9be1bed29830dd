using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Preferences;
using Android.Provider;

using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Threading;

using Homeboy.Insteon.Services;
using Homeboy.Shared;
using Homeboy.Shared.Helpers;
using Homeboy.Shared.Services;
using Homeboy.Shared.ViewModels;

namespace Homeboy.Droid
{
    public static class App
    {
        private static ViewModelLocator locator;

        private static ItemStatusUpdateService _itemStatusUpdateService;
        public static ItemStatusUpdateService DeviceStatusUpdateService => _itemStatusUpdateService ?? (_itemStatusUpdateService = new ItemStatusUpdateService());
        
        private static ISharedPreferences Preferences => PreferenceManager.GetDefaultSharedPreferences(Application.Context);

        public static bool RememberMe
        {
            get
            {
                return Preferences.GetBoolean(Application.Context.GetString(Resource.String.preferences_remember_tag), true);
            }
            set
            {
                var editor = Preferences.Edit();
                editor.PutBoolean(Application.Context.GetString(Resource.String.preferences_remember_tag), value).Apply();
            }
        }

        public static bool AutomatedSignIn
        {
            get { return Preferences.GetBoolean(Application.Context.GetString(Resource.String.preferences_login_tag), true); }
            set
            {
                var editor = Preferences.Edit();
                editor.PutBoolean(Application.Context.GetString(Resource.String.preferences_login_tag), value).Apply();
            }
        }

        public static string UserEmail
        {
            get { return Preferences.GetString(Application.Context.GetString(Resource.String.preferences_user_email_tag), null); } // null or empty string
            set
            {
                var editor = Preferences.Edit();
                editor.PutString(Application.Context.GetString(Resource.String.preferences_user_email_tag), value).Apply();
            }
        }

        public static string RefreshToken
        {
            get { return Preferences.GetString(Application.Context.GetString(Resource.String.preferences_refresh_token_tag), null); } // null or empty string
            set
            {
                var editor = Preferences.Edit();
                editor.PutString(Application.Context.GetString(Resource.String.preferences_refresh_token_tag), value).Apply();
            }
        }

        public static string AppVersion
        {
            get
            {
                var context     = Application.Context;
                var packageName = context.PackageName;
                var pkgMgr      = context.PackageManager;
                var pkgInfo     = pkgMgr.GetPackageInfo(packageName, 0);
                var version     = "" + pkgInfo.VersionName + " (" + pkgInfo.VersionCode + ")";

                return version;
            }
        }

        public static AuthResponse AuthResponse { get; set; }
        public static HttpClientBuilder CreateHttpClient()
        {
            var client = new HttpClientBuilder(Configs.Insteon.ClientId, Configs.Insteon.ApiUrl, AuthResponse);
            client.BuildAuthenticatedClient();
            return client;
        }
        
        public static bool IsSignedIn { get; set; }

        /// <summary>
        /// A static property that gives access to the individual ViewModels
        /// Insures that if a new instance of a ViewModel is created it's done
        /// from the ViewModelLocator. If an instance already exists in the MVVM Light IOC container,
        /// that same instance is returned.
        /// </summary>
        public static ViewModelLocator Locator
        {
            get
            {
                if (locator == null)
                {
                    DispatcherHelper.Initialize();
                    locator = new ViewModelLocator();
                }

                return locator;
            }
        }

        public static void Initialize()
        {
            if (IsAppInitialized)
            {
                return;
            }
            
            SimpleIoc.Default.Register<IDataService, DataService>(true);
            DispatcherHelper.Initialize();

            IsAppInitialized = true;
        }

        public static void InitializeServices()
        {
            if (!IsAppInitialized)
            {
                return;
            }
            
            SimpleIoc.Default.Unregister<IDeviceService>();
            SimpleIoc.Default.Register<IDeviceService>(() => new DeviceService(CreateHttpClient()));
            
            SimpleIoc.Default.Unregister<ISceneService>();
            SimpleIoc.Default.Register<ISceneService>(() => new SceneService(CreateHttpClient()));
        }

        public static void RefreshAllDeviceStatuses(IList<IUpdatableStatusItem> priorityDeviceList)
        {
            try
            {
                var deviceList = Locator.Main.DeviceList;
                DeviceStatusUpdateService.AddList(deviceList, priorityDeviceList);
            }
            catch (Exception)
            {
            }
        }

        private static bool _isAppInitialized;
        public static bool IsAppInitialized
        {
            get { return _isAppInitialized;}
            set { _isAppInitialized = value; }
        }
        
        public static void Restart(Activity activity)
        {
            // clear the activity stack
            var intent = activity.BaseContext.PackageManager.GetLaunchIntentForPackage(activity.BaseContext.PackageName);
            intent.AddFlags(ActivityFlags.ClearTop);
            activity.Finish();
            activity.StartActivity(intent);
        }
        
        public static bool IsDebugMode
        {
            get
            {
                #if DEBUG
                return true;
                #else
                return false;
                #endif
            }
        }
        
        /// <summary>
        /// On Android, we make extensive use of addElapsedRealtime() because we support API 15; however these seem to
        /// be problematic when run on a device within Firebase because the time itself is reset to the epoch
        /// and awake time is set to some artificially small value.  We use this to disable caching and
        /// other problematic behavior when running inside test labs.
        ///
        /// Phone Cmd: adb shell settings put system "firebase.test.lab" "true"
        /// Tablet Cmd: adb shell settings put system "firebase.test.lab"
        /// </summary>
        public static bool IsFirebaseTesting
        {
            get
            {
                try
                {
                    var firebaseTestValue = Settings.System.GetString(Application.Context.ContentResolver, "firebase.test.lab");
                    return "true".Equals(firebaseTestValue, StringComparison.OrdinalIgnoreCase);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
