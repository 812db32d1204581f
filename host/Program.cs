// The host: plays the Unity player's part. It builds the first scene (the root canvas with ViewRoot, a
// SpriteManager with empty lists and the InitView loading screen), then runs one command a line from
// standard input: wait SECONDS, frames N, click NAME, press X Y, move X Y, release X Y,
// drag X1 Y1 X2 Y2, key NAME, show [PATH]; # starts a comment.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Builds the scene once, then feeds each standard-input line to Run until input ends; Run
    /// prints its own errors for bad arguments, so such a line does not end the loop.
    /// </summary>
    public static void Main()
    {
        BuildScene();
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            Run(line, Console.Out);
        }
    }

    public static void BuildScene()
    {
        var canvas = new GameObject("Canvas");
        // A scale of 1/100 means 100 canvas units make one world unit, and the canvas is sized to
        // the 1080x1920 game resolution.
        canvas.transform.localScale = Vector3.one / ViewRoot.WorldScale;
        ((RectTransform)canvas.transform).sizeDelta = ViewRoot.GameResolution;
        canvas.AddComponent<ViewRoot>();

        var sm = new GameObject("SpriteManager").AddComponent<SpriteManager>();
        sm.sprites = new Sprite[0];
        sm.keys = new string[0];

        var init = new GameObject("InitView");
        init.transform.SetParent(canvas.transform, false);
        ((RectTransform)init.transform).sizeDelta = ViewRoot.GameResolution;
        var progress = Child(init, "progress").AddComponent<Image>();
        progress.fillAmount = 0;
        var content = Child(init, "content");
        var bead = Child(init, "bead");
        // The bead is an inactive 40x40 Image that InitView receives as its beadPrefab below.
        bead.SetActive(false);
        ((RectTransform)bead.transform).sizeDelta = new Vector2(40, 40);
        bead.AddComponent<Image>();
        var beadContent = Child(init, "beadContent");
        // InitView is added only after all its children exist, and its references are set right
        // after; the cloud arrays are empty rather than null.
        var view = init.AddComponent<InitView>();
        view.progressImage = progress;
        view.content = content.transform;
        view.leftClouds = new RectTransform[0];
        view.rightClouds = new RectTransform[0];
        view.beadPrefab = bead;
        view.beadContent = (RectTransform)beadContent.transform;
    }

    /// <summary>
    /// Passing false to SetParent keeps the new object's local transform instead of preserving its
    /// world position.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Uses the invariant culture, so "0.5" reads the same under any system locale; text that is
    /// not a number throws FormatException, which Run catches.
    /// </summary>
    static float F(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Runs one command line; errors are printed and the caller goes on.
    /// </summary>
    public static void Run(string line, TextWriter output)
    {
        // Everything from the first # on is dropped, so "wait 1 # pause" becomes "wait 1" and a
        // line holding only a comment ends up empty.
        int hash = line.IndexOf('#');
        if (hash >= 0)
        {
            line = line.Substring(0, hash);
        }
        // A null separator splits on any whitespace, and empty entries are removed, so "  press
        // 10 20" gives press, 10 and 20.
        var a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0)
        {
            return;
        }
        try
        {
            switch (a[0])
            {
                case "wait": Engine.Wait(F(a[1])); break;
                case "frames": Engine.Frames(int.Parse(a[1])); break;
                case "press": Engine.Press(F(a[1]), F(a[2])); break;
                case "move": Engine.Move(F(a[1]), F(a[2])); break;
                case "release": Engine.Release(F(a[1]), F(a[2])); break;
                case "drag": Engine.Drag(F(a[1]), F(a[2]), F(a[3]), F(a[4])); break;
                case "click":
                    if (!Engine.Click(a[1]))
                    {
                        output.WriteLine("error: no active button on the screen: " + a[1]);
                    }
                    break;
                case "key":
                    KeyCode key;
                    // Names must match KeyCode members with the same case, as in "key Escape";
                    // Enum.TryParse also accepts a number.
                    if (!Enum.TryParse(a[1], out key))
                    {
                        output.WriteLine("error: no key " + a[1]);
                        break;
                    }
                    Engine.Key(key);
                    break;
                case "show":
                    // With no path, Show receives null; when it returns null, an error is printed
                    // in place of the screen.
                    var screen = Engine.Show(a.Length > 1 ? a[1] : null);
                    output.Write(screen ?? "error: nothing active at " + a[1] + "\n");
                    break;
                default:
                    output.WriteLine("error: unknown command " + a[0]);
                    break;
            }
        }
        catch (Exception ex) when (ex is IndexOutOfRangeException || ex is FormatException || ex is OverflowException)
        {
            // A missing argument (IndexOutOfRange), an unparsable number (Format) or an int out of
            // range (Overflow) ends up here, as with "frames" alone; any other exception leaves
            // Run.
            output.WriteLine("error: bad arguments: " + line.Trim());
        }
        // Blank and comment-only lines return before this point, so only lines that held a command
        // are flushed.
        output.Flush();
    }
}
