using System;
using System.Collections.Generic;

namespace Utilities.AppTool
{
    /// <summary>
    /// 传输的结果数据，这里只是一个统计的功能，我们可以用过这个来统计全部传输了的文件数据，多少条成功，多少条失败
    /// </summary>
    public class ResultDataManager
    {
        private static object _lockInit = new object();
        private static ResultDataManager _resultDataManager;

        /// <summary>
        /// When false, every Add and Record call is ignored. Only ClearRecord sets it back to true.
        /// </summary>
        public static bool IsCanRecord { get; set; } = true;

        /// <summary>
        /// 传输总条数
        /// </summary>
        private double _totalCount = 0;
        /// <summary>
        /// 失败条数
        /// </summary>
        private double _failedCount = 0;
        /// <summary>
        /// 成功条数
        /// </summary>
        private double _successCount = 0;



        public double TotalCount { get { return _totalCount; } }
        public double FailedCount { get { return _failedCount; } }
        public double SuccessCount { get { return _successCount; } }
        public static ResultDataManager Instance
        {
            get
            {
                lock (_lockInit)
                {
                    if (_resultDataManager == null)
                    {
                        _resultDataManager = new ResultDataManager();
                    }
                    return _resultDataManager;
                }
            }
        }

        /// <summary>
        /// 添加成功数量
        /// </summary>
        /// <param name="count"></param>
        public void AddSuccessCount(double count = 1)
        {
            if (!IsCanRecord)
            {
                return;
            }
            lock (_lockInit)
            {
                _successCount = _successCount + count;
            }
        }

        public void AddTotalCount(double count)
        {
            if (!IsCanRecord)
            {
                return;
            }
            lock (_lockInit)
            {
                _totalCount = _totalCount + count;
            }
        }

        /// <summary>
        /// Counts results whose FailedType is Skip. These results are also counted in FailedCount,
        /// because every Record call increments it.
        /// </summary>
        public static double SkipedCount
        {
            get
            {
                // Reads ResultList without a lock, while Record adds to the list under _lockInit,
                // so counting while records are being added can race.
                return ResultDataManager.Instance.ResultList.FindAll((p) => { return p.FailedType == EnumTransferResult.Skip; }).Count;
            }
        }

        public List<ResultModel> ResultList { get; } = new List<ResultModel>();

        /// <summary>
        /// 记录一个传输条目
        /// </summary>
        /// <param name="type"></param>
        /// <param name="result"></param>
        /// <param name="item"></param>
        public void Record(TransmissionType type, EnumTransferResult result, Object item)
        {
            if (!IsCanRecord)
            {
                return;
            }
            // Every recorded entry counts as a failure, whatever the result type is. This
            // increment happens under _lockInit.
            lock (_lockInit)
            {
                _failedCount++;
                ResultList.Add(new ResultModel
                {
                    FailedLocation = type,
                    FailedType = result,
                    TransferItem = item
                });
            }
        }

        /// <summary>
        /// 记录一个传输条目
        /// </summary>
        /// <param name="type"></param>
        /// <param name="result"></param>
        /// <param name="item"></param>
        /// <param name="reason"></param>
        public void Record(TransmissionType type, EnumTransferResult result, Object item, String reason)
        {
            if (!IsCanRecord)
            {
                return;
            }
            lock (_lockInit)
            {
                _failedCount++;
                ResultList.Add(new ResultModel
                {
                    FailedLocation = type,
                    FailedType = result,
                    TransferItem = item,
                    FailedReason = reason
                });
            }
        }

        /// <summary>
        /// 记录一个传输条目
        /// </summary>
        /// <param name="type"></param>
        /// <param name="result"></param>
        /// <param name="item"></param>
        /// <param name="exception"></param>
        public void Record(TransmissionType type, EnumTransferResult result, Object item, Exception exception)
        {
            if (!IsCanRecord)
            {
                return;
            }
            lock (_lockInit)
            {
                _failedCount++;
                ResultList.Add(new ResultModel
                {
                    FailedLocation = type,
                    FailedType = result,
                    TransferItem = item,
                    FailedException = exception
                });
            }
        }

        /// <summary>
        /// 清除纪录
        /// </summary>
        public static void ClearRecord()
        {
            ResultDataManager.Instance._totalCount = 0;
            ResultDataManager.Instance._failedCount = 0;
            ResultDataManager.Instance._successCount = 0;
            IsCanRecord = true;
            if (_resultDataManager != null)
            {
                _resultDataManager.ResultList.Clear();
            }
        }
    }

    /// <summary>
    /// 单条传输结果数据
    /// </summary>
    public class ResultModel
    {
        /// <summary>
        /// 失败的位置
        /// </summary>
        public TransmissionType FailedLocation { get; set; }

        /// <summary>
        /// 失败的类型
        /// </summary>
        public EnumTransferResult FailedType { get; set; }

        /// <summary>
        /// 传输的条目
        /// </summary>
        public object TransferItem { get; set; }

        /// <summary>
        /// 失败的理由
        /// </summary>
        public string FailedReason { get; set; }

        /// <summary>
        /// 失败的错误
        /// </summary>
        public Exception FailedException { get; set; }
    }
}
