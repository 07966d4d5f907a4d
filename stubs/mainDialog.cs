/* Stand-in for the host program's main window and its start: it keeps the configured tests
   and the plug-ins' result listeners. */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CatChecker.PluginLibrary;
using CatChecker.TestLibrary;

namespace CatChecker.UserInterface.Main{
	public class mainDialog : Form, ICallback{
		private TabControl tabs = new TabControl();
		/* the configured tests, each with the result that a run gives */
		private List<KeyValuePair<TestTierConfigurationEntry, TestResult>> tests = new List<KeyValuePair<TestTierConfigurationEntry, TestResult>>();
		private List<TestResultListener> listeners = new List<TestResultListener>();

		public mainDialog(){
			Text = "Host";
			Size = new System.Drawing.Size(1000, 720);
			tabs.Dock = DockStyle.Fill;
			tabs.ShowToolTips = true;
			Controls.Add(tabs);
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

		[STAThread]
		static void Main(string[] args){
			Application.Run(new mainDialog());
		}
	}
}
