/* Stand-in for the host's test library: only the members that the plug-ins call. */
using System.Collections;
using CatChecker.Library;

namespace CatChecker.TestLibrary{
	public class TestTierConfigurationEntry{
		public int id;
	}

	public class TestResult{
		public StateViewer.state state;
		public string message;
		public object resultData = new Hashtable();
	}

	/// <summary> a plug-in's receiver for the results of one configured test
	/// </summary>
	public class TestResultListener{
		public delegate void testResultAvailableEventHandler(TestTierConfigurationEntry testConf, TestResult testResult);
		public event testResultAvailableEventHandler testResultAvailable;

		public TestTierConfigurationEntry testConfiguration;

		/* called by the host when a result of testConfiguration is ready */
		public void setTestResult(TestResult testResult){
			if(testResultAvailable != null)
				testResultAvailable(testConfiguration, testResult);
		}
	}
}
