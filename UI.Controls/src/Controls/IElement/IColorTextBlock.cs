/*
 * Subclasses TextBlock with no added members or behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace UI.Controls.Controls.IElement
{
    public class IColorTextBlock : TextBlock
    {
    }
}
