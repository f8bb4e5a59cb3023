/*
 * Drives a live countdown to the next UTC midnight and exposes the remaining hours, minutes and
 * seconds as bindable properties. The constructor starts InitCountDown. That method takes the
 * current time from the web, falling back to the local UTC clock after five seconds. It then loops
 * about every 82 ms and pushes the remaining time to the UI thread until the time runs out.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Utilities.TWeb;
using Utilities.ThreadInvoke;

namespace VidHacker_Common.ViewModel
{
    internal class Get2DiscountViewModel : ModuleBase
    {
        private int countDownH;
        private int countDownM;
        private int countDownS;
        /// <summary>
        /// Measures the time since the countdown started, so each tick subtracts elapsed time from
        /// one fixed starting span instead of reading the clock again.
        /// </summary>
        private Stopwatch sw;
        public int CountDownH
        {
            get => countDownH;
            set => SetProperty(ref countDownH, value);
        }

        public int CountDownM
        {
            get => countDownM;
            set => SetProperty(ref countDownM, value);
        }
        public int CountDownS
        {
            get => countDownS;
            set => SetProperty(ref countDownS, value);
        }

        public Get2DiscountViewModel()
        {
            InitCountDown();
        }

        /// <summary>
        /// This is async void and is started from the constructor, so the constructor returns at
        /// the first await. Any exception, including one from the web call, is swallowed by the
        /// empty catch, and the values then stay at zero.
        /// </summary>
        private async void InitCountDown()
        {
            try
            {
                // 获取网页时间，超时则用本地时间兜底
                var webTimeTask = Task.Run(() => WebTool.GetWebDateTime());
                var completed = await Task.WhenAny(webTimeTask, Task.Delay(5000)); // 5秒超时

                // The local UTC clock is used when the timeout wins, or when the web task finishes
                // first but yields null.
                DateTime now = (completed == webTimeTask)
                    ? webTimeTask.Result ?? DateTime.UtcNow
                    : DateTime.UtcNow;

                // Example: a time of 18:30:00 UTC is 18.5 h after today's UTC midnight, so
                // leftTimeSpan is 5 h 30 min and the display starts at 5:30:00.
                var timeDifference = now - DateTime.UtcNow.Date;
                var leftTimeSpan = TimeSpan.FromDays(1) - timeDifference;
                if (leftTimeSpan.Hours <= 23)
                {
                    sw = Stopwatch.StartNew();
                    while (sw.IsRunning)
                    {
                        // Only the Hours, Minutes and Seconds components are pushed to the view,
                        // so any whole days in the span are not shown.
                        TimeSpan newtime = leftTimeSpan - sw.Elapsed;
                        if (newtime.TotalMilliseconds <= 0)
                        {
                            sw?.Stop();
                            break;
                        }
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            CountDownH = newtime.Hours;
                            CountDownM = newtime.Minutes;
                            CountDownS = newtime.Seconds;
                        });
                        if (newtime.TotalMilliseconds <= 0)
                        {
                            sw?.Stop();
                        }
                        await Task.Delay(82);
                    }
                    // These are reached after the loop breaks at zero, and they are set directly,
                    // not through InvokeByMainThread.
                    CountDownH = 0;
                    CountDownM = 0;
                    CountDownS = 0;
                }
            }
            catch (Exception) { }
        }
    }
}
