/*
 * Opens the scene named by the "id" intent extra and gets its view model from the IDataService
 * registered in SimpleIoc. It then shows turn-on and turn-off buttons. After a command succeeds,
 * it updates the scene's devices in the main device list and hands the scene ID and a command code
 * back to the starting activity as an Ok result, then closes itself.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Helpers;
using Homeboy.Insteon.Models.Devices;
using Homeboy.Shared;
using Homeboy.Shared.Helpers;
using Homeboy.Shared.Services;
using Homeboy.Shared.ViewModels;
using Homeboy.Droid.Widget;
using DeviceItem = Homeboy.Insteon.Models.Devices.DeviceItem;

namespace Homeboy.Droid
{
    [Activity(Label = "SceneActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SceneActivity : ItemActivity
    {
        public SceneViewModel ViewModel { get; set; }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                // Each missing piece (the id extra, the IDataService registration or the scene)
                // throws an ArgumentException, which the catch below only reports to Analytics. In
                // that case this method sets no layout.
                ItemID = Intent.GetStringExtra("id");
                if (ItemID == null)
                    throw new ArgumentException("Scene ID is null.");

                DataService = SimpleIoc.Default.GetInstance<IDataService>();
                if (DataService == null)
                    throw new ArgumentException("Data Service is null.");

                ViewModel = DataService.GetScene(ItemID);
                if (ViewModel == null)
                    throw new ArgumentException("Scene View Model could not be found.");

                Title = ViewModel.Name;
                CreateView();
                SetBindings();

                Analytics.Instance.SendPageHit(Strings.SceneScreenLabel);
            }
            catch(Exception e)
            {
                Analytics.Instance.SendException(e.ToString());
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        void CreateView()
        {
            SetContentView(Resource.Layout.SceneLayout);
            SetupToolbar();

            TurnOnButton.Click += OnTurnOnButtonClicked;
            TurnOffButton.Click += OnTurnOffButtonClicked;
        }

        void SetBindings()
        {
            Bindings.Add(this.SetBinding(() => ViewModel.IsBusy, () => IsBusy));
        }

        protected Button TurnOnButton { get { return FindViewById<Button>(Resource.Id.button_TurnOn); } }
        protected Button TurnOffButton { get { return FindViewById<Button>(Resource.Id.button_TurnOff); } }

        /// <summary>
        /// The task is discarded because TurnOn and TurnOff catch and report their own failures.
        /// </summary>
        protected void OnTurnOnButtonClicked(Object source, EventArgs args)
        {
            var t = TurnOn();
        }

        protected void OnTurnOffButtonClicked(Object source, EventArgs args)
        {
            var t = TurnOff();
        }

        protected async Task TurnOn()
        {
            try
            {
                // OnSceneExecuted runs only when the awaited command completes without throwing. A
                // failure leaves the activity open and shows "No response.".
                await ViewModel.TurnOnAsync();
                OnSceneExecuted(true);
            }
            catch(Exception e)
            {
                OnNoResponse();
                Analytics.Instance.SendException(e.ToString());
            }
        }

        protected async Task TurnOff()
        {
            try
            {
                await ViewModel.TurnOffAsync();
                OnSceneExecuted(false);
            }
            catch(Exception e)
            {
                OnNoResponse();
                Analytics.Instance.SendException(e.ToString());
            }
        }

        private void OnSceneExecuted(bool isOn)
        {
            try
            {
                var sceneHelper = new SceneHelper();
                // SceneHelper sets the statuses of the scene's devices in the main device list to
                // match isOn before the result is returned.
                sceneHelper.UpdateSceneDeviceStatuses(ViewModel, App.Locator.Main.DeviceList, isOn);

                // The caller receives the SceneID and Command extras with Result.Ok, where Command
                // is 100 after turning on and 200 after turning off. Finish then closes this
                // screen.
                var command = isOn ? 100 : 200;

                var result = new Intent();
                result.PutExtra("SceneID", ItemID);
                result.PutExtra("Command", command);
                SetResult(Result.Ok, result);
                Finish();
            }
            catch(Exception e)
            {
                Analytics.Instance.SendException(e.ToString());
            }
        }
    }
}
