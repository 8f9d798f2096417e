// Lets files that import only PriveLio write Store.UncleBill (a using does not import the nested
// namespace PriveLio.Store); it gives the same instance as PriveLio.Context.UncleBill.
public static class Store
{
	public static PriveLio.Store.UncleBill UncleBill
	{
		get { return PriveLio.Context.UncleBill; }
	}
}
