/*
 * Carries a microphone command with optional test data that pairs a mapping name with a device Id.
 */
namespace Core.Contracts.JsonContracts;

public class MicCommandJson
{
    /// <summary>
    /// 启动设备参数
    /// </summary>
    public string ID { get; set; }

    /// <summary>
    /// 停止设备参数
    /// </summary>
    public string StopID { get; set; }

    public TestMicJson TestData { get; set; }
}

public class TestMicJson
{
    public string MapName { get; set; }

    public string Id { get; set; }
}
