/*
 * Runs a 5x5 number-merging board from one MonoBehaviour: the grid values live in Date, indexed by
 * row and column, and each cell's tile component sits in AllNUmber at index row*5+col. Down(id) is
 * the entry point for acting on a cell, and Update calls it on its own when ai is set; it first
 * snapshots the grid for undo when a tool is armed, then deletes, rewrites or forwards to the
 * tile. Adjust, CreatNew and FindSame follow a move to grow the merged cell, schedule falls,
 * refill empty cells and detect a locked board. Update polls per-frame state: overlay fades on
 * YunPanel's alpha, the double-press Escape prompt, the score ticker and tool-button availability.
 * Coins, tools, skins, best score and the board itself, under keys "0" to "24", persist through
 * PlayerPrefs so a game can be continued.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it holds whichever GameManager woke last; other scripts reach the
    /// manager through it.
    /// </summary>
    public static GameManager _instance;
    /// <summary>
    /// Substrings that NameChose strips out of the typed name.
    /// </summary>
    public List<string> LimitString;
    public string MyUpName;
    private bool QuitGame;
    /// <summary>
    /// Start-up switches. ListNumber writes a preset board to PlayerPrefs, and DeleteDate wipes
    /// every key. DeleteDate runs second, so turning on both leaves nothing saved.
    /// </summary>
    public bool ListNumber, DeleteDate;
    /// <summary>
    /// Index of the active tile sprite set. Sprites are looked up at SpriteSwitch*10 + digit, so
    /// each set holds ten digit sprites; for example set 2, digit 7 uses sprite 27.
    /// </summary>
    public int SpriteSwitch;
    /// <summary>
    /// Board values as [row, col], where 0 marks an empty cell waiting to be refilled. Row i is
    /// drawn at world y = -2+i and column j at x = -2+j, so row 0 is the bottom row.
    /// </summary>
    public int[,] Date = new int[5, 5];
    public int MaxSave=5;//能回档的次数
    /// <summary>
    /// Undo stack of deep copies of Date, with the oldest at index 0 and the newest at the end;
    /// Down and Tools_Change cap it at MaxSave entries.
    /// </summary>
    public List<int[,]> DateList = new List<int[,]>();
    /// <summary>
    /// Tile per cell at index row*5+col, which the code keeps in step with Date whenever tiles are
    /// created or rebuilt.
    /// </summary>
    public Number[] AllNUmber = new Number[25];
    public float StopDis = 0.5f, PanelSpeed = 5f;
    public bool Yun = true;
    /// <summary>
    /// Distinct random cell indices collected during game over; once ten are gathered, those tiles
    /// are flagged.
    /// </summary>
    public List<int> overFlash = new List<int>();
    public int OverCount = 10;
    /// <summary>
    /// Largest tile found by FindSame, stored as [row, col, value] for GameOver to display.
    /// </summary>
    private int[] OverMax = new int[3];
    private float quittime;
    public Text NameText, CoinCountText,ToolsTip;
    public InputField UpName;
    public Text[] ShopCount;
    public GameObject QuitTip,NumberPerfab,OverPanel,StartPanel,ToolsPanel,FHButton,ShopPanel,ContinueButton,RankPanel,UPdatePanel;
    public RectTransform AddCoinUI;
    public Text AddCoinText;
    public Button[] ToolsButton;
    public Image YunPanel;
    public Text StartText;
    public Image[] OverPanelImage;
    public Text[] OverPaneltext;
    public Text AllScoreUi;
    /// <summary>
    /// BuffScore holds points not yet shown; Update moves them into AllScore a random chunk at a
    /// time. x and y pick the cell that Update copies into sum each frame.
    /// </summary>
    public int AllScore,BuffScore,x,y, sum,CoinCount=100;
    public bool RandomAllNumber;
    public int MaxNumber;
    public bool IsOver;
    private bool OpenOver;
    private int AddCoinCount;
    /// <summary>
    /// Busy counters. Adjust raises rePosCount once per tile it schedules to fall, and tile
    /// creation raises Newnumber; the tool methods refuse to act while these are non-zero.
    /// </summary>
    public int SubNumber, rePosCount, Newnumber;
    private bool HasEmpty;
    /// <summary>
    /// The [row, col] of the cell that Adjust increments after a merge.
    /// </summary>
    public int[] AddNumber;
    /// <summary>
    /// Armed tool modes. The next Down call performs the delete or the wipe instead of a normal
    /// move.
    /// </summary>
    public bool IsDelete,IsWipe;
    /// <summary>
    /// StartYun fades the overlay in, and OpenShap fades it in to toggle the shop. FirstYun stays
    /// true until the first fade-out ends, and ToBuy ignores calls until then. ToolsTipFalse starts
    /// the timer that hides the tool tip.
    /// </summary>
    private bool StartYun,FirstYun=true,OpenShap,ToolsTipFalse;
    private float ToTtime;
    /// <summary>
    /// Tool slots as the methods use them: 0 undo, 1 delete, 2 wipe, 3 rearrange. UsedToolsCount
    /// counts uses and is sent with the score upload.
    /// </summary>
    public int[] ToolsCount, UsedToolsCount=new int[4];
    public Text[] ToolsCountText,BuySpriteButtonText;
    /// <summary>
    /// FirstGame stays set from StartGame until ReallyGame builds the board at full fade. ReMenu
    /// means the fade ends in a scene reload, and IsRank means it toggles the rank panel. SetName
    /// means the score upload should also register the typed name.
    /// </summary>
    private bool FirstGame,IsContinue,ReMenu,Playing,SetName,IsRank;
    /// <summary>
    /// When ai is set, Update calls Down once per frame on cells 0 to 24 in turn, wrapping through
    /// aiid mod 25, until game over clears it.
    /// </summary>
    public bool ai;
    public int aiid;
    void Awake()
    {
        _instance = this;
    }
    void Start()
    {
        // Preset board for ListNumber: keys "0" to "19" get 1 to 20, so rows 0 to 3 count upward,
        // and keys "20" to "24" all get 20, making row 4 uniform.
        if (ListNumber)
        {
            PlayerPrefs.SetInt("Continue", 1);
            for (int i = 0; i < 5 * 5 - 5; i++)
            {
                PlayerPrefs.SetInt(i + "", i + 1);
            }
            for (int i = 20; i < 25; i++)
            {
                PlayerPrefs.SetInt(i+"",20);
            }
        }
        if (DeleteDate)
            PlayerPrefs.DeleteAll();
        MyUpName = PlayerPrefs.GetString("MyName", string.Empty);
        NameText.text = MyUpName;
        // The Continue flag is 1 only while a resumable board is saved; FindSame clears it on game
        // over.
        if (PlayerPrefs.GetInt("Continue", 0) == 1)
            ContinueButton.SetActive(true);
        SpriteSwitch = PlayerPrefs.GetInt("UsedSpriteSwitch",0);
        // The stored skin index must be a valid index into BuySpriteButtonText.
        BuySpriteButtonText[SpriteSwitch].text = "使用中";
        CoinCount= PlayerPrefs.GetInt("CoinCount", 100);
        CoinCountText.text = CoinCount + "";
        StartText.text = "历 史 记 录\n" + PlayerPrefs.GetInt("BestScore", 0);
        AllScoreUi.text = "UPUP";
        AllScoreUi.color = Color.green;
        // Each tool starts with 3 charges when nothing is saved for it.
        for (int i = 0; i < 4; i++)
        {
            ToolsCount[i] = PlayerPrefs.GetInt("ToolsCount"+i, 3);
            ToolsCountText[i].text = ToolsCount[i] + "";
        }
    }

    void Update()
    {
        // Saves the score plus the points still ticking in, so a continued game restores the full
        // total.
        if(AllScore>0)
            PlayerPrefs.SetInt("ContinueScore", AllScore + BuffScore);
        if(IsOver)
            ai = false;
        if (ai&&!IsOver)
        {
            Down(aiid%(5*5));
            aiid++;
        }
        // Escape has three branches. In a game with the shop closed, a second press within a
        // second saves the board and fades back to the menu, where ReMenu leads to a scene reload.
        // On the menu it either closes the rank view through a fade or, on a second press, quits.
        // With the shop open it starts the fade that closes the shop.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Playing&&!ShopPanel.activeSelf)
            {
                // Second press: writes the board under keys "0" to "24" so ContinueGame can
                // restore it, then fades out with ReMenu set.
                if (QuitGame)
                {
                    PlayerPrefs.SetInt("Continue",1);
                    for (int i=0;i<25;i++)
                    {
                        PlayerPrefs.SetInt(i+"",Date[i/5,i%5]);
                    }
                    quittime = 0;
                    QuitGame = false;
                    StartYun = true;
                    ReMenu = true;
                }
                else
                {
                    QuitGame = true;
                    QuitTip.GetComponent<Text>().text = "再按一次 返回主界面";
                    QuitTip.SetActive(true);
                }
            }
            else if(!ShopPanel.activeSelf)
            {
                if (IsRank)
                {
                    StartYun = true;
                }
                else if (QuitGame)
                {
                    Application.Quit();
                }
                else
                {
                    QuitGame = true;
                    QuitTip.GetComponent<Text>().text = "再按一次  退出游戏";
                    QuitTip.SetActive(true);
                }
            }
            else
            {
                // Yun must be off for the shop fade to work, because while both run the -0.03 and
                // +0.03 alpha steps cancel each other.
                Yun = false;
                OpenShap = true;
            }
        }
        // The revive button is shown only while coins cover FHGame's cost of 300.
        if (CoinCount >= 300)
            FHButton.SetActive(true);
        else
            FHButton.SetActive(false);
        // QuitGame arms a one-second window. Other methods also set it to show short messages, so
        // pressing Escape during such a message counts as the second press.
        if (QuitGame)
        {
            quittime += Time.deltaTime;
            if (quittime > 1)
            {
                ReMenu = false;
                QuitTip.SetActive(false);
                quittime = 0;
                QuitGame = false;
            }
        }
        // The game-over panel grows by PanelSpeed per second and is clamped at 1. With the default
        // 5, it takes about 0.2 s from zero scale.
        if (OpenOver)
        {
            OverPanel.transform.localScale += new Vector3(1f, 1f,0f) * PanelSpeed * Time.deltaTime;
            if (OverPanel.transform.localScale.x > 1)
                OverPanel.transform.localScale = new Vector3(1, 1, 1);
        }
        // Each frame draws one random cell and keeps it only if new. After ten distinct cells,
        // those tiles are flagged and IsOver clears. The return skips fades, the score ticker and
        // button updates while cells are still being collected.
        if (IsOver)
        {
            int a = Random.Range(0, 25);
            if (!overFlash.Contains(a))
            {
                overFlash.Add(a);
            }
            if(overFlash.Count==10)
            {
                IsOver=false;
                for (int i=0;i<10; i++)
                    AllNUmber[overFlash[i]].IsOVer = true;
            }
            return;
        }
        #region CutScenes切换效果
        // Fades the overlay out by 0.03 alpha per frame, about 34 frames from opaque, then lets
        // clicks through again.
        if (Yun)
        {
            YunPanel.color -= new Color(0f, 0f, 0f, 0.03f);
            if (YunPanel.color.a <= 0f)
            {
                if (IsRank && !Rank._instance.InitDate)
                    Rank._instance.InitDate = true;
                FirstYun = false;
                Yun = false;
                YunPanel.raycastTarget = false;
            }
        }
        else if (StartYun)
        {
            // The fade back to the menu runs faster (0.06 per frame) than the other fade-ins
            // (0.04).
            if (ReMenu)
                YunPanel.color += new Color(0f, 0f, 0f, 0.06f);
            else
                YunPanel.color += new Color(0, 0, 0, 0.04f);
            // At full black the hidden switch happens: the scene reloads, the board is built, or
            // the rank panel toggles. Setting Yun then fades back out.
            if (YunPanel.color.a >= 1f)
            {
                if (ReMenu)
                    ReGameNext();
                if (FirstGame)
                    ReallyGame();
                if (IsRank)
                {
                    Rank._instance.InitDate = true;
                    // If the rank panel was open, this pass closes it, so IsRank is cleared and
                    // Rank is reinitialised before the toggle.
                    if (RankPanel.activeSelf)
                    {
                        IsRank = false;
                        Rank._instance.ReInit();
                    }
                    RankPanel.SetActive(!RankPanel.activeSelf);
                }
                Yun = true;
                StartYun = false;
            }
        }
        // Toggles the shop at full black; Yun then fades the overlay back out.
        if (OpenShap)
        {
            YunPanel.color += new Color(0f, 0f, 0f, 0.03f);
            if (YunPanel.color.a >= 1f)
            {
                Yun = true;
                OpenShap = false;
                ShopPanel.SetActive(!ShopPanel.activeSelf);
            }
        }
        #endregion
        sum = Date[y, x];
        // A tool button is usable only while it has at least one charge.
        for(int i = 0; i < 4; i++)
        {
            ToolsCountText[i].text = ToolsCount[i] + "";
            if (ToolsCount[i] < 1)
                ToolsButton[i].interactable = false;
            else
                ToolsButton[i].interactable = true;
        }
        // Undo also needs a stored snapshot, whatever its charge count.
        if (DateList.Count == 0)
        {
            ToolsButton[0].interactable = false;
        }
        else if (ToolsCount[0] > 0)
            ToolsButton[0].interactable = true;
        // Adds a random step of 1..BuffScore, redrawn until it is at most BuffScore/5. For
        // example, 100 pending allows steps of 1..20 per frame. Below 5 pending, BuffScore/5 is 0,
        // so any draw is accepted and the loop still ends.
        if (BuffScore > 0)//分数滚动
        {
            int add = 0;
            do
            {
                add = Random.Range(1, BuffScore + 1);
            } while (BuffScore / 5 != 0 && add > BuffScore / 5);
            BuffScore -= add;
            AllScore += add;
            AllScoreUi.text ="score\n"+ AllScore;
        }
        // The tool tip hides 1.5 s after ToolsTipFalse is set.
        if (ToolsTipFalse)
        {
            ToTtime += Time.deltaTime;
            if (ToTtime > 1.5f)
            {
                ToolsTip.gameObject.SetActive(false);
                ToTtime = 0f;
                ToolsTipFalse = false;
            }
        }
    }
    public void Down(int id)//下落前
    {
        #region 保存回档
        // Snapshots before delete or wipe so they can be undone, and saves the board as resumable.
        if (IsDelete || IsWipe)
        {
            // Keeps at most MaxSave undo snapshots by dropping the oldest.
            if (DateList.Count == MaxSave)
            {
                DateList.RemoveAt(0);
            }
            // Copied cell by cell because DateList would otherwise hold the live array and change
            // with it.
            int[,] _Date = new int[5, 5];
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    _Date[i, j] = Date[i, j];
                }
            }
            DateList.Add(_Date);
            PlayerPrefs.SetInt("Continue", 1);
            for (int i = 0; i < 5 * 5; i++)
            {
                PlayerPrefs.SetInt(i + "", Date[i / 5, i % 5]);
            }
        }
        #endregion
        // Deleting is left to the tile itself.
        if (IsDelete)
        {
            AllNUmber[id].DeleteMe(true);
        }
        else if (IsWipe)
        {
            // The wipe charge is spent here, when a cell is chosen, not when the mode is armed.
            UsedToolsCount[2]++;
            PlayerPrefs.SetInt("UsedToolsCount2", UsedToolsCount[2]);
            ToolsCount[2]--;
            PlayerPrefs.SetInt("ToolsCount2", ToolsCount[2]);
            ToolsCountText[2].text = ToolsCount[2] + "";
            // Turns the index into coordinates; for example, id 7 gives row 1, column 2.
            int i = id / 5, j = id % 5;
            List<int> _Neighbours = new List<int>();
            if (i + 1 < 5) { _Neighbours.Add(Date[i + 1, j]); }
            if (i - 1 >= 0) { _Neighbours.Add(Date[i - 1, j]); }
            if (j + 1 < 5) { _Neighbours.Add(Date[i, j + 1]); }
            if (j - 1 >= 0) { _Neighbours.Add(Date[i, j - 1]); }
            // Picks one orthogonal neighbour at random: 2 candidates at a corner, 3 on an edge, 4
            // inside. A cell of 3 with neighbours 3 and 5 becomes 4 if the 3 is drawn, or 5 if the
            // 5 is drawn.
            int _neighbour = _Neighbours[Random.Range(0, _Neighbours.Count)];
            if (Date[i, j] == _neighbour)
            {
                Date[i, j] = _neighbour + 1;
            }
            else
            {
                Date[i, j] = _neighbour;
            }
            AllNUmber[id].ID = Date[i, j];
            //贴图
            Number _AN = AllNUmber[i * 5 + j];
            // MaxNumber tracks the highest value reached and is sent with the score upload.
            if (_AN.ID> MaxNumber)//刷新最大的成就数值
                MaxNumber = _AN.ID;

            // Values under 10 use renderer 1. Two-digit values hide it and show tens and units on
            // renderers 2 and 3; for example, 23 shows sprites 2 and 3 of the active set.
            if (_AN.ID < 10)
            {
                _AN._spriterender[1].gameObject.SetActive(true);
                _AN._spriterender[2].gameObject.SetActive(false);
                _AN._spriterender[3].gameObject.SetActive(false);
                _AN._spriterender[1].sprite = _AN.sprites[SpriteSwitch*10 + _AN.ID];
            }
            else
            {
                int ID1 = _AN.ID / 10;
                int ID2 = _AN.ID % 10;
                _AN._spriterender[1].gameObject.SetActive(false);
                _AN._spriterender[2].gameObject.SetActive(true);
                _AN._spriterender[3].gameObject.SetActive(true);
                _AN._spriterender[2].sprite = _AN.sprites[SpriteSwitch*10 + ID1];
                _AN._spriterender[3].sprite = _AN.sprites[SpriteSwitch*10+ ID2];
            }
            //颜色
            _AN.BgColor();
            //生成动画
            AllNUmber[id].ReLast = true;
            AllNUmber[id].Belong = true;
            // Also flags the tiles at id+5 (next row) and id+1 (next column) when they are on the
            // board.
            if (i + 1 < 5)
            {
                AllNUmber[id + 5].ReLast = true;
                AllNUmber[id + 5].Belong = true;
            }
            if (j + 1 < 5)
            {
                AllNUmber[id + 1].ReLast = true;
                AllNUmber[id + 1].Belong = true;
            }
            // IsWipe is still set, so this call only disarms the mode: one cell per charge.
            Tools_Wipe();
        }
        else if (AllNUmber[id] != null && Newnumber == 0)
        {
            // Normal moves go to the tile only while no newly created tiles are pending.
            AllNUmber[id].Down();
        }
    }
    /// <summary>
    /// Creates a tile for every empty cell at world (-2+col, -2+row), counts each in Newnumber, and
    /// replaces that slot in AllNUmber.
    /// </summary>
    public void CreatNew()//生成新的0
    {
        // Cleared so the next Adjust scan decides afresh whether empty cells remain.
        HasEmpty = false;
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                if (Date[i, j] == 0)
                {
                    Newnumber++;
                    GameObject _newNumber = Instantiate(NumberPerfab, new Vector3(-2 + j, -2 + i, 0), Quaternion.identity);
                    Number _tempNumber = _newNumber.GetComponent<Number>();
                    _tempNumber.Belong = false;
                    AllNUmber[i * 5 + j] = _tempNumber;
                    _tempNumber.x = j;
                    _tempNumber.y = i;
                }
            }
        }
    }
    public void Adjust(int add=1)//数字下落后
    {
        // In delete mode there is no merge target, so only the gravity pass runs.
        if (!IsDelete)
        {
            // Date grows by add while the tile's ID grows by one; the two match for the default
            // add of 1.
            Date[AddNumber[0], AddNumber[1]] += add;
            Number _add = AllNUmber[AddNumber[0] * 5 + AddNumber[1]];
            _add.ID++;
            if (_add.ID > MaxNumber)
                MaxNumber = _add.ID;
            // A single-digit value only swaps the sprite on the renderer already showing.
            if (_add.ID < 10)
                _add._spriterender[1].sprite = _add.sprites[SpriteSwitch*10+_add.ID];
            else
            {
                int ID1 = _add.ID / 10;
                int ID2 = _add.ID % 10;
                _add._spriterender[1].gameObject.SetActive(false);
                _add._spriterender[2].gameObject.SetActive(true);
                _add._spriterender[3].gameObject.SetActive(true);
                _add._spriterender[2].sprite = _add.sprites[SpriteSwitch*10 + ID1];
                _add._spriterender[3].sprite = _add.sprites[SpriteSwitch*10+ ID2];
            }
            _add.BgColor();
        }
        // Gravity pass over rows 4 to 1. Each non-empty tile falls by the number of empty cells
        // below it in its column. For example, with rows 0 and 2 empty, a tile in row 3 gets
        // offset 2 and a target 2 units lower. Row 0 cannot fall, so it is not scanned.
        for (int i = 4; i > 0; i--)
        {
            for (int j = 4; j >= 0; j--)
            {
                if (Date[i,j] != 0)
                {
                    int offset = 0;
                    for (int k = i - 1; k >= 0; k--)
                    {
                        if (Date[k, j] == 0)
                        {
                            offset++;
                        }
                    }
                    if (offset != 0)
                    {
                        rePosCount++;
                        AllNUmber[i * 5 + j].upPos = AllNUmber[i * 5 + j].transform.position - new Vector3(0, offset, 0);
                        AllNUmber[i * 5 + j].UpUp = true;
                        AllNUmber[i * 5 + j].offset = offset;
                    }
                }
                else
                {
                    HasEmpty = true;
                }
            }
        }
        // Refills at once only when nothing has to fall; when tiles are moving, CreatNew is not
        // called here.
        if (HasEmpty&&rePosCount == 0)//有空位
        {
            CreatNew();
        }
    }
    public void FindSame()//找到最大值的那个位置
    {
        // Flags every tile, even when the scan below finds a move and returns early.
        for (int i=0;i<5;i++)
            for (int j=0;j<5;j++)
                AllNUmber[i * 5 + j].Belong = true;
        int maxy=0, maxx=0, max=0;
        for (int i=0;i<5;i++)
        {
            for(int j=0;j<5;j++)
            {
                // The strict > keeps the first largest value in row-major order when values tie.
                if (Date[i,j] > max)
                {
                    max = Date[i, j];
                    maxy = i;
                    maxx = j;
                }
                // Any equal orthogonal pair means a move still exists, so the method returns and
                // the game goes on. Only a board with no equal neighbours reaches the game-over
                // setup below.
                if (j < 4 && Date[i,j] == Date[i,j + 1])
                    return;
                if (i<4 && Date[i,j] == Date[i + 1,j])
                    return;
                if (i>0 && Date[i,j] == Date[i - 1,j])
                    return;
                if (j>0&&Date[i,j] == Date[i, j - 1])
                    return;
            }
        }
        OverMax[0] = maxy;
        OverMax[1] = maxx;
        OverMax[2] = max;
        IsOver = true;
        PlayerPrefs.SetInt("Continue", 0);
    }
    public void GameOver()
    {
        OpenOver = true;
        int max = OverMax[2];
        int maxy = OverMax[0], maxx = OverMax[1];
        // Copies the largest tile's colour and digit sprites onto the panel, using the same
        // single- or two-digit layout as the tiles.
        OverPanelImage[0].color = AllNUmber[maxy * 5 + maxx]._spriterender[0].color;
        if (max < 10)
            OverPanelImage[1].sprite = AllNUmber[maxy * 5 + maxx]._spriterender[1].sprite;
        else
        {
            OverPanelImage[1].gameObject.SetActive(false);
            OverPanelImage[2].gameObject.SetActive(true);
            OverPanelImage[3].gameObject.SetActive(true);
            OverPanelImage[2].sprite = AllNUmber[maxy * 5 + maxx]._spriterender[2].sprite;
            OverPanelImage[3].sprite = AllNUmber[maxy * 5 + maxx]._spriterender[3].sprite;
        }
        OverPaneltext[0].text = AllScore + "";
        int BestScore = PlayerPrefs.GetInt("BestScore", 0);

        // On a new best, the upload panel opens. With no saved name the player must enter one, and
        // SetName marks it for registration; otherwise the field is locked to the saved name.
        if (AllScore > BestScore)
        {
            if(MyUpName== string.Empty)
            {
                SetName = true;
            }
            else
            {
                UpName.interactable = false;
                UpName.text = MyUpName;
            }
            UPdatePanel.SetActive(true);
            BestScore = AllScore;
            PlayerPrefs.SetInt("BestScore", AllScore);
        }
        // Coin reward: score divided by a random 800..1099 (the int range excludes the upper
        // bound), plus max * Random(1..max-1) when the top tile passes 5. For example, score 5000
        // / 1000 gives 5, and max 8 adds 8 to 56.
        AddCoinCount += AllScore / Random.Range(800, 1100);
        if (max > 5)
            AddCoinCount += max*Random.Range(1,max);
        OverPaneltext[1].text = "历史记录\n"+BestScore;
        OverPanel.SetActive(true);
    }
    /// <summary>
    /// Pays the coins earned in GameOver and saves the new balance.
    /// </summary>
    public void ReGame()
    {
        AddCoinUI.gameObject.SetActive(true);
        AddCoinText.text = "+" + AddCoinCount;
        CoinCount += AddCoinCount;
        CoinCountText.text = CoinCount + "";
        PlayerPrefs.SetInt("CoinCount",CoinCount);
    }
    public void ReGameNext()
    {
        SceneManager.LoadScene("1");
    }
    /// <summary>
    /// Blocks clicks and starts the fade-in; ReallyGame runs once the overlay is opaque.
    /// </summary>
    public void StartGame()
    {
        YunPanel.raycastTarget = true;
        FirstGame = true;
        StartYun = true;
        Playing = true;
    }
    /// <summary>
    /// Switches the screen to play mode and creates all 25 tiles, counting each in Newnumber.
    /// </summary>
    void ReallyGame()
    {
        FirstGame = false;
        Camera.main.backgroundColor = new Color(50f / 255f, 140f / 255f, 170f / 255f);
        ToolsPanel.SetActive(true);
        AllScoreUi.text = "score\n0";
        AllScoreUi.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 450);
        AllScoreUi.color = Color.yellow;
        StartPanel.SetActive(false);
        for (int i= 0; i<5;i++)
        {
            for(int j = 0; j<5;j++)
            {
                Newnumber++;
                GameObject _newNumber = Instantiate(NumberPerfab, new Vector3(-2+j, -2+i, 0), Quaternion.identity);
                Number _tempNumber = _newNumber.GetComponent<Number>();
                if (IsContinue)
                {
                    // Restored score is loaded only while AllScore is still 0, so the first cell
                    // triggers it; the saved value is then zeroed.
                    if(AllScore==0)
                    {
                        AllScore = PlayerPrefs.GetInt("ContinueScore", 0);
                        AllScoreUi.text = "score\n" + AllScore;
                        PlayerPrefs.SetInt("ContinueScore",0);
                    }
                    // A continued game sets tile values from the Date that ContinueGame loaded.
                    _tempNumber.ReLast = true;
                    _tempNumber.ID = Date[i, j];
                }
                _tempNumber.x = j;
                _tempNumber.y = i;
                AllNUmber[i * 5 + j] = _tempNumber;
            }
        }
        // Saves the freshly built board so it can be continued.
        PlayerPrefs.SetInt("Continue", 1);
        for (int i = 0; i < 5*5; i++)
        {
            PlayerPrefs.SetInt(i + "", Date[i / 5, i % 5]);
        }
    }
    public void Tools_Back()
    {
        // Undo waits until nothing is falling, merging or being created, and until a snapshot
        // exists.
        if (SubNumber != 0 || rePosCount != 0 || DateList.Count == 0||Newnumber!=0)
            return;
        else
        {
            // With another tool armed, that tool is disarmed instead and no undo happens.
            if (IsWipe)
                Tools_Wipe();
            else if (IsDelete)
                Tools_Delete();
            else
            {
                if (ToolsCount[0] < 1)
                {
                    ToolsTip.gameObject.SetActive(true);
                    ToolsTip.text = "没有该道具";
                    ToolsTipFalse = true;
                    return;
                }
                PlayerPrefs.SetInt("Continue", 1);
                UsedToolsCount[0]++;
                PlayerPrefs.SetInt("UsedToolsCount0", UsedToolsCount[0]);
                ToTtime = 0f;
                ToolsTipFalse = false;
                ToolsCount[0]--;
                PlayerPrefs.SetInt("ToolsCount0", ToolsCount[0]);
                ToolsCountText[0].text = ToolsCount[0] + "";
                // Takes the newest snapshot and rebuilds each tile from it by setting its ID and
                // rerunning its Start.
                int[,] _Date = DateList[DateList.Count - 1];
                // Setting 25 makes the Newnumber guards here and in Down refuse actions until the
                // counter returns to zero.
                Newnumber = 25;
                for (int i = 0; i < 5; i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        AllNUmber[i * 5 + j].ID = _Date[i, j];
                        AllNUmber[i * 5 + j].ReLast = true;
                        AllNUmber[i * 5 + j].ok = true;
                        AllNUmber[i * 5 + j].Belong = true;
                        AllNUmber[i * 5 + j].Start();
                    }
                }
                // The restored snapshot is consumed, so repeated undos walk back through up to
                // MaxSave states.
                DateList.RemoveAt(DateList.Count - 1);
            }
        }
    }
    /// <summary>
    /// Toggle. A second call disarms the wipe, and if delete is armed, delete is disarmed instead.
    /// Arming only checks that a charge exists. This guard ignores Newnumber, unlike the other
    /// tools.
    /// </summary>
    public void Tools_Wipe()
    {
        if(IsWipe)
        {
            IsWipe = false;
            ToolsTip.gameObject.SetActive(false);
        }
        else
        {
            if (SubNumber != 0 || rePosCount != 0)
                return;
            else
            {
                if (IsDelete)
                    Tools_Delete();
                else
                {
                    if (ToolsCount[2] < 1)
                    {
                        ToolsTip.gameObject.SetActive(true);
                        ToolsTip.text = "没有该道具";
                        ToolsTipFalse = true;
                        return;
                    }
                    ToTtime = 0f;
                    ToolsTipFalse = false;
                    IsWipe = true;
                    ToolsTip.text = "请选择要修改的数字";
                    ToolsTip.gameObject.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// Toggle for delete mode, with the same rules as Tools_Wipe but also guarded on Newnumber.
    /// Arming checks for a charge and spends none here.
    /// </summary>
    public void Tools_Delete()
    {
        if (IsDelete)
        {
            IsDelete = false;
            ToolsTip.gameObject.SetActive(false);
        }
        else
        {
            if (SubNumber != 0 || rePosCount != 0 || Newnumber != 0)
                return;
            else
            {
                if (IsWipe)
                    Tools_Wipe();
                else
                {
                    if (ToolsCount[1] < 1)
                    {
                        ToolsTip.gameObject.SetActive(true);
                        ToolsTip.text = "没有该道具";
                        ToolsTipFalse = true;
                        return;
                    }
                    ToTtime = 0f;
                    ToolsTipFalse = false;
                    IsDelete = true;
                    ToolsTip.text = "请选择要移除的数字";
                    ToolsTip.gameObject.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// Rearranges the board: spends a charge, snapshots it for undo, then sorts all 25 values and
    /// lays them out in a snake.
    /// </summary>
    public void Tools_Change()
    {
        if (SubNumber != 0 || rePosCount != 0||Newnumber!=0)
            return;
        else
        {
            if (IsWipe)
                Tools_Wipe();
            else if (IsDelete)
                Tools_Delete();
            else
            {
                if (ToolsCount[3] < 1)
                {
                    ToolsTip.gameObject.SetActive(true);
                    ToolsTip.text = "没有该道具";
                    ToolsTipFalse = true;
                    return;
                }
                UsedToolsCount[3]++;
                PlayerPrefs.SetInt("UsedToolsCount3", UsedToolsCount[3]);
                ToTtime = 0f;
                ToolsTipFalse = false;
                ToolsCount[3]--;
                PlayerPrefs.SetInt("ToolsCount3", ToolsCount[3]);
                ToolsCountText[3].text = ToolsCount[3] + "";
                if (DateList.Count == MaxSave)
                {
                    DateList.RemoveAt(0);
                }
                int[,] _Date = new int[5, 5];
                for (int i = 0; i < 5; i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        _Date[i, j] = Date[i, j];
                    }
                }
                DateList.Add(_Date);
                PlayerPrefs.SetInt("Continue", 1);
                for (int i = 0; i < 5 * 5; i++)
                {
                    PlayerPrefs.SetInt(i + "", Date[i / 5, i % 5]);
                }
                List<int> _date = new List<int>();
                for (int i = 0; i < 5; i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        _date.Add(Date[i, j]);
                    }
                }
                // Sorted index i*5+j goes to row 4-i, right to left on even i and left to right on
                // odd i. So the smallest value lands at row 4, column 4, index 5 at row 3, column
                // 0, and the largest at row 0, column 0.
                _date.Sort();
                for (int i = 0; i < 5; i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        if(i%2==0)
                            Date[4-i,4 - j] = _date[i * 5 + j];
                        else
                            Date[4 - i, j] = _date[i * 5 + j];
                    }
                }
                // Every tile is destroyed immediately and recreated with its new value, since each
                // cell's value may have changed.
                for (int i = 0; i < 5; i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        DestroyImmediate(AllNUmber[i*5+j].gameObject);
                        Newnumber++;
                        GameObject _newNumber = Instantiate(NumberPerfab, new Vector3(-2 + j, -2 + i, 0), Quaternion.identity);
                        Number _tempNumber = _newNumber.GetComponent<Number>();
                        _tempNumber.x = j;
                        _tempNumber.y = i;
                        _tempNumber.ReLast = true;
                        _tempNumber.ID = Date[i, j];
                        AllNUmber[i * 5 + j] = _tempNumber;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Revive for 300 coins: clears game-over state and undo history, grants one rearrange charge,
    /// and lets Tools_Change spend it.
    /// </summary>
    public void FHGame()
    {
        if (CoinCount < 300)
            return;
        CoinCount -= 300;
        CoinCountText.text = CoinCount + "";
        PlayerPrefs.SetInt("CoinCount", CoinCount);
        overFlash.Clear();
        OverCount = 10;
        DateList.Clear();
        IsOver = false;
        OpenOver = false;
        OverPanel.transform.localScale = Vector3.zero;
        OverPanel.SetActive(false);
        ToolsCount[3]++;
        List<int> _Date = new List<int>();
        for (int i = 0; i < 25; i++)
            _Date.Add(Date[i / 5, i % 5]);
        _Date.Sort();
        bool IsFan = true;
        // IsFan stays true only when all 25 values differ.
        for (int i = 0; i < 24; i++)
            if (_Date[i] == _Date[i + 1])
            {
                IsFan = false;
            }
        // With all values distinct, each row i is filled with the largest of sorted values i*5 to
        // i*5+4. Values 1..25 give rows of 5, 10, 15, 20 and 25, which creates equal neighbours
        // before the rearrange.
        if (IsFan)
        {
            for (int i = 0; i < 5; i++)
            {
                    for (int j = 0; j < 5; j++)
                        Date[i, j] = _Date[i * 5 + 4];
            }
        }
        Tools_Change();
    }
    /// <summary>
    /// Ids 0 to 3 buy tools: 50 coins for the first three, 100 for slot 3. Ids 4 and up address
    /// skin id-4, which is bought for 500 while its button shows the purchase label and selected
    /// otherwise.
    /// </summary>
    public void BuyTools(int id)
    {
        if (id < 4)
        {
            if(id<3&&CoinCount<50)
            {
                QuitGame = true;
                QuitTip.GetComponent<Text>().text = "金币不足";
                QuitTip.SetActive(true);
                return;
            }
            else if(id==3&&CoinCount<100)
            {
                QuitGame = true;
                QuitTip.GetComponent<Text>().text = "金币不足";
                QuitTip.SetActive(true);
                return;
            }
            ToolsCount[id]++;
            if (id < 3)
            {
                CoinCount -= 50;
            }
            else
            {
                CoinCount -= 100;
            }
            ShopCount[id].text = ToolsCount[id] + "个";
            PlayerPrefs.SetInt("ToolsCount"+id, ToolsCount[id]);
        }
        else if(BuySpriteButtonText[id-4].text == "购买")
        {
            if (CoinCount < 500)
            {
                QuitGame = true;
                QuitTip.GetComponent<Text>().text = "金币不足";
                QuitTip.SetActive(true);
                return;
            }
            CoinCount -= 500;
            // Owned skins are stored as a '|'-joined list of indices; the default "0" makes skin 0
            // owned.
            string s = PlayerPrefs.GetString("SpriteSwitch","0");
            s = s +"|" + (id - 4);
            PlayerPrefs.SetString("SpriteSwitch",s);
            BuySpriteButtonText[id - 4].text = "使用";
        }
        else
        {
            SpriteSwitch = id - 4;
            BuySpriteButtonText[id - 4].text = "使用中";
            PlayerPrefs.SetInt("UsedSpriteSwitch", SpriteSwitch);
            // Relabels every other owned skin as usable; unowned skins keep their purchase label.
            string[] _ss =PlayerPrefs.GetString("SpriteSwitch","0").Split('|');
            List<int> _SpriteSwitch = new List<int>();
            for(int i = 0; i < _ss.Length; i++)
                _SpriteSwitch.Add(int.Parse(_ss[i]));
            for (int i =0;i< BuySpriteButtonText.Length;i++)
            {
                if(i!=SpriteSwitch)
                {
                    if (_SpriteSwitch.Contains(i))
                        BuySpriteButtonText[i].text = "使用";
                }
            }
            if (ShopPanel.activeSelf)
            {
                for (int i = 0; i < 5; i++)
                {
                    // Rebuilds the tiles so they use the new sprite set. Each row stops at its
                    // first empty slot, so nothing is rebuilt before a board exists.
                    for (int j = 0; j < 5 && AllNUmber[i * 5 + j] != null; j++)
                    {
                        DestroyImmediate(AllNUmber[i * 5 + j].gameObject);
                        Newnumber++;
                        GameObject _newNumber = Instantiate(NumberPerfab, new Vector3(-2 + j, -2 + i, 0), Quaternion.identity);
                        Number _tempNumber = _newNumber.GetComponent<Number>();
                        _tempNumber.x = j;
                        _tempNumber.y = i;
                        _tempNumber.ReLast = true;
                        _tempNumber.ID = Date[i, j];
                        AllNUmber[i * 5 + j] = _tempNumber;
                    }
                }
            }
        }
        CoinCountText.text = CoinCount + "";
        PlayerPrefs.SetInt("CoinCount", CoinCount);
    }
    /// <summary>
    /// Reapplies the current skin through BuyTools, which takes the select branch because that
    /// button is not on its purchase label. It refreshes the tool counts, then starts the fade that
    /// toggles the shop.
    /// </summary>
    public void ToBuy()
    {
        if (FirstYun)
            return;
        BuyTools(4 + SpriteSwitch );
        for(int i= 0; i < 4; i++)
            ShopCount[i].text = ToolsCount[i] + "个";
        YunPanel.raycastTarget = true;
        OpenShap = true;
    }
    /// <summary>
    /// Loads the saved board from keys "0" to "24"; a missing key gets a random 1..3, since the
    /// upper bound is excluded.
    /// </summary>
    public void ContinueGame()
    {
        PlayerPrefs.SetInt("Continue", 0);
        IsContinue = true;
        for (int i = 0; i < 5 * 5; i++)
        {
            Date[i/5, i%5] = PlayerPrefs.GetInt(i+"", Random.Range(1, 4));
        }
        StartGame();
    }
    /// <summary>
    /// Needs a server connection. On success it fades toward the rank panel and sends
    /// "rank|NetId|name".
    /// </summary>
    public void OpenRankPanel()
    {
        if (!Server._instance.IsConnect)
        {
            QuitGame = true;
            QuitTip.GetComponent<Text>().text = "未连接到服务器";
            QuitTip.SetActive(true);
            return;
        }
        YunPanel.raycastTarget = true;
        IsRank = true;
        StartYun = true;
        if (!Server._instance.IsConnect)
            Server._instance.SetupClient();
        string send = "rank|" + Server._instance.NetId+"|"+MyUpName;
        Server._instance.ClientSend(send);
    }
    public void NextTime()
    {
            UPdatePanel.SetActive(false);
    }
    /// <summary>
    /// Builds a '|'-separated update message: "update", NetId, name, score, MaxNumber, then four
    /// tool-use counts, each followed by '|'. SetName adds one more '|', leaving an empty field.
    /// </summary>
    public void UpScore()
    {
        if (FirstGame)
            return;
        if (UpName.text == string.Empty)
            return;
        string ErrorSend = PlayerPrefs.GetString("UpDateError", string.Empty);
        if (ErrorSend == string.Empty)
        {
            ErrorSend = "update|" + Server._instance.NetId + "|" + UpName.text + "|" + AllScore + "|" + MaxNumber + "|";
            for (int i = 0; i < 4; i++)
                ErrorSend += UsedToolsCount[i] + "|";
            if (SetName)//如果要保存昵称
                ErrorSend = ErrorSend+"|";
        }
        else
        {
            // Reuses a stored message: field 2 is replaced with the typed name, and fields are
            // copied up to the first empty one, excluding the last. For example,
            // "update|7|a|500|9|1|0|2|0||" keeps its first nine fields. The extra '|' is added
            // back when no name is saved.
            string[] _ErrorSend = ErrorSend.Split('|');
            _ErrorSend[2] = UpName.text;
            ErrorSend = string.Empty;
            for (int i = 0; i < _ErrorSend.Length - 1 && _ErrorSend[i] != string.Empty; i++)
                ErrorSend = ErrorSend + _ErrorSend[i] + "|";
            if (MyUpName == string.Empty)
                ErrorSend += "|";
        }
        // Without a connection the message is kept under "UpDateError", where the next UpScore
        // call picks it up, and the panel closes.
        if (!Server._instance.IsConnect)
        {
            PlayerPrefs.SetString("UpDateError", ErrorSend);
            QuitGame = true;
            QuitTip.GetComponent<Text>().text = "未连接到服务器,网络畅通时将自动上传";
            QuitTip.SetActive(true);
            UPdatePanel.SetActive(false);
            return;
        }
        IsRank = true;
        if (!Server._instance.IsConnect)
            Server._instance.SetupClient();
        Server._instance.ClientSend(ErrorSend);
    }
    /// <summary>
    /// An empty name is treated as rejected: the upload panel reopens with a message. Otherwise the
    /// name is saved and the stored pending message is cleared.
    /// </summary>
    public void MyName(string name)
    {
        if (name == string.Empty)
        {
            UPdatePanel.SetActive(true);
            QuitGame = true;
            QuitTip.GetComponent<Text>().text = "昵称已存在！";
            QuitTip.SetActive(true);
            return;
        }
        QuitGame = true;
        QuitTip.GetComponent<Text>().text = "分数已提交！";
        QuitTip.SetActive(true);
        UPdatePanel.SetActive(false);
        MyUpName = name;
        NameText.text = name;
        PlayerPrefs.SetString("MyName", name);
        PlayerPrefs.SetString("UpDateError", string.Empty);
    }
    /// <summary>
    /// Removes every occurrence of each LimitString entry from the input, in list order.
    /// </summary>
    public void NameChose()
    {
        for(int i=0;i<LimitString.Count;i++)
            UpName.text = UpName.text.Replace(LimitString[i], string.Empty);
    }
}
