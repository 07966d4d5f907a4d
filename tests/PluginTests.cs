/*
 * Loads the services plug-in into a real host window and checks, through result after result for
 * test 8, what its tab shows and which state it reports. start must run first, because it loads
 * the plug-in and sets plugin and ctrl. send then hands a result to the listeners the way the
 * host's runner does, and the tests read the text box, the state light, the grid and plugin.state.
 * xUnit builds a new instance, and so a new dialog, for each test, and Dispose frees it. The tests
 * run one at a time.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using CatChecker.Library;
using CatChecker.PluginServices;
using CatChecker.TestLibrary;
using CatChecker.UserInterface.Main;
using Xunit;
using state = CatChecker.Library.StateViewer.state;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PluginTests : IDisposable{
	private mainDialog dialog = new mainDialog();
	private Plugin plugin;
	private ServicesControl ctrl;

	/* the host loads and starts the plug-in, with or without test 8 configured */
	private void start(bool configured){
		// Test 8 is configured before the plug-in is loaded, because noListenerWithoutTest8
		// expects no listener when the test is missing at start. The null result is never read
		// here, since only send delivers results.
		if(configured)
			dialog.addTest(new TestTierConfigurationEntry{ id = 8 }, null);
		// Showing the window creates its handle before the plug-in's controls are added and before
		// any result comes in.
		dialog.Show();
		dialog.loadPlugins(typeof(Plugin).Assembly);
		// Takes the first plug-in that loadPlugins found in the assembly.
		plugin = (Plugin)dialog.plugins[0];
		ctrl = (ServicesControl)plugin.control;
	}

	/* hands a result of test 8 to the listeners on a worker thread, as the host's test runner does */
	private void send(state state, string message, DataTable table = null){
		TestResult result = new TestResult{ state = state, message = message };
		if(table != null)
			((Hashtable)result.resultData)["servicesData"] = table;
		// The loop keeps pumping the UI thread's messages until the worker finishes, so work the
		// listeners hand to the window can run. Wait then rethrows any exception from the worker,
		// which fails the test.
		Task worker = Task.Run(() => dialog.setTestResult(8, result));
		while(!worker.IsCompleted)
			Application.DoEvents();
		worker.Wait();
	}

	/// <summary>
	/// Each row array fills the columns Name, StartMode, State and Result, in that order.
	/// </summary>
	private static DataTable services(params object[][] rows){
		DataTable table = new CatCheckerDataSet().Services;
		foreach(object[] row in rows)
			table.Rows.Add(row);
		return table;
	}

	/* the grid painted, each row's StartMode, State and Result colour */
	private Color[][] colours(DataTable table){
		send(state.nOK, "", table);
		DataGridView grid = ctrl.getDgvServices();
		grid.Refresh();
		Color[][] result = new Color[grid.Rows.Count][];
		// Cells 1 to 3 are read as StartMode, State and Result, so the grid is taken to keep the
		// table's column order.
		for(int i = 0; i < grid.Rows.Count; i++)
			result[i] = new Color[]{ grid.Rows[i].Cells[1].Style.BackColor, grid.Rows[i].Cells[2].Style.BackColor, grid.Rows[i].Cells[3].Style.BackColor };
		return result;
	}

	public void Dispose(){
		dialog.Dispose();
	}

	[Fact]
	public void startRegistersForTest8(){
		start(true);
		Assert.Equal("Services", plugin.name);
		Assert.Equal("Dienste", plugin.description);
		send(state.OK, "2 Dienste OK");
		Assert.Equal("2 Dienste OK", ctrl.getTxtServicesState().Text);
	}

	[Fact]
	public void noListenerWithoutTest8(){
		start(false);
		send(state.nOK, "1 von 2 Diensten weicht ab");
		Assert.Equal("", ctrl.getTxtServicesState().Text);
		Assert.Equal(state.neutral, plugin.state);
	}

	[Fact]
	public void initUIAddsServicesTab(){
		start(true);
		TabPage page = ((TabControl)dialog.Controls[0]).TabPages[0];
		Assert.Equal("Services", page.Text);
		Assert.Equal("Dienste", page.ToolTipText);
		Assert.Same(ctrl, page.Controls[0]);
		Assert.True(ctrl.Contains(ctrl.getTxtServicesState()));
		Assert.True(ctrl.Contains(ctrl.getStvServicesState()));
		Assert.True(ctrl.Contains(ctrl.getDgvServices()));
		Assert.NotNull(ctrl.conf);
	}

	[Fact]
	public void resultFillsTab(){
		start(true);
		DataTable table = services(new object[]{ "Spooler", "Auto", "Stopped (SOLL: Running)", "NOK" });
		send(state.nOK, "1 von 1 Diensten weicht ab", table);
		Assert.Equal("1 von 1 Diensten weicht ab", ctrl.getTxtServicesState().Text);
		Assert.Equal(state.nOK, ctrl.getStvServicesState().status);
		Assert.Same(table, ((DataView)ctrl.getDgvServices().DataSource).Table);
	}

	[Fact]
	public void resultWithoutTableKeepsGrid(){
		start(true);
		DataTable table = services(new object[]{ "Spooler", "Auto", "Running", "OK" });
		send(state.OK, "1 Dienst OK", table);
		send(state.OK, "keine Tabelle");
		Assert.Equal("keine Tabelle", ctrl.getTxtServicesState().Text);
		Assert.Same(table, ((DataView)ctrl.getDgvServices().DataSource).Table);
	}

	[Fact]
	public void gridHighlightsDeviations(){
		start(true);
		Color[][] rows = colours(services(
			new object[]{ "Spooler", "Auto", "Stopped (SOLL: Running)", "NOK" },
			new object[]{ "W32Time", "Manual", "Running", "OK" }));
		// In the first row, "Stopped (SOLL: Running)" marks State as colorNOK and "NOK" marks
		// Result. "Auto" has no marker, so StartMode stays Color.Empty.
		Assert.Equal(new Color[]{ Color.Empty, StateViewer.colorNOK, StateViewer.colorNOK }, rows[0]);
		Assert.Equal(new Color[]{ Color.Empty, Color.Empty, StateViewer.colorOK }, rows[1]);
	}

	[Fact]
	public void gridMarkRules(){
		start(true);
		Color[][] rows = colours(services(
			new object[]{ "A", "Manual (SOLL: Auto)", "Stopped (SOLL: Running) *", "unbekannt" },
			new object[]{ "B", DBNull.Value, DBNull.Value, DBNull.Value }));
		// A "(SOLL:" in StartMode is marked, but a State ending in " *" is not. A Result that is
		// neither OK nor NOK, DBNull included, gets colorNeutral.
		Assert.Equal(new Color[]{ StateViewer.colorNOK, Color.Empty, StateViewer.colorNeutral }, rows[0]);
		Assert.Equal(new Color[]{ Color.Empty, Color.Empty, StateViewer.colorNeutral }, rows[1]);
	}

	[Fact]
	public void stateRules(){
		start(true);
		send(state.running, "");
		Assert.Equal(state.running, plugin.state);
		send(state.OK, "");
		Assert.Equal(state.OK, plugin.state);
		send(state.running, "");
		// A later running result does not replace OK, and OK does not replace an earlier nOK.
		Assert.Equal(state.OK, plugin.state);
		send(state.nOK, "");
		Assert.Equal(state.nOK, plugin.state);
		send(state.OK, "");
		Assert.Equal(state.nOK, plugin.state);
	}

	[Fact]
	public void stateChangedOnChangeOnly(){
		start(true);
		int changes = 0;
		plugin.StateChanged += delegate { changes++; };
		send(state.OK, "");
		send(state.OK, "");
		// A repeated OK raises no second event. Only the first of the two resets raises one.
		Assert.Equal(1, changes);
		plugin.resetUI();
		plugin.resetUI();
		Assert.Equal(2, changes);
	}

	[Fact]
	public void resetUIClearsTab(){
		start(true);
		send(state.nOK, "1 von 1 Diensten weicht ab", services(new object[]{ "Spooler", "Auto", "Stopped (SOLL: Running)", "NOK" }));
		plugin.resetUI();
		Assert.Equal("", ctrl.getTxtServicesState().Text);
		Assert.Equal(state.neutral, ctrl.getStvServicesState().status);
		Assert.Null(ctrl.getDgvServices().DataSource);
		Assert.Equal(state.neutral, plugin.state);
		// After a reset the kept nOK is gone, so an OK is taken up again.
		send(state.OK, "");
		Assert.Equal(state.OK, plugin.state);
	}
}
