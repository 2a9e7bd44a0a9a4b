/*
 * JSON model of an audio file: its Src, whether it is ReadOnly, and the Errore flag with its
 * MessaggioErrore text.
 */
using Newtonsoft.Json;

namespace SalesAcademy.Models.SalesAcademy
{
    public class SalesAudioFile
    {
        [JsonProperty("Src")]
        public string Src { get; set; }

        [JsonProperty("ReadOnly")]
        public bool ReadOnly { get; set; }

        [JsonProperty("Errore")]
        public bool Errore { get; set; }

        [JsonProperty("MessaggioErrore")]
        public string MessaggioErrore { get; set; }
    }
}
