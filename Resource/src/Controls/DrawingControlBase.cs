/*
 * Base element that owns a fixed set of DrawingVisual children, created up front and exposed to
 * WPF layout and rendering through the visual-child overrides. Subclasses draw into them by index.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Resource.Controls;

public abstract class DrawingControlBase : FrameworkElement
{
    private readonly VisualCollection _visualCollection;

    /// <summary>
    /// A visualCount of zero or less creates no children, so GetDrawingVisual would then throw.
    /// </summary>
    protected DrawingControlBase(int visualCount = 1)
    {
        _visualCollection = new VisualCollection(this);
        for (var i = 0; i < visualCount; i++)
            _visualCollection.Add(new DrawingVisual());
    }

    protected override int VisualChildrenCount => _visualCollection.Count;

    protected override Visual GetVisualChild(int index)
    {
        if (index < 0 || index >= VisualChildrenCount)
            throw new IndexOutOfRangeException();

        return _visualCollection[index];
    }

    protected DrawingVisual GetDrawingVisual(int index = 0) => (DrawingVisual)GetVisualChild(index);
}
