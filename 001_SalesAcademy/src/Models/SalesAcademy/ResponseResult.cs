/*
 * Server response carrying an error list; ErrorMessage joins the errors one per line and gives an
 * empty string when the list is null or empty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SalesAcademy.Models.SalesAcademy
{
    public class ResponseResult
    {
        [JsonProperty("Errors")]
        public List<string> Errors { get; set; }

        public bool ContainsErrors()
        {
            return Errors != null && Errors.Count > 0;
        }

        public string ErrorMessage()
        {
            return ContainsErrors() ? string.Join("\n", Errors) : string.Empty;
        }
    }
}
