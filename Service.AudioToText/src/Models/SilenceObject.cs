using System.Collections.Generic;
using Core.Json;

namespace Service.AudioToText.Models
{
    /// <summary>
    /// 无声片段处理时间段集合
    /// </summary>
    public class SilenceObject
    {
        /// <summary>
        /// Each block holds one sentence's items; startTime and endTime bound the block, with the
        /// same time unit as its items.
        /// </summary>
        public List<SilenceBlock> Blocks { get; set; }
    }
    /// <summary>
    /// 单句
    /// </summary>
    public class SilenceBlock
    {
        /// <summary>
        /// Items carry the word, punctuation, silence and disfluency pieces of the sentence, each
        /// with its own start and end time.
        /// </summary>
        public List<SilenceItem> items { get; set; }

        public double startTime { get; set; }

        public double endTime { get; set; }
    }
    /// <summary>
    /// 短句
    /// </summary>
    public class SilenceItem
    {
        /// <summary>
        /// 类型 word 文本，silence 空语句,punctuation 标点
        /// </summary>
        public objectType type { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public double startTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public double endTime { get; set; }
    }

    /// <summary>
    /// Values are numbered in declaration order from zero, so reordering changes any stored or
    /// serialized integer form.
    /// </summary>
    public enum objectType
    {
        word,
        punctuation,
        silence,
        disfluency
    }
}
