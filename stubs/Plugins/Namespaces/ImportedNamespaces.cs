// Stand-in for three namespaces the game's files import without using a type from them:
// Ixrero.Base (AttributionSystem.cs), SimpleUI (DiggingPick.cs) and BrickWars.Databinding
// (WaitForGameState.cs). A namespace exists only while it holds a type, so each gets an empty
// internal placeholder class.

namespace Ixrero.Base
{
	/// <summary>Placeholder: keeps the imported namespace in existence; holds nothing.</summary>
	internal static class NamespacePlaceholder
	{
	}
}

namespace SimpleUI
{
	/// <summary>Placeholder: keeps the imported namespace in existence; holds nothing.</summary>
	internal static class NamespacePlaceholder
	{
	}
}

namespace BrickWars.Databinding
{
	/// <summary>Placeholder: keeps the imported namespace in existence; holds nothing.</summary>
	internal static class NamespacePlaceholder
	{
	}
}
