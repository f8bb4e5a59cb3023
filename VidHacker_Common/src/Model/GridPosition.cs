namespace VidHacker_Common.Model
{
    /// <summary>
    /// 网格位置, 新改进的字幕位置类型
    /// 使用场景： 所有的类型的位置改的都是共通的
    /// </summary>
    public enum GridPosition
    {
        /// <summary>
        /// 顶部左侧
        /// </summary>
        topLeft,
       
        /// <summary>
        /// 顶部居中
        /// </summary>
        topCenter,
 
        /// <summary>
        /// 顶部右侧
        /// </summary>
        topRight,

        /// <summary>
        /// 左侧-居中
        /// </summary>
        leftCenter,

        /// <summary>
        /// 画面中部
        /// </summary>
        center,

        /// <summary>
        /// 右侧-居中
        /// </summary>
        rightCenter,

        /// <summary>
        /// 左侧-底部
        /// </summary>
        bottomLeft,
      
        /// <summary>
        /// 底部居中
        /// </summary>
        bottomCenter,
        
        /// <summary>
        /// 底部右侧
        /// </summary>
        bottomRight,    

        /// <summary>
        /// 未知
        /// </summary>
        unknow=-1

    }
}
