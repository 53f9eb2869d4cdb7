using UnityEngine;

/// <summary>
/// Carries a dungeon run between scenes. Cs_Dungeon fills it before the Dungeon scene loads, the
/// DG_ scripts read it there, and Main pays the run's gold into stage one when it starts again.
/// </summary>
public class Cs_Connect : MonoBehaviour
{
    public static Cs_Connect instance;

    public bool inDungeonFlag;
    public int inMaxcount;
    public int inLv;
    public int inTops;
    public int[] lvArr;
    public long connGold;

    void Awake()
    {
        // Main brings a new copy each time it loads; only the first one is kept across scenes.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Pays the gold the last dungeon run earned into stage one, once.
    /// </summary>
    public void calc_PlusGold()
    {
        if (connGold > 0)
        {
            Cs_Main.instance.GoldGain(connGold);
            connGold = 0;
        }
    }
}
