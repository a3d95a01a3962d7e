/*
 * Classifies a recognised plate string by testing it against the configured filter rules in list
 * order. The first enabled rule whose regular expression matches decides the status, and the
 * configured default applies when none match. When a repeat period is configured, the first
 * sighting of each plate text is timestamped in a shared sorted list, and later sightings within
 * that period are forced to invalid_discard whatever the rule outcome. During checks, expired
 * entries are pruned from that list at most once every 120 seconds.
 */
using System;
using System.Collections.Generic;
using LPRCommon.Config;
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.LPR
{
    public class PlateFilteringProcessorClass
    {
        protected class RuleProcessorClass
        {
            private PlateFilteringRule FilterRule = null;
            public Int32 Ordinal
            {
                get { return FilterRule.Ordinal; }
            }

            #region Construction

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="rule"></param>
            public RuleProcessorClass(PlateFilteringRule rule)
            {
                FilterRule = rule;
            }

            #endregion

            /// <summary>
            /// Returns false with status error when the rule is disabled, does not match, or its
            /// pattern or input throws. Such exceptions are logged and treated as no match, so the
            /// caller moves on to the next rule.
            /// </summary>
            public bool CheckPlate(string plate, out PlateFilteringRule.PlateStatusEnum status)
            {
                if (FilterRule.Enabled)
                    try
                    {
                        if (System.Text.RegularExpressions.Regex.IsMatch(plate, FilterRule.RegularExpression))
                        {
                            status = FilterRule.PlateStatus;
                            return true;
                        }
                    }
                    catch (System.Exception E)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "PlateFilteringProcessor Error: " + E.Message, E);
                    }
                status = PlateFilteringRule.PlateStatusEnum.error;
                return false;
            }
        }
        protected LPRCommon.Config.PlateFilteringConfig Configuration = null;
        protected List<RuleProcessorClass> RuleList = null;
        protected SortedList<string, DateTime> RepeatPlateQueue = null;
        private readonly object RepeatPlateQueueLock = new object();

        protected DateTime LastRepeatPlateQueueCleanUpTime = DateTime.Now;

        /// <summary>
        /// UpdateConfig runs before the queue exists, and it needs a non-null config whose
        /// FilterRules can be enumerated.
        /// </summary>
        public PlateFilteringProcessorClass(LPRCommon.Config.PlateFilteringConfig config)
        {
            UpdateConfig(config);
            RepeatPlateQueue = new SortedList<string, DateTime>();
            LastRepeatPlateQueueCleanUpTime = DateTime.Now;
        }

        #region Core

        public PlateFilteringRule.PlateStatusEnum CheckNumberPlate(string plate)
        {
            // With filtering disabled every plate is valid, and the repeat check is skipped as
            // well.
            if (!Configuration.Enabled)
                return PlateFilteringRule.PlateStatusEnum.valid;

            PlateFilteringRule.PlateStatusEnum plateStatus = Configuration.DefaultPlateStatus;
            Int32 ruleOrdinal = -1;

            // The first match wins, so the order of FilterRules decides precedence. Ordinal is
            // used only in the log message.
            foreach (LPRCommon.LPR.PlateFilteringProcessorClass.RuleProcessorClass processor in RuleList)
            {
                PlateFilteringRule.PlateStatusEnum status;
                if (processor.CheckPlate(plate, out status))
                {
                    plateStatus = status;
                    ruleOrdinal = processor.Ordinal;
                    break;
                }
            }

            if (Configuration.LogRejectedPlates && (plateStatus != PlateFilteringRule.PlateStatusEnum.valid))
            {
                if (ruleOrdinal != -1)
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Plate rejected because of rule #" + ruleOrdinal.ToString() + ": " + plate);
                else
                    GlobalErrorHandler.LogMessage(LogLevelEnum.Info, "Plate rejected, default is 'reject' and no rules matched: " + plate);
            }

            // Plates are recorded whatever the rule result, and only the first-seen time is kept,
            // since repeat sightings do not refresh it. With a 60-second period, a plate first
            // seen at 0 s is discarded at 30 s and passes at 90 s. It then stays in the list until
            // the next cleanup removes it, after which its next sighting starts a new period.
            if (Configuration.RepeatPlateRejectionPeriodInSeconds > 0)
            {
                DateTime DateTimeLastSeen;
                lock (RepeatPlateQueueLock)
                {
                    if (!RepeatPlateQueue.TryGetValue(plate, out DateTimeLastSeen))
                        DateTimeLastSeen = DateTime.MinValue;
                }
                if (DateTimeLastSeen != DateTime.MinValue)
                {
                    if (DateTimeLastSeen.AddSeconds(Configuration.RepeatPlateRejectionPeriodInSeconds) > DateTime.Now)
                        plateStatus = PlateFilteringRule.PlateStatusEnum.invalid_discard;
                }
                else
                {
                    lock (RepeatPlateQueueLock)
                    {
                        if (!RepeatPlateQueue.ContainsKey(plate))
                            RepeatPlateQueue.Add(plate, DateTime.Now);
                    }
                }
                // Cleanup builds a new list holding only entries still inside the period and swaps
                // it in, so the list does not keep every plate ever seen.
                if (LastRepeatPlateQueueCleanUpTime.AddSeconds(120) < DateTime.Now)
                {
                    //time to clean dictionary.
                    SortedList<string, DateTime> newlist = new SortedList<string, DateTime>();
                    lock (RepeatPlateQueueLock)
                    {
                        foreach (KeyValuePair<string, DateTime> plateTime in RepeatPlateQueue)
                            if (plateTime.Value.AddSeconds(Configuration.RepeatPlateRejectionPeriodInSeconds) > DateTime.Now)
                                newlist.Add(plateTime.Key, plateTime.Value);
                        RepeatPlateQueue = newlist;
                        LastRepeatPlateQueueCleanUpTime = DateTime.Now;
                    }
                }
            }
            return plateStatus;


        }
        #endregion


        public void UpdateConfig(LPRCommon.Config.PlateFilteringConfig config)
        {
            Configuration = config;
            // The new rule list is built separately and assigned in one step, so a check already
            // iterating the old list is not disturbed.
            List<RuleProcessorClass> list = new List<RuleProcessorClass>();
            foreach (PlateFilteringRule rule in Configuration.FilterRules)
            {
                RuleProcessorClass rulemeister = new RuleProcessorClass(rule);
                list.Add(rulemeister);
            }
            RuleList = list;
        }
    }
}
