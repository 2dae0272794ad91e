/*
 * Exercises small helpers from the CSV, collection, action and component libraries. The CSV checks
 * read by row, cell and column. The collection checks cover immediate min, max, single and last,
 * plus quicksort. The rest cover a one-shot action list, an instance registry, a start observer, a
 * keyed component cache, a button that sends data and an activation toggler. Mivi.Logs captures
 * Unity log output, so the test can check which problems the helpers report as logged errors.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CalmeTia;
using CSVParsing;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VelriTo;
using Xunit;

public class MiviRixHelperTests : StandInTest
{
    [Fact]
    public void DataHelpersParseQuerySortAndRunOnce()
    {
        var logs = Mivi.Logs();
        // Separators are mixed commas and semicolons, and each column name ends in its type.
        // GetCSVRow counts the header, so row 2 is elf, while cell indices start at the first data
        // row, so hp_int at 0 is orc. GetTotalRowCount gives 3, header included.
        var csv = string.Join(Environment.NewLine, "name_str,hp_int;speed_float", "orc,5;2", "elf,x;3");
        Assert.Equal("elf", csv.GetCSVRow(2)["name_str"]);
        // A cell that does not parse as int, here x, comes back as −1.
        Assert.Equal((5, -1, 2f, 3), ((int)csv.ParseObjectAtCell("hp_int", 0), (int)csv.ParseObjectAtCell("hp_int", 1),
            (float)csv.ParseObjectAtCell("speed_float", 0), csv.GetTotalRowCount()));
        // A missing column logs an error and returns the values of the first column.
        Assert.Equal(new[] { "orc", "elf" }, csv.GetCSVColumn("missing"));
        Assert.Contains("Error: Could not find the specified column", logs);

        var words = new List<string> { "ccc", "a", "bb", "b" };
        // Results equal to default are dropped: lengths 3, 1, 2, 1 minus one give 2, 0, 1, 0,
        // leaving 2 and 1.
        Assert.Equal(new[] { 2, 1 }, words.SelectImmediateNonDefault(w => w.Length - 1));
        // The key is the item and the value is its score: the minimum length gives a with 1, the
        // maximum of the negated length negates back to 1, and an empty list gives float.MaxValue.
        Assert.Equal(("a", 1f, float.MaxValue), (words.ImmediateMinItemOrDefaultKey(w => w.Length).Key,
            words.ImmediateMaxItemOrDefaultKey(w => -w.Length).Value * -1, new List<string>().ImmediateMinItemOrDefaultKey(w => 1).Value));
        Assert.Equal(("bb", "b"), (words.FastSingle(w => w.Length == 2), words.FastLast(w => w[0] == 'b')));
        // Two words have length 1, so FastSingle throws.
        Assert.Throws<InvalidOperationException>(() => words.FastSingle(w => w.Length == 1));
        words.Quicksort(w => w);
        Assert.Equal(new[] { "a", "b", "bb", "ccc" }, words);
        // The comparer treats equal lengths as equal, so zz matches bb.
        Assert.Contains("zz", words, new DelegateEqualityComparer<string>((x, y) => x.Length == y.Length));
        // An index past the options gives NOPOPUPSTRINGVALUE.
        Assert.Equal(("b", "NOPOPUPSTRINGVALUE"), (new PopUpString("a", "b") { selectedIndex = 1 }.Value, new PopUpString("a") { selectedIndex = 3 }.Value));
        Assert.Equal(new Color(1, 0.5f, 0.5f, 1), ColorTypeUtility.ColorType2Color(ColorType.Pink));

        var once = new SingleUseAction();
        int runs = 0;
        once += () => runs++;
        once.Register(() => throw new Exception("boom"));
        once.Register(() => runs += 10, new GameObject("gone"));
        once.Register(() => runs += 100, new GameObject("here"));
        UnityEngine.Object.DestroyImmediate(GameObject.Find("gone"));
        once.InvokeAllAndClear();
        once.InvokeAllAndClear();
        // The throwing action is logged and does not stop the others. The action tied to the
        // destroyed object is skipped, so runs is 1 + 100 = 101. The second call finds the list
        // already cleared.
        Assert.Equal((101, 0), (runs, once.RegisteredCount));
        Assert.Contains(logs, l => l.StartsWith("Error: System.Exception: boom"));
    }

    [Fact]
    public void ObjectHelpersRegisterObserveHoldAndToggle()
    {
        var logs = Mivi.Logs();
        InstanceRegistry.Register("a");
        InstanceRegistry.Register("b");
        InstanceRegistry.Register("a");
        var strings = InstanceRegistry.GetInstanceCollection("");
        InstanceRegistry.DeRegister("a");
        // The collection was fetched before DeRegister yet shows only b, so it reflects later
        // changes; the duplicate a was refused with a logged error.
        Assert.Equal(new[] { "b" }, strings);
        Assert.Contains("Error: registy already contains a", logs);

        var go = Mivi.Go("panel");
        var text = Mivi.Add<Text>(go);
        go.SetActive(true);
        int heard = 0;
        StartObserver.Listen(text, () => heard++);
        StartObserver.NotifyStart(text);
        StartObserver.Listen(text, () => heard++);
        // Listening before NotifyStart waits for it, and listening after it runs at once; either
        // way no listener is left stored.
        Assert.Equal((2, 0), (heard, StartObserver.instance.listeners.Count));

        var holder = go.AddComponent<ComponentHolder>();
        var image = go.AddComponent<Image>();
        holder.components = new List<Component> { text, image, go.transform };
        var keyed = new ComponentHolder.ComponentWithStringKey { key = "title", componentType = ComponentHolder.ComponentType.Text };
        // The keyed entry's text field is not public, so reflection sets it.
        keyed.GetType().GetField("text", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(keyed, text);
        holder.componentsWithKeys = new List<ComponentHolder.ComponentWithStringKey> { keyed };
        // Plain lookups search the components list by type. A keyed lookup uses the entry with
        // that key, so asking for an Image under title gives null.
        Assert.Equal((image, text, null), (holder.GetCachedComponent<Image>(), holder.GetCachedComponent<Text>("title"), holder.GetCachedComponent<Image>("title")));

        var buttonText = go.AddComponent<ButtonAndText>();
        go.AddComponent<Button>();
        object sent = null;
        (buttonText.someData, buttonText.onSendData, buttonText.noArgsSendData) = (7, x => sent = x, () => sent = "none");
        buttonText.SendMessage("GetButtonAndText");
        buttonText.SendData();
        // GetButtonAndText finds the Text on the object, and SendData passes someData to
        // onSendData.
        Assert.Equal((7, text), (sent, buttonText.text));

        var toggler = go.AddComponent<SetSomethingActive>();
        (toggler.something, toggler.setItNotActiveOnStart, toggler.onSetActiveEvent) = (text.gameObject, true, new UnityEvent());
        toggler.onSetActiveEvent.AddListener(() => heard++);
        go.AddComponent<RevertOnlyThisGameobjectInPrefab>();
        StandIn.Frame();
        Assert.False(text.gameObject.activeSelf);
        toggler.SetIt();
        // After the frame, setItNotActiveOnStart has hidden the text. SetIt toggles it and fires
        // the event only when showing it, so heard goes from 2 to 3 and stays at 3.
        Assert.Equal((true, 3), (text.gameObject.activeSelf, heard));
        toggler.SetIt();
        Assert.Equal((false, 3), (text.gameObject.activeSelf, heard));
        go.SendMessage("DoIt");
        // DoIt removes only the RevertOnlyThisGameobjectInPrefab component; the GameObject itself
        // remains.
        Assert.Equal((null, true), (go.GetComponent<RevertOnlyThisGameobjectInPrefab>(), (bool)go));
    }
}
