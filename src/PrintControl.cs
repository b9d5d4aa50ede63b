/*
 * Loads an HTML file named on the command line and prints it on the default printer through a
 * hosted DHTML edit ActiveX control. It then brings a window whose title contains "Circulation
 * Desk" to the front and runs a message loop until a timer ends it. Main reads the file and asks
 * IsPrinterOffline, which uses WMI. It calls Print only when that reports online. Print blanks the
 * current user's Internet Explorer page-setup header and footer through IESetHeaderFooter, prints
 * once the control is idle, then restores the old values and starts the exit timer.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.Win32;
using System.Text;
using System.Management;

namespace ValdaNex
{
	/// <summary>
	/// Hidden control that prints an HTML slip on the default printer.
	/// </summary>
	public class PrintControl : System.Windows.Forms.Control
	{
		/// <summary>
		/// ActiveX control that receives the HTML through DocumentHTML and prints it;
		/// InitializeComponent creates it disabled, at a fixed size.
		/// </summary>
		private AxDHTMLEDLib.AxDHTMLEdit axDHTMLEdit;
		private System.ComponentModel.Container components;

		public PrintControl()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			// A TargetInvocationException from either dispose call is swallowed; if
			// components.Dispose throws it, base.Dispose is skipped.
			try
			{
				if (disposing && components != null)
				{
					components.Dispose();
				}
				base.Dispose( disposing );
			}
			catch (System.Reflection.TargetInvocationException)
			{
			}
		}

		#region Windows Form Designer generated code
		
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintControl));
			this.axDHTMLEdit = new AxDHTMLEDLib.AxDHTMLEdit();
			((System.ComponentModel.ISupportInitialize)(this.axDHTMLEdit)).BeginInit();
			this.SuspendLayout();
			// 
			// axDHTMLEdit
			// 
			this.axDHTMLEdit.Enabled = false;
			this.axDHTMLEdit.Location = new System.Drawing.Point(40, 40);
			this.axDHTMLEdit.Name = "axDHTMLEdit";
			this.axDHTMLEdit.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axDHTMLEdit.OcxState")));
			this.axDHTMLEdit.Size = new System.Drawing.Size(64, 64);
			this.axDHTMLEdit.TabIndex = 0;
			this.axDHTMLEdit.DocumentComplete += new System.EventHandler(this.axDHTMLEdit_DocumentComplete);
			// 
			// PrintControl
			// 
			this.Controls.Add(this.axDHTMLEdit);
			this.Enabled = false;
			this.Size = new System.Drawing.Size(120, 118);
			this.Text = "ValdaNex";
			((System.ComponentModel.ISupportInitialize)(this.axDHTMLEdit)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

        private bool IsPrinterOffline(){
            string query;
            ObjectQuery objectQuery;
            ManagementObjectSearcher searcher;
            ManagementObjectCollection resultCollection;
            bool error = false;
            int pAvailability;
            int pStatus;

            try{
                query = "SELECT * FROM Win32_Printer";
                objectQuery = new ObjectQuery(query);
                searcher = new ManagementObjectSearcher(objectQuery);
                resultCollection = searcher.Get();

                // Get default printer
                foreach (ManagementObject printer in resultCollection){
                    // Only printers flagged Default are checked, and the loop stops at the first
                    // one reporting 8 in Availability or PrinterStatus.
                    if((Boolean)printer["Default"] == true){
                        // Convert.ToInt32 turns a null property value into 0, which counts as
                        // online.
                        pAvailability = Convert.ToInt32(printer.Properties["Availability"].Value);
                        pStatus = Convert.ToInt32(printer.Properties["PrinterStatus"].Value);

                        if (pAvailability == 8 || pStatus == 8)
                        {
                            error = true;
                            break;
                        }
                    }
                }
            }
            catch (ManagementException){}

            // A ManagementException leaves error false, so a failed WMI query is treated as an
            // online printer and printing goes ahead.
            return error;
        }

        /// <summary>
        /// Exits the event and message loop
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="eArgs">Event arguments</param>
        private void timer_Tick(Object sender, EventArgs eArgs){
            Application.Exit();
        }

		public void Print(string html)
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

			try
			{
				axDHTMLEdit.DocumentHTML = html;
			}
			catch (IOException e)
			{
				MessageBox.Show("Exception while assigning HTML : " + e.Message, "Error");
			}

			object oPrintOut = null;

			// The empty strings are both the header and footer written for printing and the
			// sentinel compared with the returned old values when restoring.
			object oWhitePageFooter = "";
			object oWhitePageHeader = "";
			object oOldHeader = "";
			object oOldFooter = "";

			try
			{
                // Each call returns the previous registry value; if the key is missing it returns
                // the empty string passed in, so the restore step is skipped.
                oOldHeader = IESetHeaderFooter(true,  oWhitePageHeader);
				oOldFooter = IESetHeaderFooter(false, oWhitePageFooter);
			}
			catch (IOException e)
			{
				MessageBox.Show("Exception while setting header/footer : " + e.Message, "Error");
			}

			// DoEvents pumps messages until the control finishes parsing the HTML, so
			// PrintDocument sees the loaded document.
			try
			{
				while (axDHTMLEdit.Busy) Application.DoEvents();
			}
			catch (IOException e)
			{
				MessageBox.Show("Exception while waiting for HTML parse : " + e.Message, "Error");
			}            

			try
			{
				axDHTMLEdit.PrintDocument(ref oPrintOut);
			}
			catch (IOException e)
			{
                MessageBox.Show("Exception while printing : " + e.Message, "Error");
			}
            
			// Waiting again keeps the header and footer blank until the control is no longer busy
			// with the print.
			try
			{
				while (axDHTMLEdit.Busy) Application.DoEvents();
			}
			catch (IOException e)
			{
				MessageBox.Show("Exception handling events after printing : " + e.Message, "Error");
			}            

			try
			{
				// Example: an old header "X" differs from "", so "X" is written back; an old value
				// equal to "" needs no write.
				if (!oOldHeader.Equals(oWhitePageHeader)) IESetHeaderFooter(true,  oOldHeader);
				if (!oOldFooter.Equals(oWhitePageFooter)) IESetHeaderFooter(false, oOldFooter);
			}
			catch (IOException e)
			{
				MessageBox.Show("Exception while restoring header/footer : " + e.Message, "Error");
			}
			
			try
			{
                // 40000 ms, so the loop started by Application.Run in Main ends about 40 seconds
                // after printing, whether or not the window switch worked.
                timer.Interval = 40000;
                timer.Start();
                timer.Tick += new System.EventHandler(timer_Tick);
            }
            catch (IOException e)
            {
				MessageBox.Show("Exception while starting timer : " + e.Message, "Error");
            }
		}

        /// <summary>
        /// Find a Window by Class Name and Caption Part
        /// </summary>
        /// <param name="className">The class name</param>
        /// <param name="captionPart">The caption part</param>
        /// <returns>The handle of the window, zero if not found</returns>
        private int FindWindow(string className, string captionPart){

            // Find it by class name first
            int handle = Win32Lib.FindWindow(className, null);

            // If not 0 then found
            if (handle != 0)
            {
                // Only the first window of the given class is checked; if its title does not
                // contain captionPart, 0 is returned even when another window of that class would
                // match.
                StringBuilder buff = new StringBuilder(256);

                if (Win32Lib.GetWindowText(handle, buff, buff.Capacity) > 0)
                {
                    string caption = buff.ToString();

                    if (caption.Contains( captionPart ))
                    {
                        return handle;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Tries to find the Circulation Desk and bring it to the front
        /// </summary>
        public void SetBrowserFocusOnCirculationDesk()
        {
            // Enumerate windows
            WindowIterator iter = new WindowIterator();
            // Gets the first top-level window whose title contains the text, or 0 when none
            // matches.
            int handle = iter.FindWindow("Circulation Desk");

            if (handle != 0)
            {
                Win32Lib.SetForegroundWindow(handle);
                Win32Lib.SetActiveWindow(handle);
            }
        }

		/// <summary>
		/// Swaps the header or footer value under the current user's Internet Explorer PageSetup
		/// key and returns what was stored before.
		/// </summary>
		public object IESetHeaderFooter(bool isHeader, object oValue)
		{
			String sValue = (isHeader)? "header" : "footer";
			String sReg   = @"Software\Microsoft\Internet Explorer\PageSetup";
			RegistryKey oKey = Registry.CurrentUser.OpenSubKey(sReg, true);
			if (oKey == null) return oValue;
			// oValue doubles as the default, so a missing value reads back as oValue and causes no
			// write; a write happens only when the stored value differs.
			object      oOld = oKey.GetValue(sValue, oValue);
			if (!oValue.Equals(oOld)) oKey.SetValue(sValue, oValue);
			oKey.Close();
			return oOld;
		}

		[STAThread]
        static void Main(string[] args){
			// With no argument, a read failure or an empty file, Main returns without printing.
			if (args.Length > 0){
                String sHtml = "";
                
                try{
                    FileStream f = new FileStream(args[0], FileMode.Open, FileAccess.Read);
					StreamReader r = new StreamReader(f);
					sHtml += r.ReadToEnd();
					r.Close();
					f.Close();
				}
				catch (IOException e){
                    MessageBox.Show("Exception while reading input file : " + e.Message, "Error");
				}

				if (sHtml.Length > 0){
					// On an offline result Main shows an error and returns before printing or
					// starting the message loop.
					PrintControl printControl = new PrintControl();

                    // Check if default printer is online
                    if (printControl.IsPrinterOffline()){
                        MessageBox.Show("Cannot access default printer.", "Error");
                        return;
                    }

                    printControl.Print(sHtml);

                    // Try to switch to the Circulation Browser
                    try
                    {
                        printControl.SetBrowserFocusOnCirculationDesk();
                    }
                    catch (IOException e)
                    {
                        MessageBox.Show("Exception in SetBrowserFocusOnCirculationDesk : " + e.Message, "Error");
                    }

                    // Run even if we were unable to switch
                    try
                    {
                        Application.Run();
                    }
                    catch (IOException e)
                    {
                        MessageBox.Show("Exception in Application.Run() : " + e.Message, "Error");
                    }
				}
			}
		}

        private void axDHTMLEdit_DocumentComplete(object sender, System.EventArgs e)
        {

        }
	}
}
