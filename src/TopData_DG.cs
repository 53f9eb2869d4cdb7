/// <summary>
/// Holds a top's level and sprite name; its power starts equal to the level.
/// </summary>
public class TopData_DG
{
    public int inTopLv;
    public string stSpriteName;
    public int inTopPower;

    public TopData_DG(int Lv, string Name)
    {
        inTopLv = Lv;
        stSpriteName = Name;
        inTopPower = Lv;
    }
}
