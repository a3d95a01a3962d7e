/*
 * Defines plate-format rules, each a regular expression paired with the status it assigns, and the
 * filter settings that hold an ordered rule list plus a fallback DefaultPlateStatus. A new config
 * is disabled, has no rules and defaults to valid. LoadDefaults swaps in nine built-in patterns,
 * enables filtering and changes the fallback to invalid_discard.
 */
using System;
using System.Collections.Generic;

namespace LPRCommon.Config
{
    [Serializable]
    public class PlateFilteringRule
    {
        public enum PlateStatusEnum { unknown, error, valid, invalid_discard, invalid_record }

        public PlateStatusEnum PlateStatus;
        public string RegularExpression;
        public string Description;
        public bool Enabled;
        /// <summary>
        /// Ordinal holds the rule's position; LoadDefaults numbers its rules 0 to 8 in array order.
        /// </summary>
        public int Ordinal;

        /// <summary>
        /// A new rule is enabled, marks matches as valid and has an empty pattern.
        /// </summary>
        public PlateFilteringRule()
        {
            PlateStatus = PlateStatusEnum.valid;
            Enabled = true;
            Description = "";
            RegularExpression = "";
            Ordinal = 0;
        }
    }

    [Serializable]
    public class PlateFilteringConfig
    {
        public PlateFilteringRule.PlateStatusEnum DefaultPlateStatus;
        public List<PlateFilteringRule> FilterRules;
        public bool LogRejectedPlates;
        public bool Enabled;
        [System.Runtime.Serialization.OptionalField]
        public bool SaveRejectedPlateImages;
        [System.Runtime.Serialization.OptionalField]
        public string SaveRejectedImagesPath;
        [System.Runtime.Serialization.OptionalField]
        public int RepeatPlateRejectionPeriodInSeconds ;

        public PlateFilteringConfig()
        {
            DefaultPlateStatus = PlateFilteringRule.PlateStatusEnum.valid;
            FilterRules = new List<PlateFilteringRule>();
            LogRejectedPlates = false;
            Enabled = false;
            SaveRejectedPlateImages = false;
            SaveRejectedImagesPath = @"C:\LPRImages\RejectedPlateImages\";
            RepeatPlateRejectionPeriodInSeconds = 120;  // 2 minutes default
        }

        public void LoadDefaults()
        {
            // Every pattern is anchored with ^ and $, so the whole plate text must match, and \D
            // accepts any non-digit, spaces included. For example, ABC123GP fits the second rule:
            // three non-digits, three digits, then GP from the suffix list. It also fits the
            // Personalised rule, because .{1,10} takes ABC123 before the suffix.
            PlateFilteringRule[] ja1 = new PlateFilteringRule[] 
            {
                new PlateFilteringRule() {PlateStatus=PlateFilteringRule.PlateStatusEnum.valid,Enabled=true,Description="Standard 2/3 letter plates",RegularExpression="^\\D{2,3}\\d{1,6}$",Ordinal=0},
                new PlateFilteringRule() {PlateStatus=PlateFilteringRule.PlateStatusEnum.valid,Enabled=true,Description="XXXNNN format plates for all provinces",RegularExpression="^\\D{3}\\d{3}(WP|ZN|MP|EC|NC|L|GP|FS|NW)$",Ordinal=1},
                new PlateFilteringRule() {PlateStatus=PlateFilteringRule.PlateStatusEnum.valid,Enabled=true,Description="XXNNXX format plates for all provinces",RegularExpression="^\\D{2}\\d{2}\\D{2}(WP|ZN|MP|EC|NC|L|GP|FS|NW)$",Ordinal=2},
                new PlateFilteringRule() {PlateStatus=PlateFilteringRule.PlateStatusEnum.valid,Enabled=true,Description="Government",RegularExpression="^(G)\\D{2}\\d{3}G$",Ordinal=3},
                new PlateFilteringRule() {PlateStatus=PlateFilteringRule.PlateStatusEnum.valid,Enabled=true,Description="Police",RegularExpression="^(B)\\D{2}\\d{3}B$",Ordinal=4},
                new PlateFilteringRule() {PlateStatus=PlateFilteringRule.PlateStatusEnum.valid,Enabled=true,Description="Personalised Plates",RegularExpression="^.{1,10}(WP|ZN|MP|EC|NC|L|GP|FS|NW)$",Ordinal=5},
                new PlateFilteringRule() {PlateStatus=PlateFilteringRule.PlateStatusEnum.valid,Enabled=true,Description="Mlitary",RegularExpression="^\\D{3}\\d{3}M$",Ordinal=6},
                new PlateFilteringRule() {PlateStatus=PlateFilteringRule.PlateStatusEnum.valid,Enabled=true,Description="Diplomatic New",RegularExpression="^\\d{3}(D|S)\\d{3}D$",Ordinal=7},
                new PlateFilteringRule() {PlateStatus=PlateFilteringRule.PlateStatusEnum.valid,Enabled=true,Description="Diplomatic Old",RegularExpression="^(D|S)BBB\\d{3}D$",Ordinal=8},
            };
            // A new list replaces FilterRules, so all earlier rules, custom ones included, are
            // dropped, and any other reference to the old list no longer sees this config's rules.
            this.FilterRules = new List<PlateFilteringRule>(ja1);
            this.Enabled = true;
            this.DefaultPlateStatus = PlateFilteringRule.PlateStatusEnum.invalid_discard;
        }
    }
}
