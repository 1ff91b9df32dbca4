/*
 * Debug menu screen: Perform draws it and returns the next screen, or null to stay.
 */
namespace Ixrero.MagicBrickWars.Debugging
{
	public abstract class DebugMenuContext
	{
		protected DebugMenuContext() { }
		public abstract DebugMenuContext Perform();
	}
}
