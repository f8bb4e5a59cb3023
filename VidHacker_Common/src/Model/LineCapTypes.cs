namespace VidHacker_Common.Model
{
    /// <summary>
    /// 线帽类型 画笔  线段两端要不要加装饰
    /// </summary>
    public static  class LineCapTypes
    {
        /// <summary>
        /// 默认
        /// </summary>
        public  const string Round = "round";

        /// <summary>
        /// 方型
        /// </summary>
        public const string Square = "square";
    }
}
