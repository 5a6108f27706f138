using System.Linq;
using System.Text.RegularExpressions;
using Unity.UIWidgets.engine;
using Unity.UIWidgets.material;
using Unity.UIWidgets.widgets;
using UnityEngine;
using Xunit;

// Drives widgets through the text screen as a user would: mount, wait for a text, tap it.
static class Screen
{
    // The page as the home of an app, as the app's panel mounts its MaterialApp.
    public static void Page(Widget home)
    {
        TestEnv.Init();
        TextScreen.Mount(new MaterialApp(home: home));
        EngineLoop.Step();
    }

    // A page that opens the dialog as the app's pages do, with DialogUtils.showDialog.
    public static void Dialog(WidgetBuilder builder) => Page(new DialogOpener(builder));

    public static string Shown => TextScreen.Print();

    public static void WaitFor(string text) =>
        Assert.True(TestEnv.Wait(() => TextScreen.Print().Contains(text), 5), "\"" + text + "\" is not on the screen:\n" + Shown);

    public static void WaitGone(string text) =>
        Assert.True(TestEnv.Wait(() => !TextScreen.Print().Contains(text), 5), "\"" + text + "\" is still on the screen:\n" + Shown);

    // The nth tappable whose line is exactly the text, else the first item whose line contains it.
    public static int Number(string text, int nth = 0)
    {
        WaitFor(text);
        var exact = Shown.Split('\n').Select(l => Regex.Match(l, @"^<(\d+)> (.*)$"))
            .Where(m => m.Success && m.Groups[2].Value == text).Select(m => int.Parse(m.Groups[1].Value)).Distinct().ToList();
        var n = exact.Count > 0 ? exact[System.Math.Min(nth, exact.Count - 1)] : TextScreen.Find(text);
        Assert.True(n > 0 && nth < System.Math.Max(exact.Count, 1), "\"" + text + "\" (" + nth + ") cannot be acted on:\n" + Shown);
        return n;
    }

    // Taps and lets a frame pass, so the screen shows what the tap changed.
    public static void Tap(string text, int nth = 0)
    {
        TextScreen.Tap(Number(text, nth));
        EngineLoop.Step();
    }

    // The nth item of a kind ("switch", "input", "picker") below the last line showing the label;
    // a dialog prints after the page under it, so the label of an open dialog is found first.
    public static int After(string label, string kind, int nth = 0)
    {
        var lines = Shown.Split('\n');
        var from = System.Array.FindLastIndex(lines, l => l.Contains(label));
        var items = lines.Skip(from + 1).Select(l => Regex.Match(l, @"^\[" + kind + @" (\d+):")).Where(m => m.Success).ToList();
        Assert.True(from >= 0 && nth < items.Count, "no " + kind + " below \"" + label + "\":\n" + string.Join("\n", lines));
        return int.Parse(items[nth].Groups[1].Value);
    }

    // The line just below the first line that is exactly the label: a row's value beside its name
    // (on the page, under any dialog open over it).
    public static string Beside(string label)
    {
        var lines = Shown.Split('\n');
        var at = System.Array.IndexOf(lines, label);
        Assert.True(at >= 0 && at + 1 < lines.Length, "no \"" + label + "\" row:\n" + string.Join("\n", lines));
        return Regex.Replace(lines[at + 1], @"^<\d+> ", "");
    }

    class DialogOpener : StatefulWidget
    {
        public readonly WidgetBuilder builder;

        public DialogOpener(WidgetBuilder builder)
        {
            this.builder = builder;
        }

        public override State createState() => new Opened();
    }

    class Opened : State<DialogOpener>
    {
        public override void initState()
        {
            base.initState();
            DialogUtils.showDialog(context, false, widget.builder);
        }

        public override Widget build(BuildContext context) => new Container();
    }
}
