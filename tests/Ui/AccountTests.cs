using Android.Widget;
using AirWare.UI.Views;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Tests.App;
using PritaRen.UI;

namespace PritaRen.Tests.Ui
{
    /// <summary>
    /// Account creation and login against the account server stand-in that the host starts, from
    /// the login screen as the settings screen opens it.
    /// </summary>
    public class AccountTests
    {
        private static readonly string[] RegistrationFields =
            { "first_name_edt", "last_name_edt", "phone_edt", "street_edt", "city_edt", "state_edt", "zipcode_edt", "country_edt" };

        /// <summary>The toasts of earlier tests, which this test's checks pass over.</summary>
        private readonly int _earlierToasts = ToastLog.Entries.Count;

        private static AppSession OpenLogin()
        {
            var app = new AppSession();
            // The splash screen keeps the CP's serial number in the settings.
            Globals.IoC.Resolve<SystemSettings>().SerialNumber = app.Cp.GetSerialNumber();
            app.Open(typeof(LoginActivity));
            return app;
        }

        /// <summary>Runs the main loop until the toast with that text shows (the server answers on another thread).</summary>
        private bool Toasted(AppSession app, int resId)
        {
            var text = app.Host.Application.Resources.GetString(resId);
            for (int i = 0; i < 50 && !Toasts.Contains(text); i++)
                app.Host.Wait(100);
            return Toasts.Contains(text);
        }

        private IEnumerable<string> Toasts => ToastLog.Entries.Skip(_earlierToasts);

        private static void Register(AppSession app, string user, string email, string password, string repeat)
        {
            app.Host.Text("user_name_edt", user);
            app.Host.Text("email_edt", email);
            app.Host.Text("password_edt", password);
            app.Host.Text("repeat_password_edt", repeat);
            foreach (var field in RegistrationFields)
                app.Host.Text(field, "x");
            app.Host.Tap("registerButton");
        }

        [Fact]
        public void AnAccountMadeByRegistrationLogsInAndRegistersTheTransmitter()
        {
            using var app = OpenLogin();
            var user = "driver" + Guid.NewGuid().ToString("N");

            app.Host.Tap("SignUpBtn");
            Register(app, user, user + "@example.com", "s3cret&<", "s3cret&<");
            Assert.True(Toasted(app, Resource.String.Toast_ResgistrationComplete));
            Assert.IsType<LoginActivity>(app.Host.CurrentActivity);

            app.Host.Text("UserNameText", user);
            app.Host.Text("PasswordText", "wrong");
            app.Host.Tap("LoginBtn");
            Assert.True(Toasted(app, Resource.String.Toast_LoggedInFail));
            Assert.Contains("Invalid userid or password", Toasts);

            app.Host.Text("PasswordText", "s3cret&<");
            app.Host.Tap("LoginBtn");
            Assert.True(Toasted(app, Resource.String.Toast_DeviceRegistered));
            app.Host.Tap("FooterBackButton");
            // Leaving the screen stores the settings: they are there when read again.
            Assert.True(new SystemSettings().RadioIsRegistered);
        }

        [Fact]
        public void LoginWithoutAUserIdAsksForOne()
        {
            using var app = OpenLogin();

            app.Host.Text("PasswordText", "secret");
            app.Host.Tap("LoginBtn");

            Assert.True(Toasted(app, Resource.String.Toast_UserIdNull));
            app.Host.Wait(300);
            Assert.Single(Toasts);
        }

        [Fact]
        public void RegistrationRefusesPasswordsThatDifferAndABadEmail()
        {
            using var app = OpenLogin();
            app.Host.Tap("SignUpBtn");

            Register(app, "someone", "someone@example.com", "one", "two");
            Assert.True(Toasted(app, Resource.String.Toast_FieldsDontMatch));
            Register(app, "someone", "someone.example.com", "one", "one");
            Assert.True(Toasted(app, Resource.String.Toast_InValidEmail));
            Assert.IsType<RegistrationActivity>(app.Host.CurrentActivity);
        }
    }
}
