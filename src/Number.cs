/*
 * Runs one tile of a 5x5 number board kept in GameManager, where Date[row, col] holds tile values
 * and AllNUmber[row * 5 + col] holds the tiles. Start chooses the value, shows one or two digit
 * sprites over a tinted background and writes the value into Date. Update grows the tile in, links
 * it to equal neighbours with marker objects, and animates drops toward upPos, merges toward
 * aimPos and a game-over bounce. Down, run on the tapped tile, gathers connected equal tiles
 * through GetSame, saves the board, adds score and sends them moving. Phases hand off through
 * shared GameManager counters that each tile decrements as it finishes; whichever tile brings a
 * counter to zero calls the next step.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Number : MonoBehaviour
{
    /// <summary>
    /// Tile value; besides being compared with neighbours, it selects the digit sprites and
    /// background colour and feeds the score formula in Down.
    /// </summary>
    public int ID = 1;

    /// <summary>
    /// Prefab of the floating score label that Down places on the Canvas.
    /// </summary>
    public GameObject ScoreUI;

    /// <summary>
    /// Movement speed, in world units per second, used both for the drop toward upPos and for the
    /// merge toward aimPos.
    /// </summary>
    public float speed = 5;
    /// <summary>
    /// Growth of the scale per second during the grow-in phase, which ends at scale 0.45.
    /// </summary>
    public float BigSpeed = 5;
    public bool Belong = true;

    /// <summary>
    /// Link markers parented to this tile; id 1 joins it to the equal tile at x - 1, id 2 to the
    /// equal tile at y - 1.
    /// </summary>
    public List<GameObject> contacts = new List<GameObject>();

    /// <summary>
    /// Index 0 is the horizontal marker prefab, index 1 the vertical one.
    /// </summary>
    public GameObject[] ContactPerfab;
    /// <summary>
    /// Index 0 is the background tinted by BgColor, 1 shows a single digit, 2 and 3 show tens and
    /// units; the Move phase touches indices 0 to 3, so four entries are required.
    /// </summary>
    public SpriteRenderer[] _spriterender;

    /// <summary>
    /// Holds ten digit sprites per skin, read as sprites[SpriteSwitch * 10 + digit].
    /// </summary>
    public Sprite[] sprites;

    /// <summary>
    /// Grid column and row, 0 to 4; the resting world position is (-2 + x, -2 + y), so row 0 is at
    /// the bottom.
    /// </summary>
    public int x, y;

    /// <summary>
    /// Filled by GetSame during Down with the connected tiles of equal value, excluding the tapped
    /// tile, then cleared.
    /// </summary>
    List<Number> Same = new List<Number>();

    /// <summary>
    /// Set on the tile whose Down ran; while set, the Move phase does not raise its sorting order.
    /// </summary>
    private bool isme;

    /// <summary>
    /// True while the tile is still growing in; Down ignores the tile until it becomes false.
    /// </summary>
    public bool ok = true;
    public bool Move;
    public bool find;
    /// <summary>
    /// When set before Start, the tile keeps the ID given to it; on its first settled frame it also
    /// discards its old link markers.
    /// </summary>
    public bool ReLast;

    public Vector3 aimPos;

    /// <summary>
    /// Set from outside to drop the tile to upPos; on arrival the row index y is lowered by offset.
    /// </summary>
    public bool UpUp;
    /// <summary>
    /// One-shot guard: the first frame of a drop or merge clears link markers, and arrival at upPos
    /// re-arms it.
    /// </summary>
    public bool rmCon = true;
    public Vector3 upPos;
    public int offset;


    /// <summary>
    /// Selects the game-over bounce in Update, which takes precedence over every other phase.
    /// </summary>
    public bool IsOVer;

    /// <summary>
    /// Speed of the game-over bounce, raised by 0.1 every frame and reset to 1 at the top of the
    /// bounce.
    /// </summary>
    float OverSpeed = 1;
    bool OverUp = true;

    public List<float> testdis;

    void Awake()
    {
    }

    // Use this for initialization
    public void Start()
    {
        // A random starting speed makes tiles bounce out of step when the game ends.
        OverSpeed = Random.Range(0.1f, 3);
        GameManager gameManager = GameManager._instance;
        // Tiles flagged ReLast keep their given ID instead of drawing a new one.
        if (!ReLast)
        {
            if (gameManager.RandomAllNumber)
            {
                // Picks a random board cell (0 to 24, split into row ID / 5 and column ID % 5) and
                // copies its value, so new tiles tend to match tiles already on the board.
                ID = Random.Range(0, 25);
                ID = gameManager.Date[ID / 5, ID % 5];
                // An empty cell or a value within 2 of MaxNumber is replaced by a draw from [p,
                // o), upper bound excluded. For MaxNumber 10: o = 7, p = 1, giving 1 to 6; for
                // MaxNumber 5: o = 4, p = 1, giving 1 to 3; for MaxNumber 12: o = 9, p = 3, giving
                // 3 to 8.
                if(ID == 0 || ID > gameManager.MaxNumber - 2)
                {
                    int o = gameManager.MaxNumber - 3 <= 3 ? (gameManager.MaxNumber <= 3 || gameManager.MaxNumber >= 7 ? 3 : gameManager.MaxNumber - 1) : gameManager.MaxNumber - 3;
                    int p = o - 6 <= 0 ? 1 : o - 6;
                    print(p + " " + o);
                    ID = Random.Range(p, o);
                }
            }
            else
            {
                // Without board copying the values are weighted: 0 to 19 gives 3 (20%), 20 to 54
                // gives 2 (35%), 55 to 99 gives 1 (45%).
                ID = Random.Range(0, 100);
                if (ID < 20)
                {
                    ID = 3;
                }
                else if (ID < 55)
                {
                    ID = 2;
                }
                else ID = 1;
            }
        }
        // Raises MaxNumber when this tile exceeds it; the fallback range above and the wipe check
        // in Update both read it.
        if (ID > gameManager.MaxNumber) gameManager.MaxNumber = ID;
        if (ID < 10)
        {
            _spriterender[1].gameObject.SetActive(true);
            _spriterender[2].gameObject.SetActive(false);
            _spriterender[3].gameObject.SetActive(false);
            // An out-of-range sprite index is caught and logged, leaving the previous sprite
            // shown.
            try
            {
                _spriterender[1].sprite = sprites[gameManager.SpriteSwitch * 10 + ID];
            }
            catch
            {
                print(gameManager.SpriteSwitch + " " + ID);
                print("ERROR");
            }
        }
        else
        {
            // Two-digit values are split into tens and units; 14 shows sprites SpriteSwitch * 10 +
            // 1 and SpriteSwitch * 10 + 4.
            int a = ID / 10;
            int b = ID % 10;
            _spriterender[1].gameObject.SetActive(false);
            _spriterender[2].gameObject.SetActive(true);
            _spriterender[3].gameObject.SetActive(true);
            _spriterender[2].sprite = sprites[gameManager.SpriteSwitch * 10 + a];
            _spriterender[3].sprite = sprites[gameManager.SpriteSwitch * 10 + b];
        }
        BgColor();
        // Records the value on the shared board so neighbours and GetSame can compare against it.
        gameManager.Date[y, x] = ID;
        // Starts invisible; the grow-in phase in Update scales it up.
        transform.localScale = Vector2.zero;
    }

    // Update is called once per frame
    void Update()
    {
        // Drops link markers whose colour no longer matches this object's SpriteRenderer colour;
        // the scan stops at the first null entry.
        if(contacts.Count > 0)
        {
            for (int o = 0; o < contacts.Count && contacts[o] != null; o++)
            {
                if (contacts[o].GetComponent<SpriteRenderer>().color != GetComponent<SpriteRenderer>().color)
                {
                    DestroyImmediate(contacts[o]);
                    contacts.RemoveAt(o);
                }
            }
        }
        GameManager gameManager = GameManager._instance;
        // Game-over bounce: spins 10 to 20 degrees a frame and rises with growing speed until it
        // passes a random 0.5 to 1 unit above the resting row, then falls back.
        if(IsOVer)
        {
            transform.Rotate(new Vector3(0, 0, 1) * Random.Range(10, 20));
            if (OverUp)
            {
                OverSpeed += 0.1f;
                transform.position += new Vector3(0, 1, 0) * OverSpeed * Time.deltaTime;
                if (transform.position.y > -2 + y + Random.Range(0.5f,1f))
                {
                    OverUp = false;
                    OverSpeed = 1;
                }
            }
            else
            {
                OverSpeed += 0.1f;
                transform.position -= new Vector3(0, 1, 0) * OverSpeed * Time.deltaTime;
                // Back at rest it snaps to the grid position; the tile that brings OverCount to 0
                // calls GameOver.
                if (transform.position.y < -2 + y)
                {
                    transform.position = new Vector2(-2 + x, -2 + y);
                    IsOVer = false;
                    gameManager.OverCount--;
                    if (gameManager.OverCount == 0)
                    {
                        gameManager.GameOver();
                    }
                }
            }

        }
        else if (ok)
        {
            // Grow-in: the scale rises until it passes 0.45 and is clamped there; the tile that
            // brings Newnumber to 0 calls FindSame.
            transform.localScale += new Vector3(1, 1, 1) * BigSpeed * Time.deltaTime;
            if (transform.localScale.x > 0.45f)
            {
                ok = false;
                transform.localScale = new Vector3(0.45f, 0.45f, 1);
                gameManager.Newnumber--;
                if (gameManager.Newnumber == 0)
                {
                    gameManager.FindSame();
                }
            }
        }
        else
        {
            // Runs once after grow-in to build link markers to equal neighbours at x - 1 and y -
            // 1.
            if(Belong)
            {
                Belong = false;
                if (ReLast)
                {
                    ReLast = false;
                    for (int i = 0; i < contacts.Count; i++)
                    {
                        DestroyImmediate(contacts[i]);
                    }
                    contacts.Clear();
                }
                // v and h say whether a horizontal or a vertical marker may still be added: an
                // existing id 1 marker blocks the horizontal one, any other id the vertical one.
                // With only an id 2 marker present, v stays true and h becomes false.
                bool v = true;
                bool h = true;
                for (int i = 0; i < contacts.Count; i++)
                {
                    if (contacts[i].GetComponent<Contact>().id == 1)
                    {
                        v = false;
                    }
                    else h = false;
                }
                if (v)
                {
                    if (x - 1 >= 0)
                        if (gameManager.Date[y, x - 1] == ID)
                        {
                            // Tiles are one unit apart, so the marker sits halfway toward the left
                            // neighbour; it takes the background colour so the colour check at the
                            // top of Update keeps it.
                            GameObject contact = Instantiate(ContactPerfab[0], transform.position - new Vector3(0.5f, 0, 0), Quaternion.identity);
                            contact.transform.parent = transform;
                            contact.GetComponent<Contact>().id = 1;
                            contact.GetComponent<SpriteRenderer>().color = _spriterender[0].color;
                            contacts.Add(contact);
                        }

                }
                if (h)
                {
                    if (y - 1 >= 0)
                        if (gameManager.Date[y - 1, x] == ID)
                        {
                            // Same placement, halfway toward the neighbour one row down.
                            GameObject contact = Instantiate(ContactPerfab[1], transform.position - new Vector3(0, 0.5f, 0), Quaternion.identity);
                            contact.transform.parent = transform;
                            contact.GetComponent<Contact>().id = 2;
                            contact.GetComponent<SpriteRenderer>().color = _spriterender[0].color;
                            contacts.Add(contact);
                        }

                }
            }
            if(UpUp)
            {
                // On the first drop frame, markers are cleared here and on the tiles at x + 1 and
                // y + 1, since those tiles' markers point back at this one and would be left
                // behind when it moves.
                if(rmCon)
                {
                    rmCon = false;
                    for(int i = 0; i < contacts.Count; i++)
                    {
                        DestroyImmediate(contacts[i]);
                    }
                    contacts.Clear();
                    if(x+1 < 5 && gameManager.AllNUmber[y * 5 + x + 1] != null)
                    {
                        if(gameManager.AllNUmber[y * 5 + x + 1].contacts.Count > 0)
                        {
                            for (int i = 0; i < gameManager.AllNUmber[y * 5 + x + 1].contacts.Count; i++)
                            {
                                DestroyImmediate(gameManager.AllNUmber[y * 5 + x + 1].contacts[i]);
                            }
                            gameManager.AllNUmber[y * 5 + x + 1].contacts.Clear();
                        }
                    }
                    if (y + 1 < 5 && gameManager.AllNUmber[(y + 1) * 5 + x] != null)
                    {
                        if (gameManager.AllNUmber[(y + 1) * 5 + x].contacts.Count > 0)
                        {
                            for (int i = 0; i < gameManager.AllNUmber[(y + 1) * 5 + x].contacts.Count; i++)
                            {
                                DestroyImmediate(gameManager.AllNUmber[(y + 1) * 5 + x].contacts[i]);
                            }
                            gameManager.AllNUmber[(y + 1) * 5 + x].contacts.Clear();
                        }
                    }
                }
                
                // Steps toward the target; if the step did not bring it closer, it overshot and is
                // snapped onto the target.
                Vector3 dir = upPos - transform.position;
                float dis = Vector2.Distance(transform.position, upPos);
                transform.position += dir.normalized * speed * Time.deltaTime;
                if (dis <= Vector2.Distance(transform.position, upPos))
                {
                    transform.position = upPos;
                }
                // On arrival the tile moves down offset rows in the board: y = 3 with offset 2
                // goes to index 1 * 5 + x. The old slot and its Date cell are cleared only if no
                // other tile has already claimed it; the tile that brings rePosCount to 0 calls
                // CreatNew.
                if (Vector3.Distance(upPos, transform.position) < gameManager.StopDis)
                {
                    rmCon = true;
                    UpUp = false;
                    transform.position = upPos;
                    if(gameManager.AllNUmber[y * 5 + x] == this)
                        gameManager.AllNUmber[y * 5 + x] = null;
                    gameManager.AllNUmber[(y - offset) * 5 + x] = this;
                    if (gameManager.AllNUmber[y * 5 + x] == null)
                            gameManager.Date[y, x] = 0;
                    gameManager.Date[y - offset, x] = ID;
                    y -= offset;
                    gameManager.rePosCount--;
                    if (gameManager.rePosCount == 0)
                    {
                        gameManager.CreatNew();
                    }
                }
            }
            // Merge phase: spins 10 degrees a frame while flying to aimPos, the position of the
            // tapped tile.
            if (Move)
            {
                transform.Rotate(new Vector3(0, 0, 1) * 10);
                if (rmCon)
                {
                    // Raises all four renderers' sorting order by 5 once, so the moving tile draws
                    // above resting tiles.
                    if(!isme && _spriterender[0].sortingOrder == 0)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            _spriterender[i].sortingOrder += 5;
                        }
                    }
                    rmCon = false;
                    for (int i = 0; i < contacts.Count; i++)
                    {
                        DestroyImmediate(contacts[i]);
                    }
                    contacts.Clear();
                }
                Vector3 dir = aimPos - transform.position;
                float dis = Vector2.Distance(transform.position, aimPos);
                transform.position += dir.normalized * speed * Time.deltaTime;
                if (dis <= Vector2.Distance(transform.position, aimPos))
                {
                    transform.position = aimPos;
                }
                // On arrival the tile empties its cell and destroys itself; the tile that brings
                // SubNumber to 0 calls Adjust(1).
                if (Vector3.Distance(aimPos, transform.position) < gameManager.StopDis)
                {
                    isme = false;
                    gameManager.Date[y, x] = 0;
                    gameManager.AllNUmber[y * 5 + x] = null;
                    gameManager.SubNumber--;
                    if (gameManager.SubNumber == 0)
                    {
                        gameManager.Adjust(1);
                    }
                    DestroyImmediate(gameObject);
                }
            }

            // Once the board is still, a tile at least 9 below MaxNumber is cleared through
            // Down(index) and counted in ToolsCount[2]; with MaxNumber 15, tiles of 6 or less
            // qualify.
            if(gameManager.MaxNumber - 9 >= ID && gameManager.SubNumber == 0 && gameManager.rePosCount == 0)
            {
                gameManager.IsWipe = true;
                gameManager.ToolsCount[2]++;
                gameManager.Down(y * 5 + x);
            }
        }
    }

    /// <summary>
    /// Handles a tap: if the tile has at least one connected equal neighbour, it saves the board
    /// for undo and continue, shows and adds the score, and sends every tile of the group flying to
    /// this one.
    /// </summary>
    public void Down()
    {
        GameManager gameManager = GameManager._instance;
        // Taps are ignored while this tile grows in or while a merge or drop is still running.
        if (ok || gameManager.SubNumber != 0 || gameManager.rePosCount != 0) return;
        isme = true;
        // From now on, new tiles copy values from the board instead of using the fixed weights.
        gameManager.RandomAllNumber = true;
        if (contacts.Count > 0)
        {
            for (int i = 0; i < contacts.Count; i++)
            {
                DestroyImmediate(contacts[i]);
            }
        }
        contacts.Clear();
        // Collects the group into Same; a lone tile leaves it empty and nothing else happens.
        GetSame(this);
        if (Same.Count > 0)
        {
            // Keep at most the last MaxSave boards for undo, and save the current board so the game
            // can be continued.
            if (gameManager.DateList.Count == gameManager.MaxSave)
                gameManager.DateList.RemoveAt(0);
            // A separate array, so later changes to Date do not alter the saved snapshot.
            int[,] tems = new int[5, 5];
            for (int i = 0; i < 5; i++)
                for (int j = 0; j < 5; j++)
                    tems[i, j] = gameManager.Date[i, j];
            gameManager.DateList.Add(tems);
            PlayerPrefs.SetInt("Continue", 1);
            // Saved under keys "0" to "24" in row-major order.
            for (int i = 0; i < 25; i++)
            {
                PlayerPrefs.SetInt(i + string.Empty, GameManager._instance.Date[i / 5, i % 5]);
            }
            // Each moving tile decrements SubNumber when it arrives.
            gameManager.SubNumber = Same.Count;
            GameObject score = Instantiate(ScoreUI, Vector3.zero, Quaternion.identity);
            score.transform.SetParent(GameObject.Find("Canvas").transform);
            // Cells are 128 pixels apart with cell (0, 0) at (-256, -256); cell (2, 2) lands at
            // the centre.
            score.GetComponent<RectTransform>().anchoredPosition = new Vector2(-256 + x * 128, -256 + y * 128);
            // Score is group size times ID squared times 3, the group not counting the tapped
            // tile: three neighbours of value 4 give 3 * 4 * 4 * 3 = 144.
            int o = Same.Count * ID * ID * 3;
            score.GetComponent<Text>().text = "+" + o;
            gameManager.BuffScore += o;
            for (int i = 0; i < Same.Count; i++)
            {
                Same[i].aimPos = transform.position;
                Same[i].Move = true;
            }
            Same.Clear();
            // Records the tapped cell as row, then column.
            gameManager.AddNumber[0] = y;
            gameManager.AddNumber[1] = x;
        }
    }

    /// <summary>
    /// Depth-first flood fill from num over its four neighbours whose Date value equals this tile's
    /// ID; the Contains check stops revisits and the tapped tile itself is never added. Three equal
    /// tiles in a row tapped at the left end yield the middle tile, then the right one.
    /// </summary>
    void GetSame(Number num)
    {
        GameManager gameManager = GameManager._instance;
        //右
        if (num.x + 1 < 5 && gameManager.Date[num.y, num.x + 1] == ID && !Same.Contains(gameManager.AllNUmber[num.y * 5 + num.x + 1]) && gameManager.AllNUmber[num.y * 5 + num.x + 1] != this)
        {
            Same.Add(gameManager.AllNUmber[num.y * 5 + num.x + 1]);
            GetSame(gameManager.AllNUmber[num.y * 5 + num.x + 1]);
        }
        //左
        if (num.x - 1 >= 0 && gameManager.Date[num.y, num.x - 1] == ID && !Same.Contains(gameManager.AllNUmber[num.y * 5 + num.x - 1]) && gameManager.AllNUmber[num.y * 5 + num.x - 1] != this)
        {
            Same.Add(gameManager.AllNUmber[num.y * 5 + num.x - 1]);
            GetSame(gameManager.AllNUmber[num.y * 5 + num.x - 1]);
        }
        //上
        if (num.y - 1 >= 0 && gameManager.Date[num.y - 1, num.x] == ID && !Same.Contains(gameManager.AllNUmber[(num.y - 1) * 5 + num.x]) && gameManager.AllNUmber[(num.y - 1) * 5 + num.x] != this)
        {
            Same.Add(gameManager.AllNUmber[(num.y - 1) * 5 + num.x]);
            GetSame(gameManager.AllNUmber[(num.y - 1) * 5 + num.x]);
        }
        //下
        if (num.y + 1 < 5 && gameManager.Date[num.y + 1, num.x] == ID && !Same.Contains(gameManager.AllNUmber[(num.y + 1) * 5 + num.x]) && gameManager.AllNUmber[(num.y + 1) * 5 + num.x] != this)
        {
            Same.Add(gameManager.AllNUmber[(num.y + 1) * 5 + num.x]);
            GetSame(gameManager.AllNUmber[(num.y + 1) * 5 + num.x]);
        }
    }

    /// <summary>
    /// Removes this tile; with tool true it also spends one delete tool, saving the remaining and
    /// used counts and updating the counter text.
    /// </summary>
    public void DeleteMe(bool tool = true)
    {
        if (tool)
        {
            GameManager._instance.ToolsCount[1]--;
            PlayerPrefs.SetInt("ToolsCount1", GameManager._instance.ToolsCount[1]);
            GameManager._instance.UsedToolsCount[1]++;
            // Saved under its own key, as every tool saves its use count.
            PlayerPrefs.SetInt("UsedToolsCount1", GameManager._instance.UsedToolsCount[1]);
            GameManager._instance.ToolsCountText[1].text = GameManager._instance.ToolsCount[1] + string.Empty;
        }
        // Empties the cell before Adjust(1) runs.
        GameManager._instance.AllNUmber[y * 5 + x] = null;
        GameManager._instance.Date[y, x] = 0;
        if(x + 1 < 5)
        {
            // The tile to the right, whose markers may point at this one, discards them when its
            // Belong step next runs.
            GameManager._instance.AllNUmber[y * 5 + x + 1].ReLast = true;
        }
        GameManager._instance.Adjust(1);
        GameManager._instance.Tools_Delete();
        DestroyImmediate(gameObject);
    }

    /// <summary>
    /// Tints the background by skin; a SpriteSwitch other than 0, 1 or 2 leaves the colour
    /// unchanged.
    /// </summary>
    public void BgColor()
    {
        GameManager gameManager = GameManager._instance;
        switch (gameManager.SpriteSwitch)
        {
            case 0:
                {
                    BgColor_0();
                }
                break;
            case 1:
                {
                    BgColor_1();
                }
                break;
            case 2:
                {
                    BgColor_2();
                }
                break;
        }
    }

    /// <summary>
    /// Fixed colour per value for IDs 1 to 20; other values keep the current colour.
    /// </summary>
    void BgColor_0()
    {
        //代码添加背景色
        if (ID == 1)
        {
            _spriterender[0].color = new Color32(140, 40, 140, 255);
        }
        else if (ID == 2)
        {
            _spriterender[0].color = new Color32(140, 30, 50, 255);
        }
        else if (ID == 3)
        {
            _spriterender[0].color = new Color32(120, 190, 100, 255);
        }
        else if (ID == 4)
        {
            _spriterender[0].color = new Color32(60, 190, 160, 255);
        }
        else if (ID == 5)
        {
            _spriterender[0].color = new Color32(150, 130, 210, 255);
        }
        else if (ID == 6)
        {
            _spriterender[0].color = new Color32(170, 60, 100, 255);
        }
        else if (ID == 7)
        {
            _spriterender[0].color = new Color32(210, 130, 60, 255);
        }
        else if (ID == 8)
        {
            _spriterender[0].color = new Color32(60, 190, 160, 255);
        }
        else if (ID == 9)
        {
            _spriterender[0].color = new Color32(190, 210, 180, 255);
        }
        else if (ID == 10)
        {
            _spriterender[0].color = new Color32(180, 110, 90, 255);
        }
        else if (ID == 11)
        {
            _spriterender[0].color = new Color32(140, 40, 140, 255);
        }
        else if (ID == 12)
        {
            _spriterender[0].color = new Color32(140, 35, 95, 255);
        }
        else if (ID == 13)
        {
            _spriterender[0].color = new Color32(130, 105, 130, 255);
        }
        else if (ID == 14)
        {
            _spriterender[0].color = new Color32(130, 105, 150, 255);
        }
        else if (ID == 15)
        {
            _spriterender[0].color = new Color32(155, 95, 175, 255);
        }
        else if (ID == 16)
        {
            _spriterender[0].color = new Color32(155, 50, 120, 255);
        }
        else if (ID == 17)
        {
            _spriterender[0].color = new Color32(175, 95, 100, 255);
        }
        else if (ID == 18)
        {
            _spriterender[0].color = new Color32(100, 115, 150, 255);
        }
        else if (ID == 19)
        {
            _spriterender[0].color = new Color32(165, 125, 160, 255);
        }
        else if (ID == 20)
        {
            _spriterender[0].color = new Color32(180, 110, 90, 255);
        }
    }
    void BgColor_1()
    {
        // Base colour plus a step per value: ID 10 adds 80, 70 and 60 out of 255, giving about
        // (180, 156, 98).
        _spriterender[0].color = new Color32(100, 86, 38, 255) + new Color(ID/255f * 8, ID / 255f * 7, ID / 255f * 6);
    }
    void BgColor_2()
    {
       // ID 10 adds 50 to red and 90 to green, giving about (230, 170, 255).
       _spriterender[0].color = new Color32(180, 80, 255, 255) + new Color(ID / 255f * 5, ID / 255f * 9, 0);
    }
}
