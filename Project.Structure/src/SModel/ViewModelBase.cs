/*
 * Base view model offering resource lookup from the running WPF application, trace logging tagged
 * with the type name, and service resolution through CommonServiceLocator. The typed resource
 * getters all go through GetResourceObjectValue and differ only in what they return when a
 * resource is missing or of the wrong type.
 */
using CommonServiceLocator;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using Rect =System.Drawing.Rectangle;
using Utilities.Extensions;
using Project.Structure.SEnum;

namespace Project.Structure.SModel
{
    public abstract class ViewModelBase : BindableBase
    {
        /// <summary>
        /// Starts as NotSet until a derived class records a region.
        /// </summary>
        protected RegionName _lastRegionName = RegionName.NotSet;
        public ViewModelBase()
        {
        }



        /// <summary>
        /// 获取资源文件中的字符串值。
        /// </summary>
        /// <param name="rescourceKey"></param>
        /// <returns></returns>
        public string GetResourceStringValue(string rescourceKey)
        {
            // A missing resource gives an empty string; any other object is turned into text with
            // ToString.
            object resultObj = this.GetResourceObjectValue(rescourceKey);
            if (resultObj != null)
            {
                return resultObj.ToString();
            }
            return "";
        }

        /// <summary>
        /// 获取资源文件中的图片对象。
        /// </summary>
        /// <param name="rescourceKey"></param>
        /// <returns></returns>
        public ImageSource GetResourceImageValue(string rescourceKey)
        {
            ImageSource resultObj = this.GetResourceObjectValue(rescourceKey) as ImageSource;
            if (resultObj != null)
            {
                return resultObj;
            }
            // Reached both when the key is missing and when the resource isn't an ImageSource; the
            // result is then null.
            Trace.TraceWarning($"the resource <{rescourceKey}> is not ImageSource");
            return null;
        }

        public Brush GetResourceBrushValue(string rescourceKey)
        {
            Brush resultObj = this.GetResourceObjectValue(rescourceKey) as Brush;
            if (resultObj != null)
            {
                return resultObj;
            }
            Trace.TraceWarning($"the resource <{rescourceKey}> is not Brush");
            // Falls back to black instead of null, so callers never get a null brush.
            return Brushes.Black;
        }

        /// <summary>
        /// 获取资源文件中的通用对象值。
        /// </summary>
        /// <param name="rescourceKey"></param>
        /// <returns></returns>
        public object GetResourceObjectValue(string rescourceKey)
        {
            object result = null;
            // Null or empty keys skip the lookup and return null.
            if (!string.IsNullOrEmpty(rescourceKey))
            {
                try
                {
                    // FindResource throws when the key isn't found; that is caught below and
                    // turned into a warning with a null result. With no current Application the
                    // result is null without any lookup.
                    result = Application.Current?.FindResource(rescourceKey);
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning($"get resource<{rescourceKey}> exception: {ex.Message}");
                }
            }
            return result;
        }
        public void WriteInfo(string msg)
        {
            // Prefixes the runtime type name, so a derived view model logs under its own name.
            Trace.TraceInformation($"{GetType().Name}: {msg}");
        }
        /// <summary>
        /// Empty body, so calls produce no output; the other debug-named writers below are empty
        /// too.
        /// </summary>
        public void WriteDebugInfo(string msg)
        {
        }
        /// <summary>
        /// 输出调试显示。
        /// </summary>
        /// <param name="msg"></param>
        public void WriteError(string msg)
        {
            Trace.TraceError($"{GetType().Name}: {msg}");
        }
        public void WriteDEBUGError(string msg)
        {
        }
        /// <summary>
        /// 警告
        /// </summary>
        /// <param name="msg"></param>
        public void WriteWarning(string msg)
        {
            Trace.TraceWarning($"{GetType().Name}: {msg}");
        }
        public void WriteDBUGWarning(string msg)
        {
        }

        public TService GetInstance<TService>()
        {
            // Needs a locator provider set on ServiceLocator before the first call.
            return ServiceLocator.Current.GetInstance<TService>();
        }
        public TService GetInstance<TService>(string key)
        {
            // Resolves the registration of TService stored under the given key.
            return ServiceLocator.Current.GetInstance<TService>(key);
        }
    }
}
