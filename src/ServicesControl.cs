/*
 * Shows the services check as a fixed-height strip above a read-only grid of service rows; the
 * strip holds a read-only message box and a state indicator. Plugin.setWmiServicesTestdata passes
 * results to UpdateControl, UpdateStateviewer and UpdateDataGridView through Control.Invoke, and
 * reaches the child controls through the get accessors. After that, the grid's Paint handler
 * colours cells from their text.
 */
using System;
using System.Data;
using System.Windows.Forms;
using CatChecker.PluginLibrary;
using CatChecker.UserInterface.Main;
using CatChecker.Library;
using CatChecker.Library.Log;
using CatChecker.TestLibrary;
using ServicesDataTable = CatChecker.Library.CatCheckerDataSet.ServicesDataTable;

namespace CatChecker.PluginServices{
	/// <summary> service plugin user interface class
	/// </summary>
	public class ServicesControl : System.Windows.Forms.UserControl, IPluginControl{
		private System.ComponentModel.IContainer components = null;
		
		/* labels tooltip */
		private System.Windows.Forms.ToolTip labelsToolTip;

		private System.Windows.Forms.GroupBox grpServices;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private System.Windows.Forms.DataGridView dgvServices;

		private ReadOnlyTextBox txtServicesState;
		private StateViewer stvServicesState;

		/// <summary>
		/// Builds the layout: splitContainer1 is split horizontally, and its top panel is fixed at
		/// 31 pixels and holds splitContainer2, with the text box on the left and the 30-pixel
		/// state viewer in the fixed right panel. The grid fills the bottom panel and does not
		/// allow rows to be added, deleted or edited.
		/// </summary>
		private void InitializeComponent(){
			this.grpServices = new System.Windows.Forms.GroupBox();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.txtServicesState = new CatChecker.Library.ReadOnlyTextBox();
			this.stvServicesState = new CatChecker.Library.StateViewer();
			this.dgvServices = new System.Windows.Forms.DataGridView();
			this.grpServices.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvServices)).BeginInit();
			this.SuspendLayout();
			//
			// grpServices
			//
			this.grpServices.Controls.Add(this.splitContainer1);
			this.grpServices.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grpServices.Location = new System.Drawing.Point(0, 0);
			this.grpServices.Name = "grpServices";
			this.grpServices.Size = new System.Drawing.Size(963, 648);
			this.grpServices.TabIndex = 0;
			this.grpServices.TabStop = false;
			//
			// splitContainer1
			//
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer1.IsSplitterFixed = true;
			this.splitContainer1.Location = new System.Drawing.Point(3, 16);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			//
			// splitContainer1.Panel1
			//
			this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
			//
			// splitContainer1.Panel2
			//
			this.splitContainer1.Panel2.Controls.Add(this.dgvServices);
			this.splitContainer1.Size = new System.Drawing.Size(957, 629);
			this.splitContainer1.SplitterDistance = 31;
			this.splitContainer1.TabIndex = 0;
			//
			// splitContainer2
			//
			this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainer2.IsSplitterFixed = true;
			this.splitContainer2.Location = new System.Drawing.Point(0, 0);
			this.splitContainer2.Name = "splitContainer2";
			//
			// splitContainer2.Panel1
			//
			this.splitContainer2.Panel1.Controls.Add(this.txtServicesState);
			//
			// splitContainer2.Panel2
			//
			this.splitContainer2.Panel2.Controls.Add(this.stvServicesState);
			this.splitContainer2.Size = new System.Drawing.Size(957, 31);
			this.splitContainer2.SplitterDistance = 919;
			this.splitContainer2.TabIndex = 0;
			//
			// txtServicesState
			//
			this.txtServicesState.BackColor = System.Drawing.Color.White;
			this.txtServicesState.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtServicesState.Location = new System.Drawing.Point(3, 8);
			this.txtServicesState.Name = "txtServicesState";
			this.txtServicesState.ReadOnly = true;
			this.txtServicesState.Size = new System.Drawing.Size(913, 22);
			this.txtServicesState.TabIndex = 0;
			//
			// stvServicesState
			//
			this.stvServicesState.BackColor = System.Drawing.Color.Transparent;
			this.stvServicesState.Dock = System.Windows.Forms.DockStyle.Left;
			this.stvServicesState.Location = new System.Drawing.Point(0, 0);
			this.stvServicesState.Name = "stvServicesState";
			this.stvServicesState.Size = new System.Drawing.Size(30, 31);
			this.stvServicesState.status = CatChecker.Library.StateViewer.state.neutral;
			this.stvServicesState.TabIndex = 0;
			//
			// dgvServices
			//
			this.dgvServices.AllowUserToAddRows = false;
			this.dgvServices.AllowUserToDeleteRows = false;
			this.dgvServices.AllowUserToResizeRows = false;
			this.dgvServices.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.dgvServices.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvServices.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgvServices.Location = new System.Drawing.Point(0, 0);
			this.dgvServices.Name = "dgvServices";
			this.dgvServices.ReadOnly = true;
			this.dgvServices.RowHeadersVisible = false;
			this.dgvServices.ShowCellErrors = false;
			this.dgvServices.ShowEditingIcon = false;
			this.dgvServices.ShowRowErrors = false;
			this.dgvServices.Size = new System.Drawing.Size(957, 594); /* fill parent container */
			this.dgvServices.TabIndex = 0;
			//
			// ServicesControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.grpServices);
			this.Name = "ui";
			this.Size = new System.Drawing.Size(963, 648);
			this.grpServices.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel1.PerformLayout();
			this.splitContainer2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
			this.splitContainer2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgvServices)).EndInit();
			this.ResumeLayout(false);
		}
		/// <summary>
		/// The Paint handler is attached here so the colouring is reapplied on every repaint of the
		/// grid, including after a new data source is bound.
		/// </summary>
		public ServicesControl(){
			InitializeComponent();

			/* create labels tooltip */
			this.labelsToolTip = new System.Windows.Forms.ToolTip(new System.ComponentModel.Container());

			/* register paint event handler */
			this.dgvServices.Paint += new System.Windows.Forms.PaintEventHandler(this.handleDgvServicesPaint);
		}

		/* IPluginControl interface methods */

		public void refreshParentContainerData(){ }

		/* delegate method for resetting background color of rows in dgvServices according to the content of column state */
		private void handleDgvServicesPaint(Object sender, PaintEventArgs e){
			// Columns are addressed from the right: the last holds the result text, and the two
			// before it are flagged when they contain "(SOLL:" without a "*". For example, a cell
			// containing both "(SOLL:" and "*" is not given the NOK colour.
			foreach(DataGridViewRow dgRow in this.dgvServices.Rows){
				if(!DBNull.Value.Equals(dgRow.Cells[dgRow.Cells.Count-2].Value)){
					if(dgRow.Cells[dgRow.Cells.Count-2].Value.ToString().Contains("(SOLL:") && !dgRow.Cells[dgRow.Cells.Count-2].Value.ToString().Contains("*")){
						dgRow.Cells[dgRow.Cells.Count-2].Style.BackColor = StateViewer.colorNOK;
					}
				}

				if(!DBNull.Value.Equals(dgRow.Cells[dgRow.Cells.Count-3].Value)){
					if(dgRow.Cells[dgRow.Cells.Count-3].Value.ToString().Contains("(SOLL:") && !dgRow.Cells[dgRow.Cells.Count-3].Value.ToString().Contains("*")){
						dgRow.Cells[dgRow.Cells.Count-3].Style.BackColor = StateViewer.colorNOK;
					}
				}

				// The result column is compared with the exact strings "OK" and "NOK"; DBNull and
				// any other value, such as "ok", get the neutral colour.
				if(DBNull.Value.Equals(dgRow.Cells[dgRow.Cells.Count-1].Value)){
					dgRow.Cells[dgRow.Cells.Count-1].Style.BackColor = StateViewer.colorNeutral;
				} else if(dgRow.Cells[dgRow.Cells.Count-1].Value.Equals("OK")){
					dgRow.Cells[dgRow.Cells.Count-1].Style.BackColor = StateViewer.colorOK;
				} else if(dgRow.Cells[dgRow.Cells.Count-1].Value.Equals("NOK")){
					dgRow.Cells[dgRow.Cells.Count-1].Style.BackColor = StateViewer.colorNOK;
				} else {
					dgRow.Cells[dgRow.Cells.Count-1].Style.BackColor = StateViewer.colorNeutral;
				}
			}
			
		}

		public delegate void UpdateTextHandler(Control MyControl, String text);
		/// <summary>
		/// Repeats the text as the control's tooltip so a message wider than the box can still be
		/// read in full. Callers marshal this onto the UI thread through Invoke with
		/// UpdateTextHandler.
		/// </summary>
		public void UpdateControl(Control MyControl, string text){
			MyControl.Text = text;

			/* add tooltip to control */
			this.labelsToolTip.SetToolTip(MyControl, MyControl.Text);

			MyControl.Refresh();
		}

		public delegate void UpdateStateviewHandler(StateViewer MyStateviewer, CatChecker.Library.StateViewer.state state);
		public void UpdateStateviewer(StateViewer MyStateviewer, CatChecker.Library.StateViewer.state state){
			MyStateviewer.status = state;
			MyStateviewer.Refresh();
		}

		public delegate void UpdateDataGridViewHandler(DataGridView MyDataGridView, Object data);
		/// <summary>
		/// Any data that is not a ServicesDataTable throws InvalidCastException. Binding a fresh
		/// DataView replaces the previous grid content, and the next Paint recolours the new rows.
		/// </summary>
		public void UpdateDataGridView(DataGridView MyDataGridView, Object data){
			ServicesDataTable dataTable = (ServicesDataTable)data;
			MyDataGridView.DataSource = new DataView(dataTable);
			MyDataGridView.Refresh();
		}

		/// <summary>
		/// These accessors let the plugin pass the child controls as arguments to its Invoke calls.
		/// </summary>
		public ReadOnlyTextBox getTxtServicesState(){
			return this.txtServicesState;
		}
		public DataGridView getDgvServices(){
			return this.dgvServices;
		}
		public StateViewer getStvServicesState(){
			return this.stvServicesState;
		}
		
		private CatChecker.PluginLibrary.ICallback _plugin;
		public CatChecker.PluginLibrary.ICallback myPlugin{
			get { return _plugin; }
			set { _plugin = value;}
		}
		private System.Windows.Forms.Form _parentContainer;
		public System.Windows.Forms.Form parentContainer{
			get { return _parentContainer; }
			set { _parentContainer = value;}
		}
		private XMLConfParser _conf;
		public XMLConfParser conf{
			get { return _conf; }
			set { _conf = value;}
		}
		public void run(){}

		protected override void Dispose(bool disposing){
			if (disposing && (components != null)){
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
