/*
 * Shows a semi-transparent, borderless, topmost window that holds the drag visual and follows the
 * cursor during a WPF drag-and-drop. StartDrag attaches handlers to the source's QueryContinueDrag
 * and GiveFeedback events and builds the window. It then runs the blocking DoDragDrop call, and
 * afterwards closes the window and detaches the handlers. On each QueryContinueDrag event, Win32
 * calls centre the window on the cursor. The window is made click-through so the pointer reaches
 * whatever lies under it.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Utilities.Win32;
using Utilities.Win32.Enums;

namespace Utilities.UI.DragManager
{
	public class DragHelper
	{
		private const double _adornerOpacity = 0.8;
		private Window _dragdropWindow = null;
		private double _dragWinHeigth = 0;
		private double _dragWinWidth = 0;
		private static DragHelper _dragDatas = null;
		/// <summary>
		/// _dragDatas is not assigned anywhere in this class, so each read of Instance builds a new
		/// DragHelper with its own window field.
		/// </summary>
		public static DragHelper Instance
		{
			get
			{
				if (_dragDatas != null)
					return _dragDatas;

				return new DragHelper();
			}

		}

		public void StartDrag(UIElement dragSource, FrameworkElement dragVisual, object dragdata)
		{
			QueryContinueDragEventHandler queryHandler = new QueryContinueDragEventHandler(DragSource_QueryContinueDrag);
			dragSource.QueryContinueDrag += queryHandler;

			GiveFeedbackEventHandler feedbackHandler = new GiveFeedbackEventHandler(DragSource_GiveFeedback);
			dragSource.GiveFeedback += feedbackHandler;
			
			this.CreateDragDropWindow(dragVisual);


			_dragdropWindow.Show();
			// DoDragDrop blocks until the drop completes or is cancelled, so the cleanup below
			// runs only after the drag has ended.
			DragDrop.DoDragDrop(dragSource, dragdata, DragDropEffects.Move);
			this.DestroyDragDropWindow();

			dragSource.GiveFeedback -= feedbackHandler;
			dragSource.QueryContinueDrag -= queryHandler;
		}

		private void DragSource_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			this.UpdateWindowLocation();
		}

		private void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			Mouse.SetCursor(Cursors.Arrow);
			// Turning off the default cursors and marking the event handled keeps the arrow set
			// above from being replaced by the drag-effect cursors.
			e.UseDefaultCursors = false;
			e.Handled = true;
		}


		#region Drag&&Drop
		/// <summary>
		/// Moves the drag window so its centre sits on the cursor; on any failure it returns or
		/// traces and leaves the window where it is.
		/// </summary>
		private void UpdateWindowLocation()
		{
			Win32.Native.POINT lpPoint=new Native.POINT();
			try
			{
				if (_dragdropWindow != null)
				{
					bool isSucceed = Win32.NativeSharedMethods.GetCursorPos(out lpPoint);
					if (!isSucceed)
					{
						return;
					}
					Win32.Native.POINT point = new Native.POINT(lpPoint.X, lpPoint.Y);
					// ActualWidth and ActualHeight are in device-independent units while
					// GetCursorPos and MoveWindow use screen pixels, so the size is transformed to
					// device pixels when a composition target is available.
					Vector windowSize = new Vector(_dragdropWindow.ActualWidth, _dragdropWindow.ActualHeight);
					PresentationSource windowSource = PresentationSource.FromVisual(_dragdropWindow);
					if (windowSource != null && windowSource.CompositionTarget != null)
						windowSize = windowSource.CompositionTarget.TransformToDevice.Transform(windowSize);
					Win32.Native.POINT pointCenter = new Win32.Native.POINT((int)Math.Round(windowSize.X), (int)Math.Round(windowSize.Y));
					IntPtr dragWindowHandle = new WindowInteropHelper(_dragdropWindow).Handle;
					if (dragWindowHandle != IntPtr.Zero)
					{
						// pointCenter holds the full pixel size and is halved here with integer
						// division: a 300x150 pixel window with the cursor at (1000,500) is placed
						// at (850,425).
						NativeSharedMethods.MoveWindow(dragWindowHandle, point.X - pointCenter.X / 2, point.Y - pointCenter.Y / 2, pointCenter.X, pointCenter.Y, true);
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are only traced, so a failure to reposition never interrupts the drag in
				// progress.
				Trace.TraceInformation("Draging data exception:" + ex.Message);
			}
		}

		private void CreateDragDropWindow(FrameworkElement dragElement)
		{
			_dragdropWindow = new Window();
			_dragdropWindow.WindowStyle = WindowStyle.None;
			_dragdropWindow.Opacity = _adornerOpacity;
			_dragdropWindow.AllowsTransparency = true;
			_dragdropWindow.AllowDrop = false;
			_dragdropWindow.Background = null;
			_dragdropWindow.IsHitTestVisible = false;
			_dragdropWindow.SizeToContent = SizeToContent.WidthAndHeight;
			_dragdropWindow.Topmost = true;
			_dragdropWindow.ShowInTaskbar = false;
			_dragdropWindow.SourceInitialized += (object sender, EventArgs args) =>
			{
				// The native handle exists only once SourceInitialized fires, so the extended
				// style is changed here. WS_EX_LAYERED and WS_EX_TRANSPARENT are ORed into the
				// existing bits so the window ignores mouse input, and the window is placed at the
				// cursor before it first appears.
				IntPtr handle = ((HwndSource)PresentationSource.FromVisual(_dragdropWindow)).Handle;
				int i = NativeSharedMethods.GetWindowLong(handle, WindowsStyleValues.GWL_EXSTYLE);
				NativeSharedMethods.SetWindowLong(handle, WindowsStyleValues.GWL_EXSTYLE, i | WindowsStyleValues.WS_EX_LAYERED | WindowsStyleValues.WS_EX_TRANSPARENT);
				this.UpdateWindowLocation();
			}
			;

			double borderWidth = 16;
			double elementWidth = dragElement.Width;
			double elementHeigth = dragElement.Height;

			double dragWin_Width = elementWidth + 20;//多加20像素 避免拖动过程中边框和阴影出现，影响体验
			// The border uses the element's explicit Width and Height; for example, a 100x40
			// element gets a 120x48 border that clips anything outside it.
			double dragWin_Height = elementHeigth + borderWidth / 2;
			Border border = new Border();
			border.Width = dragWin_Width;
			border.Height = dragWin_Height;

			border.ClipToBounds = true;
			// WPF gives an element only one parent, so dragElement must not already sit in another
			// tree when it is placed in the border.
			border.Child = dragElement;

			_dragWinWidth = dragWin_Width;
			_dragWinHeigth = dragWin_Height;
			_dragdropWindow.Content = border;
		}

		private void DestroyDragDropWindow()
		{
			if (_dragdropWindow != null)
			{
				_dragdropWindow.Close();
				// Clearing the field stops UpdateWindowLocation from moving a closed window and
				// lets the next CreateDragDropWindow start fresh.
				_dragdropWindow = null;
			}
		}

		#endregion

	}

}
