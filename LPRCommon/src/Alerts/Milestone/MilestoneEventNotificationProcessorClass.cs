/*
 * Sets up an event alert for one detection: the constructor passes the detection, vehicle and
 * config through ObjectCopier.Clone, and Start runs WorkerProcessAlerts on a named TrackedThread.
 * WorkerProcessAlerts has no statements, so that thread returns straight away.
 */
using LPRCommon.Config;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;
using System.Threading;

namespace LPRCommon.Alerts.Milestone
{
    public class MilestoneEventNotificationProcessorClass : BaseNotificationClass
    {
        protected MilestoneEventNotificationConfig Config;

        public MilestoneEventNotificationProcessorClass(DetectionResult dr, VehicleOfInterest vi, MilestoneEventNotificationConfig conf)
        {
            Result = ObjectCopier.Clone<DetectionResult>(dr);
            VOI = ObjectCopier.Clone<VehicleOfInterest>(vi);
            Config = ObjectCopier.Clone<MilestoneEventNotificationConfig>(conf);
        }

        public void Start()
        {
            new TrackedThread(() => {
                WorkerProcessAlerts();
            })
            { Name = "Milestone Event Notification Thread" }.Start();
        }

        private void WorkerProcessAlerts()
        {
        }
    }
}
