/*
 * Each test resets PlayerPrefs through Play.Start, which can also save a board and score for
 * ContinueGame to load. It then types lines into a Host and checks the returned screen text or the
 * state of GameManager._instance. As the assertions on Date after each tap show, "Down n" taps
 * Date[n / 5, n % 5], so Date row 0 is the bottom row, while Board() lists the board top row
 * first. All tests share these statics, which is why Play turns off parallel runs.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Jobs 1 to 13 and 17 of DESIGN.md, played through the example's input, and the rules they rest on.</summary>
public class GameTests
{
    [Fact]
    public void Job1_MenuShowsWhatWasSaved()
    {
        // The menu screen below is built from these saved values alone, with no --server argument.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("BestScore", 120);
        PlayerPrefs.SetInt("CoinCount", 250);
        PlayerPrefs.SetString("MyName", "amy");
        PlayerPrefs.SetInt("Continue", 1);
        PlayerPrefs.SetInt("ToolsCount1", 5);
        PlayerPrefs.SetInt("UsedSpriteSwitch", 1);
        string screen = new Host(new string[0], false).Screen();
        Assert.Contains("StartText: 历 史 记 录 120", screen);
        Assert.Contains("CoinCountText: 250", screen);
        Assert.Contains("NameText: amy", screen);
        Assert.Contains("ToolsCount1: 5", screen);
        // ToolsCount0 was never saved, yet it shows 3, the count each tool starts with.
        Assert.Contains("ToolsCount0: 3", screen);
        Assert.Contains("buttons: StartGame ContinueGame", screen);
        // UsedSpriteSwitch 1 marks skin 1 as the skin in use, so its shop button reads 使用中 (in
        // use).
        Assert.Equal("使用中", Game.BuySpriteButtonText[1].text);
    }

    [Fact]
    public void Job2_StartGameDeals25TilesOf1To3()
    {
        // Start() saves no board, so StartGame deals a new one instead of continuing.
        string screen = Start().Type("StartGame", "wait 1");
        Assert.All(Board(), n => Assert.InRange(n, 1, 3));
        Assert.All(Game.AllNUmber, n => Assert.NotNull(n));
        Assert.Contains("AllScoreUi: score 0", screen);
        Assert.DoesNotContain("StartGame", screen);
    }

    [Fact]
    public void Job3_TapMergesTheGroupScoresFallsAndRefills()
    {
        Host host = Start(Group);
        host.Type("ContinueGame", "wait 1");
        // Down 0 taps Date[0,0], the bottom-left 6 of Group's three 6s; the score popup appears at
        // once, before the tiles fall.
        string screen = host.Line("Down 0");
        Assert.Contains("Score(Clone): +216", screen);
        screen = host.Type("wait 3");
        Assert.Contains("AllScoreUi: score 216", screen);
        Assert.DoesNotContain("Score(Clone)", screen);
        int[] board = Board();
        Assert.DoesNotContain(0, board);
        // The tapped 6 stays as a 7 and the other two 6s vanish, so columns 0 and 1 each fall by
        // one. Column 0 read bottom up goes from 6,6,3,4,5 to 7,3,4,5,new, which top first gives
        // the 5,4,3,7 seen in rows two to five.
        Assert.Equal(new[] { 5, 7, 1, 3, 5, 4, 6, 7, 2, 4, 3, 5, 6, 1, 3, 7, 4, 5, 7, 2 }, board.Skip(5));
        // Nothing was removed under columns 2 to 4, so the top row keeps Group's 2, 4, 6 there.
        Assert.Equal(new[] { 2, 4, 6 }, board.Skip(2).Take(3));
    }

    [Fact]
    public void LoneTileDoesNothing()
    {
        Host host = Start(Group);
        // Tile 12 is Date[2,2], a 7 whose neighbours are 5, 2, 1 and 6, so the tap changes
        // nothing, scores nothing and adds nothing to DateList.
        host.Type("ContinueGame", "wait 1", "Down 12", "wait 1");
        Assert.Equal(Group, Board());
        Assert.Equal(0, Game.AllScore + Game.BuffScore);
        Assert.Empty(Game.DateList);
    }

    [Fact]
    public void TileNineBelowTheHighestIsChangedByItself()
    {
        int[] board = (int[])Group.Clone();
        // With the top-left tile at 10, Group's two 1s (board indexes 7 and 18) are nine below the
        // highest tile. The game changes both unprompted, so UsedToolsCount2 reaches 2 while
        // ToolsCount[2] stays 3.
        board[0] = 10;
        Start(board).Type("ContinueGame", "wait 1");
        Assert.True(Board().Min() > 1);
        Assert.Equal(10, Board()[0]);
        Assert.Equal(3, Game.ToolsCount[2]);
        Assert.Equal(2, PlayerPrefs.GetInt("UsedToolsCount2", 0));
    }

    [Fact]
    public void Job4_EqualNeighboursGetLinksAndAChangedTileLosesThem()
    {
        Host host = Start(Group);
        string screen = host.Type("ContinueGame", "wait 1");
        // Bottom row of Group: the '-' is the link drawn between the two equal 6s.
        Assert.Contains(" 6- 6  5  7  2", screen);
        GameObject link = Game.AllNUmber[1].contacts.Single();
        Assert.Equal(1, link.GetComponent<Contact>().id);
        // AllNUmber[1] is Date[0,1], linked only to Date[0,0] on its left, so its link is narrow
        // in x. AllNUmber[5] is Date[1,0], linked to Date[0,0] below it, so its link is narrow in
        // y.
        Assert.Equal(new Vector3(0.45f, 1, 0), link.transform.localScale);
        Assert.Equal(new Vector3(1, 0.45f, 0), Game.AllNUmber[5].contacts.Single().transform.localScale);
        host.Type("Tools_Wipe", "Down 1", "wait 1");
        Assert.NotEqual(6, Game.Date[0, 1]);
        Assert.DoesNotContain(Game.AllNUmber[1].contacts, c => c != null && c.GetComponent<Contact>().id == 1);
        // The changed tile's link was destroyed, and a destroyed object compares equal to null.
        Assert.True(link == null);
    }

    [Fact]
    public void Job5_GameOverShowsThePanelAndANewBestOpensTheUpload()
    {
        // NoPairs has no equal neighbours, so the game ends on its own within the five seconds.
        // The saved 500 beats the best of 0 left by the cleared prefs, so the upload field opens.
        Host host = Start(NoPairs, 500);
        string screen = host.Type("ContinueGame", "wait 5");
        Assert.Contains("OverScore: 500", screen);
        Assert.Contains("OverBest: 历史记录 500", screen);
        Assert.Contains("OverPanelImage1: [skin0_7]", screen);
        Assert.Contains("UpName: []", screen);
        Assert.Equal(500, PlayerPrefs.GetInt("BestScore", 0));
        // NextTime closes the upload field without sending.
        Assert.DoesNotContain("UpName", host.Line("NextTime"));
        screen = host.Line("ReGame");
        Assert.True(Game.CoinCount >= 107);
        Assert.Contains("CoinCountText: " + Game.CoinCount, screen);
        screen = host.Type("ReGameNext", "wait 1");
        Assert.Contains("buttons: StartGame", screen);
        Assert.Contains("CoinCountText: " + PlayerPrefs.GetInt("CoinCount", 0), screen);
    }

    [Fact]
    public void NoGameOverWhileOnePairIsLeft()
    {
        int[] board = (int[])NoPairs.Clone();
        // The 6 at board index 3 sits beside the 6 at index 4 in the top row, leaving one pair.
        board[3] = 6;
        Start(board).Type("ContinueGame", "wait 5");
        Assert.False(Game.IsOver);
        Assert.False(Game.OverPanel.activeSelf);
        Assert.Empty(Game.overFlash);
    }

    [Fact]
    public void Job6_ContinueBringsBackTheSavedBoardAndScore()
    {
        Host host = Start(Group, 300);
        host.Type("ContinueGame", "wait 1");
        Assert.Equal(Group, Board());
        Assert.Equal(300, Game.AllScore);
        // The first Escape only shows the tip and the second returns to the menu. Leaving has to
        // save the board, so ContinueGame can bring it back a second time.
        host.Type("Escape", "Escape", "wait 1", "ContinueGame", "wait 1");
        Assert.Equal(Group, Board());
        Assert.Equal(300, Game.AllScore);
    }

    [Fact]
    public void Job7_EscapeTwiceGoesToTheMenuThenQuits()
    {
        Host host = Start();
        Assert.Contains("QuitTip: 再按一次 返回主界面", host.Type("StartGame", "wait 1", "Escape"));
        Assert.Contains("buttons: StartGame ContinueGame", host.Type("Escape", "wait 1"));
        Assert.Contains("QuitTip: 再按一次  退出游戏", host.Line("Escape"));
        host.Line("Escape");
        Assert.True(host.Ended);
    }

    [Fact]
    public void Job8_UndoRestoresTheBoardBeforeTheMove()
    {
        Host host = Start(Group);
        // This is Job3's merging move; wait 3 lets it settle before the undo.
        host.Type("ContinueGame", "wait 1", "Down 0", "wait 3");
        host.Type("Tools_Back", "wait 1");
        Assert.Equal(Group, Board());
        Assert.Equal(2, Game.ToolsCount[0]);
        Assert.Equal(2, PlayerPrefs.GetInt("ToolsCount0", 0));
    }

    [Fact]
    public void ToolsRefuseWithoutHistoryOrCharge()
    {
        Host host = Start(Group);
        // With no move made there is no history, so Back does nothing and keeps its 3 charges.
        host.Type("ContinueGame", "wait 1", "Tools_Back", "wait 1");
        Assert.Equal(3, Game.ToolsCount[0]);
        Game.ToolsCount[0] = 0;
        Game.ToolsCount[3] = 0;
        host.Type("Down 0", "wait 3");
        Assert.Contains("ToolsTip: 没有该道具", host.Line("Tools_Back"));
        Assert.Contains("ToolsTip: 没有该道具", host.Line("Tools_Change"));
        // The refused tools leave the history alone: the one move made is still its only entry.
        Assert.Single(Game.DateList);
    }

    [Fact]
    public void Job9_DeleteDropsTheColumnAndKeepsEachToolsCount()
    {
        Host host = Start(Group);
        // Tile 10 is Date[2,0], the 3 in column 0 (top first 5,4,3,6,6). Deleting it drops the 4
        // and 5 above one row, to board indexes 10 and 5, and a new tile fills index 0. The 6 at
        // index 15 and everything from index 16 on stay.
        host.Type("ContinueGame", "wait 1", "Tools_Delete", "Down 10", "wait 2");
        int[] board = Board();
        Assert.Equal(new[] { 4, 5, 6 }, new[] { board[10], board[5], board[15] });
        Assert.NotEqual(0, board[0]);
        Assert.Equal(Group.Skip(16), board.Skip(16));
        Assert.False(Game.IsDelete);
        Assert.Equal(2, Game.ToolsCount[1]);
        // A new Host reads the saved counts: Delete spent one charge, and the unused Change keeps
        // 3.
        string screen = new Host(new string[0], false).Screen();
        Assert.Contains("ToolsCount1: 2", screen);
        Assert.Contains("ToolsCount3: 3", screen);
        Assert.Equal(1, PlayerPrefs.GetInt("UsedToolsCount1", 0));
    }

    [Fact]
    public void Job10_ChangeTakesANeighboursValueOrOneMore()
    {
        int[] board = (int[])Group.Clone();
        board[3] = 6;
        // Board index 4 is Date[4,4], set to 10 between the 6s at indexes 3 and 9. The Wipe on
        // tile 24 turns it into 6. The later Wipe on Date[0,0], a 6 beside two 6s, turns it into
        // 7.
        board[4] = 10;
        board[9] = 6;
        Host host = Start(board);
        host.Type("ContinueGame", "wait 1", "Tools_Wipe", "Down 24", "wait 1");
        Assert.Equal(6, Game.Date[4, 4]);
        // From two digits to one: the single-digit renderer shows again.
        SpriteRenderer[] digits = Game.AllNUmber[24]._spriterender;
        Assert.True(digits[1].gameObject.activeSelf);
        Assert.False(digits[2].gameObject.activeSelf || digits[3].gameObject.activeSelf);
        host.Type("Tools_Wipe", "Down 0", "wait 1");
        Assert.Equal(7, Game.Date[0, 0]);
        Assert.Equal(1, Game.ToolsCount[2]);
        Assert.False(Game.IsWipe);
    }

    [Fact]
    public void Job11_SortLaysTheBoardInSnakeOrder()
    {
        Host host = Start(Group);
        host.Type("ContinueGame", "wait 1", "Tools_Change", "wait 1");
        int[] sorted = Group.OrderBy(n => n).ToArray();
        for (int i = 0; i < 5; i++)
            for (int j = 0; j < 5; j++)
                Assert.Equal(sorted[i * 5 + j], Game.Date[4 - i, i % 2 == 0 ? 4 - j : j]);
        Assert.Equal(2, Game.ToolsCount[3]);
        Assert.Single(Game.DateList);
    }

    [Fact]
    public void Job12_ReviveAfterGameOverFor300Coins()
    {
        Host host = Start(NoPairs);
        // Set both in PlayerPrefs and on the live GameManager, so either source gives 400.
        PlayerPrefs.SetInt("CoinCount", 400);
        Game.CoinCount = 400;
        host.Type("ContinueGame", "wait 5");
        Assert.True(Game.OverPanel.activeSelf);
        string screen = host.Type("FHGame", "wait 1");
        Assert.Contains("CoinCountText: 100", screen);
        Assert.False(Game.OverPanel.activeSelf);
        Assert.False(Game.IsOver);
        // The board had no pair before the revive, so a scoring tap here shows the revive left a
        // move.
        host.Type("Down 24", "wait 3");
        Assert.True(Game.AllScore > 0);
    }

    [Fact]
    public void Job13_ShopSellsToolsAndSkins()
    {
        Host host = Start(Group);
        Game.CoinCount = 600;
        host.Type("ContinueGame", "wait 1");
        string screen = host.Type("ToBuy", "wait 1");
        Assert.Contains("ShopCount0: 3个", screen);
        Assert.Contains("ShopCount0: 4个", host.Line("BuyTools 0"));
        // BuyTools 5 buys skin 1 and leaves 50 of the 600 coins. The skin is owned but not yet in
        // use (使用, use).
        Assert.Contains("CoinCountText: 50", host.Line("BuyTools 5"));
        Assert.Equal("使用", Game.BuySpriteButtonText[1].text);
        // With 50 coins left the purchase is refused, and tool 3 keeps its 3 charges.
        Assert.Contains("QuitTip: 金币不足", host.Line("BuyTools 3"));
        Assert.Equal(3, Game.ToolsCount[3]);
        // Buying an owned skin switches to it: its button reads 使用中, skin 0's goes back to 使用, and
        // the tiles redraw with skin1 sprites while their values stay.
        host.Type("BuyTools 5", "wait 1");
        Assert.Equal("使用中", Game.BuySpriteButtonText[1].text);
        Assert.Equal("使用", Game.BuySpriteButtonText[0].text);
        Assert.Equal("skin1_6", Game.AllNUmber[0]._spriterender[1].sprite.name);
        Assert.Equal(Group, Board());
        host.Type("Escape", "wait 1");
        Assert.False(Game.ShopPanel.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("UsedSpriteSwitch", 0));
    }

    [Fact]
    public void Job17_TogglesPresetBoardClearDataAndAi()
    {
        // --ListNumber saves a preset board by itself, which is enough to show the Continue
        // button.
        Start(null, 0, "--ListNumber");
        Assert.Equal(1, PlayerPrefs.GetInt("0", 0));
        Assert.Equal(20, PlayerPrefs.GetInt("19", 0));
        Assert.Equal(20, PlayerPrefs.GetInt("24", 0));
        Assert.True(Game.ContinueButton.activeSelf);

        PlayerPrefs.SetInt("CoinCount", 999);
        // --DeleteDate wipes the saved coins, so 999 gives way to 100.
        string screen = new Host(new[] { "--DeleteDate" }, false).Screen();
        Assert.Contains("CoinCountText: 100", screen);

        Host host = Start(Group, 0, "--ai");
        // With --ai the game moves without typed taps and scores within three seconds.
        host.Type("ContinueGame", "wait 3");
        Assert.True(Game.AllScore > 0);
    }
}
