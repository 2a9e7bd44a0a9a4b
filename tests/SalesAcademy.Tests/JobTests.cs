using System.Diagnostics;
using System.IO;
using System.Linq;
using SalesAcademy.Controls;
using Xamarin.Forms;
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

            // Tapping Inizia with empty fields gives an alert asking for the email, and no request
            // is made.
            var screen = app.Run("tap Inizia");
            Assert.Contains("[popup] CustomAlert", screen);
            Assert.Contains("inserire l'indirizzo email", screen);
            app.Run("tap OK", "type emailEntry demo@salesacademy.local", "type passwordEntry wrong");
            app.Run("tap Inizia");
            // The backend refuses the wrong password with 401, which shows in the alert, and no
            // login is stored.
            Assert.Contains("401", app.WaitFor("401"));
            Assert.Null(Settings.AuthResult);

            app.Run("tap OK", "type passwordEntry demo");
            app.Run("tap Inizia");
            Assert.Contains("[page] GameProfilePage", app.WaitFor("[page] GameProfilePage"));
            Assert.NotNull(Settings.AuthResult?.AccessToken);

            // Updating the profile before a nickname is set gives an alert.
            screen = app.Run("tap Aggiorna Profilo", "wait 1", "show");
            Assert.Contains("[popup] CustomAlert", screen);
            // The avatar tapped as stream#2 is saved in the backend as Avatar "2".
            app.Run("tap OK", "type nicknameEntry Mario", "tap stream#2");
            app.Run("tap Aggiorna Profilo");
            screen = app.WaitFor("[page] HomePage");
            Assert.Contains("[page] HomePage", screen);
            Assert.Contains("label: PERCORSO", screen);
            Assert.Contains("button: Area personale", screen);
            // The backend writes its state to state.json in its WorkDir, so the saved profile and
            // the device token are checked there.
            var state = File.ReadAllText(Path.Combine(app.Backend.WorkDir, "state.json"));
            Assert.Contains("\"Nickname\": \"Mario\"", state);
            Assert.Contains("\"Avatar\": \"2\"", state);
            // After login the app has subscribed to notifications, and the FCM token it keeps in
            // Application.Current.Properties has reached the backend.
            Assert.True(Com.OneSignal.OneSignal.Current.Subscribed);
            Assert.Contains((string)Application.Current.Properties["FCM"], state);
        }

        [Fact]
        public void B_A_restart_keeps_the_login_and_the_course_in_the_settings()
        {
            var original = Path.Combine(app.DataDir, "app");
            var copy = Path.Combine(app.DataDir, "restart");
            // Copies the fixture's app data folder, settings.json included, so the second host
            // starts with the login and course that test A stored.
            foreach (var file in Directory.GetFiles(original, "*", SearchOption.AllDirectories))
            {
                // Maps each path under the original folder to the same relative path under the
                // copy.
                var target = file.Replace(original, copy);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            foreach (var arg in new[] { Path.Combine(System.AppContext.BaseDirectory, "SalesAcademy.Host.dll"), "--data", copy })
                start.ArgumentList.Add(arg);
            using (var host = Process.Start(start))
            {
                // The whole script is written up front; tap Inizia passes the intro page as in
                // test A, and quit ends the host.
                host.StandardInput.Write("wait 12\ntap Inizia\nwait 8\nshow\nquit\n");
                host.StandardInput.Close();
                // Reading the output to its end before WaitForExit keeps a full output pipe from
                // blocking the child process.
                var screens = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                // With a stored login the app goes from the intro page straight to the home page.
                Assert.DoesNotContain("[page] LoginPage", screens);
                Assert.Contains("[page] HomePage", screens);
                Assert.Contains("label: PERCORSO", screens);
            }
        }

        [Fact]
        public void C_Timeline_shows_sessions_to_play_and_played_and_a_session_opens_its_page()
        {
            var screen = app.Run("tap PERCORSO", "wait 1", "show");
            Assert.Contains("[page] CardTimelinePage", screen);
            // Gara 1, still to play, is listed above the PARTITE COMPLETATE heading, and Gara 3,
            // already played, below it.
            Assert.True(screen.IndexOf("Gara 1") < screen.IndexOf("PARTITE COMPLETATE"));
            Assert.True(screen.IndexOf("Gara 3") > screen.IndexOf("PARTITE COMPLETATE"));
            screen = app.Run("tap Gara 1", "wait 1", "show");
            // The session's page opens at a URL carrying the session id, the course key and the
            // access token.
            Assert.Contains("/challenge/gioca/c1a1e0d4-0001-4b2a-9f00-000000000001?CourseKey=demo&token=" + Settings.AuthResult.AccessToken, screen);
        }

        [Fact]
        public void D_An_audio_answer_is_recorded_and_uploaded_back_to_the_page()
        {
            app.Run("tap PERCORSO", "wait 1", "tap Gara 1", "wait 1");
            // The js command hands the app a message as the page's script would; audio with null
            // data opens the recorder.
            var screen = app.Run("js {\"action\":\"audio\",\"data\":null,\"callback\":\"answerUploaded\"}");
            Assert.Contains("[popup] AudioControlPopup", screen);
            // The answer's URL is handed back to the page's answerUploaded callback and the
            // recording lands in the backend's uploads folder as one .wav file.
            screen = app.Run("tap Record", "wait 1", "tap StopRecordButton", "tap Upload") + app.WaitFor("answerUploaded");
            Assert.Contains("answerUploaded({\"Src\":\"" + app.ServerUrl + "/shared/demo/uploads/", screen);
            Assert.Single(Directory.GetFiles(Path.Combine(app.Backend.WorkDir, "files", "shared", "demo", "uploads"), "*.wav"));
            app.Run("tap Close");

            // An answer already on the server plays, and only a new recording can be uploaded.
            var answer = screen.Substring(screen.IndexOf("{\"Src\""));
            app.Run("js {\"action\":\"audio\",\"data\":" + answer.Substring(0, answer.IndexOf('}') + 1) + ",\"callback\":\"answerUploaded\"}");
            // With an answer that already has a file the recorder can play it, but Upload stays
            // disabled until a new recording is made.
            Assert.Contains("button: Upload [disabled]", app.Run("tap Play", "wait 1", "show"));
            app.Run("tap Close");
            // An answer without a file opens the recorder.
            Assert.Contains("[popup] AudioControlPopup", app.Run("js {\"action\":\"audio\",\"data\":{\"ReadOnly\":false},\"callback\":\"answerUploaded\"}"));
            app.Run("tap Close");
        }

        [Fact]
        public void E_A_webview_entry_opens_its_page_a_pdf_link_the_viewer_and_a_pdf_file_the_browser()
        {
            var screen = app.Run("tap NOTIZIE", "wait 1", "show");
            Assert.Contains("[page] WebPage: Notizie", screen);
            // The web page's URL carries the course key and the access token.
            Assert.Contains(app.ServerUrl + "/pages/news?CourseKey=demo&token=", screen);
            screen = app.Run("tap Guida al corso", "wait 2", "show");
            Assert.Contains("[page] PdfViewerPage", screen);
            // The PDF link loads in the viewer page, which reports the size of the document it
            // holds.
            Assert.Contains("pdf: 588 bytes", screen);
            app.Run("back");
            screen = app.Run("tap Scarica la guida", "wait 1", "show");
            // The download link goes to the browser with the access token added, while the web
            // page stays open.
            Assert.Contains("open uri: " + app.ServerUrl + "/documents/guide.pdf?token=" + Settings.AuthResult.AccessToken, Lines(screen));
            Assert.Contains("[page] WebPage: Notizie", screen);

            // A missing document is an error, and is not kept as the document.
            for (int visit = 0; visit < 2; visit++)
            {
                screen = Navigate(app.ServerUrl + "/documents/missing/pdf");
                Assert.Contains("alert: Errore: ", screen);
                Assert.Contains("pdf: (none)", screen);
                app.Run("back");
            }
        }

        [Fact]
        public void F_WebPage_hands_documents_to_the_browser_by_suffix_and_stays_on_the_last_page()
        {
            app.Run("tap NOTIZIE", "wait 1");
            var screen = Navigate(app.ServerUrl + "/pages/help");
            // An ordinary page link stays in the web view, with nothing sent to the browser.
            Assert.DoesNotContain(Lines(screen), l => l.StartsWith("open uri:"));
            screen = Navigate(app.ServerUrl + "/documents/guide/doc");
            // A link ending in /doc goes to the browser with that last segment removed, and the
            // web view stays on the help page.
            Assert.Contains("open uri: " + app.ServerUrl + "/documents/guide", Lines(screen));
            Assert.Contains("web: " + app.ServerUrl + "/pages/help", screen);
            screen = Navigate(app.ServerUrl + "/documents/guide/docx");
            Assert.Contains("open uri: " + app.ServerUrl + "/documents/guide", Lines(screen));
        }

        [Fact]
        public void G_A_video_answer_needs_the_camera_and_is_uploaded_and_offline_shows_the_notice()
        {
            var message = "js {\"action\":\"video\",\"data\":null,\"callback\":\"videoUploaded\"}";
            app.Run("tap NOTIZIE", "wait 1");
            Plugin.Permissions.CrossPermissions.Status = Plugin.Permissions.Abstractions.PermissionStatus.Denied;
            var screen = app.Run(message);
            Plugin.Permissions.CrossPermissions.Status = Plugin.Permissions.Abstractions.PermissionStatus.Granted;
            Assert.Contains("alert: Attenzione: Occorre concedere l'accesso alla camera", screen);
            Assert.DoesNotContain("[popup] VideoControlPopup", screen);

            Assert.Contains("[popup] VideoControlPopup", app.Run(message));
            // Scegli video picks clip.mp4 from the fixture's media folder; after the upload the
            // popup closes.
            screen = app.Run("tap Scegli video") + app.WaitFor("videoUploaded");
            Assert.Contains("videoUploaded({\"Src\":\"" + app.ServerUrl + "/shared/demo/uploads/", screen);
            Assert.DoesNotContain("[popup] VideoControlPopup", app.Run("show"));

            Plugin.Connectivity.CrossConnectivity.Offline = true;
            try
            {
                // Leaving NOTIZIE and opening it again makes the page check the connection while
                // offline.
                screen = app.Run("tap PERCORSO", "wait 1", "tap NOTIZIE", "wait 1", "show");
                Assert.Contains("Per visualizzare questo elemento", screen);
                Assert.DoesNotContain("web: ", screen);
            }
            finally { Plugin.Connectivity.CrossConnectivity.Offline = false; }
        }

        [Fact]
        public void H_Settings_update_reloads_the_user_and_resume_recaches_a_changed_course()
        {
            // Only the backend's copy changes here; the app sees it after Scarica i dati reloads
            // the user.
            app.User["Name"] = "Maria";
            var screen = app.Run("tap Area personale", "tap Impostazioni", "wait 1", "show");
            Assert.Contains("[page] SettingsPage", screen);
            Assert.Contains("Versionev1.0.0", screen);
            app.Run("tap Scarica i dati");
            // The condition ignores the screens and waits on the app's own stored profile.
            app.WaitUntil(_ => Settings.UserProfile?.Name == "Maria");
            Assert.Contains("label: Maria Utente", app.Run("tap Profilo", "wait 1", "show"));

            var cache = Path.Combine(app.DataDir, "app", "ImageCache");
            // Before the change the timeline's images are not in the app's image cache.
            Assert.False(File.Exists(Path.Combine(cache, "port_gara1_active.png")));
            app.Backend.Data["courses"][0]["configuration"]["TimelineConfiguration"]["TimelineType"] = "ASSETS";
            // Sleep then resume makes the app fetch the course again and cache the images of the
            // changed timeline.
            app.Run("sleep", "resume");
            // The wait ends on the last image expected, and the asserts below then check that the
            // caching happened.
            app.WaitUntil(_ => File.Exists(Path.Combine(cache, "port_finale_locked.png")));
            Assert.True(File.Exists(Path.Combine(cache, "port_gara1_active.png")));
            Assert.True(File.Exists(Path.Combine(cache, "port_finale_locked.png")));
        }

        [Fact]
        public void I_Profile_picture_is_uploaded_and_logout_deletes_the_device_token()
        {
            var screen = app.Run("tap Profilo", "wait 1", "tap Cambia foto");
            Assert.Contains("[popup] SelectImageSourcePopup", screen);
            app.Run("tap Scegli dalla galleria");
            // Waits until the backend has stored a photo for the user, which the gallery pick
            // triggers.
            app.WaitUntil(_ => app.User["Photo"] != null);
            // The stored value with its first two characters removed is the file's path under the
            // backend's files folder.
            var photo = ((string)app.User["Photo"]).Substring(2);
            // The uploaded file must hold the same bytes as photo.png from the fixture.
            Assert.Equal(AppFixture.PngBase64, System.Convert.ToBase64String(File.ReadAllBytes(Path.Combine(app.Backend.WorkDir, "files", photo))));

            screen = app.Run("tap Esci");
            Assert.Contains("Vuoi uscire?", screen);
            // Answering No keeps the login and the device token in the backend.
            app.Run("tap No");
            Assert.NotNull(Settings.AuthResult);
            var token = (string)Application.Current.Properties["FCM"];
            Assert.Contains(token, app.User["DeviceTokens"].AsArray().Select(t => (string)t));

            // Answering Sì logs out: the device token leaves the backend user, notifications are
            // unsubscribed and the stored course is cleared.
            app.Run("tap Esci", "tap Sì");
            Assert.Contains("[page] LoginPage", app.WaitFor("[page] LoginPage"));
            Assert.Null(Settings.AuthResult);
            Assert.DoesNotContain(token, app.User["DeviceTokens"].AsArray().Select(t => (string)t));
            Assert.False(Com.OneSignal.OneSignal.Current.Subscribed);
            Assert.Null(Settings.SalesCourse);
            // Builds a ProfilePage on the host's main thread with the settings that logout left
            // behind.
            app.Host.Main.Invoke(() => new ProfilePage());
        }

        [Fact]
        public void J_With_a_game_profile_login_opens_the_main_page_and_settings_logout_returns_to_login()
        {
            app.Run("type emailEntry demo@salesacademy.local", "type passwordEntry demo", "tap Inizia");
            Assert.Contains("[page] HomePage", app.WaitFor("[page] HomePage"));
            app.Run("tap Area personale", "tap Impostazioni", "wait 1", "tap Esci");
            Assert.Contains("[page] LoginPage", app.WaitFor("[page] LoginPage"));
            Assert.Null(Settings.AuthResult);
        }

        [Fact]
        public void K_Register_and_reset_password_open_the_frontend_pages_in_the_web_view()
        {
            // Register and password reset open the frontend's pages inside the app's web view,
            // starting from the login page.
            var screen = app.Run("tap Registrati", "wait 1", "show");
            Assert.Contains("[page] WebPage: Registrati", screen);
            Assert.Contains(app.ServerUrl + "/register?", screen);
            screen = app.Run("back", "tap Recupera password", "wait 1", "show");
            Assert.Contains(app.ServerUrl + "/reset-password?", screen);
        }

        /// <summary>
        /// Strips any leading '&gt;' marks and spaces so a whole line can be matched exactly.
        /// </summary>
        static string[] Lines(string screens) => screens.Split('\n').Select(l => l.Trim().TrimStart('>', ' ')).ToArray();

        /// <summary>The open WebPage's web view goes to url, as when the user follows a link in the page.</summary>
        string Navigate(string url)
        {
            // The web view is set from the host's main thread, then one second is waited for the
            // page to react.
            app.Host.Main.Invoke(() =>
            {
                // The detail page may be wrapped in a NavigationPage, in which case the web view
                // is on its current page.
                var page = ((MasterDetailPage)Application.Current.MainPage).Detail;
                ((page as NavigationPage)?.CurrentPage ?? page).FindByName<HybridWebView>("wv").Uri = url;
            });
            return app.Run("wait 1", "show");
        }
    }

    /// <summary>
    /// Orders test cases by method name, so the letter prefixes A to K set the run order that the
    /// tests rely on.
    /// </summary>
    public class ByName : Xunit.Sdk.ITestCaseOrderer
    {
        public System.Collections.Generic.IEnumerable<T> OrderTestCases<T>(System.Collections.Generic.IEnumerable<T> testCases) where T : Xunit.Abstractions.ITestCase =>
            testCases.OrderBy(t => t.TestMethod.Method.Name);
    }
}
