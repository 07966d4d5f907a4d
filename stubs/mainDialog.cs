/* Stand-in for the host program's main window and its start: it loads the plug-ins, configures
   a test for each result file named on the command line, and hands the files' results to the
   plug-ins' listeners. */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using CatChecker.Library;
using CatChecker.PluginLibrary;
using CatChecker.TestLibrary;

namespace CatChecker.UserInterface.Main{
	public class mainDialog : Form, ICallback{
		private TabControl tabs = new TabControl();
		/* the configured tests, each with the result that a run gives */
		private List<KeyValuePair<TestTierConfigurationEntry, TestResult>> tests = new List<KeyValuePair<TestTierConfigurationEntry, TestResult>>();
		private List<TestResultListener> listeners = new List<TestResultListener>();
		public List<IPlugin> plugins = new List<IPlugin>();

		public mainDialog(){
			Text = "Host";
			Size = new System.Drawing.Size(1000, 720);
			tabs.Dock = DockStyle.Fill;
			tabs.ShowToolTips = true;
			Controls.Add(tabs);
			addButton("Test starten", delegate { new Thread(runTests){ IsBackground = true }.Start(); });
			addButton("Zurücksetzen", delegate { foreach(IPlugin plugin in plugins) plugin.resetUI(); });
		}
		private void addButton(string text, EventHandler click){
			Button button = new Button();
			button.Text = text;
			button.Dock = DockStyle.Bottom;
			button.Click += click;
			Controls.Add(button);
		}

		/* starts every plug-in of the assembly and adds its tab */
		public void loadPlugins(Assembly assembly){
			foreach(Type type in assembly.GetTypes()){
				if(type.IsAbstract || !typeof(IPlugin).IsAssignableFrom(type))
					continue;
				IPlugin plugin = (IPlugin)Activator.CreateInstance(type);
				plugin.StateChanged += delegate { Console.WriteLine(plugin.name + ": " + plugin.state); };
				Form frm = this;
				LoginItem login = new LoginItem();
				plugin.Start(this, ref frm, ref login);
				plugin.initUI();
				plugins.Add(plugin);
			}
		}

		public void addTabPage(ref UserControl ctrl, string name, string description){
			TabPage page = new TabPage(name);
			page.ToolTipText = description;
			ctrl.Dock = DockStyle.Fill;
			page.Controls.Add(ctrl);
			tabs.TabPages.Add(page);
		}

		public void addTest(TestTierConfigurationEntry test, TestResult result){
			tests.Add(new KeyValuePair<TestTierConfigurationEntry, TestResult>(test, result));
		}
		public TestTierConfigurationEntry getTestConfigurationByIdForPlugin(int id){
			foreach(KeyValuePair<TestTierConfigurationEntry, TestResult> test in tests)
				if(test.Key.id == id)
					return test.Key;
			return null;
		}

		public void registerTestResultListenerFromPlugin(TestResultListener listener){
			listeners.Add(listener);
		}
		/* hands a result of test id to every listener registered for it */
		public void setTestResult(int id, TestResult result){
			foreach(TestResultListener listener in listeners)
				if(listener.testConfiguration.id == id)
					listener.setTestResult(result);
		}

		/* the test runner: each configured test's result, in order */
		private void runTests(){
			foreach(KeyValuePair<TestTierConfigurationEntry, TestResult> test in tests)
				setTestResult(test.Key.id, test.Value);
		}

		/* a result file configures its test and holds its result: the root's attributes give
		   the test's id, state and message, its rows the services table */
		private void addTestFromFile(string file){
			XmlDocument document = new XmlDocument();
			document.Load(file);
			XmlElement root = document.DocumentElement;
			TestTierConfigurationEntry test = new TestTierConfigurationEntry();
			test.id = int.Parse(root.GetAttribute("test"));
			TestResult result = new TestResult();
			result.state = (StateViewer.state)Enum.Parse(typeof(StateViewer.state), root.GetAttribute("state"));
			result.message = root.GetAttribute("message");
			CatCheckerDataSet data = new CatCheckerDataSet();
			data.ReadXml(file);
			if(data.Services.Rows.Count > 0)
				((Hashtable)result.resultData)["servicesData"] = data.Services;
			addTest(test, result);
		}

		[STAThread]
		static void Main(string[] args){
			mainDialog dialog = new mainDialog();
			foreach(string file in args)
				dialog.addTestFromFile(file);
			foreach(string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
				dialog.loadPlugins(Assembly.LoadFrom(dll));
			Application.Run(dialog);
		}
	}
}
