/*
 * Runs queued tasks when they fall due. AddTask queues a task under its GUID; a worker thread
 * checks the queue twice a second and executes, one after another in order of due time, every
 * task whose NextExecutionTime has passed. A task with a RepeatPeriod (seconds) is queued again
 * that far ahead; any other task is dropped after its run, whether it succeeded or not (failures
 * are logged by the task). RemoveTask withdraws a task that has not run yet and tells whether it
 * was still pending. Shutdown stops the worker; pending tasks are discarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LPRCommon.Scheduler.Tasks;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

namespace LPRCommon.Scheduler
{
    public class TaskSchedulerProcessorClass
    {
        protected List<ScheduledTaskClass> Tasks;
        protected TrackedThread WorkerThread;
        private volatile bool _shouldStop;

        public TaskSchedulerProcessorClass()
        {
            Tasks = new List<ScheduledTaskClass>();
        }

        public void Start()
        {
            _shouldStop = false;
            WorkerThread = new TrackedThread(new ThreadStart(ProcessTasks)) { Name = "Task Scheduler" };
            WorkerThread.Start();
        }

        public void Shutdown()
        {
            _shouldStop = true;
            lock (Tasks)
            {
                Tasks.Clear();
            }
        }

        public void AddTask(ScheduledTaskClass task)
        {
            if (task == null)
                return;
            lock (Tasks)
            {
                Tasks.Add(task);
            }
        }

        /// <summary>
        /// True when a task with this GUID was still waiting and has been removed.
        /// </summary>
        public bool RemoveTask(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return false;
            lock (Tasks)
            {
                return Tasks.RemoveAll(t => t.GUID == guid) > 0;
            }
        }

        public int PendingTaskCount
        {
            get { lock (Tasks) { return Tasks.Count; } }
        }

        protected void ProcessTasks()
        {
            while (!_shouldStop)
            {
                List<ScheduledTaskClass> due;
                lock (Tasks)
                {
                    DateTime now = DateTime.Now;
                    due = Tasks.Where(t => t.Config.NextExecutionTime <= now).OrderBy(t => t.Config.NextExecutionTime).ToList();
                    foreach (ScheduledTaskClass t in due)
                        Tasks.Remove(t);
                }

                foreach (ScheduledTaskClass task in due)
                {
                    if (_shouldStop)
                        break;
                    try
                    {
                        task.Execute();
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error running scheduled task " + task.GUID + ": " + ex.Message, ex);
                    }
                    if (task.Config.RepeatPeriod > 0)
                    {
                        task.Config.NextExecutionTime = DateTime.Now.AddSeconds(task.Config.RepeatPeriod);
                        AddTask(task);
                    }
                }
                Thread.Sleep(500);
            }
        }
    }
}
