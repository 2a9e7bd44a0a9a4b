/*
 * The root of the course data deserialized from JSON: its sessions, configuration and theme. The
 * theme object is created in the constructor.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SalesAcademy.Models.SalesAcademy;

namespace SalesAcademy
{
    public class SalesCourse
    {
        [JsonProperty("Sessions")]
        public IList<SalesSession> Sessions { get; set; }

        public SalesCourseConfiguration SalesCourseConfiguration { get; set; }

        public Models.SalesAcademy.ThemeConfiguration.SalesCourseThemeConfiguration ThemeConfiguration { get; set; }

        public SalesCourse()
        {
            this.ThemeConfiguration = new Models.SalesAcademy.ThemeConfiguration.SalesCourseThemeConfiguration();
        }

        /// <summary>
        /// Numbers each session's tries by their position, restarting at 1 for every session. A
        /// session with three tries gets gara1, gara2 and gara3. Sessions or any SessionTries being
        /// null makes this throw.
        /// </summary>
        public void UpdateSessionsSequentialAssetsCodes()
        {
            foreach (var s in this.Sessions)
            {
                for (var index = 0; index < s.SessionTries.Count; index++)
                {
                    var st = s.SessionTries[index];
                    st.UpdateSequentialAssetCode(index);
                }
            }
        }
    }
}
