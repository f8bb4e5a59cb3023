namespace Service.RTUploader.ShareCloud
{
    /// <summary>
    /// Final result of an upload run as passed to reportDone or returned by a retry.
    /// </summary>
    public enum UploadResultEnum
    {
        Success,              // 成功结束
        InsufficientSpace,    // 空间不足
        PartFailed,           // 部分 TS 上传失败
        IOError,              // 磁盘写入、读取失败
        FileNotFound,         // 文件不存在
        UnauthorizedAccess,   // 权限不足
        UnknownError,         // 其他异常
        UserCancel,           // 用户取消上传

    }
}
