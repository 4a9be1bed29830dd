/*
 * Sends screen views, events and exceptions to Google Analytics through one lazily created
 * singleton shared by the whole app. The first read of Instance runs the private constructor,
 * which sets up one static tracker. In debug builds that setup returns early and the tracker is
 * never created, so every send method checks the same debug flag first and never reaches it.
 * Screen views are also skipped while running inside a Firebase test lab.
 */
using Android.App;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Homeboy.Shared.Services;

namespace Homeboy.Droid
{
    public sealed class Analytics : IAnalyticsService
    {
        /// <summary>
        /// Guards the check-and-create in Instance so concurrent first reads build only one object,
        /// and therefore run Initialize only once.
        /// </summary>
        private static readonly object padlock = new object();
        
        private static Tracker tracker;
        private static Analytics instance;

        private Analytics()
        {
            Initialize();
        }

        public static Analytics Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new Analytics();
                    }
                    return instance;
                }
            }
        }

        private void Initialize()
        {
            // Returning here leaves tracker null for the life of the process; the send methods
            // rely on their own IsDebugMode check so they never touch it.
            if (App.IsDebugMode)
            {
                return;
            }

            var analytics = GoogleAnalytics.GetInstance(Application.Context);
            // Queued hits are dispatched every 30 seconds rather than one at a time.
            analytics.SetLocalDispatchPeriod(30);

            tracker = analytics.NewTracker("UA-XXXXXXXX-X");
            tracker.EnableAdvertisingIdCollection(true);
            tracker.EnableExceptionReporting(true);
        }

        /* Use GA to track page hits, events and exceptions: */

        public void SendPageHit(string name)
        {
            // Screen views are also dropped inside a Firebase test lab; events and exceptions
            // below check only the debug flag.
            if (App.IsDebugMode || App.IsFirebaseTesting)
            {
                return;
            }
            
            tracker.SetScreenName(name);
            tracker.Send(new ScreenViewBuilder().Build());
        }

        public void SendEvent(string category, string action, string label, int value)
        {
            if (App.IsDebugMode)
            {
                return;
            }

            var builder = new EventBuilder();
            builder.SetCategory(category);
            builder.SetAction(action);
            builder.SetLabel(label);
            builder.SetValue(value);
            tracker.Send(builder.Build());
        }

        public void SendException(string description, bool isFatal = false)
        {
            if (App.IsDebugMode)
            {
                return;
            }

            var builder = new ExceptionBuilder();
            builder.SetDescription(description);
            builder.SetFatal(isFatal);
            tracker.Send(builder.Build());
        }
    }
}
