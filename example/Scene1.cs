// The host's part (the Unity editor's scene can't be had here): builds scene "1" in code, with the objects,
// prefabs, blank placeholder sprites and inspector values that the game's scripts need.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds every object before the first frame's Start calls, so Awake and Start in the game's
/// scripts find their inspector fields already set.
/// </summary>
public class Scene1
{
    /// <summary>Buttons by what a player types: a GameManager method name with its number, if any.</summary>
    public readonly Dictionary<string, Button> Buttons = new Dictionary<string, Button>();
    /// <summary>
    /// The ten rank items, in creation order; the host prints them by height and leaves them out of
    /// the Canvas listing.
    /// </summary>
    public readonly List<GameObject> Rows = new List<GameObject>();
    /// <summary>
    /// Holds the eight texts of the player's own rank line.
    /// </summary>
    public readonly GameObject Me;
    /// <summary>
    /// The black cover image; the host takes its raycastTarget as the sign that a fade is running.
    /// </summary>
    public readonly Image YunPanel;
    public readonly InputField UpName;
    public readonly ScrollRect Scroll;

    public Scene1(Options options)
    {
        new GameObject("Main Camera").AddComponent<Camera>();

        var sprites = new Sprite[30];
        for (int i = 0; i < 30; i++)
            sprites[i] = new Sprite { name = "skin" + i / 10 + "_" + i % 10 };
        // The two link prefabs, each with a renderer and a Contact, become the tile's
        // ContactPerfab.
        GameObject[] links = { Prefab("H"), Prefab("S") };
        foreach (GameObject link in links)
        {
            link.AddComponent<SpriteRenderer>();
            link.AddComponent<Contact>();
        }
        GameObject score = Prefab("Score");
        score.AddComponent<Text>();
        score.AddComponent<ScoreMove>();
        GameObject tile = Prefab("Number");
        var renderers = new SpriteRenderer[4];
        // Renderer 0 is the tile itself; Digit1 to Digit3 sit at x 0, -0.2 and 0.2 as children.
        renderers[0] = tile.AddComponent<SpriteRenderer>();
        for (int i = 1; i < 4; i++)
            renderers[i] = Make("Digit" + i, tile.transform, i == 1 ? 0 : i == 2 ? -0.2f : 0.2f).AddComponent<SpriteRenderer>();
        var number = tile.AddComponent<Number>();
        number._spriterender = renderers;
        number.sprites = sprites;
        number.ContactPerfab = links;
        number.ScoreUI = score;

        // The two numbers are the canvas's anchored position, not its size.
        Transform canvas = Make("Canvas", null, 540, 960).transform;
        var game = Make("GameManager", null).AddComponent<GameManager>();
        // Command-line switches go straight into the GameManager's inspector flags.
        game.ListNumber = options.ListNumber;
        game.DeleteDate = options.DeleteDate;
        game.ai = options.Ai;
        game.LimitString = new List<string> { "|" };
        game.NumberPerfab = tile;
        game.ToolsCount = new int[4];
        game.AddNumber = new int[2];
        game.AllScoreUi = Label("AllScoreUi", canvas);
        game.NameText = Label("NameText", canvas);
        game.CoinCountText = Label("CoinCountText", canvas);
        game.ToolsCountText = new Text[4];
        for (int i = 0; i < 4; i++)
            game.ToolsCountText[i] = Label("ToolsCount" + i, canvas);
        Transform board = Make("Board", canvas).transform;
        // Board buttons are "Down 0" to "Down 24", the same index as the tile array.
        for (int i = 0; i < 25; i++)
        {
            // Copying the loop index gives each lambda its own value; capturing i itself would
            // hand every button the final 25.
            int id = i;
            Click("Down " + i, board, () => game.Down(id));
        }

        Transform start = (game.StartPanel = Make("StartPanel", canvas)).transform;
        game.StartText = Label("StartText", start);
        Click("StartGame", start, game.StartGame);
        // The continue button starts hidden, as the game's own code decides when to show it.
        game.ContinueButton = Click("ContinueGame", start, game.ContinueGame).gameObject;
        game.ContinueButton.SetActive(false);
        Click("ToBuy", canvas, game.ToBuy);
        Click("OpenRankPanel", start, game.OpenRankPanel);

        Transform tools = (game.ToolsPanel = Make("ToolsPanel", canvas)).transform;
        game.ToolsPanel.SetActive(false);
        game.ToolsButton = new[]
        {
            Click("Tools_Back", tools, game.Tools_Back), Click("Tools_Delete", tools, game.Tools_Delete),
            Click("Tools_Wipe", tools, game.Tools_Wipe), Click("Tools_Change", tools, game.Tools_Change),
        };

        Transform shop = (game.ShopPanel = Make("ShopPanel", canvas)).transform;
        game.ShopPanel.SetActive(false);
        game.ShopCount = new Text[4];
        game.BuySpriteButtonText = new Text[3];
        // Buttons 0 to 3 buy tools and carry count labels; 4 to 6 are skins whose labels start
        // with the buy caption.
        for (int i = 0; i < 7; i++)
        {
            int id = i;
            Transform buy = Click("BuyTools " + i, shop, () => game.BuyTools(id)).transform;
            if (i < 4)
                game.ShopCount[i] = Label("ShopCount" + i, buy);
            else
                game.BuySpriteButtonText[i - 4] = Label("Skin" + (i - 4), buy, "购买");
        }

        Transform over = (game.OverPanel = Make("OverPanel", canvas)).transform;
        game.OverPanel.SetActive(false);
        // Besides being inactive, the game-over panel starts at zero scale.
        game.OverPanel.transform.localScale = Vector3.zero;
        game.OverPanelImage = new Image[4];
        for (int i = 0; i < 4; i++)
            game.OverPanelImage[i] = Make("OverPanelImage" + i, over).AddComponent<Image>();
        game.OverPanelImage[2].gameObject.SetActive(false);
        game.OverPanelImage[3].gameObject.SetActive(false);
        game.OverPaneltext = new[] { Label("OverScore", over), Label("OverBest", over) };
        Click("ReGame", over, game.ReGame);
        Click("ReGameNext", over, game.ReGameNext);
        game.FHButton = Click("FHGame", over, game.FHGame).gameObject;
        game.AddCoinUI = (RectTransform)Make("AddCoinUI", over).transform;
        game.AddCoinUI.gameObject.SetActive(false);
        game.AddCoinText = Label("AddCoinText", game.AddCoinUI);

        Transform update = (game.UPdatePanel = Make("UPdatePanel", canvas)).transform;
        game.UPdatePanel.SetActive(false);
        UpName = game.UpName = Make("UpName", update).AddComponent<InputField>();
        // The game's name handler is wired here; the host calls it after writing text.
        UpName.onValueChanged = game.NameChose;
        Click("UpScore", update, game.UpScore);
        Click("NextTime", update, game.NextTime);

        // Two objects share the name "Rank": the Rank behaviour at the root, and the panel inside
        // the Canvas.
        var rank = Make("Rank", null).AddComponent<Rank>();
        Transform rankPanel = (game.RankPanel = Make("Rank", canvas)).transform;
        game.RankPanel.SetActive(false);
        GameObject scroll = Make("Panel", rankPanel);
        Scroll = rank.RankScrol = scroll.AddComponent<ScrollRect>();
        // The scroll content is a Panel inside a Panel at (0, -700), and the host's scroll command
        // shifts this content.
        rank.RankBgUI = Scroll.content = (RectTransform)Make("Panel", Make("Panel", scroll.transform).transform, 0, -700).transform;
        rank.RankList = new List<RectTransform>();
        for (int i = 0; i < 10; i++)
        {
            // Items step down 210 apart: item 0 at 930, item 9 at -960.
            GameObject row = Make("Item" + i, rank.RankBgUI, 0, 930 - i * 210);
            row.AddComponent<Image>();
            GameObject badge = Make("Image", row.transform);
            badge.AddComponent<Image>();
            Label("rank", badge.transform);
            Label("name", row.transform);
            Label("score", row.transform);
            Label("upup", row.transform);
            for (int j = 1; j < 5; j++)
                Label("Text", Make(j + "", row.transform).transform);
            rank.RankList.Add((RectTransform)row.transform);
            Rows.Add(row);
        }
        Me = Make("MeUpUpScore", rankPanel);
        rank.MeUpUpScore = new Text[8];
        for (int i = 0; i < 8; i++)
            rank.MeUpUpScore[i] = Label("Me" + i, Me.transform);

        var server = Make("Server", null).AddComponent<Server>();
        server.ip = options.Ip;
        server.port = options.Port;
        server.info = Label("info", canvas);
        game.QuitTip = Label("QuitTip", canvas).gameObject;
        game.QuitTip.SetActive(false);
        game.ToolsTip = Label("ToolsTip", canvas);
        game.ToolsTip.gameObject.SetActive(false);
        // Made last, the opaque cover is the last child of the Canvas; its raycastTarget starts
        // true, so the screen begins as fading.
        YunPanel = game.YunPanel = Make("YunPanel", canvas).AddComponent<Image>();
        YunPanel.color = new Color(0, 0, 0, 1);
    }

    static GameObject Prefab(string name)
    {
        var go = new GameObject(name);
        // A prefab gets no lifecycle calls and cannot be found by Find; only its copies take part
        // in the scene.
        Engine.Prefab(go);
        return go;
    }

    static GameObject Make(string name, Transform parent, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        // A null parent leaves the object at the root; every transform here is used as a
        // RectTransform, so x and y set its anchored position.
        go.transform.SetParent(parent);
        ((RectTransform)go.transform).anchoredPosition = new Vector2(x, y);
        return go;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        var label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Each button's object is named by its key, and a repeated key replaces the dictionary entry.
    /// </summary>
    Button Click(string key, Transform parent, Action action)
    {
        var button = Make(key, parent).AddComponent<Button>();
        button.onClick = action;
        return Buttons[key] = button;
    }
}

/// <summary>The example's command line: --server IP:PORT, --ai, --ListNumber, --DeleteDate.</summary>
public class Options
{
    public string Ip = "127.0.0.1", Port = "7777";
    public bool Ai, ListNumber, DeleteDate;

    public Options(string[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--server" && i + 1 < args.Length)
            {
                string address = args[++i];
                Ip = address.Substring(0, address.LastIndexOf(':'));
                Port = address.Substring(address.LastIndexOf(':') + 1);
            }
            // Flags accumulate with |=, so their order on the command line does not matter.
            Ai |= args[i] == "--ai";
            ListNumber |= args[i] == "--ListNumber";
            DeleteDate |= args[i] == "--DeleteDate";
        }
    }
}
