/* Stand-in for the host's plug-in library: only the members that the plug-ins call. */
using System;
using System.Windows.Forms;
using CatChecker.Library;

namespace CatChecker.PluginLibrary{
	public delegate void StateChangedEventHandler(object sender, EventArgs e);

	/* the host's side of a plug-in; the main window implements it */
	public interface ICallback{ }

	/// <summary> what the host calls on each plug-in
	/// </summary>
	public interface IPlugin{
		string name{ get; }
		string description{ get; }
		StateViewer.state state{ get; }
		event StateChangedEventHandler StateChanged;
		void Start(ICallback callback, ref Form frm, ref LoginItem id);
		void initUI();
		void resetUI();
	}

	/// <summary> the control that a plug-in shows in its tab
	/// </summary>
	public interface IPluginControl{
		ICallback myPlugin{ get; set; }
		Form parentContainer{ get; set; }
		XMLConfParser conf{ get; set; }
		void refreshParentContainerData();
		void run();
	}

	public abstract class AbstractPlugin{
		/* clear what the tab shows: texts, state lights and grids */
		protected void resetUI(Control parent){
			foreach(Control ctrl in parent.Controls){
				if(ctrl is TextBox){
					ctrl.Text = "";
				} else if(ctrl is StateViewer){
					((StateViewer)ctrl).status = StateViewer.state.neutral;
				} else if(ctrl is DataGridView){
					((DataGridView)ctrl).DataSource = null;
				}
				resetUI(ctrl);
			}
		}
	}
}
