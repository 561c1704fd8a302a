namespace KWAds.AdEventsHandling
{
	/// <summary>
	/// The placement an ad event is about.
	/// </summary>
	public class AdPlacement
	{
		public readonly string name;

		public AdPlacement(string name)
		{
			this.name = name;
		}
	}
}
