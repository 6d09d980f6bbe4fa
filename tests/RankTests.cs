/*
 * Most tests start a RankServer, seed it through Answer with the same text messages the game
 * sends, and point a Host at its port with Connect, which also clears PlayerPrefs. Answer returns
 * the server's reply, so a query after an upload shows what was stored. Each server is stopped in
 * finally, so a failed assertion does not leave the port taken for later tests.
 */
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Jobs 14 to 16 of DESIGN.md against the ranking server stand-in on a free loopback port, in real time.</summary>
public class RankTests
{
    static Host Connect(int port, int[] board = null, int score = 0)
    {
        PlayerPrefs.DeleteAll();
        if (board != null)
            Save(board, score);
        return new Host(new[] { "--server", "127.0.0.1:" + port }, true);
    }

    [Fact]
    public void Job14_RankPanelShowsTheLeaderboardAndScrolls()
    {
        // Twelve players, p1 to p12, scoring 100 to 1200, so ranks run in reverse: p12 first, p3
        // tenth, and the local name p9 fourth.
        var server = new RankServer(0);
        for (int i = 1; i <= 12; i++)
            server.Answer("update|0|p" + i + "|" + i * 100 + "|" + i + "|1|2|3|4|");
        try
        {
            Host host = Connect(server.Port);
            PlayerPrefs.SetString("MyName", "p9");
            Game.MyUpName = "p9";
            string screen = host.Type("OpenRankPanel", "wait 1");
            Assert.Contains("row: 1 | p12 | 1200 | 12 | 1 | 2 | 3 | 4\n", screen);
            Assert.Contains("row: 10 | p3 | 300 | 3 | 1 | 2 | 3 | 4\n", screen);
            Assert.Contains("me: 4 | p9 | 900 | 9 | 1 | 2 | 3 | 4\n", screen);
            // Scrolling down brings row 11 into view and row 1 out of it; scrolling back brings
            // row 1 back.
            screen = host.Line("scroll 500");
            Assert.Contains("row: 11 | p2 | 200 | 2", screen);
            Assert.DoesNotContain("row: 1 |", screen);
            Assert.Contains("row: 1 |", host.Line("scroll -500"));
            // Closing the panel also empties the downloaded rows.
            host.Type("Escape", "wait 1.5");
            Assert.False(Game.RankPanel.activeSelf);
            Assert.Empty(Rank._instance.RankDate);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void RankPanelNeedsAConnection()
    {
        // Start points the game at Play.Offline, where nothing listens.
        string screen = Start().Line("OpenRankPanel");
        Assert.Contains("QuitTip: 未连接到服务器", screen);
        Assert.False(Game.RankPanel.activeSelf);
    }

    [Fact]
    public void Job15_NewBestIsUploadedUnderAFreeName()
    {
        var server = new RankServer(0);
        server.Answer("update|0|amy|50|3|0|0|0|0|");
        try
        {
            // As in Job5, the saved 500 on NoPairs ends the game with a new best. amy is already
            // on the server, so the first upload is refused as a taken name.
            Host host = Connect(server.Port, NoPairs, 500);
            host.Type("ContinueGame", "wait 5", "name amy");
            Assert.Contains("QuitTip: 昵称已存在！", host.Line("UpScore"));
            Assert.Contains("UpName: [bob]", host.Line("name b|o|b"));
            string screen = host.Line("UpScore");
            Assert.Contains("QuitTip: 分数已提交！", screen);
            Assert.Contains("NameText: bob", screen);
            Assert.DoesNotContain("UpName", screen);
            Assert.Equal("bob", PlayerPrefs.GetString("MyName", ""));
            Assert.Contains("meupupscore|1|bob|500|7|0|0|0|0|", server.Answer("rank|0|bob"));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void UploadWithoutConnectionIsSentOnceTheServerIsBack()
    {
        // FreePort releases the port, so nothing listens there until the RankServer below binds
        // it.
        int port = FreePort();
        Host host = Connect(port, NoPairs, 500);
        host.Type("ContinueGame", "wait 5", "name bob");
        Assert.Contains("QuitTip: 未连接到服务器,网络畅通时将自动上传", host.Line("UpScore"));
        // The upload that could not be sent is kept under UpDateError, and this key is emptied
        // once it has been sent.
        Assert.StartsWith("update|0|bob|500|7|", PlayerPrefs.GetString("UpDateError", ""));
        var server = new RankServer(port);
        try
        {
            // Within three seconds the client reconnects by itself and sends the stored upload.
            host.Line("wait 3");
            Assert.Contains("meupupscore|1|bob|500|7|", server.Answer("rank|0|bob"));
            Assert.Equal("bob", PlayerPrefs.GetString("MyName", ""));
            Assert.Equal("", PlayerPrefs.GetString("UpDateError", "x"));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void Job16_ConnectsReconnectsAndShutsDown()
    {
        var server = new RankServer(0);
        int port = server.Port;
        Host host = Connect(port);
        Assert.True(Server._instance.IsConnect);
        Assert.Equal(1, Server._instance.NetId);
        Assert.DoesNotContain("info:", host.Screen());
        server.Stop();
        // Stopping the server drops the connection; half a second later the client reports it and
        // retries.
        Assert.Contains("info: 与服务器断开连接, 尝试重连中", host.Line("wait 0.5"));
        Assert.False(Server._instance.IsConnect);
        server = new RankServer(port);
        try
        {
            // Seeded on the same port before the client reconnects.
            server.Answer("update|0|x|1|1|0|0|0|0|");
            host.Line("wait 2.5");
            Assert.True(Server._instance.IsConnect);
            // After ShutdownClient the client stays disconnected for two seconds, even though the
            // server is still running.
            Server._instance.ShutdownClient();
            host.Line("wait 2");
            Assert.False(Server._instance.IsConnect);
        }
        finally
        {
            server.Stop();
        }
    }
}
