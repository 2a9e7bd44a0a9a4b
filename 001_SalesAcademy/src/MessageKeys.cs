/*
 * String keys that name app-wide messages: errors, navigation, menu changes, main page switches,
 * app resume, file uploads, recorder popups closing, and login state.
 */
namespace SalesAcademy
{
    public static class MessageKeys
    {
        /// <summary>
        /// All values are distinct; use these constants instead of retyping the strings, because
        /// some keys carry a message_ prefix and the casing varies.
        /// </summary>
        public const string Error = "error";
        public const string NavigateToSession = "navigatetosession";
        public const string Navigated = "message_navigated";
        public const string MenuSelected = "message_menuselected";
        public const string RegistrationRequired = "message_registration_required";
        public const string ResetPasswordRequired = "message_resetpassword_required";
        public const string SetMainPage = "setmainpage";
        public const string SetImageRenderingMode = "setimagerenderingmode";
        public const string ApplicationResume = "applicationresume";
        public const string MenuUpdated = "menuupdated";
        public const string UploadFile = "uploadfile";

        /// <summary>
        /// The upload and close keys come in audio and video pairs.
        /// </summary>
        public const string AudioFileUploaded = "audiofileuploaded";
        public const string VideoFileUploaded = "videofileuploaded";
        public const string CloseAudioRecorderPopup = "closeAudioRecorderPopup";
        public const string CloseVideoRecorderPopup = "closeVideoRecorderPopup";

        public const string UserLoggedIn = "userLoggedIn";
        public const string UserLoggedOut = "userLoggedOut";
    }
}
