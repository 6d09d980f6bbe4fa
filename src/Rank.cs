/*
 * Shows a leaderboard with ten reusable row objects over a flat list of strings that holds seven
 * entries per player in rank order. Setting InitDate makes the next FixedUpdate size the
 * background, place the rows and fill them with ranks 1 to 10. It highlights the row whose name
 * matches GameManager._instance.MyUpName. After that, each fixed step while the scroll view moves
 * takes the row that left the view, puts it at the other end and refills it with the next or
 * previous player. MaxRank and MinRank track which ranks those are. ReInit resets the data and
 * layout, and MyScore fills the player's own score texts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Rank : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake, so other code reaches the last awakened instance through it.
    /// </summary>
    public static Rank _instance;

    public ScrollRect RankScrol;

    public GameObject Item;

    /// <summary>
    /// Ten row transforms kept in screen order, top row at index 0; recycling rotates this list to
    /// keep that order.
    /// </summary>
    public List<RectTransform> RankList;

    /// <summary>
    /// Row children are looked up by name under this hierarchy path, so row names must match the
    /// scene.
    /// </summary>
    public string ObjectPath = "Canvas/Rank/Panel/Panel/Panel/";

    /// <summary>
    /// Seven strings per player, so Count / 7 is the number of complete players; a partial trailing
    /// group is ignored.
    /// </summary>
    public List<string> RankDate = new List<string>();

    public Text[] MeUpUpScore;

    public RectTransform RankBgUI;

    /// <summary>
    /// Rank the next row added below will show; 11 because the first pass shows ranks 1 to 10.
    /// </summary>
    public int MaxRank = 11;

    /// <summary>
    /// Rank the next row added above will show; 0 means the top is already on screen.
    /// </summary>
    public int MinRank = 0;

    public bool InitDate = false;

    public Vector2 k;

    public Vector2 pos;

    public bool posk;


    private void Awake()
    {
        _instance = this;
    }


    // Use this for initialization
    void Start () {

    }

    void FixedUpdate()
    {
        if (InitDate)
        {
            if (RankDate.Count == 0)
            {
                return;
            }

            // With 210 entries this is 30 players, giving a height of 6330 and a y of -2800, and
            // the top row sits at 3030.
            int TempS = RankDate.Count / 7;

            RankBgUI.sizeDelta = new Vector2(680, TempS * 211);
            RankBgUI.anchoredPosition = new Vector2(0, -700 - 105 * (TempS - 10));

            for (int i = 0; i < 10; i++)
            {
                RankList[i].anchoredPosition = new Vector2(0, 930 + 105 * (TempS - 10) - i * 210);
            }

            // Cleared before filling so this layout runs once per request.
            InitDate = false;

            for (int i = 1; i < 11; i++)
            {
                // If a row's child objects are not found, the call on null throws; the rank is
                // printed and the other rows still fill.
                try
                {
                    GameObject Temp = GameObject.Find(ObjectPath + RankList[i - 1].name);
                    // Slots: 0 rank label, 1 name, 2 score, 3 upup, 4 to 7 the texts under
                    // children "1" to "4".
                    Text[] TempText = new Text[8];

                    TempText[0] = GameObject.Find(ObjectPath + RankList[i - 1].name + "/Image/rank").GetComponent<Text>();
                    TempText[1] = GameObject.Find(ObjectPath + RankList[i - 1].name + "/name").GetComponent<Text>();
                    TempText[2] = GameObject.Find(ObjectPath + RankList[i - 1].name + "/score").GetComponent<Text>();
                    TempText[3] = GameObject.Find(ObjectPath + RankList[i - 1].name + "/upup").GetComponent<Text>();
                    TempText[4] = GameObject.Find(ObjectPath + RankList[i - 1].name + "/1/Text").GetComponent<Text>();
                    TempText[5] = GameObject.Find(ObjectPath + RankList[i - 1].name + "/2/Text").GetComponent<Text>();
                    TempText[6] = GameObject.Find(ObjectPath + RankList[i - 1].name + "/3/Text").GetComponent<Text>();
                    TempText[7] = GameObject.Find(ObjectPath + RankList[i - 1].name + "/4/Text").GetComponent<Text>();

                    TempText[0].text = i + "";
                    for (int j = 1; j < 8; j++)
                    {
                        // Row i reads entries (i-1)*7 to (i-1)*7+6 in order: name, score, upup,
                        // then the four sub-texts; rank 3 reads indices 14 to 20. Rows past the
                        // last complete player are emptied.
                        TempText[j].text = i <= TempS ? RankDate[(i - 1) * 7 + (j - 1)] : "";
                    }

                    // Rows are reused, so the color is set on both branches: cyan for the player's
                    // own name, translucent white otherwise.
                    if (i <= TempS && TempText[1].text.Equals(GameManager._instance.MyUpName))
                    {
                        Temp.GetComponent<Image>().color = new Color(0, 1, 1);
                    }
                    else
                    {
                        Temp.GetComponent<Image>().color = new Color(1, 1, 1, 0.4f);
                    }
                }
                catch (System.Exception)
                {
                    print(i);
                }
            }

        }

        // Recycles downward while a player with rank MaxRank exists; with 30 players this runs
        // until MaxRank reaches 31.
        if (MaxRank < (RankDate.Count / 7 + 1))
        {
            if (RankBgUI.anchoredPosition.y < 9675)
            {
                // A positive velocity means the content is moving up, bringing lower ranks toward
                // view.
                if (RankScrol.velocity.y > 0)
                {
                    // When the bottom row's world y rises above -300, the top row is moved 210
                    // below it, keeping the layout spacing.
                    if (RankList[RankList.Count - 1].position.y > -300)
                    {
                        RankList[0].anchoredPosition = RankList[RankList.Count - 1].anchoredPosition - new Vector2(0, 210);

                        Text[] TempText = new Text[8];
                        GameObject Temp = GameObject.Find(ObjectPath + RankList[0].name);

                        TempText[0] = GameObject.Find(ObjectPath + RankList[0].name + "/Image/rank").GetComponent<Text>();
                        TempText[1] = GameObject.Find(ObjectPath + RankList[0].name + "/name").GetComponent<Text>();
                        TempText[2] = GameObject.Find(ObjectPath + RankList[0].name + "/score").GetComponent<Text>();
                        TempText[3] = GameObject.Find(ObjectPath + RankList[0].name + "/upup").GetComponent<Text>();
                        TempText[4] = GameObject.Find(ObjectPath + RankList[0].name + "/1/Text").GetComponent<Text>();
                        TempText[5] = GameObject.Find(ObjectPath + RankList[0].name + "/2/Text").GetComponent<Text>();
                        TempText[6] = GameObject.Find(ObjectPath + RankList[0].name + "/3/Text").GetComponent<Text>();
                        TempText[7] = GameObject.Find(ObjectPath + RankList[0].name + "/4/Text").GetComponent<Text>();

                        TempText[0].text = MaxRank + "";
                        for (int j = 1; j < 8; j++)
                        {
                            // Reads player MaxRank's seven entries; MaxRank 11 reads indices 70 to
                            // 76.
                            TempText[j].text = RankDate[(MaxRank - 1) * 7 + (j - 1)];
                        }

                        if (TempText[1].text.Equals(GameManager._instance.MyUpName))
                        {
                            Temp.GetComponent<Image>().color = new Color(0, 1, 1);
                        }
                        else
                        {
                            Temp.GetComponent<Image>().color = new Color(1, 1, 1, 0.4f);
                        }

                        MaxRank += 1;

                        // Rotates the moved row to the end. MinRank is then the new top row's rank
                        // minus one: after showing 11 the top shows 2, so MinRank becomes 1.
                        RankList.Add(RankList[0]);
                        RankList.RemoveAt(0);
                        TempText[0] = GameObject.Find(ObjectPath + RankList[0].name + "/Image/rank").GetComponent<Text>();
                        MinRank = int.Parse(TempText[0].text) - 1;
                    }
                }
            }
        }
        // Mirror of the block above: while ranks remain above and the content moves down, the
        // bottom row is moved 210 above the top one once it drops below -900.
        if (MinRank > 0)
        {
            if (RankBgUI.anchoredPosition.y > -10000)
            {
                if (RankScrol.velocity.y < 0)
                {
                    if (RankList[RankList.Count - 1].position.y < -900)
                    {
                        RankList[RankList.Count - 1].anchoredPosition = RankList[0].anchoredPosition + new Vector2(0, 210);

                        Text[] TempText = new Text[8];
                        GameObject Temp = GameObject.Find(ObjectPath + RankList[RankList.Count - 1].name);

                        TempText[0] = GameObject.Find(ObjectPath + RankList[RankList.Count - 1].name + "/Image/rank").GetComponent<Text>();
                        TempText[1] = GameObject.Find(ObjectPath + RankList[RankList.Count - 1].name + "/name").GetComponent<Text>();
                        TempText[2] = GameObject.Find(ObjectPath + RankList[RankList.Count - 1].name + "/score").GetComponent<Text>();
                        TempText[3] = GameObject.Find(ObjectPath + RankList[RankList.Count - 1].name + "/upup").GetComponent<Text>();
                        TempText[4] = GameObject.Find(ObjectPath + RankList[RankList.Count - 1].name + "/1/Text").GetComponent<Text>();
                        TempText[5] = GameObject.Find(ObjectPath + RankList[RankList.Count - 1].name + "/2/Text").GetComponent<Text>();
                        TempText[6] = GameObject.Find(ObjectPath + RankList[RankList.Count - 1].name + "/3/Text").GetComponent<Text>();
                        TempText[7] = GameObject.Find(ObjectPath + RankList[RankList.Count - 1].name + "/4/Text").GetComponent<Text>();

                        TempText[0].text = MinRank + "";
                        for (int j = 1; j < 8; j++)
                        {
                            TempText[j].text = RankDate[(MinRank - 1) * 7 + (j - 1)];
                        }

                        if (TempText[1].text.Equals(GameManager._instance.MyUpName))
                        {
                            Temp.GetComponent<Image>().color = new Color(0, 1, 1);
                        }
                        else
                        {
                            Temp.GetComponent<Image>().color = new Color(1, 1, 1, 0.4f);
                        }

                        // Rotates the moved row to index 0. With rows 2 to 11 and MinRank 1, the
                        // old bottom row now shows rank 1, MinRank becomes 0, and MaxRank becomes
                        // the new bottom rank 10 plus one, so 11.
                        RankList.Insert(0, RankList[RankList.Count - 1]);
                        RankList.RemoveAt(RankList.Count - 1);
                        MinRank -= 1;
                        TempText[0] = GameObject.Find(ObjectPath + RankList[RankList.Count - 1].name + "/Image/rank").GetComponent<Text>();
                        MaxRank = int.Parse(TempText[0].text) + 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sizes and places the layout from the player count before the clear, plus one; 21 entries
    /// give 4, so the height is 820. It then empties the data and restores the initial rank
    /// counters, while row texts are left as they are.
    /// </summary>
    public void ReInit()
    {
        int TempS = RankDate.Count / 7 + 1;

        RankBgUI.sizeDelta = new Vector2(680, TempS * 205);
        RankBgUI.anchoredPosition = new Vector2(0, -700 - 105 * (TempS - 10));

        RankDate.Clear();
        MaxRank = 11;
        MinRank = 0;

        for (int i = 0; i < 10; i++)
        {
            RankList[i].anchoredPosition = new Vector2(0, 930 + 105 * (TempS - 10) - i * 210);
        }
    }

    /// <summary>
    /// Copies each string into the MeUpUpScore text at the same index, so temp must not be longer
    /// than that array.
    /// </summary>
    public void MyScore(string[] temp)
    {
        for (int i = 0; i < temp.Length; i++)
        {
            MeUpUpScore[i].text = temp[i];
        }
    }
}
