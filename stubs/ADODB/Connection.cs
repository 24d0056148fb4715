// Stand-in for the ADODB COM interop (no COM on Linux): a connection that only carries the connection string the data link dialog edits.
namespace ADODB
{
	public interface Connection
	{
		string ConnectionString { get; set; }
	}

	public class ConnectionClass : Connection
	{
		private string _ConnectionString = string.Empty;

		public string ConnectionString
		{
			get { return _ConnectionString; }
			set { _ConnectionString = value; }
		}
	}
}
