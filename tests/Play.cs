using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scene as a player would and feeds it typed lines.</summary>
static class Play
{
    // Boards are written top row first, as the screen shows them.
    public static readonly int[] NoPairs =
    {
        5, 7, 2, 4, 6,
        4, 6, 1, 3, 5,
        3, 5, 7, 2, 4,
        2, 4, 6, 1, 3,
        1, 3, 5, 7, 2,
    };

    // One group: the three 6s in the bottom left corner.
    public static readonly int[] Group =
    {
        5, 7, 2, 4, 6,
        4, 6, 1, 3, 5,
        3, 5, 7, 2, 4,
        6, 4, 6, 1, 3,
        6, 6, 5, 7, 2,
    };

    public static GameManager Game => GameManager._instance;

    /// <summary>A fresh start: saved data cleared, then the board (and score) saved to continue, when given.</summary>
    public static Host Start(int[] board = null, int score = 0, params string[] args)
    {
        PlayerPrefs.DeleteAll();
        if (board != null)
            Save(board, score);
        return new Host(args.Append("--server").Append("127.0.0.1:" + Offline).ToArray(), false);
    }

    /// <summary>A port that nothing listens on, unless a test starts the ranking server there.</summary>
    public static int Offline = FreePort();

    public static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static void Save(int[] board, int score)
    {
        PlayerPrefs.SetInt("Continue", 1);
        PlayerPrefs.SetInt("ContinueScore", score);
        for (int i = 0; i < 25; i++)
            PlayerPrefs.SetInt((4 - i / 5) * 5 + i % 5 + "", board[i]);
    }

    public static int[] Board() => Enumerable.Range(0, 25).Select(i => Game.Date[4 - i / 5, i % 5]).ToArray();

    /// <summary>Types each line; returns the last screen.</summary>
    public static string Type(this Host host, params string[] lines)
    {
        string screen = string.Empty;
        foreach (string line in lines)
            screen = host.Line(line);
        return screen;
    }
}
