/*
 * Holds a user's plan: total and available capacity, image and video count quotas through
 * DataPlanModel, expiry, record duration limit and plan type.
 */
using Project.Structure.SEnum;
using Utilities.Converts;

namespace Project.Structure.SModel
{
    public class PlanModel
    {
        public long TotalCapacity { get; set; }

        public long AvailableCapacity { get; set; }

        public DataPlanModel ImagePlan { get; set; }

        public DataPlanModel VideoPlan { get; set; }

        public long ExpireDate { get; set; }

        public bool IsFree => PlanType == PlanEnum.Free;

        /// <summary>
        /// True while ConvertDateTime.GetTimeStamp is below ExpireDate, so both values must use the
        /// same time unit.
        /// </summary>
        public bool IsExpire => ConvertDateTime.GetTimeStamp < ExpireDate;

        public bool IsCo_CreatorVerion { get; set; }

        public long RecordDurationLimit { get; set; }

        public PlanEnum PlanType { get; set; }
    }

    public class DataPlanModel
    {
        public int TotalCount { get; set; }

        public int AvailableCount { get; set; }

        public int TotalDownloadCount { get; set; }

        public int AvailableDownloadCount { get; set; }
    }
}
