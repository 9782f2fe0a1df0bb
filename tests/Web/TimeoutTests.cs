/*
 * Opens the patient list with the web API stopped, expects the retry popup without a loading
 * popup, then restarts the server, seeds a patient and presses Retry, expecting the filled list on
 * the same menu.
 */
using Main;
using Tests.Support;
using WebApi;
using Xunit;

namespace Tests.Web
{
    /// <summary>The timeout path: no answer ends in the retry popup, and Retry works once the server is back.</summary>
    public class TimeoutTests : WebTest
    {
        [Fact]
        public void ListWithoutServerOffersRetryThatLoadsTheListOnceTheServerIsBack()
        {
            // Requests now fail to connect; Start later reuses the stored port, so the same API
            // URL reaches the restarted server.
            WebApiFixture.Stop();
            PatientList list = App.GoTo<PatientList>(MenusList.Patients);
            MenuFixture.RunUntil(() => App.Popup<NoConnectionPopup>() != null, "the retry popup");
            NoConnectionPopup popup = App.Popup<NoConnectionPopup>();
            Assert.Equal("LogoutRetryPopup(Clone)", popup.name);
            Assert.Null(App.Popup<LoadingTextController>());

            WebApiFixture.Start();
            // Start resets the data to the seed, so the patient is added only afterwards.
            WebApiFixture.Seed(new StoreData { Patients = { new PatientRow { InstitutionId = 1, Name = "Ana", Surname = "Novak", DateOfBirth = "1985-03-07" } } });
            MenuFixture.Press(popup, "retryButton");
            MenuFixture.RunUntil(() => list.GetComponentsInChildren<PatientButton>().Length == 1, "the list after retry");
            Assert.Null(App.Popup<NoConnectionPopup>());
            Assert.Equal(MenusList.Patients, App.Active);
        }
    }
}
