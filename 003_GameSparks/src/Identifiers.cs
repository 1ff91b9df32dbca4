/// <summary>
/// Fixed inclusive numeric ranges that sort game-data ids by kind, with static predicates that test
/// whether a value falls inside one range. Most ranges span a thousand ids starting at a thousand
/// boundary. The card range covers both unit cards and block cards, so every card id also passes
/// exactly one of the unit or block tests.
/// </summary>
public class Identifiers
{
    public const int UnitCardId_Begin = 1000;
    public const int UnitCardId_End = 1499;

    public const int BlockCardId_Begin = 1500;
    public const int BlockCardId_End = 1999;

    /// <summary>
    /// Equal to the union of the unit and block ranges. For example, 1500 passes IsCardId and
    /// IsBlockCardId but not IsUnitCardId.
    /// </summary>
    public const int CardId_Begin = 1000;
    public const int CardId_End = 1999;

    public const int ItemId_Begin = 2000;
    public const int ItemId_End = 2999;

    public const int RecipeId_Begin = 3000;
    public const int RecipeId_End = 3999;

    public const int ChestId_Begin = 4000;
    public const int ChestId_End = 4999;

    public const int ArenaId_Begin = 5000;
    public const int ArenaId_End = 5999;

    public const int ChestSlotId_Begin = 6000;
    public const int ChestSlotId_End = 6999;

    public const int AvatarId_Begin = 7000;
    public const int AvatarId_End = 7999;

    public const int AIPersonaId_Begin = 8000;
    public const int AIPersonaId_End = 8999;

    /// <summary>
    /// Covers only the 51 ids from 9000 to 9050, not a full thousand.
    /// </summary>
    public const int MiningMapId_Begin = 9000;
    public const int MiningMapId_End = 9050;

    /// <summary>
    /// Both bounds are inclusive, so 1000 and 1999 are card ids while 999 and 2000 are not.
    /// </summary>
    public static bool IsCardId(int value)
    {
        return value >= CardId_Begin && value <= CardId_End;
    }

    public static bool IsUnitCardId(int value)
    {
        return value >= UnitCardId_Begin && value <= UnitCardId_End;
    }

    public static bool IsBlockCardId(int value)
    {
        return value >= BlockCardId_Begin && value <= BlockCardId_End;
    }

    public static bool IsItemId(int value)
    {
        return value >= ItemId_Begin && value <= ItemId_End;
    }

    public static bool IsRecipeId(int value)
    {
        return value >= RecipeId_Begin && value <= RecipeId_End;
    }

    public static bool IsChestId(int value)
    {
        return value >= ChestId_Begin && value <= ChestId_End;
    }

    public static bool IsArenaId(int value)
    {
        return value >= ArenaId_Begin && value <= ArenaId_End;
    }

    public static bool IsChestSlotId(int value)
    {
        return value >= ChestSlotId_Begin && value <= ChestSlotId_End;
    }

    public static bool IsAvatarId(int value)
    {
        return value >= AvatarId_Begin && value <= AvatarId_End;
    }

    public static bool IsAIPersonaId(int value)
    {
        return value >= AIPersonaId_Begin && value <= AIPersonaId_End;
    }
}
