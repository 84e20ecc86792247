// Stand-in for Spring.NET's Quartz integration (Spring.Scheduling.Quartz) and for Quartz 1.x's
// JobExecutionContext, which no registry here serves. The scheduling itself is handed on to
// Quartz 3: each trigger's job is scheduled on a Quartz 3 scheduler, whose job factory sets the
// task's public properties from its job data on each firing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Quartz;
using Quartz.Impl;
using Quartz.Simpl;

namespace Quartz
{
    /// <summary>
    /// What a task is told of its firing.
    /// </summary>
    public class JobExecutionContext
    {
        public JobExecutionContext(DateTime? nextFireTimeUtc)
        {
            NextFireTimeUtc = nextFireTimeUtc;
        }

        /// <summary>
        /// When the trigger fires next, in UTC; null when it won't fire again.
        /// </summary>
        public DateTime? NextFireTimeUtc { get; private set; }
    }
}

namespace Spring.Scheduling.Quartz
{
    /// <summary>
    /// A job: the task class to create on each firing and the values of its properties.
    /// </summary>
    public class JobDetailObject
    {
        public Type JobType { get; set; }

        public IDictionary<string, object> JobDataAsMap { get; set; }
    }

    /// <summary>
    /// Fires its job now and then every RepeatInterval, for ever.
    /// </summary>
    public class SimpleTriggerObject
    {
        public JobDetailObject JobDetail { get; set; }

        public TimeSpan RepeatInterval { get; set; }
    }

    /// <summary>
    /// Schedules each trigger's job on a scheduler of its own and starts it with the context.
    /// </summary>
    public class SchedulerFactoryObject : Spring.Context.ILifecycle
    {
        public IList Triggers { get; set; }

        public void Start()
        {
            NameValueCollection properties = new NameValueCollection();
            properties["quartz.scheduler.instanceName"] = Guid.NewGuid().ToString();
            IScheduler scheduler = new StdSchedulerFactory(properties).GetScheduler().Result;
            scheduler.JobFactory = new PropertySettingJobFactory();

            foreach (SimpleTriggerObject trigger in Triggers)
            {
                IJobDetail job = JobBuilder.Create(trigger.JobDetail.JobType)
                    .UsingJobData(new JobDataMap(trigger.JobDetail.JobDataAsMap)).Build();
                scheduler.ScheduleJob(job, TriggerBuilder.Create().StartNow()
                    .WithSimpleSchedule(s => s.WithInterval(trigger.RepeatInterval).RepeatForever()).Build()).Wait();
            }
            scheduler.Start().Wait();
        }
    }

    /// <summary>
    /// Base of the tasks: each firing, once the job factory has set the task's properties, calls
    /// ExecuteInternal.
    /// </summary>
    public abstract class QuartzJobObject : IJob
    {
        public Task Execute(IJobExecutionContext context)
        {
            ExecuteInternal(new JobExecutionContext(context.NextFireTimeUtc?.UtcDateTime));
            return Task.CompletedTask;
        }

        protected abstract void ExecuteInternal(JobExecutionContext context);
    }
}
