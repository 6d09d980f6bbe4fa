// Stand-in for the game's ranking server (the real one can't be had here): a console program on 127.0.0.1
// that keeps players in memory (name, score, highest tile, four tool-use counts) and answers the game's
// messages, type 64 with fields joined by '|', in the wire format of stubs/UnityEngine's NetworkClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class RankServer
{
    const short UserMsg = 64;
    readonly TcpListener listener;
    readonly List<TcpClient> clients = new List<TcpClient>();
    readonly List<string[]> players = new List<string[]>();
    int connections;

    public static void Main(string[] args)
    {
        var server = new RankServer(args.Length > 0 ? int.Parse(args[0]) : 7777);
        Console.WriteLine("ranking server stand-in on 127.0.0.1:" + server.Port);
        Thread.Sleep(Timeout.Infinite);
    }

    public RankServer(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        listener.Start();
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    /// <summary>Stops listening and closes every connection.</summary>
    public void Stop()
    {
        listener.Stop();
        lock (clients)
            clients.ForEach(c => c.Close());
    }

    void Accept()
    {
        try
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                lock (clients)
                    clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }
        catch (SocketException)
        {
        }
    }

    void Serve(TcpClient client)
    {
        try
        {
            var reader = new BinaryReader(client.GetStream());
            var writer = new BinaryWriter(client.GetStream());
            Send(writer, "NetId|" + Interlocked.Increment(ref connections));
            while (true)
            {
                short type = reader.ReadInt16();
                byte[] payload = reader.ReadBytes(reader.ReadInt32());
                string reply = type == UserMsg ? Answer(new BinaryReader(new MemoryStream(payload)).ReadString()) : null;
                if (reply != null)
                    Send(writer, reply);
            }
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException)
        {
        }
        client.Close();
    }

    static void Send(BinaryWriter writer, string text)
    {
        var payload = new MemoryStream();
        new BinaryWriter(payload).Write(text);
        writer.Write(UserMsg);
        writer.Write((int)payload.Length);
        writer.Write(payload.ToArray());
        writer.Flush();
    }

    /// <summary>
    /// rank|NetId|name: every player, best score first, then the asker's own row when the name is a player's.
    /// update|NetId|name|score|highest|t0|t1|t2|t3| stores the player; one more empty field means a new name,
    /// which must not be another player's.
    /// </summary>
    public string Answer(string message)
    {
        string[] f = message.Split('|');
        lock (players)
        {
            if (f[0] == "rank" && f.Length > 2)
            {
                List<string[]> sorted = players.OrderByDescending(p => int.Parse(p[1])).ToList();
                var reply = new StringBuilder();
                foreach (string[] p in sorted)
                    reply.Append(string.Join("|", p)).Append('|');
                int me = sorted.FindIndex(p => p[0] == f[2]);
                if (me >= 0)
                    reply.Append("meupupscore|" + (me + 1) + "|" + string.Join("|", sorted[me]) + "|");
                return reply.ToString();
            }
            if (f[0] == "update" && f.Length > 9)
            {
                string[] player = f.Skip(2).Take(7).ToArray();
                int old = players.FindIndex(p => p[0] == player[0]);
                if (old >= 0 && f.Length > 10)
                    return "name|";
                if (old >= 0)
                    players[old] = player;
                else
                    players.Add(player);
                return "name|" + player[0];
            }
        }
        return null;
    }
}
