/// <summary>
/// Warning codes for Cs_Warning.Warning, named for the place that raises them.
/// </summary>
public static class Field
{
    // "Not enough Golden bell!"
    public const int ShopAD = 2;
    // "Not enough ticket!"
    public const int Dungeon = 3;
}
