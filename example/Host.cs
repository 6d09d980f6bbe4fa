// The host's part (Unity's player can't be had here): loads scene "1", runs its frames at 1/60 s, turns typed
// lines into the player's input and prints the screen: the board, top row first, then each visible Text.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Host
{
    readonly bool realtime;

    public Scene1 Scene { get; private set; }

    /// <summary>Loads scene "1" and lets its opening fade run. Tests pass realtime false to run frames at once.</summary>
    public Host(string[] args, bool realtime = true)
    {
        this.realtime = realtime;
        var options = new Options(args);
        Engine.Reset();
        Engine.RegisterScene("1", () => Scene = new Scene1(options));
        SceneManager.LoadScene("1");
        Run(1);
    }

    public bool Ended => Engine.QuitRequested;

    /// <summary>Takes one typed line, runs half a second of frames (or the time that wait names), returns the screen.</summary>
    public string Line(string line)
    {
        // Splitting into at most two parts keeps the whole rest of the line as the argument: "name
        // Li Wei" gives "name" and "Li Wei", and "Down 12" falls to the default case, which uses
        // the whole trimmed line as the button key.
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : string.Empty;
        string note = string.Empty;
        float seconds = 0.5f;
        var velocity = Vector2.zero;
        switch (words[0])
        {
            case "":
                break;
            case "Escape":
                Engine.Press(KeyCode.Escape);
                break;
            case "wait":
                // float.Parse throws on an empty or non-numeric argument, so "wait" with nothing
                // after it ends the program; "wait 2.5" runs 150 frames.
                seconds = float.Parse(argument, CultureInfo.InvariantCulture);
                break;
            case "scroll":
                // The offset moves the rank list's content at once, and the same value stays as
                // the ScrollRect's velocity for the frames of this line only.
                velocity = new Vector2(0, float.Parse(argument, CultureInfo.InvariantCulture));
                Scene.Scroll.content.anchoredPosition += velocity;
                break;
            case "name":
                if (!Scene.UpName.gameObject.activeInHierarchy || !Scene.UpName.interactable)
                    note = "the name field can't be typed into now\n";
                else
                {
                    Scene.UpName.text = argument;
                    // Setting text raises no event here, so the handler the scene wired to the
                    // field is called by hand after it.
                    Scene.UpName.onValueChanged();
                }
                break;
            default:
                note = Click(line.Trim());
                break;
        }
        // Velocity is zeroed again after the frames so later lines see a list at rest.
        Scene.Scroll.velocity = velocity;
        Run(seconds);
        Scene.Scroll.velocity = Vector2.zero;
        return "== " + line + "\n" + note + Screen();
    }

    string Click(string key)
    {
        // Keys are exactly the names the scene registered; a button on an inactive panel counts as
        // absent.
        if (!Scene.Buttons.TryGetValue(key, out Button button) || !button.gameObject.activeInHierarchy)
            return "nothing to click: " + key + "\n";
        // While the fade image still catches raycasts the click is refused, as a blocked touch
        // would be.
        if (Scene.YunPanel.raycastTarget)
            return "the screen is fading: " + key + " was not clicked\n";
        button.onClick();
        return string.Empty;
    }

    void Run(float seconds)
    {
        var clock = Stopwatch.StartNew();
        // The frame count is rounded, so 0.5 s gives 30 frames and 0.01 s gives 1; the loop stops
        // early once the game has asked to quit.
        for (int i = 1; i <= Math.Round(seconds * 60) && !Ended; i++)
        {
            Engine.Frame();
            // Each frame's target time is measured from the start, e.g. frame 30 at 500 ms, so
            // sleep overshoots do not add up across frames.
            long wait = i * 1000 / 60 - clock.ElapsedMilliseconds;
            if (realtime && wait > 0)
                Thread.Sleep((int)wait);
        }
    }

    public string Screen()
    {
        var screen = new StringBuilder();
        GameManager game = GameManager._instance;
        // The board appears only once at least one tile exists.
        if (game.AllNUmber.Any(n => n != null))
        {
            screen.Append("board:\n");
            // Rows go from y = 4 down so the top row prints first; cell (y, x) is tile y * 5 + x.
            for (int y = 4; y >= 0; y--)
            {
                var line = new StringBuilder("  ");
                var under = new StringBuilder("  ");
                for (int x = 0; x < 5; x++)
                {
                    Number number = game.AllNUmber[y * 5 + x];
                    if (x > 0)
                        line.Append(Linked(number, 1) ? '-' : ' ');
                    // Every cell is two characters wide: an empty cell prints " ." and 8 prints "
                    // 8".
                    line.Append(game.Date[y, x] == 0 ? " ." : game.Date[y, x].ToString().PadLeft(2));
                    // The spacing puts each '|' under the last character of its cell: column 3 for
                    // x = 0, then 6, 9 and so on.
                    under.Append(x == 0 ? " " : "  ").Append(Linked(number, 2) ? '|' : ' ');
                }
                screen.Append(line).Append('\n');
                if (under.ToString().Trim() != string.Empty)
                    screen.Append(under).Append('\n');
            }
        }
        // Rank rows and the player's own row are skipped here and printed afterwards, one line per
        // row.
        foreach (Component c in GameObject.Find("Canvas").GetComponentsInChildren<Component>())
        {
            if (InRow(c.transform))
                continue;
            if (c is Text text && text.text != string.Empty)
                screen.Append(c.name + ": " + text.text.Replace("\n", " ") + "\n");
            else if (c is Image image && image.sprite != null)
                screen.Append(c.name + ": [" + image.sprite.name + "]\n");
            else if (c is InputField field)
                screen.Append(c.name + ": [" + field.text + "]\n");
        }
        // Visible rows are sorted by height so the top item prints first; the player's row always
        // comes last.
        foreach (GameObject row in Scene.Rows.Where(r => r.activeInHierarchy).OrderByDescending(r => r.transform.position.y).Append(Scene.Me))
        {
            string[] texts = row.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
            if (texts.Any(t => t != string.Empty))
                screen.Append(row == Scene.Me ? "me: " : "row: ").Append(string.Join(" | ", texts)).Append('\n');
        }
        screen.Append("buttons:");
        foreach (var pair in Scene.Buttons)
            if (!pair.Key.StartsWith("Down") && pair.Value.gameObject.activeInHierarchy)
                screen.Append(' ').Append(pair.Key);
        return screen.Append(Scene.YunPanel.raycastTarget ? " (the screen is fading)\n\n" : "\n\n").ToString();
    }

    /// <summary>
    /// Links that were destroyed can remain as null entries in contacts, so they are skipped.
    /// </summary>
    static bool Linked(Number number, int id) => number != null && number.contacts.Any(c => c != null && c.GetComponent<Contact>().id == id);

    bool InRow(Transform t)
    {
        // Walks up the parents, so any text nested inside a row counts as part of that row.
        for (; t != null; t = t.parent)
            if (Scene.Rows.Contains(t.gameObject) || t.gameObject == Scene.Me)
                return true;
        return false;
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        // UTF-8 output lets non-ASCII label text print as is.
        Console.OutputEncoding = Encoding.UTF8;
        var host = new Host(args);
        Console.Write(host.Screen());
        string line;
        while (!host.Ended && (line = Console.ReadLine()) != null)
            Console.Write(host.Line(line));
    }
}
