
/*
 * An immovable slot item whose Initialize does nothing.
 */
namespace Match3Engine
{
	public class Collector : Immovable
	{
		public override void Initialize()
		{
		}
	}
}
