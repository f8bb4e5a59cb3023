/*
 * Declares the contract through which a view receives Direct2D command lists and groups size and
 * layout changes into transactions before they are submitted for rendering.
 */
using System;
using System.Windows;
using Core.GFFmpegLib;
using Service.GPUImage;

namespace AllaZo.ControlTool
{
    public interface IRenderFrameProvider
    {
        event Action<D2DCommand[], bool> DrawCommandListProvide;
        void DxPlayerInit(double width, double height);
        void InitDXSetting();
        void OpenTransaction();
        void RetSize(Size size, Size containerSize);
        void SubmitTransaction(bool changeLayout = false, bool _mustRender = false);
        void Transaction(Action action, bool changeLayout = false, bool _mustRender = false);
        void TransactionAsync(Action action, bool changeLayout = false);
        /// <summary>
        /// Returns an IDisposable, so a transaction can be scoped with a using block; its flags
        /// match the optional parameters of SubmitTransaction.
        /// </summary>
        IDisposable BeginTransaction(bool changeLayout = false, bool mustRender = false);
    }
}
