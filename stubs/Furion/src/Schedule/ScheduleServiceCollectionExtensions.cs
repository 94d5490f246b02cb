// Stand-in for Furion.Schedule's AddSchedule: the scheduler factory (singleton) and the hosted service that runs it.
using Furion.Schedule;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;

namespace Furion.Schedule
{
    public sealed class ScheduleOptionsBuilder
    {
        internal List<(string JobId, Type Type, TriggerBuilder[] Triggers)> Jobs { get; } = [];

        public ScheduleOptionsBuilder AddJob<TJob>(string jobId, params TriggerBuilder[] triggerBuilders) where TJob : class, IJob
        {
            Jobs.Add((jobId, typeof(TJob), triggerBuilders));
            return this;
        }
    }

    internal sealed class ScheduleHostedService(ISchedulerFactory factory) : BackgroundService
    {
        protected override Task ExecuteAsync(CancellationToken stoppingToken) => ((SchedulerFactory)factory).RunAsync(stoppingToken);
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class ScheduleServiceCollectionExtensions
    {
        public static IServiceCollection AddSchedule(this IServiceCollection services, Action<ScheduleOptionsBuilder>? configure = null)
        {
            var options = new ScheduleOptionsBuilder();
            configure?.Invoke(options);
            services.AddSingleton(options);
            services.TryAddSingleton<ISchedulerFactory, SchedulerFactory>();
            services.AddHostedService<ScheduleHostedService>();
            return services;
        }
    }
}
