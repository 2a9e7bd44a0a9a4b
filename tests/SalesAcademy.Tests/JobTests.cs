using System.IO;
using System.Linq;
using Xunit;

namespace SalesAcademy.Tests
{
    /// <summary>The jobs, through the app as it starts on the host, against the backend stand-in.
    /// The first test walks the start, login and game profile; the others start from the main page.</summary>
    [Collection("app"), TestCaseOrderer("SalesAcademy.Tests.ByName", "SalesAcademy.Tests")]
    public class JobTests
    {
        readonly AppFixture app;
        public JobTests(AppFixture app) { this.app = app; }

        [Fact]
        public void A_Start_login_and_game_profile_reach_the_main_page()
        {
            Assert.Contains("[page] IntroPage", app.Run("show"));
            Assert.Contains("button: Inizia", app.WaitFor("button: Inizia"));
            app.Run("tap Inizia");
            Assert.Contains("[page] LoginPage", app.WaitFor("[page] LoginPage"));

            var screen = app.Run("tap Inizia");
            Assert.Contains("[popup] CustomAlert", screen);
            Assert.Contains("inserire l'indirizzo email", screen);
            app.Run("tap OK", "type emailEntry demo@salesacademy.local", "type passwordEntry wrong");
            app.Run("tap Inizia");
            Assert.Contains("401", app.WaitFor("401"));
            Assert.Null(Settings.AuthResult);

            app.Run("tap OK", "type passwordEntry demo");
            app.Run("tap Inizia");
            Assert.Contains("[page] GameProfilePage", app.WaitFor("[page] GameProfilePage"));
            Assert.NotNull(Settings.AuthResult?.AccessToken);

            screen = app.Run("tap Aggiorna Profilo", "wait 1", "show");
            Assert.Contains("[popup] CustomAlert", screen);
            app.Run("tap OK", "type nicknameEntry Mario", "tap stream#2");
            app.Run("tap Aggiorna Profilo");
            screen = app.WaitFor("[page] HomePage");
            Assert.Contains("[page] HomePage", screen);
            Assert.Contains("label: PERCORSO", screen);
            Assert.Contains("button: Area personale", screen);
            var state = File.ReadAllText(Path.Combine(app.DataDir, "backend", "state.json"));
            Assert.Contains("\"Nickname\": \"Mario\"", state);
            Assert.Contains("\"Avatar\": \"2\"", state);
        }

        [Fact]
        public void B_Timeline_shows_sessions_to_play_and_played_and_a_session_opens_its_page()
        {
            var screen = app.Run("tap PERCORSO", "wait 1", "show");
            Assert.Contains("[page] CardTimelinePage", screen);
            Assert.True(screen.IndexOf("Gara 1") < screen.IndexOf("PARTITE COMPLETATE"));
            Assert.True(screen.IndexOf("Gara 3") > screen.IndexOf("PARTITE COMPLETATE"));
            screen = app.Run("tap Gara 1", "wait 1", "show");
            Assert.Contains("/challenge/gioca/c1a1e0d4-0001-4b2a-9f00-000000000001?CourseKey=demo&token=" + Settings.AuthResult.AccessToken, screen);
        }

        [Fact]
        public void C_An_audio_answer_is_recorded_and_uploaded_back_to_the_page()
        {
            app.Run("tap PERCORSO", "wait 1", "tap Gara 1", "wait 1");
            var screen = app.Run("js {\"action\":\"audio\",\"data\":null,\"callback\":\"answerUploaded\"}");
            Assert.Contains("[popup] AudioControlPopup", screen);
            screen = app.Run("tap Record", "wait 1", "tap StopRecordButton", "tap Upload") + app.WaitFor("answerUploaded");
            Assert.Contains("answerUploaded({\"Src\":\"" + app.ServerUrl + "/shared/demo/uploads/", screen);
            Assert.Single(Directory.GetFiles(Path.Combine(app.DataDir, "backend", "files", "shared", "demo", "uploads"), "*.wav"));
            app.Run("tap Close");
        }

        [Fact]
        public void D_A_webview_entry_opens_its_page_and_a_pdf_link_the_viewer()
        {
            var screen = app.Run("tap NOTIZIE", "wait 1", "show");
            Assert.Contains("[page] WebPage: Notizie", screen);
            Assert.Contains(app.ServerUrl + "/pages/news?CourseKey=demo&token=", screen);
            screen = app.Run("tap Guida al corso", "wait 2", "show");
            Assert.Contains("[page] PdfViewerPage", screen);
            Assert.Contains("pdf: 588 bytes", screen);
            app.Run("back");
        }

        [Fact]
        public void E_Container_opens_profile_and_settings_and_logout_returns_to_login()
        {
            var screen = app.Run("tap Area personale", "tap Profilo", "wait 1", "show");
            Assert.Contains("[page] ProfilePage", screen);
            Assert.Contains("label: Demo Utente", screen);
            screen = app.Run("tap Impostazioni", "wait 1", "show");
            Assert.Contains("[page] SettingsPage", screen);
            Assert.Contains("Versionev1.0.0", screen);
            app.Run("tap Esci");
            Assert.Contains("[page] LoginPage", app.WaitFor("[page] LoginPage"));
            Assert.Null(Settings.AuthResult);
        }

        [Fact]
        public void F_Register_opens_the_frontend_page_in_the_web_view()
        {
            var screen = app.Run("tap Registrati", "wait 1", "show");
            Assert.Contains("[page] WebPage: Registrati", screen);
            Assert.Contains(app.ServerUrl + "/register?", screen);
        }
    }

    public class ByName : Xunit.Sdk.ITestCaseOrderer
    {
        public System.Collections.Generic.IEnumerable<T> OrderTestCases<T>(System.Collections.Generic.IEnumerable<T> testCases) where T : Xunit.Abstractions.ITestCase =>
            testCases.OrderBy(t => t.TestMethod.Method.Name);
    }
}
