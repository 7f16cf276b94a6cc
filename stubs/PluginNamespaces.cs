// Stand-in for plug-in namespaces the scripts import but take nothing from: Jboy (CardButton,
// CashPopup) and EnhancedUI.EnhancedScroller (CardButton). An internal marker makes each exist.
namespace Jboy
{
	internal static class NamespaceMarker { }
}

namespace EnhancedUI.EnhancedScroller
{
	internal static class NamespaceMarker { }
}
