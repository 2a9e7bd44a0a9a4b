/*
 * A Json.NET data holder for an item's type, description and limits. The type key is lowercase
 * while the others are capitalised. A missing MaxValue or MaxLength stays 0.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAcademy
{
    public class JsonExtraData : ObservableObject
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("MaxValue")]
        public int MaxValue { get; set; }

        [JsonProperty("MaxLength")]
        public int MaxLength { get; set; }
    }
}
