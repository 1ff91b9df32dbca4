// we want this to be ignorant to the game name

// Provides extremely simple constant value exchange between code and other systems
public class Constants {
    
    public enum CardTypes {
        Unit,
        Magic,
        Building,
        Block
    }

    /// <summary>
    /// Deck and slot sizes; changing them changes how many cards and chests the rest of the game
    /// expects.
    /// </summary>
    public const int HandSize = 3;
    public const int DeckSizeUnits = 6;
    public const int DeckSizeBlocks = 3;
    public const int NumDeckSlots = 6;
    public const int NumChestSlots = 4;

    // inventory ids
    public const int NormalBlockInventoryId = 2000;
    /// <summary>
    /// Inventory ids and block ids are separate number ranges; do not mix them up.
    /// </summary>
    public const int ManaBlockInventoryId = 2999;

    // block ids
    public const int ManaBlockId = 1506;
    public const int EggBlockId = 1505;

    public const string CoinId = "coins";
    public const string GemsId = "gems";

    /// <summary>
    /// Free and reward chests use distinct ids so the two sources can be told apart.
    /// </summary>
    public const int FreeChestId = 4000;    // chests placed near the start of the map
    public const int RewardChestId = 4001;  // chests given for winning in the match

    public enum Result {
        Win,
        Lose,
        Draw,
    }
}
