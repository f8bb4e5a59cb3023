/*
 * Reads and writes EXIF metadata on image files through System.Drawing. LoadImageFromFile copies
 * the whole file into memory before decoding, so the file is not held open and Save can write back
 * to the same path. The setters load an image, store a PropertyItem and, in the path-based
 * overloads, save over the file. The getters find a property by tag ID and decode only Latitude
 * and Longitude, converting their degree, minute and second rationals to decimal degrees. Errors
 * are traced or swallowed, and callers get null, the default value or an unchanged file instead of
 * an exception.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;


namespace Utilities.UI.Photo
{
	public static class PhtotoInfoHelper
	{
		public static bool isSetImageLocationEnabled = false;
		public static System.Drawing.Image LoadImageFromFile(string filePath)
		{
			Image loadedImage = null;
			try
			{
				// Returns null when the file is missing or cannot be read or decoded.
				if (File.Exists(filePath))
				{
					using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
					{
						byte[] fileByte = new byte[fs.Length];
						try
						{
							fs.Read(fileByte, 0, fileByte.Length);
							// The MemoryStream is left open because GDI+ needs its source stream
							// for as long as the Image is alive.
							MemoryStream memoryStream = new MemoryStream(fileByte);
							if (memoryStream != null)
							{
								loadedImage = Image.FromStream(memoryStream);
							}

						}
						catch
						{
						}
					}
				}
			}
			catch (Exception ex)
			{

			}
			return loadedImage;
		}

		public static void SetImagePropertyItem(string filePath, DateTime dateTime, int propid)
		{
			try
			{
				using (Image photoImage = LoadImageFromFile(filePath))
				if (photoImage != null)
				{
					// PropertyItem has no public constructor, so an uninitialized instance is
					// created and each field is filled in by hand.
					PropertyItem propertyItem = (PropertyItem)FormatterServices.GetUninitializedObject(typeof(PropertyItem));
					propertyItem.Id = propid;
					// Type 2 is the EXIF ASCII type. The formatted date is 19 characters, and with
					// the trailing NUL that makes Len 20.
					propertyItem.Type = 2;
					propertyItem.Value = Encoding.UTF8.GetBytes(dateTime.ToString("yyyy:MM:dd HH:mm:ss") + "\0");
					propertyItem.Len = propertyItem.Value.Length;

					photoImage.SetPropertyItem(propertyItem);
					photoImage.Save(filePath);
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError("SetPhotoPropertyItems Exception 1:" + ex.ToString());
			}
		}

		/// <summary>
		/// 从文件路径中获取目标属性
		/// </summary>
		public static T GetImageProperty<T>(string filePath, ExifTags exifTag, T def = default(T))
		{
			// Returns def when the file cannot be loaded or the tag is absent, and also for any
			// tag other than Latitude or Longitude, even when that tag is present.
			T photoExifValue = def;
			try
			{
				using (Image photoImage = LoadImageFromFile(filePath))
				if (photoImage != null)
				{
					PropertyItem propInfo = photoImage.PropertyItems.FirstOrDefault(p => p.Id == (ushort)exifTag);
					if (propInfo!=null && propInfo.Value!=null)
					{
						if(exifTag==ExifTags.Latitude || exifTag == ExifTags.Longitude)
						{
							// T must be a type that Convert.ChangeType can produce from a double;
							// otherwise GetLongitudeOrLatitude falls back to def.
							photoExifValue = GetLongitudeOrLatitude(propInfo.Value, def);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError("GetImageProperty Exception:" + ex.ToString());
			}

			return photoExifValue;
		}

		/// <summary>
		/// 从图片对象中获取目标属性
		/// </summary>
		public static T GetImageProperty<T>(Image image, ExifTags exifTag, T def = default(T))
		{
			// Same lookup as the path overload, but on an Image the caller owns and must dispose.
			T photoExifValue = def;
			try
			{
				if (image != null)
				{
					PropertyItem propInfo = image.PropertyItems.FirstOrDefault(p => p.Id == (ushort)exifTag);
					if (propInfo != null && propInfo.Value != null)
					{
						if (exifTag == ExifTags.Latitude || exifTag == ExifTags.Longitude)
						{
							photoExifValue = GetLongitudeOrLatitude(propInfo.Value, def);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError("GetImageProperty Exception:" + ex.ToString());
			}

			return photoExifValue;
		}

		/// <summary>
		/// Reuses the image's first existing PropertyItem as a carrier for the new ID, type and
		/// bytes, because PropertyItem cannot be constructed directly; an image with no properties
		/// at all is left unchanged without any error.
		/// </summary>
		private static void PRV_SetProperty(Image IN_Image, byte[] IN_Content, int IN_Id, short IN_Type)
		{
			if (IN_Image.PropertyItems.Length == 0)
			{
				return;
			}

			// 获取图片基础属性  
			PropertyItem tmp_Pro = IN_Image.PropertyItems[0];
			// 属性的ID  
			tmp_Pro.Id = IN_Id;
			// 属性的类型  
			tmp_Pro.Type = IN_Type;
			// 设置值信息  
			tmp_Pro.Value = IN_Content;
			// 设置长度  
			tmp_Pro.Len = tmp_Pro.Value.Length;
			// 设置属性  
			IN_Image.SetPropertyItem(tmp_Pro);
		}
		/// <summary>
		/// 设置图片的属性值
		/// </summary>
		/// <param name="filePath">图片文件路径</param>
		/// <param name="value">经纬度值</param>
		/// <param name="exifTag">属性ID</param>
		public static void SetImageProperty(string filePath, object value, ExifTags exifTag)
		{
			// Only a boxed double for Latitude or Longitude is written, stored as type 5, the EXIF
			// rational type; any other value or tag leaves the file untouched.
			try
			{
				using (Image photoImage = LoadImageFromFile(filePath))
				if (photoImage != null)
				{
					#region 设置经纬度
					if (exifTag == ExifTags.Latitude || exifTag == ExifTags.Longitude)
					{
						if (value is double)
						{
							double newValue = (double)value;
							PRV_SetProperty(photoImage, PRV_GetLatlngByte(newValue), (ushort)exifTag, 5);
							photoImage.Save(filePath);
						}
					}
					#endregion

				}
			}
			catch (Exception ex)
			{
				Trace.TraceError("SetPhotoPropertyItems Exception 2:" + ex.ToString());
			}
		}

		/// <summary>
		/// 设置图片的属性值
		/// </summary>
		/// <param name="image">图片对象</param>
		/// <param name="value">经纬度值</param>
		/// <param name="exifTag">属性ID</param>
		public static void SetImageProperty(Image image, object value, ExifTags exifTag)
		{
			// Changes only the Image in memory; a later SaveImageProperty call is needed to write
			// it to disk.
			try
			{
				if (image != null)
				{
					#region 设置经纬度
					if (exifTag == ExifTags.Latitude || exifTag == ExifTags.Longitude)
					{
						if (value is double)
						{
							double newValue = (double)value;
							PRV_SetProperty(image, PRV_GetLatlngByte(newValue), (ushort)exifTag, 5);
						}
					}
					#endregion
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError("SetPhotoPropertyItems Exception 3:" + ex.ToString());
			}
		}

		
		/// <summary>
		/// 保存图片到指定位置
		/// </summary>
		public static void SaveImageProperty(string filePath, Image image)
		{
			try
			{
				// Writes only over a file that already exists; a missing path is silently skipped.
				if (image != null && File.Exists(filePath))
				{	
					image.Save(filePath);
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError("SetPhotoPropertyItems Exception 4:" + ex.ToString());
			}
		}


		/// <summary>
		/// Expects exactly 24 bytes, read as three unsigned 32-bit numerator and denominator pairs
		/// for degrees, minutes and seconds in machine byte order. For example, 31/1, 30/1 and
		/// 180000000/10000000 give ((18/60)+30)/60+31 = 31.505. Any other length, or a failed
		/// conversion to T, returns def.
		/// </summary>
		private static T GetLongitudeOrLatitude<T>(byte[] infoBytes, T def)
		{
			T result = def;
			try
			{
				if (infoBytes.Length == 24)
				{
					Double latitude_d = BitConverter.ToUInt32(infoBytes, 0) * 1.0000 / BitConverter.ToUInt32(infoBytes, 4);
					Double latitude_f = BitConverter.ToUInt32(infoBytes, 8) * 1.0000 / BitConverter.ToUInt32(infoBytes, 12);
					Double latitude_m = BitConverter.ToUInt32(infoBytes, 16) * 1.0000 / BitConverter.ToUInt32(infoBytes, 20);
					double formatedGpsTag = ((latitude_m / 60) + latitude_f) / 60 + latitude_d;
					result = (T)Convert.ChangeType(formatedGpsTag, typeof(T));
				}
			}
			catch (Exception e)
			{
				result = def;
			}

			return result;

		}


		/// <summary>
		/// 根据经纬度的浮点数值获取具体的存储到 PropertyItem.Value 中的byte值
		/// </summary>
		/// <param name="IN_Latlng">经纬度值</param>
		/// <returns>返回属性存储的byte类型值</returns>
		private static byte[] PRV_GetLatlngByte(double IN_Latlng)
		{
			// Math.Abs keeps only the magnitude, so -31.505 and 31.505 produce the same bytes. For
			// 31.505 the steps give 31 degrees, 30 minutes and 18 seconds, and the seconds are
			// stored as 180000000/10000000.
			double tmp_Value = Math.Abs(IN_Latlng);
			int tmp_Degrees = (int)Math.Truncate(tmp_Value);
			tmp_Value = (tmp_Value - tmp_Degrees) * 60;
			int tmp_Minutes = (int)Math.Truncate(tmp_Value);
			tmp_Value = (tmp_Value - tmp_Minutes) * 60;
			// Seconds stay below 60, so the numerator stays below 600000000 and fits in an Int32.
			int tmp_SecondsNumerator = (int)Math.Truncate(tmp_Value * 10000000);
			Int32 tmp_SecondsDenominator = 10000000;

			byte[] tmp_Result = new byte[24];

			// The layout matches what GetLongitudeOrLatitude reads: degrees/1 at bytes 0-7,
			// minutes/1 at bytes 8-15, and seconds over 10^7 at bytes 16-23.
			Array.Copy(BitConverter.GetBytes(tmp_Degrees), 0, tmp_Result, 0, 4);
			Array.Copy(BitConverter.GetBytes(1), 0, tmp_Result, 4, 4);
			Array.Copy(BitConverter.GetBytes(tmp_Minutes), 0, tmp_Result, 8, 4);
			Array.Copy(BitConverter.GetBytes(1), 0, tmp_Result, 12, 4);
			Array.Copy(BitConverter.GetBytes(tmp_SecondsNumerator), 0, tmp_Result, 16, 4);
			Array.Copy(BitConverter.GetBytes(tmp_SecondsDenominator), 0, tmp_Result, 20, 4);

			return tmp_Result;
		}


		
	}

}
