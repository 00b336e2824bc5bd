namespace Xamarin.CommunityToolkit.Initializer
{
	internal sealed class XCTInitCaller
	{
		public void CallInit() => global::Xamarin.CommunityToolkit.Helpers.XCT.Init();
	}
}
