/* Stand-in for the host's library: only the members that the plug-ins call. */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace CatChecker.Library{
	/// <summary> a light in the colour of a test's state
	/// </summary>
	public class StateViewer : UserControl{
		public enum state{ neutral, running, OK, nOK }

		public static Color colorOK = Color.LightGreen;
		public static Color colorNOK = Color.Tomato;
		public static Color colorNeutral = Color.LightGray;

		private state _status = state.neutral;
		public state status{
			get { return _status; }
			set { _status = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e){
			base.OnPaint(e);
			Color color = colorNeutral;
			if(_status == state.OK) color = colorOK;
			else if(_status == state.nOK) color = colorNOK;
			else if(_status == state.running) color = Color.Yellow;
			using(SolidBrush brush = new SolidBrush(color)){
				e.Graphics.FillEllipse(brush, 2, 2, Width - 5, Height - 5);
			}
		}
	}

	public class ReadOnlyTextBox : TextBox{ }

	public class LoginItem{ }

	/// <summary> a plug-in's configuration, read from &lt;name&gt;.xml beside the program
	/// </summary>
	public class XMLConfParser{
		public XmlDocument document = new XmlDocument();

		public XMLConfParser(string name, bool create){
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".xml");
			if(File.Exists(file))
				document.Load(file);
		}
	}

	/// <summary> the typed data set of the tests' results
	/// </summary>
	public class CatCheckerDataSet : DataSet{
		private ServicesDataTable tableServices = new ServicesDataTable();

		public CatCheckerDataSet(){
			DataSetName = "CatCheckerDataSet";
			Tables.Add(tableServices);
		}
		public ServicesDataTable Services{
			get { return tableServices; }
		}

		/* the checked services: the last column holds OK or NOK, the two before it the checked values */
		public class ServicesDataTable : DataTable{
			public ServicesDataTable() : base("Services"){
				foreach(string column in new string[]{ "Name", "StartMode", "State", "Result" })
					Columns.Add(column);
			}
		}
	}
}

namespace CatChecker.Library.Log{
	public interface ILogger{
		void error(string message);
	}

	public class LoggerFactory{
		public static ILogger getInstance(Type type){
			return new ConsoleLogger(type.Name);
		}

		/* writes to standard error */
		private class ConsoleLogger : ILogger{
			private string name;
			public ConsoleLogger(string name){ this.name = name; }
			public void error(string message){
				Console.Error.WriteLine(name + ": " + message);
			}
		}
	}
}
