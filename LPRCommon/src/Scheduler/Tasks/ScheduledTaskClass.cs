/*
 * Base of the tasks run by TaskSchedulerProcessorClass: a task carries its configuration (GUID,
 * due time, repeat period) and does its work in Execute, which returns whether it succeeded and
 * logs its own failures.
 */
using System;

namespace LPRCommon.Scheduler.Tasks
{
    [Serializable]
    public class TaskConfigClass
    {
        public string GUID;
        public DateTime NextExecutionTime;
        /// <summary>
        /// Seconds between runs; 0 runs the task once.
        /// </summary>
        public int RepeatPeriod;

        public TaskConfigClass()
        {
            GUID = Guid.NewGuid().ToString();
            NextExecutionTime = DateTime.Now;
            RepeatPeriod = 0;
        }
    }

    public abstract class ScheduledTaskClass
    {
        public TaskConfigClass Config { get; protected set; }

        public string GUID { get { return Config.GUID; } }

        protected ScheduledTaskClass(TaskConfigClass config)
        {
            Config = config;
        }

        public abstract bool Execute();
    }
}
