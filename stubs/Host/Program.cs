// Stand-in for the host application that loads the test client at start: it creates the client with
// SCS900TestClient.CreateIfEnabled(rootPath), hands it this harness and forwards its events to it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.KDT.TestClient;
using Brimeto.SCS900.Testing.API;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Harness harness = new Harness();
            for (int index = 1; index < args.Length; index++)
            {
                string[] option = args[index].Split('=');
                harness.SetAppOptionFlag(option[0], bool.Parse(option[1]));
            }
            MainForm form = new MainForm(harness);
            ITestClient client = SCS900TestClient.CreateIfEnabled(args.Length > 0 ? args[0] : Environment.CurrentDirectory);
            if (client != null)
            {
                harness.Client = client;
                client.OnClientEvent += (eventName, value) => Console.WriteLine(eventName);
                client.Initialize(harness);
                Application.Idle += (sender, e) => harness.Send("EventQueue::Empty", harness.ActiveDialog);
            }
            Application.Run(form);
            if (client != null)
                client.Dispose();
        }
    }

    public class Harness : ITestHarness
    {
        private readonly Dictionary<string, bool> flags = new Dictionary<string, bool>();
        public readonly List<HostForm> Dialogs = new List<HostForm>();
        public ITestClient Client;
        public MainForm MainForm;
        public double[] Location;

        public ITestDialog ActiveDialog
        {
            get { return this.Dialogs.Count > 0 ? this.Dialogs[this.Dialogs.Count - 1] : this.MainForm; }
        }

        public Form AppMainForm
        {
            get { return this.MainForm; }
        }

        public double MissingValueConstant
        {
            get { return double.NaN; }
        }

        public bool GetAppOptionFlag(string name, bool defaultValue)
        {
            bool value;
            return this.flags.TryGetValue(name, out value) ? value : defaultValue;
        }

        public void SetAppOptionFlag(string name, bool value)
        {
            this.flags[name] = value;
        }

        public void PressAsciiKeys(string keys)
        {
            Control control = ((Form)this.ActiveDialog).ActiveControl;
            if (control is TextBoxBase)
                ((TextBoxBase)control).SelectedText = keys;
            else if (control != null)
                control.Text += keys;
        }

        public bool TakeScreenshot(ref NLSmartBitmap bitmap)
        {
            Form form = (Form)this.ActiveDialog;
            if (bitmap == null)
                bitmap = new NLSmartBitmap();
            bitmap.InternalImage = new Bitmap(form.Width, form.Height);
            form.DrawToBitmap(bitmap.InternalImage, new Rectangle(0, 0, form.Width, form.Height));
            return true;
        }

        public bool SetLocation(double x, double y, double z)
        {
            this.Location = new double[] { x, y, z };
            this.MainForm.Status.Text = string.Format("Location {0}, {1}, {2}", x, y, z);
            return true;
        }

        public void Send(string eventName, object value)
        {
            if (this.Client != null)
                this.Client.OnAppEvent(eventName, value);
        }
    }
}
