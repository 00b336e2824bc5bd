namespace RalriTra
{
	public partial class Resource
	{
		public partial class Style
		{
			private Style()
			{
			}
		}
	}
}
