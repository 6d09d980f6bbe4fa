/*
 * Keeps a UnityEngine.Networking client connected to ip:port and exchanges pipe-separated text
 * wrapped in UserMsg under one custom message type. Handlers are registered before each connect,
 * and a disconnect starts a new connect at once. Incoming text is routed by its first field to set
 * NetId, pass a name to GameManager, or fill the ranking in Rank. Update resends a stored failed
 * upload once per connection, after NetId has arrived.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// Message body of a single string; Deserialize must read exactly what Serialize writes.
/// </summary>
class UserMsg : MessageBase
{
    public string message;
    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(message);
    }

    public override void Deserialize(NetworkReader reader)
    {
        message = reader.ReadString();

    }
}


public class Server : MonoBehaviour
{
    public static Server _instance;

    public int NetId;

    public string ip;
    public string port;
    public string send;

    public bool Show;

    public Text info;

    private NetworkClient myClient;

    /// <summary>
    /// Message type used in both directions for UserMsg.
    /// </summary>
    private const short userMsg = 64;

    public bool IsConnect;

    public string ObjectPath = "Canvas/Rank/Panel/Panel/Panel/";

    void Awake()
    {
        _instance = this;
    }

    // Use this for initialization
    void Start()
    {
        myClient = new NetworkClient();
        SetupClient();
        ShowMess("与服务器断开连接, 尝试重连中", -30, false);
    }

    bool Resend = true;
    // Update is called once per frame
    void Update()
    {
        // Resends the text stored under "UpDateError" once per connection, only after the server
        // has assigned NetId. The second field is replaced by NetId and the last split element
        // dropped: with NetId 7, "a|b|c|" splits into a, b, c and an empty string and is sent as
        // "a|7|c|".
        if(IsConnect && Resend && NetId != 0 && PlayerPrefs.GetString("UpDateError", string.Empty) != string.Empty)
        {
            Resend = false;
            string[] s = PlayerPrefs.GetString("UpDateError", string.Empty).Split('|');
            print(s.Length);
            string v = string.Empty;
            s[1] = NetId + string.Empty;
            for(int i = 0; i < s.Length - 1; i++)
            {
                v += s[i] + "|";
            }
            ClientSend(v);
        }
    }

    public void ShowMess(string s, float time = 0, bool des = false)
    {
        info.text = s;
    }

    public void SetupClient()
    {
        if(!myClient.isConnected)
        {
            ClientRegisterHandler();
            // int.Parse throws if port is not a number.
            myClient.Connect(ip, int.Parse(port));
        }
    }

    public void ShutdownClient()
    {
        if(myClient.isConnected)
        {
            // Handlers are removed before Disconnect, so OnClientDisconnected and its reconnect
            // are no longer registered.
            IsConnect = false;
            ClientUnregisterHandler();
            myClient.Disconnect();
            Debug.Log("停止客户端");
        }
    }

    private void OnClientConnected(NetworkMessage netMsg)
    {
        IsConnect = true;
        Resend = true;
        ShowMess(string.Empty);
    }
    private void OnClientDisconnected(NetworkMessage netMsg)
    {
        IsConnect = false;
        ShowMess("与服务器断开连接, 尝试重连中", -30, false);
        // Reconnects straight away; SetupClient registers the handlers again before connecting.
        SetupClient();
    }
    private void OnClientError(NetworkMessage netMsg)
    {
        IsConnect = false;
        ShowMess("客户端发生错误");
    }

    //客户端2服务器发送信息
    public void ClientSend(string text)
    {
        // Text sent while disconnected is dropped.
        if(myClient.isConnected)
        {
            Debug.Log(text);
            UserMsg userMsg = new UserMsg();
            userMsg.message = text;
            myClient.Send(Server.userMsg, userMsg);
        }
        else print(false);
    }

    //客户端从服务器接收信息
    void ClientGet(NetworkMessage netMsg)
    {
        UserMsg userMsg = netMsg.ReadMessage<UserMsg>();
        print(userMsg.message);
        string[] m = userMsg.message.Split('|');
        // The first field selects the message kind.
        if(m[0] == "NetId")
        {
            NetId = int.Parse(m[1]);
        }
        else if(m[0] == "name")
        {
            GameManager._instance.MyName(m[1]);
        }
        else if (Rank._instance.RankDate.Count > 0 && m[0] == Rank._instance.RankDate[0])
        {
            return;
        }
        else
        {
            // Fields up to the marker "meupupscore" are appended to RankDate; the fields after it
            // describe this player, starting with the rank, shown as >999, >499 or >99 above those
            // bounds (650 becomes ">499"). The last field is not copied, and tem has 8 slots, so a
            // longer tail is logged by the catch.
            int mid = 0;
            for(int i = 0; i < m.Length; i ++)
            {
                mid = i;
                if (m[i].Equals("meupupscore")) break;
                Rank._instance.RankDate.Add(m[i]);
            }
            if(m[mid].Equals("meupupscore"))
            {
                string[] tem = new string[8];
                int myRank = int.Parse(m[mid + 1]);
                if(myRank > 999) m[mid + 1] = ">999";
                else if(myRank > 499) m[mid + 1] = ">499";
                else if(myRank > 99) m[mid + 1] = ">99";
                for (int i = mid + 1; i < m.Length -1; i ++)
                {
                    try
                    {tem[i - mid - 1] = m[i];}
                    catch{print("mymy" + (i - mid - 1));}
                }
                Rank._instance.MyScore(tem);
            }
        }
    }

    private void ClientRegisterHandler()
    {
        myClient.RegisterHandler(MsgType.Connect, OnClientConnected);
        myClient.RegisterHandler(MsgType.Disconnect, OnClientDisconnected);
        myClient.RegisterHandler(MsgType.Error, OnClientError);
        myClient.RegisterHandler(userMsg, ClientGet);
    }
    private void ClientUnregisterHandler()
    {
        myClient.UnregisterHandler(MsgType.Connect);
        myClient.UnregisterHandler(MsgType.Disconnect);
        myClient.UnregisterHandler(MsgType.Error);
        myClient.UnregisterHandler(userMsg);
    }
}
