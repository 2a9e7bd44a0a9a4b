namespace SalesAcademy.Localize.Resx {
    using System.Reflection;
    
    
    /// <summary>
    ///   Classe di risorse fortemente tipizzata per la ricerca di stringhe localizzate e così via.
    /// </summary>
    // Questa classe è stata generata automaticamente dalla classe StronglyTypedResourceBuilder
    // tramite uno strumento quale ResGen o Visual Studio.
    // Per aggiungere o rimuovere un membro, modificare il file con estensione ResX e quindi rieseguire ResGen
    // con l'opzione /str oppure ricompilare il progetto VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        /// <summary>
        ///   Restituisce l'istanza di ResourceManager nella cache utilizzata da questa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SalesAcademy.Localize.Resx.AppResources", typeof(AppResources).GetTypeInfo().Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Esegue l'override della proprietà CurrentUICulture del thread corrente per tutte le
        ///   ricerche di risorse eseguite utilizzando questa classe di risorse fortemente tipizzata.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Sales Academy.
        /// </summary>
        public static string AppName {
            get {
                return ResourceManager.GetString("AppName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Errore.
        /// </summary>
        public static string MessageErrorTitle {
            get {
                return ResourceManager.GetString("MessageErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a OK.
        /// </summary>
        public static string ButtonOKText {
            get {
                return ResourceManager.GetString("ButtonOKText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Inizia.
        /// </summary>
        public static string ButtonLoginText {
            get {
                return ResourceManager.GetString("ButtonLoginText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Indirizzo Email.
        /// </summary>
        public static string TextBoxEmailPlaceholder {
            get {
                return ResourceManager.GetString("TextBoxEmailPlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Password.
        /// </summary>
        public static string TextBoxPasswordPlaceholder {
            get {
                return ResourceManager.GetString("TextBoxPasswordPlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a inserire la password.
        /// </summary>
        public static string ErrorPasswordRequested {
            get {
                return ResourceManager.GetString("ErrorPasswordRequested", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a inserire l&apos;indirizzo email.
        /// </summary>
        public static string ErrorEmailRequested {
            get {
                return ResourceManager.GetString("ErrorEmailRequested", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Spiacente, si è verificato un errore..
        /// </summary>
        public static string ErrorLoginGeneric {
            get {
                return ResourceManager.GetString("ErrorLoginGeneric", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Attendi un istante..
        /// </summary>
        public static string TextWait {
            get {
                return ResourceManager.GetString("TextWait", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Stiamo scaricando gli aggiornamenti....
        /// </summary>
        public static string TextDownloadingUpdates {
            get {
                return ResourceManager.GetString("TextDownloadingUpdates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Stiamo scaricando le immagini....
        /// </summary>
        public static string TextDownloadingImages {
            get {
                return ResourceManager.GetString("TextDownloadingImages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Spiacente, si è verificato un errore nel download dei dati. Riprova più tardi..
        /// </summary>
        public static string ErrorFileDownload {
            get {
                return ResourceManager.GetString("ErrorFileDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Home.
        /// </summary>
        public static string MenuItemHome {
            get {
                return ResourceManager.GetString("MenuItemHome", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Impostazioni.
        /// </summary>
        public static string MenuItemSettings {
            get {
                return ResourceManager.GetString("MenuItemSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a I dati necessitano di un aggiornamento. Per proseguire scarica i dati..
        /// </summary>
        public static string TextDataNeedsUpdate {
            get {
                return ResourceManager.GetString("TextDataNeedsUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Scarica i dati.
        /// </summary>
        public static string ButtonUpdateText {
            get {
                return ResourceManager.GetString("ButtonUpdateText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Esci.
        /// </summary>
        public static string ButtonLogout {
            get {
                return ResourceManager.GetString("ButtonLogout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a I dati sono aggiornati..
        /// </summary>
        public static string TextDataUpdated {
            get {
                return ResourceManager.GetString("TextDataUpdated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Sei pronto per iniziare a giocare!.
        /// </summary>
        public static string TextReadyToPlay {
            get {
                return ResourceManager.GetString("TextReadyToPlay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Home.
        /// </summary>
        public static string MenuHome {
            get {
                return ResourceManager.GetString("MenuHome", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Impostazioni.
        /// </summary>
        public static string MenuSettings {
            get {
                return ResourceManager.GetString("MenuSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Versione.
        /// </summary>
        public static string TextVersion {
            get {
                return ResourceManager.GetString("TextVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Ultimo aggiornamento.
        /// </summary>
        public static string TextLastUpdate {
            get {
                return ResourceManager.GetString("TextLastUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Invia.
        /// </summary>
        public static string ButtonInvia {
            get {
                return ResourceManager.GetString("ButtonInvia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Vota.
        /// </summary>
        public static string ButtonVota {
            get {
                return ResourceManager.GetString("ButtonVota", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Stiamo inviando la risposta....
        /// </summary>
        public static string TextInvioRisposta {
            get {
                return ResourceManager.GetString("TextInvioRisposta", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Stiamo elaborando la risposta....
        /// </summary>
        public static string TextElaborandoRisposta {
            get {
                return ResourceManager.GetString("TextElaborandoRisposta", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Si.
        /// </summary>
        public static string ButtonSi {
            get {
                return ResourceManager.GetString("ButtonSi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a No.
        /// </summary>
        public static string ButtonNo {
            get {
                return ResourceManager.GetString("ButtonNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Conferma.
        /// </summary>
        public static string TitleConferma {
            get {
                return ResourceManager.GetString("TitleConferma", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Si è verificato un errore di connessione..
        /// </summary>
        public static string TextResetConnection {
            get {
                return ResourceManager.GetString("TextResetConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a I dati sono stati modificati manualmente. Scarica i dati per proseguire..
        /// </summary>
        public static string TextResetNeedUpdate {
            get {
                return ResourceManager.GetString("TextResetNeedUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Recupera password.
        /// </summary>
        public static string RecuperaPasswordPlaceholder {
            get {
                return ResourceManager.GetString("RecuperaPasswordPlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Registrati.
        /// </summary>
        public static string RegistratiPlaceholder {
            get {
                return ResourceManager.GetString("RegistratiPlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Registrati.
        /// </summary>
        public static string RegisterPageTitle {
            get {
                return ResourceManager.GetString("RegisterPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Recupera password.
        /// </summary>
        public static string ResetPasswordPageTitle {
            get {
                return ResourceManager.GetString("ResetPasswordPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a gioca.
        /// </summary>
        public static string ButtonStartToPlayText {
            get {
                return ResourceManager.GetString("ButtonStartToPlayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Inizia a Giocare.
        /// </summary>
        public static string IniziaAGiocarePageTitle {
            get {
                return ResourceManager.GetString("IniziaAGiocarePageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Partite in attesa.
        /// </summary>
        public static string ToPlaySessionsTitle {
            get {
                return ResourceManager.GetString("ToPlaySessionsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Non hai nessuna partita in attesa.
        /// </summary>
        public static string ToPlaySessionsSubtitle {
            get {
                return ResourceManager.GetString("ToPlaySessionsSubtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Partite completate.
        /// </summary>
        public static string PlayedSessionsTitle {
            get {
                return ResourceManager.GetString("PlayedSessionsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Non hai ancora nessuna partita all&apos;attivo.
        /// </summary>
        public static string PlayedSessionsSubtitle {
            get {
                return ResourceManager.GetString("PlayedSessionsSubtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Non vi sono giochi da effettuare al momento, verifica di aver scaricato i dati aggiornati e torna a controllare più tardi.
        /// </summary>
        public static string NoSessionsToPlayText {
            get {
                return ResourceManager.GetString("NoSessionsToPlayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Profilo.
        /// </summary>
        public static string GameProfilePageTitle {
            get {
                return ResourceManager.GetString("GameProfilePageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Scrivi lo Username.
        /// </summary>
        public static string NicknameLabelTitle {
            get {
                return ResourceManager.GetString("NicknameLabelTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Seleziona il tuo Avatar.
        /// </summary>
        public static string SelectAvatarTitle {
            get {
                return ResourceManager.GetString("SelectAvatarTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Aggiorna Profilo.
        /// </summary>
        public static string SetUserGameProfileButtonTitle {
            get {
                return ResourceManager.GetString("SetUserGameProfileButtonTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Iserisci lo Username.
        /// </summary>
        public static string ErrorNicknameRequested {
            get {
                return ResourceManager.GetString("ErrorNicknameRequested", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Seleziona un Avatar.
        /// </summary>
        public static string ErrorAvatarRequested {
            get {
                return ResourceManager.GetString("ErrorAvatarRequested", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Stiamo personalizzando il tuo profilo. Un attimo, prego...
        /// </summary>
        public static string GamePageProfileLoadingText {
            get {
                return ResourceManager.GetString("GamePageProfileLoadingText", resourceCulture);
            }
        }
    }
}
