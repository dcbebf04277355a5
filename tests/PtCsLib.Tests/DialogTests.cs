/*
 * Drives the WinForms image selector and the image editor settings dialog. Settings come from
 * PtCsLib.ini beside the test binaries, which the tests rewrite, so the tests share state and run
 * one at a time. Get reaches private controls by reflection, and WhenModalOpens answers
 * confirmation boxes through a timer. Exit codes are read from Environment.ExitCode, or from a
 * separate process for setup errors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Jp.Co.Elysium.InfiPoints.PtCsLib;
using Jp.Co.Elysium.InfiPoints.PtCsLib.Util;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DialogTests
{
    private static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory;
    private static readonly string IniPath = Path.Combine(BinDir, "PtCsLib.ini");

    private static string TempDir()
    {
        var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// Two images, the first red above blue and flipped on load, the second green; returns the image info file.
    /// </summary>
    private static string WriteImages(string dir)
    {
        // Rows 0 and 1 of the first image are red and rows 2 and 3 blue, so after the vertical
        // flip its pixel at 0,0 is blue. The info file maps each absolute image path to its flags.
        var first = Path.Combine(dir, "first.png");
        var second = Path.Combine(dir, "second.png");
        using (var bitmap = new Bitmap(4, 4))
        {
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 4; x++)
                    bitmap.SetPixel(x, y, y < 2 ? Color.Red : Color.Blue);
            bitmap.Save(first);
        }
        using (var bitmap = new Bitmap(4, 4))
        {
            using (var graphics = Graphics.FromImage(bitmap)) graphics.Clear(Color.Lime);
            bitmap.Save(second);
        }
        var info = Path.Combine(dir, "images.json");
        File.WriteAllText(info, new JObject
        {
            [first] = new JObject { ["flipY"] = true, ["useImage"] = true },
            [second] = new JObject { ["flipY"] = false, ["useImage"] = false },
        }.ToString());
        return info;
    }

    /// <summary>
    /// Reads a non-public instance field by name, or a property of that name if no such field
    /// exists; a name matching neither ends in a NullReferenceException.
    /// </summary>
    private static T Get<T>(object form, string name)
    {
        var flags = BindingFlags.NonPublic | BindingFlags.Instance;
        var field = form.GetType().GetField(name, flags);
        return (T)(field != null ? field.GetValue(form) : form.GetType().GetProperty(name, flags).GetValue(form));
    }

    /// <summary>
    /// Runs the action from the message loop of the modal window that opens next, so a modal
    /// window never waits for a person.
    /// </summary>
    private static void WhenModalOpens(Action<Form> action)
    {
        // A WinForms timer ticks on the UI thread, so it still fires inside the modal window's own
        // message loop while the caller blocks. Ticks before a modal form exists do nothing, and
        // the first tick that finds one disposes the timer so the action runs once. Call this
        // before the click that opens the window.
        var timer = new Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            var modal = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal);
            if (modal == null) return;
            timer.Dispose();
            action(modal);
        };
        timer.Start();
    }

    private static void Answer(DialogResult result)
    {
        WhenModalOpens(box => box.DialogResult = result);
    }

    private static Form_ImageSelector OpenSelector(string info)
    {
        // The ini must name the info file before the form is created.
        File.WriteAllText(IniPath, "[ImageSelect]\nImageInfoFilePath=" + info + "\n");
        var form = new Form_ImageSelector();
        form.Show();
        return form;
    }

    [Fact]
    public void SelectorPagesThroughImagesAndSavesConfirmedChoices()
    {
        var info = WriteImages(TempDir());
        var form = OpenSelector(info);
        var images = Get<List<Image>>(form, "LoadedImages");
        Assert.Equal(2, images.Count);
        Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)images[0]).GetPixel(0, 0).ToArgb());
        Assert.Equal("Use this image", Get<CheckBox>(form, "checkBox_useIImage").Text);

        // Next on the last image disables itself. The checkbox follows the shown image: it is
        // checked on the second image, and back on the first it shows that image's saved true.
        Get<Button>(form, "button_Next").PerformClick();
        Assert.False(Get<Button>(form, "button_Next").Enabled);
        Get<CheckBox>(form, "checkBox_useIImage").Checked = true;
        Get<Button>(form, "button_Previous").PerformClick();
        Assert.True(Get<CheckBox>(form, "checkBox_useIImage").Checked);
        // Yes confirms the save on OK; both useImage flags are then true and the exit code is 0.
        Answer(DialogResult.Yes);
        Get<Button>(form, "button_OK").PerformClick();

        Assert.Equal(0, Environment.ExitCode);
        var saved = JObject.Parse(File.ReadAllText(info));
        Assert.Equal(new[] { true, true }, saved.Properties().Select(x => (bool)x.Value));
    }

    [Fact]
    public void SelectorCancelKeepsTheWindowOnNoAndTheFileOnYes()
    {
        var info = WriteImages(TempDir());
        var before = File.ReadAllText(info);
        var form = OpenSelector(info);
        Get<Button>(form, "button_Next").PerformClick();
        Get<CheckBox>(form, "checkBox_useIImage").Checked = true;

        // No keeps the window open; Yes closes it with exit code 100 and leaves the info file
        // unchanged despite the checked box.
        Answer(DialogResult.No);
        Get<Button>(form, "button_Cancel").PerformClick();
        Assert.True(form.Visible);
        Answer(DialogResult.Yes);
        Get<Button>(form, "button_Cancel").PerformClick();

        Assert.Equal(100, Environment.ExitCode);
        Assert.Equal(before, File.ReadAllText(info));
    }

    [Fact]
    public void SelectorWithoutSettingsOrImagesExitsMinus1000()
    {
        var dir = TempDir();
        // The executable and its JSON library are copied to a new directory, so the first run
        // finds no PtCsLib.ini beside it; each run is its own process so its exit code can be
        // read.
        foreach (var file in new[] { "PtCsLib.exe", "Newtonsoft.Json.dll" })
            File.Copy(Path.Combine(BinDir, file), Path.Combine(dir, file));
        var info = Path.Combine(dir, "images.json");
        File.WriteAllText(info, "{\"" + Path.Combine(dir, "missing.png") + "\": {\"flipY\": false, \"useImage\": true}}");

        Func<int> run = () =>
        {
            using (var process = Process.Start(new ProcessStartInfo("mono", Path.Combine(dir, "PtCsLib.exe") + " ImageSelector") { UseShellExecute = false }))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        };

        // Linux keeps the low byte of the exit code: -1000 is reported as 24.
        Assert.Equal(-1000 & 0xFF, run());
        File.WriteAllText(Path.Combine(dir, "list.json"), "[]");
        // The ini then names, in turn, an info file whose image is missing, a file that does not
        // exist and a JSON array instead of an object; each of these also exits with -1000.
        foreach (var path in new[] { info, info + ".absent", Path.Combine(dir, "list.json") })
        {
            File.WriteAllText(Path.Combine(dir, "PtCsLib.ini"), "[ImageSelect]\nImageInfoFilePath=" + path + "\n");
            Assert.Equal(-1000 & 0xFF, run());
        }
    }

    [Fact]
    public void ReadConfigAndLoadStringKeepTheCallersValueWhenMissing()
    {
        var ini = Path.Combine(TempDir(), "test.ini");
        File.WriteAllText(ini, "[Other]\nKey=other\n[Section]\n key = value \n");
        string present = "default", missingKey = "default", missingSection = "default", missingFile = "default";

        // Section and key match regardless of case and the value is trimmed; a missing key,
        // section or file leaves the caller's value untouched.
        EsLib.ReadConfig("section", "KEY", ref present, ini);
        EsLib.ReadConfig("Section", "Absent", ref missingKey, ini);
        EsLib.ReadConfig("Absent", "Key", ref missingSection, ini);
        EsLib.ReadConfig("Section", "Key", ref missingFile, ini + ".absent");

        Assert.Equal(new[] { "value", "default", "default", "default" }, new[] { present, missingKey, missingSection, missingFile });
        Assert.Equal("Select the images to use", EsLib.LoadString("PointCloud", "ImageSelectDialog", "Title"));
        Assert.Equal("AbsentKey", EsLib.LoadString("PointCloud", "ImageSelectDialog", "AbsentKey"));
    }

    [Fact]
    public void SettingsDialogShowsTheIniValuesAndWritesThemBackOnOk()
    {
        File.WriteAllText(IniPath, "[ImageSelect]\nImageInfoFilePath=images.json\n[ImageEditor]\nViewerAppPath=/usr/bin/viewer\n");
        string shown = null;
        WhenModalOpens(form =>
        {
            var setting = (Form_ImageEditor_Setting)form;
            shown = setting.ViewerAppPath;
            setting.EditorAppPath = "/usr/bin/editor";
            setting.EditorAppArgs = "%F";
            Get<Button>(setting, "button_OK").PerformClick();
        });

        // The entry point runs the settings dialog in-process and returns 0 after OK; the
        // WhenModalOpens call above answers it, because Invoke blocks until then.
        var main = typeof(Form_ImageEditor_Setting).Assembly.EntryPoint;
        Assert.Equal(0, main.Invoke(null, new object[] { new[] { "ImageEditorSetting" } }));

        Assert.Equal("/usr/bin/viewer", shown);
        string imageInfo = null, viewer = null, editor = null, args = null;
        // Values that were not edited, such as the image info path and the viewer, must survive
        // the write-back.
        EsLib.ReadConfig("ImageSelect", "ImageInfoFilePath", ref imageInfo, IniPath);
        EsLib.ReadConfig("ImageEditor", "ViewerAppPath", ref viewer, IniPath);
        EsLib.ReadConfig("ImageEditor", "EditorAppPath", ref editor, IniPath);
        EsLib.ReadConfig("ImageEditor", "EditorAppArgs", ref args, IniPath);
        Assert.Equal(new[] { "images.json", "/usr/bin/viewer", "/usr/bin/editor", "%F" }, new[] { imageInfo, viewer, editor, args });
    }
}
