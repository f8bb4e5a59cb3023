using Utilities.MonitorTool;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Utilities.Extensions;
using Point = System.Windows.Point;

namespace Resource.Controls;

public class CropBox : Panel
{
    public static readonly DependencyProperty RectInnerProperty = DependencyProperty.Register(
        "RectInner", typeof(RectProxy), typeof(CropBox), new PropertyMetadata(default(RectProxy)));

    public RectProxy RectInner
    {
        get => (RectProxy)GetValue(RectInnerProperty);
        set => SetValue(RectInnerProperty, value);
    }

    public static readonly DependencyProperty IsShowDottedLineProperty = DependencyProperty.Register(
        "IsShowDottedLine", typeof(bool), typeof(CropBox), new PropertyMetadata(defaultValue: true));

    public bool IsShowDottedLine
    {
        get { return (bool)GetValue(IsShowDottedLineProperty); }
        set { SetValue(IsShowDottedLineProperty, value); }
    }

    public static readonly DependencyProperty IsCircularAreaProperty = DependencyProperty.Register(
        "IsCircularArea", typeof(bool), typeof(CropBox), new PropertyMetadata(defaultValue: false));

    public bool IsCircularArea
    {
        get { return (bool)GetValue(IsCircularAreaProperty); }
        set { SetValue(IsCircularAreaProperty, value); }
    }

    public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(
        "Radius", typeof(double), typeof(CropBox), new PropertyMetadata(defaultValue: 0.0));

    public double Radius
    {
        get { return (double)GetValue(RadiusProperty); }
        set { SetValue(RadiusProperty, value); }
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        foreach (var visual in _visualCollection)
            if (visual is FrameworkElement { } fe)
                fe.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));

        return base.ArrangeOverride(finalSize);
    }


    protected override int VisualChildrenCount => _visualCollection.Count;
    private readonly VisualCollection _visualCollection;

    protected override Visual GetVisualChild(int index)
    {
        if (index < 0 || index >= _visualCollection.Count)
            throw new IndexOutOfRangeException();

        return _visualCollection[index];
    }


    public CropBox()
    {
        var vc = new CropBoxVisual();
        vc.SetBinding(CropBoxVisual.RectProxyProperty, new Binding(nameof(RectInner)) { Source = this });
        vc.SetBinding(CropBoxVisual.IsShowDottedLineProperty, new Binding(nameof(IsShowDottedLine)) { Source = this });
        vc.SetBinding(CropBoxVisual.IsCircularAreaProperty, new Binding(nameof(IsCircularArea)) { Source = this });
        vc.SetBinding(CropBoxVisual.RadiusProperty, new Binding(nameof(Radius)) { Source = this });
        _visualCollection = new VisualCollection(this) { vc };
    }

    internal const int PrimaryPenThickness = 2;
    internal static readonly Brush PrimaryBrush;
    internal static readonly Brush MaskBrush;
    internal static readonly Pen WhitePen;
    internal static readonly Pen WhitePen1;
    static CropBox()
    {
        //唯一突出的色彩
        var brushConverter = new BrushConverter();

        PrimaryBrush = (Brush)brushConverter.ConvertFromString("#30F3FF")!;
        PrimaryBrush.Freeze();

        MaskBrush = new SolidColorBrush(Color.FromArgb(160, 0, 0, 0));
        MaskBrush.Freeze();

        WhitePen1 = new Pen(new SolidColorBrush(Color.FromArgb(255, 48, 243, 255)), 1);//48	243	255
        WhitePen1.Freeze();
        WhitePen = new Pen(DrawLinearBrush(), 1);
        WhitePen.Freeze();


    }
    private static Brush DrawLinearBrush()
    {
        // 创建线性渐变画刷
        LinearGradientBrush gradientBrush = new LinearGradientBrush();
        gradientBrush.SpreadMethod = GradientSpreadMethod.Repeat;
        gradientBrush.MappingMode = BrushMappingMode.Absolute;

        // 设置渐变方向
        gradientBrush.StartPoint = new System.Windows.Point(0, 5);
        gradientBrush.EndPoint = new System.Windows.Point(5, 0);

        // 设置渐变停止点
        GradientStop stop1 = new GradientStop { Color = (Color)ColorConverter.ConvertFromString("#30F3FF"), Offset = 0.0 };
        GradientStop stop2 = new GradientStop { Color = (Color)ColorConverter.ConvertFromString("#30F3FF"), Offset = 0.2 };
        GradientStop stop3 = new GradientStop { Color = Colors.Transparent, Offset = 0.4 };
        GradientStop stop4 = new GradientStop { Color = Colors.Transparent, Offset = 0.6 };
        GradientStop stop5 = new GradientStop { Color = (Color)ColorConverter.ConvertFromString("#30F3FF"), Offset = 0.8 };
        GradientStop stop6 = new GradientStop { Color = (Color)ColorConverter.ConvertFromString("#30F3FF"), Offset = 1.0 };
        gradientBrush.GradientStops.Add(stop1);
        gradientBrush.GradientStops.Add(stop2);
        gradientBrush.GradientStops.Add(stop3);
        gradientBrush.GradientStops.Add(stop4);
        gradientBrush.GradientStops.Add(stop5);
        gradientBrush.GradientStops.Add(stop6);


        return gradientBrush;
    }
    internal static Pen CreatePrimaryPen(double scale)
    {
        var pen = new Pen(PrimaryBrush, PrimaryPenThickness * scale);
        pen.Freeze();
        return pen;
    }
}

internal class CropBoxVisual : DrawingControlBase
{
    public static readonly DependencyProperty RectProxyProperty = DependencyProperty.Register(
        "RectProxy", typeof(RectProxy), typeof(CropBoxVisual), new PropertyMetadata(default(RectProxy), OnRectProxyChanged));

    public RectProxy RectProxy
    {
        get => (RectProxy)GetValue(RectProxyProperty);
        set => SetValue(RectProxyProperty, value);
    }


    public static readonly DependencyProperty IsCircularAreaProperty = DependencyProperty.Register(
        "IsCircularArea", typeof(bool), typeof(CropBoxVisual), new PropertyMetadata(defaultValue: false, OnPropertyChanged));

    public bool IsCircularArea
    {
        get { return (bool)GetValue(IsCircularAreaProperty); }
        set { SetValue(IsCircularAreaProperty, value); }
    }

    public static readonly DependencyProperty IsShowDottedLineProperty = DependencyProperty.Register(
        "IsShowDottedLine", typeof(bool), typeof(CropBoxVisual), new PropertyMetadata(defaultValue: true, OnPropertyChanged));

    public bool IsShowDottedLine
    {
        get { return (bool)GetValue(IsShowDottedLineProperty); }
        set { SetValue(IsShowDottedLineProperty, value); }
    }

    public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(
        "Radius", typeof(double), typeof(CropBoxVisual), new PropertyMetadata(defaultValue: 0.0, OnPropertyChanged));

    public double Radius
    {
        get { return (double)GetValue(RadiusProperty); }
        set { SetValue(RadiusProperty, value); }
    }

    private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var cropBoxVisual = (CropBoxVisual)d;
        if (e.Property == IsShowDottedLineProperty)
            cropBoxVisual.Dispatcher.Invoke(cropBoxVisual.RefreshClipBoxPoint);
        else 
            if (e.Property == IsCircularAreaProperty)
            cropBoxVisual.Dispatcher.Invoke(cropBoxVisual.RefreshClipBoxPoint);
        else cropBoxVisual.Dispatcher.Invoke(cropBoxVisual.RefreshClipBoxPoint);
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);
        RefreshClipBoxPoint();
    }

    private static void OnRectProxyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        d.UpdateDependencyProperty<CropBoxVisual, RectProxy>(e, static (self, newValue) =>
        {
            newValue.RectChanged += self.OnRectChanged;
        }, static (self, oldValue) => { oldValue.RectChanged -= self.OnRectChanged; });
    }

    private void OnRectChanged(int x, int y, int w, int h)
    {
        try
        {
            Dispatcher.Invoke(RefreshClipBoxPoint);
        }
        catch (OperationCanceledException)
        {
            
        }
    }

    private void RefreshClipBoxPoint()
    {
        GetDrawingVisual().Using(DrawClipBoxPoint);
    }

    private void DrawClipBoxPoint(DrawingContext dc)
    {
        //﻿矩形裁切框
        if (RectProxy == null)
            return;
        if (ActualWidth == 0 || ActualHeight == 0)
        {
            return;
        }
        var rect = RectProxy.ToRect();
        if (IsShowDottedLine)
        {
            var width2 = RectProxy.Width / 3d;
            var height2 = RectProxy.Height / 3d;

            for (int i = 1; i <= 2; i++)
            {
                //水平线
                var p1 = new Point(RectProxy.X, RectProxy.Y + height2 * i);
                var p2 = new Point(RectProxy.X + RectProxy.Width, p1.Y);
                dc.DrawLine(CropBox.WhitePen, p1, p2);
                //垂直线
                p1 = new Point(RectProxy.X + width2 * i, RectProxy.Y);
                p2 = new Point(RectProxy.X + width2 * i, RectProxy.Y + RectProxy.Height);
                dc.DrawLine(CropBox.WhitePen, p1, p2);
            }
        }

        //裁切框线
        {
            var pen1 = new Pen()
            {
                Thickness = 1.5,//厚度 度
                Brush = CropBox.WhitePen1.Brush,
                EndLineCap = PenLineCap.Round,
                StartLineCap = PenLineCap.Round,
                DashCap = PenLineCap.Round,
            };

            //创建裁切形状
            var group = new CombinedGeometry();
            group.GeometryCombineMode = GeometryCombineMode.Exclude;

            //矩形
            group.Geometry1 = new RectangleGeometry(new Rect(0, 0, this.ActualWidth, this.ActualHeight));

            //矩形（挖去）
            group.Geometry2 = new RectangleGeometry()
            {
                Rect = rect,
                RadiusX = this.Radius,
                RadiusY = this.Radius
            };
            dc.PushClip(group);
            dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(127, 0, 0, 0)), null!, new Rect(0, 0, this.ActualWidth, this.ActualHeight));

            dc.Pop();

            dc.DrawRectangle(null, pen1, rect);

            Console.WriteLine($"Draw rect:position:<{rect.X},{rect.Y}>---size:[{rect.Width}x{rect.Height}]");

        }

        {
            var pen2 = new Pen() { Thickness = 1.5, Brush = CropBox.WhitePen1.Brush };

            //画个矩形裁切框
            dc.DrawRoundedRectangle(null!, pen2, rect, Radius, Radius);
        }


        DrawPoint(dc, rect.TopLeft);
        DrawPoint(dc, rect.TopRight);
        DrawPoint(dc, rect.BottomLeft);
        DrawPoint(dc, rect.BottomRight);
    }

    private Geometry CreateRect(Rect rect1, Rect rect2)
    {
        // 裁切框线的指示标
        var combinedGeometry = new CombinedGeometry()
        {
            GeometryCombineMode = GeometryCombineMode.Xor
        };


        var geometry1 = new RectangleGeometry();
       
        geometry1.Rect = rect1;

        var geometry2 = new RectangleGeometry();
        geometry2.Rect = rect2;

        combinedGeometry.Geometry1 = geometry1;
        combinedGeometry.Geometry2 = geometry2;

        return combinedGeometry;
    }

    private static void DrawPoint(DrawingContext dc, Geometry geometry)
    {
        dc.DrawGeometry(CropBox.PrimaryBrush, CropBox.WhitePen1, geometry);
    }
    private static void DrawPoint(DrawingContext dc, Point point)
    {
        double width = 7;  // 调整此值以控制x的大小
        
        var geometry = new RectangleGeometry();

        geometry.Rect = new Rect(point.X - width/2, point.Y - width/2, width, width);

        dc.DrawGeometry(CropBox.PrimaryBrush, CropBox.WhitePen1, geometry);
    }

    public CropBoxVisual() : base(1)
    {

    }

    int PointRect1_Width = 7;
    int PointRect2_Width = 5;
}
