// The namespace RibbonPopupHandler imports; it uses nothing from it.
namespace Effect
{
	internal static class Placeholder
	{
	}
}
