using System.Collections.Generic;

namespace Service.CameraCapture
{
	/// <summary>
	/// One camera as the recording helper lists it (reply of Camera.GetList).
	/// </summary>
	public class CameraConfig
	{
		public string deviceId { get; set; }
		public string name { get; set; }
		public bool isVirtual { get; set; }
		public bool hasPermission { get; set; }
		public List<CameraFormat> formats { get; set; }
	}

	public class CameraFormat
	{
		public int Width { get; set; }
		public int Height { get; set; }
		public double MaxFrameRate { get; set; }
	}
}
