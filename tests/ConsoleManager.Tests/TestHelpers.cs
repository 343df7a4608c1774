using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CMControl;
using Xunit;

namespace ConsoleManager.Tests
{
	/// <summary>What the test classes share: a new program folder, reflection on controls, waiting on the UI, message boxes.</summary>
	internal static class TestHelpers
	{
		internal const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>A new program folder (prefix + GUID under the temp folder); CMConnection is pointed at its
		/// data file (built from data/CM_DATA.sql) as the program does at login. Returns the folder.</summary>
		internal static string NewProgramFolder(string prefix)
		{
			string root = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(root, "vts/data"));
			CMSystem.SYSTEM_PATH = Path.Combine(root, "vts");
			CMConnection db = CMConnection.GetInstance();
			db.ReConnection();
			db.InitClusterInfo();
			return root;
		}

		internal static object Get(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, All);
				if (f != null) return f.GetValue(o);
			}
			throw new MissingFieldException(name);
		}

		internal static T Ctl<T>(object o, string name)
		{
			return (T)Get(o, name);
		}

		internal static object Call(object o, string name, params object[] args)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(All))
					if (m.Name == name && m.GetParameters().Length == args.Length)
						return m.Invoke(o, args);
			throw new MissingMethodException(name);
		}

		/// <summary>Runs a control's click handler as its button would.</summary>
		internal static void Click(object o, string handler)
		{
			Call(o, handler, o, EventArgs.Empty);
		}

		internal static void Menu(object view, string text)
		{
			Call(view, "ExecMenuItem", new MenuItem(text));
		}

		internal static TreeNode Find(TreeNodeCollection nodes, string text)
		{
			foreach (TreeNode n in nodes)
			{
				if (n.Text == text) return n;
				TreeNode c = Find(n.Nodes, text);
				if (c != null) return c;
			}
			return null;
		}

		/// <summary>Runs the message loop until cond holds; false if ms pass first.</summary>
		internal static bool Until(Func<bool> cond, int ms)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (!cond())
			{
				if (DateTime.Now > end) return false;
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return true;
		}

		/// <summary>Presses the answer on each shown message box not in boxes yet, adding the box and its text to boxes.</summary>
		internal static void AnswerBoxes(ArrayList boxes, string answer)
		{
			foreach (Form f in new ArrayList(Application.OpenForms))
			{
				if (f.GetType().Name != "MessageBoxForm" || !f.Visible || boxes.Contains(f)) continue;
				boxes.Add(f);
				boxes.Add(Get(f, "msgbox_text"));
				foreach (Control b in f.Controls)
					if (b.Text.Replace("&", "") == answer) ((Button)b).PerformClick();
			}
		}

		/// <summary>Runs the action, pressing OK on every message box it shows; returns their texts.</summary>
		internal static string Answer(Action action)
		{
			ArrayList boxes = new ArrayList();
			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
			t.Interval = 50;
			t.Tick += delegate { AnswerBoxes(boxes, "OK"); };
			t.Start();
			try { action(); }
			finally { t.Dispose(); }
			string texts = "";
			for (int i = 1; i < boxes.Count; i += 2)
				texts += boxes[i] + "|";
			return texts;
		}

		/// <summary>Makes a program in dir that writes its arguments, one a line, to its path + ".args".</summary>
		internal static string Recorder(string dir)
		{
			string script = Path.Combine(dir, "recorder");
			File.WriteAllText(script, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$0.tmp\"; mv \"$0.tmp\" \"$0.args\"\n");
			Process.Start("chmod", "+x " + script).WaitForExit();
			return script;
		}

		/// <summary>The arguments the recorder got (waits up to 5 s for it to run).</summary>
		internal static string Recorded(string script)
		{
			for (int i = 0; i < 100 && !File.Exists(script + ".args"); i++)
				Thread.Sleep(50);
			return File.ReadAllText(script + ".args");
		}
	}

	/// <summary>
	/// The device tree and the port list on a shown form, as the main window joins them, on a new program folder.
	/// A timer answers message boxes with Reply (their texts are kept in Boxes) and one works the modal dialogs
	/// the views open (Modal).
	/// </summary>
	public abstract class ViewFixture : IDisposable
	{
		protected string root;
		protected CMConnection db;
		protected Form host;
		protected CMDeviceView dv;
		protected CMPortView pv;
		protected TreeView tree;
		private System.Windows.Forms.Timer pump, dialogPump;
		protected ArrayList Boxes = new ArrayList();
		protected string Reply = "OK";
		private Type dialogType;
		private Action<Form> dialogWork;

		protected ViewFixture(string prefix)
		{
			root = TestHelpers.NewProgramFolder(prefix);
			CMSystem.SYSTEM_LOG_PATH = Path.Combine(root, "log") + "/";
			CMSystem.SYSTEM_CHECK_DEVICE = false;
			CMSystem.SYSTEM_CLUSTER_PRIMARY = "NO";
			db = CMConnection.GetInstance();
			AddData();

			host = new Form();
			host.Size = new Size(800, 600);
			dv = new CMDeviceView();
			dv.Dock = DockStyle.Left;
			dv.Width = 300;
			pv = new CMPortView();
			pv.Dock = DockStyle.Fill;
			host.Controls.Add(pv);
			host.Controls.Add(dv);
			// What the main window does with the selection: the port list follows the selected device.
			dv.SelectDeviceChange += delegate(object s, SelectDeviceChangeEventArgs e) { if (e.Node != null) pv.SetDevice((DEVICE_INFO)e.Node.Tag); };
			host.Show();
			tree = (TreeView)TestHelpers.Get(dv, "DeviceTree");
			dv.InitDeviceTreeView();
			// Two timers: a timer does not tick again while its own handler runs, and dialog work shows boxes.
			pump = new System.Windows.Forms.Timer();
			pump.Interval = 50;
			pump.Tick += delegate { TestHelpers.AnswerBoxes(Boxes, Reply); };
			pump.Start();
			dialogPump = new System.Windows.Forms.Timer();
			dialogPump.Interval = 50;
			dialogPump.Tick += WorkDialog;
			dialogPump.Start();
		}

		/// <summary>Stores what the class's tests start from, before the tree is first filled.</summary>
		protected virtual void AddData()
		{
		}

		public void Dispose()
		{
			pump.Stop();
			dialogPump.Stop();
			CMSystem.SYSTEM_CHECK_DEVICE = false;
			dv.SetCheckDevice();
			dv.DestoryTreeView();
			host.Dispose();
			Directory.Delete(root, true);
		}

		protected static DEVICE_INFO Dev(string no, string parent, string type, string name, string ip)
		{
			DEVICE_INFO d = new DEVICE_INFO();
			d.DeviceNo = no;
			d.DeviceParentNo = parent;
			d.DeviceType = type;
			d.DeviceName = name;
			d.DeviceIP = ip;
			d.DeviceLoginID = "root";
			d.DevicePasswd = "root";
			d.DeviceEx2 = "0";
			d.DeviceEx4 = "23";
			return d;
		}

		/// <summary>A serial port of a REAL device (port number: the ID's last digit).</summary>
		protected static PORT_INFO Port(string id, string device, string name, string ip, string localPort)
		{
			PORT_INFO p = new PORT_INFO();
			p.PortID = id;
			p.PortType = "REAL";
			p.PortNo = id.Substring(7);
			p.DeviceID = device;
			p.DeviceType = "REAL";
			p.DeviceParentID = "10000";
			p.PortName = name;
			p.LocalIP = ip;
			p.LocalPort = localPort;
			p.LocalProtocol = "0";
			p.DestProtocol = "0";
			return p;
		}

		protected TreeNode Node(string text)
		{
			return TestHelpers.Find(tree.Nodes, text);
		}

		protected void Select(string text)
		{
			tree.SelectedNode = Node(text);
		}

		protected DEVICE_INFO Stored(string family, string name)
		{
			foreach (DEVICE_INFO d in db.GetDeviceList(family))
				if (d.DeviceName == name) return d;
			return new DEVICE_INFO();
		}

		/// <summary>Opens a modal dialog through the given call, and has work run on it once it shows.</summary>
		protected void Modal<T>(Action open, Action<T> work) where T : Form
		{
			dialogType = typeof(T);
			dialogWork = delegate(Form f) { work((T)f); f.Close(); };
			open();
			Assert.Null(dialogWork);
		}

		private void WorkDialog(object sender, EventArgs e)
		{
			foreach (Form f in new ArrayList(Application.OpenForms))
			{
				if (dialogWork != null && f.GetType() == dialogType && f.Visible)
				{
					Action<Form> work = dialogWork;
					dialogWork = null;
					work(f);
				}
			}
		}
	}
}
