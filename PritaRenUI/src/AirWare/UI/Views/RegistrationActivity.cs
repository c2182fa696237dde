/*
 * Collects a new account's details, checks them locally and posts them to the same XML service as
 * a user registration request. The register button first shows a busy indicator.
 * RegisterConditionMet then returns 1 when every field is filled, the two passwords match and the
 * email fits Android's address pattern; otherwise it returns a negative code for the first failed
 * check. Only on 1 does RegisterService post the request and dismiss the indicator itself; the
 * click handler dismisses it on each validation failure. A successful registration and the back
 * button both start a new LoginActivity and finish this screen.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using PritaRen.UI.Common;
using PritaRen.Core.ViewModels;
using PritaRen.UI;
using LorsaVel;
using Resource = PritaRen.UI.Resource;
using Xamarin.Android.Net;
using System.Net.Http;
using System.Xml;

namespace AirWare.UI.Views
{
    /// <summary>
    /// Locked to portrait, and not exported, so only this app can start it.
    /// </summary>
    [Activity( ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Exported = false)]
    public class RegistrationActivity : PritaRenActivity<RegistrationViewModel>
    {
        private EditText _userName;
        private EditText _password;
        private EditText _repeatPassword;
        private EditText _email;
        private EditText _firstName;
        private EditText _lastName;
        private EditText _phone;
        private EditText _street;
        private EditText _city;
        private EditText _state;
        private EditText _zipcode;
        private EditText _country;
        private Button _backButton;
        private Button _registerButton;

        /// <summary>
        /// Endpoint read from resources in OnCreate; the same one the login screen posts to.
        /// </summary>
        string url;

        /// <summary>
        /// The theme is set before the layout is inflated so that the views pick it up.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            LoadAndSetTheme();
            SetContentView(Resource.Layout.RegistrationActivity);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            UIVisibilityChangeHelper.SetDecorViewVisibility(this, true);

            // Fields must be resolved before the click handlers below are attached.
            FindControls();

            url = Resources.GetString(Resource.String.production_url);

            _registerButton.Click += _registerButton_Click;
            _backButton.Click += _back_Click;

            // With AdjustPan the window pans to keep the focused field visible instead of resizing
            // the long form.
            this.Window.SetSoftInputMode(SoftInput.AdjustPan);

        }

        /// <summary>
        /// LoginActivity finished itself when it opened this screen, so going back means starting a
        /// new instance.
        /// </summary>
        private  void _back_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(LoginActivity));
            StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// The indicator is shown before validation, so every non-1 branch below must dismiss it.
        /// On the 1 branch RegisterService dismisses it.
        /// </summary>
        private async void _registerButton_Click(object sender, EventArgs e)
        {

            RunOnUiThread(() => BusyIndicator.showBusyIndicator(this, global::Android.App.Application.Context.Resources.GetString(Resource.String.wait_msg)));

            // Each branch calls RegisterConditionMet again and re-reads the current field text;
            // the checks have no side effects, so repeat calls agree.
            if(RegisterConditionMet()==1)
            {
                var registerResult = await RegisterService();

                if (registerResult == true)
                {
                    Toast.MakeText(this, GetString(Resource.String.Toast_ResgistrationComplete), ToastLength.Long).Show();

                    Intent intent = new Intent(this, typeof(LoginActivity));
                    StartActivity(intent);
                    Finish();
                }
                else if (registerResult == false)
                {
                    // Any specific error toast raised by RegisterService, such as the duplicate
                    // user name message, appears before this generic one.
                    Toast.MakeText(this, GetString(Resource.String.Toast_UnRegistered), ToastLength.Short).Show();
                }
            }
            else if (RegisterConditionMet() == -1)
            {
                RunOnUiThread(() => BusyIndicator.DismissBusyIndicator());
                Toast.MakeText(this, GetString(Resource.String.Toast_FillAllFields), ToastLength.Short).Show();
            }
            else if (RegisterConditionMet() == -2)
            {
                RunOnUiThread(() => BusyIndicator.DismissBusyIndicator());
                Toast.MakeText(this, GetString(Resource.String.Toast_FieldsDontMatch), ToastLength.Short).Show();
            }
            else if (RegisterConditionMet() == -3)
            {
                RunOnUiThread(() => BusyIndicator.DismissBusyIndicator());
                Toast.MakeText(this, GetString(Resource.String.Toast_InValidEmail), ToastLength.Short).Show();
            }
            else 
            {
                RunOnUiThread(() => BusyIndicator.DismissBusyIndicator());
                Toast.MakeText(this, GetString(Resource.String.Toast_FillAllFields), ToastLength.Short).Show();
            }
        }


        /// <summary>
        /// Checks run in a fixed order and the first failure decides the code: -1 for an empty
        /// field, -2 for mismatched passwords, -3 for a bad email. For example, with all fields
        /// filled, passwords "abc" and "abd" and an invalid email, the result is -2.
        /// </summary>
        private int RegisterConditionMet()
        {
           if(string.IsNullOrEmpty(_userName.Text) || 
           string.IsNullOrEmpty(_password.Text) || 
           string.IsNullOrEmpty(_repeatPassword.Text) || 
           string.IsNullOrEmpty(_email.Text) || 
           string.IsNullOrEmpty(_firstName.Text) ||
           string.IsNullOrEmpty(_lastName.Text) ||
           string.IsNullOrEmpty(_phone.Text) ||
           string.IsNullOrEmpty(_street.Text) || 
           string.IsNullOrEmpty(_city.Text)  ||
           string.IsNullOrEmpty(_state.Text) ||
           string.IsNullOrEmpty(_zipcode.Text) ||
           string.IsNullOrEmpty(_country.Text) )
           {
                return -1;
           }
            else if(!_password.Text.Equals(_repeatPassword.Text))
            {
                return -2;
            }
            else if (!IsValidEmail(_email.Text))
            {
                return -3;
            }

            return 1;

        }
        /// <summary>
        /// Null gives false. Otherwise Matches requires the whole string to fit Android's email
        /// pattern, so text such as "abc" with no @ fails.
        /// </summary>
        public bool IsValidEmail(string target)
        {
            if (target == null)
                return false;
            else
                return Android.Util.Patterns.EmailAddress.Matcher(target).Matches();
        }

        // Register Service
        private async Task<bool> RegisterService()
        {
           

            string reply="";
            bool hasRegistered = false;
            try
            {
                // Every user-entered value passes through SecurityElement.Escape, so characters
                // such as & or < become entities. The culture name and the notify flag are fixed.
                string xml = "<Request xmlns = 'http://www.smartclient.example/Services/Schemas/SmartClientService_XPCIDocument_1_0_1.xsd'><TransactionReference> <AccessRequest><AccessLicenseNumber>YOUR_ACCESS_LICENSE_NUMBER</AccessLicenseNumber><UserId>YOUR_ACCESS_USER_ID</UserId><Password>YOUR_ACCESS_PASSWORD</Password></AccessRequest><XpciVersion>1.0.1</XpciVersion></TransactionReference><RegisterUserRequest><CultureInfoName>en</CultureInfoName><UserID>" + System.Security.SecurityElement.Escape(_userName.Text) + "</UserID><Password>" + System.Security.SecurityElement.Escape(_password.Text) + "</Password><FirstName>" + System.Security.SecurityElement.Escape(_firstName.Text) + " </FirstName><LastName>" + System.Security.SecurityElement.Escape(_lastName.Text) + "</LastName><Email>" + System.Security.SecurityElement.Escape(_email.Text) + "</Email><AddressLine1>" + System.Security.SecurityElement.Escape(_street.Text) + "</AddressLine1><City>" + System.Security.SecurityElement.Escape(_city.Text) + "</City><StateAbbr>" + System.Security.SecurityElement.Escape(_state.Text) + "</StateAbbr><PostalCode>" + System.Security.SecurityElement.Escape(_zipcode.Text) + "</PostalCode><CountryCode>" + System.Security.SecurityElement.Escape(_country.Text) + "</CountryCode><EmailNotify>true</EmailNotify></RegisterUserRequest></Request>";

                var handler = new AndroidClientHandler();

                var client = new HttpClient(handler);
                
                
                using (var client2 = new HttpClient(new Xamarin.Android.Net.AndroidClientHandler()))
                {
                    
                    var request = new HttpRequestMessage(HttpMethod.Post, url);
                    request.Content = new StringContent(xml,System.Text.Encoding.UTF8,"application/xml");



                    // The HTTP status is not checked; a body that is not XML makes LoadXml throw
                    // into the catch.
                    var result = await client2.SendAsync(request);

                    reply = await result.Content.ReadAsStringAsync();
                    
                }


                XmlDocument loginReplyXml = new XmlDocument();
                loginReplyXml.LoadXml(reply);

                XmlNodeList _xml = loginReplyXml.GetElementsByTagName("ResponseStatusCode");

                var statusCode = _xml.Item(0).InnerXml;

                // Status "0" carries an ErrorCode. Codes 8001, 8003, 8006 and 8009 each get their
                // own toast, and any other code shows nothing specific.
                if (statusCode == "0")
                {
                    XmlNodeList _xmlError= loginReplyXml.GetElementsByTagName("ErrorCode");


                    var errorvalue = _xmlError.Item(0).InnerXml;

                    if (errorvalue == "8001")
                        Toast.MakeText(this, "Duplicate Email", Android.Widget.ToastLength.Short).Show();

                    if (errorvalue == "8003")
                        Toast.MakeText(this, "Duplicate UserName", Android.Widget.ToastLength.Short).Show();

                    if (errorvalue == "8006")
                        Toast.MakeText(this, "Invalid Password", Android.Widget.ToastLength.Short).Show();

                    if (errorvalue == "8009")
                        Toast.MakeText(this, "Invalid UserName", Android.Widget.ToastLength.Short).Show();
                }

                // Only the exact text "1" counts as success; "0" or any other value returns false.
                if (statusCode == "1")
                {
                    hasRegistered = true;
                }
                else
                {
                    hasRegistered= false;
                }

                // Dismissed for both success and failure replies, so the click handler does not
                // have to.
                RunOnUiThread(() => BusyIndicator.DismissBusyIndicator());
            }
            catch (Exception ex)
            {
                ex.ToString();
                // Reached on network errors, unparsable replies or a missing status element; the
                // method then returns false.
                Toast.MakeText(this, "Unable to Contact Server", Android.Widget.ToastLength.Short).Show();

                RunOnUiThread(() => BusyIndicator.DismissBusyIndicator());
            }
            
            return hasRegistered;

        }
        /// <summary>
        /// Resolves the form views from the layout set in OnViewModelSet; an id the layout lacks
        /// leaves its field null.
        /// </summary>
        void FindControls()
        {
            _registerButton = FindViewById<Button>(Resource.Id.registerButton);
            _userName = FindViewById<EditText>(Resource.Id.user_name_edt);
            _email = FindViewById<EditText>(Resource.Id.email_edt);
            _password = FindViewById<EditText>(Resource.Id.password_edt);
            _repeatPassword = FindViewById<EditText>(Resource.Id.repeat_password_edt);
            _firstName = FindViewById<EditText>(Resource.Id.first_name_edt);
            _lastName = FindViewById<EditText>(Resource.Id.last_name_edt);
            _phone = FindViewById<EditText>(Resource.Id.phone_edt);
            _street = FindViewById<EditText>(Resource.Id.street_edt);
            _city = FindViewById<EditText>(Resource.Id.city_edt);
            _state = FindViewById<EditText>(Resource.Id.state_edt);
            _zipcode = FindViewById<EditText>(Resource.Id.zipcode_edt);
            _country = FindViewById<EditText>(Resource.Id.country_edt);
            _backButton = FindViewById<Button>(Resource.Id.FooterBackButton);
        }
    }
}
