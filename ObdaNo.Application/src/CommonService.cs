/*
 * Extends the shared CommonService with a business-day number built from a configured cutoff time
 * of day.
 */
using Infrastructure.Shared.Extensions;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.Shared;
using Furion.DependencyInjection;

namespace ObdaNo.Application
{
    public class CommonService : global::Application.CommonService, ICommonServices
    {
        private readonly SystemConfig systemConfig;

        public CommonService(SystemConfig systemConfig)
        {
            this.systemConfig = systemConfig;
        }
        public int GetIDDate(DateTime dateTime)
        {
            TimeOnly time = TimeOnly.FromTimeSpan(dateTime.TimeOfDay);
            // Times before System_IDDateSepTime count as the previous day: with a 06:00 cutoff,
            // 05:30 maps to the previous day's yyyyMMdd number, while 06:00 itself stays on the
            // same day.
            if (time < systemConfig.System_IDDateSepTime)
                dateTime = dateTime.AddDays(-1);
            return (dateTime.ToString("yyyyMMdd")).ToInt();
        }
    }
}
