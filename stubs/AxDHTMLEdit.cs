// Stand-in for AxDHTMLEDLib.AxDHTMLEdit, the Windows Forms wrapper of the DHTML Editing
// ActiveX control (a Windows-only OCX). It renders no HTML: PrintDocument sends the document
// to the stand-in printer, the folder named by the environment variable PRINTER_SPOOL.
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AxDHTMLEDLib
{
    public class AxDHTMLEdit : AxHost
    {
        private string documentHTML;

        public AxDHTMLEdit() : base("2d360200-fff5-11d1-8d03-00a0c959bc0a")
        {
        }

        public event EventHandler DocumentComplete;

        public string DocumentHTML
        {
            get { return documentHTML; }
            set
            {
                documentHTML = value;
                if (DocumentComplete != null) DocumentComplete(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The document loads at once, so it is never busy.
        /// </summary>
        public bool Busy
        {
            get { return false; }
        }

        /// <summary>
        /// Writes the document as a new job file in the spool folder, under the page header
        /// and footer that Internet Explorer's print engine would use.
        /// </summary>
        public void PrintDocument(ref object withUI)
        {
            string spool = Environment.GetEnvironmentVariable("PRINTER_SPOOL") ?? "";
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\PageSetup");
            string header = key == null ? "" : Convert.ToString(key.GetValue("header", ""));
            string footer = key == null ? "" : Convert.ToString(key.GetValue("footer", ""));
            if (key != null) key.Close();

            string path = Path.Combine(spool, "job-" + Guid.NewGuid().ToString("N") + ".txt");
            using (FileStream f = new FileStream(path, FileMode.CreateNew, FileAccess.Write))
            using (StreamWriter w = new StreamWriter(f))
            {
                w.Write("header: " + header + "\nfooter: " + footer + "\n" + documentHTML);
            }
        }
    }
}
