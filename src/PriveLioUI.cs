// The namespace RibbonPopupHandler imports; it uses nothing from it.
namespace PriveLio.UI
{
	internal static class Placeholder
	{
	}
}
