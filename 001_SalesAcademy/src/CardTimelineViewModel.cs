/*
 * Holds display state for a card timeline: two visibility flags for the empty-state area and text,
 * and four colours read from the sales course theme configuration. The constructor starts both
 * flags hidden and fills the colours once. Every setter goes through the base class's SetProperty.
 */
using SalesAcademy.Models.SalesAcademy;
using System.Drawing;

namespace SalesAcademy
{
    public class CardTimelineViewModel : BaseViewModel
    {
        private bool _noPlayedSessionAreaVisible;
        public bool NoPlayedSessionsAreaVisible { get => _noPlayedSessionAreaVisible; set => SetProperty(ref _noPlayedSessionAreaVisible, value); }

        private bool _noSessionsToPlayTextVisible;
        public bool NoSessionsToPlayTextVisible { get => _noSessionsToPlayTextVisible; set => SetProperty(ref _noSessionsToPlayTextVisible, value); }

        private Color _timelineBackgroundColor;
        public Color TimelineBackgroundColor
        {
            get => _timelineBackgroundColor;
            set => SetProperty(ref _timelineBackgroundColor, value);
        }

        private Color _timelineTitleColor;
        public Color TimelineTitleColor
        {
            get => _timelineTitleColor;
            set => SetProperty(ref _timelineTitleColor, value);
        }

        private Color _timelineSubtitleColor;
        public Color TimelineSubtitleColor
        {
            get => _timelineSubtitleColor;
            set => SetProperty(ref _timelineSubtitleColor, value);
        }

        private Color _timelineItemSubtitleColor;
        public Color TimelineItemSubtitleColor
        {
            get => _timelineItemSubtitleColor;
            set => SetProperty(ref _timelineItemSubtitleColor, value);
        }

        /// <summary>
        /// Both flags start false, so neither empty-state element shows until a caller sets it. The
        /// colours are loaded here so bindings have theme values from the first render.
        /// </summary>
        public CardTimelineViewModel() : base()
        {
            NoPlayedSessionsAreaVisible = false;
            NoSessionsToPlayTextVisible = false;
            LoadTimelineTextColors();
        }


        /// <summary>
        /// Re-reads all four colours from the theme on each call, so it can be run again to pick up
        /// a changed configuration.
        /// </summary>
        public void LoadTimelineTextColors()
        {
            TimelineBackgroundColor = Settings.SalesCourse.ThemeConfiguration.GetTimelineBackgroundColor();
            TimelineTitleColor = Settings.SalesCourse.ThemeConfiguration.GetTimelineTitleColor();
            TimelineSubtitleColor = Settings.SalesCourse.ThemeConfiguration.GetTimelineSubtitleColor();
            TimelineItemSubtitleColor = Settings.SalesCourse.ThemeConfiguration.GetTimelineItemSubtitleColor();
        }
    }
}
