/*
 * Sign-in screen that authenticates either with a stored refresh token or with the email and
 * password typed into the form, then loads the user's houses and opens MainActivity. Both paths
 * end in SignIn, which needs App.AuthResponse set first because the HTTP clients it builds read
 * it. Each async method raises expected failures as exceptions and handles them itself: it shows
 * field errors or an alert, hides the progress overlay and reports to analytics. That is why the
 * click handlers can start the tasks without awaiting them.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;

using Homeboy.Insteon.Services;
using Homeboy.Shared;
using Homeboy.Shared.Exceptions;
using Homeboy.Shared.Services;
using Homeboy.Shared.ViewModels;
using Android.Views.InputMethods;

namespace Homeboy.Droid
{
    [Activity(Label = "Sign In", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SignInActivity : ActivityBase
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            CreateView();

            // Null only on the first creation, so initialization and auto sign-in do not repeat
            // when the activity is recreated from saved state.
            if (savedInstanceState == null)
            {
                // App.Initialize returns at once if it already ran; it registers the data service
                // that SignIn resolves.
                App.Initialize();

                // Both values come from preferences, and AutomatedSignIn defaults to true, so a
                // stored refresh token alone is enough to skip the form.
                if (App.AutomatedSignIn && App.RefreshToken != null)
                {
                    // The task is not awaited; AuthenticateByToken catches all exceptions itself.
                    // The return skips the screen hit, which is sent only when the form is shown.
                    var tokenAuthTask = AuthenticateByToken();
                    return;
                }
                
                Analytics.Instance.SendPageHit(Strings.SignInScreenLabel);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        private void CreateView()
        {
            SetContentView(Resource.Layout.SignInView);

            var emailField           = FindViewById<EditText>(Resource.Id.EmailField);
            var passwordField        = FindViewById<EditText>(Resource.Id.PasswordField);
            var rememberMeCheckBox   = FindViewById<CheckBox>(Resource.Id.RememberMeCheckBox);
            var loginButton          = FindViewById<Button>(Resource.Id.LoginButton);
            var noAccountTextView    = FindViewById<TextView>(Resource.Id.CreateAccountTextView);

            // clickable links
            if (noAccountTextView != null)
            {
                // Lets links inside the account label's text respond to taps.
                noAccountTextView.MovementMethod = LinkMovementMethod.Instance;
            }

            // get saved settings
            var isRemember = App.RememberMe;
            var email      = App.UserEmail;

            // setup event handlers
            passwordField.EditorAction                      += OnPasswordEnterPressed;
            // The checkbox is set before CheckedChange is subscribed, so restoring the saved state
            // does not write it straight back to preferences.
            rememberMeCheckBox.Checked                      =  isRemember;
            loginButton.Click                               += OnSignInButtonClicked;
            rememberMeCheckBox.CheckedChange                += OnRememberMeCheckBoxChanged;

            // default form state
            if (isRemember && email != null)
            {
                // The saved email is filled in only when Remember Me is on, and focus moves to the
                // password field.
                emailField.Text = email;
                passwordField.RequestFocus();
            }
        }

        public MainViewModel ViewModel => App.Locator.Main;

        private async Task AuthenticateByEmail()
        {
            try
            {
                // Clears any red error styling left from an earlier attempt before validating
                // again.
                ResetFormState();
                var username = FindViewById<EditText>(Resource.Id.EmailField).Text;
                var password = FindViewById<EditText>(Resource.Id.PasswordField).Text;

                // Blank input is reported by throwing, so the catch blocks below are the single
                // place where form errors are shown.
                if (string.IsNullOrWhiteSpace(username))
                {
                    throw new EmptyUsernameException();
                }

                if (string.IsNullOrWhiteSpace(password))
                {
                    throw new EmptyPasswordException();
                }

                // The keyboard is hidden and the overlay shown only after validation passes, so an
                // empty field leaves the form editable.
                ShowKeyboard(false);
                ShowProgress(true);

                var authService = new AuthService(Configs.Insteon.ClientId, Configs.Insteon.ApiUrl);
                var response    = await authService.AuthWithPasswordAsync(username, password); //throws HTTPRequestException, SignInException
                // A null response and a response without an access token are both treated as a
                // failed sign-in.
                var token       = response?.AccessToken;

                // Assume an exception gets thrown if something goes wrong
                if (token == null)
                {
                    throw new SignInException();
                }

                // AuthResponse must be set before SignIn because App.CreateHttpClient reads it.
                // The new refresh token is saved so the next launch can sign in without the form.
                App.AuthResponse  = response;
                App.RefreshToken = response.RefreshToken;
                await SignIn();
            }
            catch (EmptyUsernameException)
            {
                // On the validation paths the overlay was never shown; hiding it anyway means
                // every catch leaves the form usable.
                OnInvalidEmail();
                ShowProgress(false);
            }
            catch (EmptyPasswordException)
            {
                ShowProgress(false);
                OnInvalidPassword(GetString(Resource.String.invalid_password_missing_error));
            }
            catch (SignInException)
            {
                ShowProgress(false);
                OnInvalidPassword(GetString(Resource.String.invalid_password_error));
                Analytics.Instance.SendException(Strings.SignInErrorText, false);
            }
            catch (HttpRequestException ex)
            {
                // Network failures, whether they arrive as HttpRequestException or WebException,
                // get the same no-connection alert.
                ShowProgress(false);
                ShowAlert(Strings.NoConnectionErrorTitle, Strings.NoConnectionErrorText);
                Analytics.Instance.SendException(ex.ToString(), false);
            }
            catch (System.Net.WebException ex)
            {
                ShowProgress(false);
                ShowAlert(Strings.NoConnectionErrorTitle, Strings.NoConnectionErrorText);
                Analytics.Instance.SendException(ex.ToString(), false);
            }
            catch (Exception ex)
            {
                // Any other failure only hides the overlay and is reported, with no message shown
                // to the user.
                ShowProgress(false);
                Analytics.Instance.SendException(ex.ToString(), false);
            }
        }

        private async Task AuthenticateByToken()
        {
            try
            {
                // No form fields are read on this path, so the overlay goes up before anything
                // else.
                ShowProgress(true);
                ResetFormState();

                var authService = new AuthService(Configs.Insteon.ClientId, Configs.Insteon.ApiUrl);
                // Uses the token saved by an earlier sign-in; on success it is replaced below by
                // the newly issued refresh token.
                var response    = await authService.AuthWithRefreshTokenAsync(App.RefreshToken);
                var token       = response?.AccessToken;

                // Assume an exception gets thrown if something goes wrong
                if (token == null)
                {
                    throw new SignInException();
                }

                App.AuthResponse = response;
                App.RefreshToken = response.RefreshToken;
                await SignIn();
            }
            catch (SignInException)
            {
                // The user stays on the sign-in form and is asked to enter credentials instead.
                ShowProgress(false);
                ShowAlert("Sign In Error", "Could not automatically sign you in. Please enter you Insteon email and password.");
                Analytics.Instance.SendException("Could not automatically sign in user.", false);
            }
            catch (HttpRequestException ex)
            {
                ShowProgress(false);
                ShowAlert(Strings.NoConnectionErrorTitle, Strings.NoConnectionErrorText);
                Analytics.Instance.SendException(ex.ToString(), false);
            }
            catch (System.Net.WebException ex)
            {
                ShowProgress(false);
                ShowAlert(Strings.NoConnectionErrorTitle, Strings.NoConnectionErrorText);
                Analytics.Instance.SendException(ex.ToString(), false);
            }
            catch (Exception ex)
            {
                ShowProgress(false);
                Analytics.Instance.SendException(ex.ToString(), false);
            }
        }

        private async Task SignIn()
        {
            try
            {
                // Resolved from the container, so this is the instance registered by
                // App.Initialize.
                var _dataService = SimpleIoc.Default.GetInstance<IDataService>();

                // retrieves houses
                await _dataService.InitializeData(App.CreateHttpClient(), Configs.Insteon.ClientId, Configs.Insteon.ApiUrl); // throws HttpRequestException, NoHouseFoundException

                // Houses were loaded but none is usable, so sign-in stops here and the no-hub
                // alert is shown.
                if (!_dataService.HasCompatibleHouse)
                {
                    throw new NoHouseFoundException();
                }

                if (App.RememberMe)
                {
                    // The email is read from the field, so on the token path this saves whatever
                    // the form holds at that moment, such as the prefilled saved email.
                    App.UserEmail = FindViewById<EditText>(Resource.Id.EmailField).Text;
                }

                // Re-registers the device and scene services so their clients are built from the
                // AuthResponse just stored; App.InitializeServices does nothing if App.Initialize
                // has not run.
                App.InitializeServices();
                // Favorites are passed as the priority list for the status refresh of all devices,
                // and App swallows any error from that refresh.
                App.RefreshAllDeviceStatuses(ViewModel.FavoriteList.DeviceItems.ToList<IUpdatableStatusItem>());
                App.IsSignedIn = true;

                NavigateToMain();
            }
            catch (NoHouseFoundException ex)
            {
                ShowProgress(false);
                ShowAlert(Strings.NoHubFoundTitle, Strings.NoHubFoundText);
                Analytics.Instance.SendException(ex.ToString(), false);
            }
            catch (Exception ex)
            {
                ShowProgress(false);
                ShowAlert(Strings.UnknownErrorTitle, Strings.UnknownErrorText);
                Analytics.Instance.SendException(ex.ToString(), false);
            }
        }

        private void OnSignInButtonClicked(object source, EventArgs args)
        {
            // The returned task is kept only in a local variable, since AuthenticateByEmail
            // handles every exception itself.
            var tokenAuthTask = AuthenticateByEmail();
        }

        private void OnPasswordEnterPressed(object source, EventArgs args)
        {
            // Any editor action on the password field, such as the keyboard's Done or Enter key,
            // starts the same email sign-in.
            var tokenAuthTask = AuthenticateByEmail();
        }

        private void OnRememberMeCheckBoxChanged(object source, EventArgs args)
        {
            var checkBox   = (CheckBox)source;
            var isChecked  = checkBox.Checked;

            // Saved immediately, so the choice persists even if sign-in is never completed.
            App.RememberMe = isChecked;
        }

        private void ResetFormState()
        {
            ResetEmailFormFieldState();
            ResetPasswordFormFieldState();
        }

        private void ResetEmailFormFieldState()
        {
            var editTextField     = FindViewById<EditText>(Resource.Id.EmailField);
            var errorTextField    = FindViewById<TextView>(Resource.Id.EmailErrorTextView);

            // Removes the red tint applied by OnInvalidEmail and restores the gray hint text.
            editTextField.Background.ClearColorFilter();
            errorTextField.SetText(Resource.String.login_email_error);
            errorTextField.SetTextColor(Color.Gray);
        }

        private void ResetPasswordFormFieldState()
        {
            var editTextField     = FindViewById<EditText>(Resource.Id.PasswordField);
            var errorTextField    = FindViewById<TextView>(Resource.Id.PasswordErrorTextView);

            editTextField.Background.ClearColorFilter();
            errorTextField.SetText(Resource.String.login_password_error);
            errorTextField.SetTextColor(Color.Gray);
        }

        private void OnInvalidEmail()
        {
            var editTextField     = FindViewById<EditText>(Resource.Id.EmailField);
            var errorTextField    = FindViewById<TextView>(Resource.Id.EmailErrorTextView);

            // SrcIn tints the whole field background red; ResetEmailFormFieldState clears it.
            editTextField.Background.SetColorFilter(Color.Red, PorterDuff.Mode.SrcIn);
            errorTextField.SetText(Resource.String.invalid_email_missing_error);
            errorTextField.SetTextColor(Color.Red);
            editTextField.RequestFocus();
        }

        private void OnInvalidPassword(string message)
        {
            var editTextField     = FindViewById<EditText>(Resource.Id.PasswordField);
            var errorTextField    = FindViewById<TextView>(Resource.Id.PasswordErrorTextView);

            editTextField.Background.SetColorFilter(Color.Red, PorterDuff.Mode.SrcIn);
            // The message is passed in because this field shows different text for a missing
            // password and a rejected one.
            errorTextField.Text = message;
            errorTextField.SetTextColor(Color.Red);
            editTextField.RequestFocus();
        }

        private void NavigateToMain()
        {
            StartActivity(typeof(MainActivity));
            // Finishing removes the sign-in screen from the back stack, so Back from the main
            // screen does not return here.
            Finish();
        }

        private void ShowProgress(bool isShowing)
        {
            var progressBarBack = FindViewById<View>(Resource.Id.progressBarBack);
            var progress        = FindViewById<ProgressBar>(Resource.Id.progressBar);

            // The backdrop shows behind the spinner and covers the form while a request runs.
            progressBarBack.Visibility = isShowing ? ViewStates.Visible : ViewStates.Gone;
            progress.Visibility        = isShowing ? ViewStates.Visible : ViewStates.Gone;
        }

        private void ShowAlert(string title, string message)
        {
            try
            {
                var alert = new AlertDialog.Builder(this);
                
                alert.SetTitle(title);
                alert.SetMessage(message);

                alert.SetNeutralButton("OK", (senderAlert, args) =>
                {
                    // The OK button only disposes the builder; pressing a dialog button already
                    // dismisses the dialog.
                    alert.Dispose();
                });

                var alertDialog = alert.Create();
                alertDialog.Show();
            }
            catch (Exception ex)
            {
                // Alert failures are reported rather than thrown, so a catch block that calls this
                // is not interrupted.
                Analytics.Instance.SendException(ex.ToString(), false);
            }
        }

        private void ShowKeyboard(bool show)
        {
            var currentFocus = CurrentFocus;
            // Without a focused view there is nothing to target, so nothing happens.
            if (currentFocus != null)
            {
                var imm = (InputMethodManager)GetSystemService(InputMethodService);

                if (show)
                {
                    imm.ShowSoftInput(currentFocus, ShowFlags.Forced);
                }
                else
                {
                    // Focus is cleared first; the view's window token stays valid for the hide
                    // request that follows.
                    currentFocus.ClearFocus();
                    // NotAlways hides the keyboard unless it was shown with the forced flag, as
                    // the show branch does.
                    imm.HideSoftInputFromWindow(currentFocus.WindowToken, HideSoftInputFlags.NotAlways);
                }
            }
        }
    }
}
