/*
 * Holds the plugin settings: two SailPlay account configurations, display and behaviour flags, a
 * tag list and a card-number setting.
 */
using System.Collections.Generic;
using Clients.SailPlay.Models;

namespace Plugin.App.Models.Configs
{
    public class SailPlayPluginConfig
    {
        public SailPlayConfig FirstSailPlayAccount { get; set; }

        public SailPlayConfig SecondSailPlayAccount { get; set; }

        public bool DarkMode { get; set; }
        public bool IsBonusesUse { get; set; }
        public bool AutoShowLoyalty { get; set; }
        public bool PrintAdditionalInformation { get; set; }

        public List<string> TagList { get; set; }

        /// <summary>
        /// Kept as text, with "10" as the value when it is not set.
        /// </summary>
        public string RangeCountCharCardNumber { get; set; } = "10";
    }
}
