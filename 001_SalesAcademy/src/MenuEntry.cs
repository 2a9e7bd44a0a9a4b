/*
 * Describes one navigation menu node read from JSON: its label, type, path, on and off icons,
 * optional page data and target, and child entries in Items, which let the menu form a tree.
 */
using System;
using Newtonsoft.Json;
using SalesAcademy.Models;

namespace SalesAcademy
{
    public class MenuEntry
    {
        public MenuEntry(string text, string type, string path)
        {
            Text = text;
            Type = type;
            Path = path;
        }
         
        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("iconOn")]
        public string IconOn { get; set; }

        [JsonProperty("iconOff")]
        public string IconOff { get; set; }

        [JsonProperty("items")]
        public MenuEntry[] Items { get; set; }

        [JsonProperty("data")]
        public PageData Data { get; set; }

        [JsonProperty("target")]
        public string Target { get; set; }

        [JsonProperty("hidden")]
        public bool Hidden { get; set; }

        /// <summary>
        /// True only when page data exists and that data reports content itself; a null Data gives
        /// false instead of throwing.
        /// </summary>
        public bool HasContent()
        {
            return Data != null && Data.HasContent();
        }
    }
}
