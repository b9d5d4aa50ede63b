/*
 * Each test points PRINTER_SPOOL at its own temporary folder, so print jobs land there as files
 * and the Win32_Printer query reports the printer online while that folder exists. The tests check
 * the blanked and restored page header and footer, offline detection, finding windows by caption,
 * and a full program run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using ValdaNex;
using Xunit;

public class PrintControlTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own empty folder.
    /// </summary>
    private readonly string spool = Path.Combine(Path.GetTempPath(), "spool-" + Guid.NewGuid().ToString("N"));

    public PrintControlTests()
    {
        Directory.CreateDirectory(spool);
        Environment.SetEnvironmentVariable("PRINTER_SPOOL", spool);
    }

    public void Dispose()
    {
        Directory.Delete(spool, true);
    }

    [Fact]
    public void PrintBlanksHeaderAndFooterThenPutsTheUsersBack()
    {
        RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\PageSetup");
        key.SetValue("header", "&w&bPage &p");
        key.SetValue("footer", "&u&b&d");
        key.Close();

        new PrintControl().Print("<p>Slip 1</p>");

        string job = File.ReadAllText(Assert.Single(Directory.GetFiles(spool)));
        // The job records the header and footer as read at print time, so empty values show they
        // were cleared before printing.
        Assert.Equal("header: \nfooter: \n<p>Slip 1</p>", job);
        key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\PageSetup");
        Assert.Equal("&w&bPage &p", key.GetValue("header"));
        Assert.Equal("&u&b&d", key.GetValue("footer"));
    }

    [Fact]
    public void PrinterIsOfflineWhileTheSpoolFolderIsMissing()
    {
        PrintControl printControl = new PrintControl();
        MethodInfo isPrinterOffline = typeof(PrintControl).GetMethod("IsPrinterOffline", BindingFlags.NonPublic | BindingFlags.Instance);

        Assert.False((bool)isPrinterOffline.Invoke(printControl, null));
        // Without the folder the printer query reports Availability 8 and PrinterStatus 7, off
        // line.
        Directory.Delete(spool);
        Assert.True((bool)isPrinterOffline.Invoke(printControl, null));
        // Recreated so that Dispose can still delete it.
        Directory.CreateDirectory(spool);
    }

    [Fact]
    public void FindWindowFindsAShownWindowByPartOfItsCaption()
    {
        using (Form desk = new Form { Text = "Circulation Desk - Tests" })
        {
            desk.Show();
            Application.DoEvents();

            Assert.NotEqual(0, new WindowIterator().FindWindow("Circulation Desk"));
            Assert.Equal(0, new WindowIterator().FindWindow("No Such Caption"));
        }
    }

    [Fact]
    public void ProgramPrintsTheSlipAndLeavesByItself()
    {
        // The slip sits beside the spool folder, not in it, so the job stays the folder's only
        // file.
        string slip = Path.Combine(spool, "..", Path.GetFileName(spool) + ".html");
        File.WriteAllText(slip, "<h1>Slip 2</h1>");
        ProcessStartInfo start = new ProcessStartInfo("mono", "PrintControl.exe \"" + slip + "\"") { UseShellExecute = false };
        start.WorkingDirectory = Path.GetDirectoryName(typeof(PrintControl).Assembly.Location);

        using (Process program = Process.Start(start))
        {
            // 120000 ms is two minutes; false means the program never exited by itself.
            Assert.True(program.WaitForExit(120000));
            Assert.Equal(0, program.ExitCode);
        }
        File.Delete(slip);
        Assert.EndsWith("<h1>Slip 2</h1>", File.ReadAllText(Assert.Single(Directory.GetFiles(spool))));
    }
}
