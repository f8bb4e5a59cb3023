// Namespaces of this assembly that callers import (using directives) but take no type from.
// Each holds one empty marker so that the imports resolve.
namespace UI.Controls.Controls.CommonUserControl
{
    public static class NamespaceMarker { }
}

namespace UI.Controls.Controls.CommonUserControl.PopUpWindow
{
    public static class NamespaceMarker { }
}

namespace UI.Controls.Controls.Material
{
    public static class NamespaceMarker { }
}

namespace UI.Controls.Controls.VolumnSamplingsManager
{
    public static class NamespaceMarker { }
}
