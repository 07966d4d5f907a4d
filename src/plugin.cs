/*
 * Connects the services check to the main dialog. Start stores the callback, form and login item
 * and registers a result listener, and initUI builds a ServicesControl and adds it as a tab. Each
 * test result then updates the plugin state and is pushed to that control on its UI thread. The
 * form given to Start must be a mainDialog, because registration and tab creation cast it. resetUI
 * clears the state, and StateChanged is raised only when the state value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using CatChecker.PluginLibrary;
using CatChecker.Library;
using CatChecker.Library.Log;
using CatChecker.TestLibrary;
using ServicesDataTable = CatChecker.Library.CatCheckerDataSet.ServicesDataTable;
using state = CatChecker.Library.StateViewer.state;

namespace CatChecker.PluginServices{
	/// <summary> services plugin class
	/// </summary>
	public class Plugin : AbstractPlugin, IPlugin
	{
		private System.Windows.Forms.Form m_frm;
		private CatChecker.Library.LoginItem m_loginItem;

		private ILogger logger = LoggerFactory.getInstance(typeof(Plugin));
		private ICallback m_callback = null;
		private state m_state = state.neutral;
		private StateChangedEventHandler StateChangedEvent;

		private TestResultListener wmiServicesTestListener = null;

		public Plugin(){
		}
		public string description
		{
			get{
				return "Dienste";
			}
		}
		public string name{
			get{
				return "Services";
			}
		}
		public state state{
			get{
				return m_state;
			}
		}
		/// <summary>
		/// Subscribers are combined into StateChangedEvent with a compare-exchange loop instead of
		/// a lock. If another thread swaps the delegate between the read and the exchange, the loop
		/// rereads and combines again, so a concurrent subscription is not lost.
		/// </summary>
		public event StateChangedEventHandler StateChanged
		{
			add
			{
				StateChangedEventHandler stateChangedHandler;
				StateChangedEventHandler newStateChangedHandler;
				
				do
				{
					stateChangedHandler = StateChangedEvent;
					
					newStateChangedHandler = (StateChangedEventHandler)System.Delegate.Combine(stateChangedHandler, value);
					
				} while (System.Threading.Interlocked.CompareExchange(ref StateChangedEvent,
				                                                      newStateChangedHandler,
				                                                      stateChangedHandler) != stateChangedHandler);
			}
			// Same retry loop as add, using Delegate.Remove.
			remove
			{
				StateChangedEventHandler stateChangedHandler;
				StateChangedEventHandler newStateChangedHandler;
				
				do
				{
					stateChangedHandler = StateChangedEvent;
					
					newStateChangedHandler = (StateChangedEventHandler)System.Delegate.Remove(stateChangedHandler, value);
					
				}while (System.Threading.Interlocked.CompareExchange(ref StateChangedEvent,
				                                                     newStateChangedHandler,
				                                                     stateChangedHandler) != stateChangedHandler);
			}
		}
		/// <summary>
		/// From neutral or running, any incoming state is taken as is. From OK, only nOK replaces
		/// it, and nOK is never left. The state changes again only through resetPluginState.
		/// StateChanged is raised whenever the state takes another value.
		/// </summary>
		private void updatePluginState(state state){
			// Example: OK followed by running stays OK; OK followed by nOK becomes nOK and raises
			// StateChanged; a later OK leaves it at nOK.
			state old = m_state;
			if(m_state == state.neutral){
				m_state = state;
			}
			else if(m_state == state.running){
				m_state = state;
			}
			else if(m_state == state.OK && state == state.nOK){
				/* update state */
				m_state = state.nOK;
			}
			if(m_state != old) StateChangedEvent?.Invoke(this, EventArgs.Empty);
		}
		public IPluginControl control { get; set; }
		/// <summary>
		/// The listener is registered immediately. A result that arrives before initUI has created
		/// the control still updates the state, but the Invoke on the null control then fails and
		/// is only logged.
		/// </summary>
		public void Start(ICallback callback, ref System.Windows.Forms.Form frm, ref LoginItem id){
			m_callback = callback;
			m_frm = frm;
			m_loginItem = id;
			registerTestStateListener();
		}
		public void initUI(){
			control = new ServicesControl();
			control.myPlugin = m_callback;
			// The configuration section name is the lower-cased plugin name, "services".
			control.conf = new XMLConfParser(name.ToLower(),false);
			control.parentContainer = m_frm;
			System.Windows.Forms.UserControl ctrl = (System.Windows.Forms.UserControl)control;

			((UserInterface.Main.mainDialog)m_frm).addTabPage(ref ctrl, name, description);
		}
		public void resetUI(){
			base.resetUI((System.Windows.Forms.Control)control);

			resetPluginState();
		}
		/// <summary>
		/// Unlike updatePluginState, this returns any state, including nOK, to neutral.
		/// </summary>
		public void resetPluginState(){
			state old = m_state;
			m_state = state.neutral;
			if(m_state != old) StateChangedEvent?.Invoke(this, EventArgs.Empty);
		}
		public void registerTestStateListener(){
			wmiServicesTestListener = new TestResultListener();
			wmiServicesTestListener.testResultAvailable += new TestResultListener.testResultAvailableEventHandler(setWmiServicesTestdata);
			wmiServicesTestListener.testConfiguration = ((UserInterface.Main.mainDialog)m_frm).getTestConfigurationByIdForPlugin(8);

			// If the main dialog returns no configuration for this id, the listener is not
			// registered, so it never delivers results here.
			if(wmiServicesTestListener.testConfiguration != null)
				((UserInterface.Main.mainDialog)m_frm).registerTestResultListenerFromPlugin(wmiServicesTestListener);
		}
		public void setWmiServicesTestdata(TestTierConfigurationEntry testConf, TestResult testResult){
			// Both casts run outside the try, so a resultData that is not a Hashtable throws back
			// to the listener's caller.
			Hashtable data = (Hashtable) testResult.resultData;
			ServicesControl ctrl = (ServicesControl) control;

			// The state is updated before the UI, so StateChanged subscribers see it even if the
			// Invoke calls then fail. An InvalidOperationException from Invoke, such as when the
			// control has no window handle, is dropped silently; any other exception is logged.
			try{
				updatePluginState(testResult.state);
	
				ctrl.Invoke(new ServicesControl.UpdateTextHandler(ctrl.UpdateControl), ctrl.getTxtServicesState(), testResult.message);
				ctrl.Invoke(new ServicesControl.UpdateStateviewHandler(ctrl.UpdateStateviewer), ctrl.getStvServicesState(), testResult.state);

				ServicesDataTable servicesData = (ServicesDataTable)data["servicesData"];

				// A result without a "servicesData" entry leaves the previously bound rows in the
				// grid, while the message and indicator are still updated.
				if(servicesData != null){
					ctrl.Invoke(new ServicesControl.UpdateDataGridViewHandler(ctrl.UpdateDataGridView), ctrl.getDgvServices(), servicesData);
				}
			} catch(System.InvalidOperationException){
			}	catch(Exception e){
				logger.error(e.ToString());
			}
		}
	}
}
