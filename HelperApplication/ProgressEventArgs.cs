// ProgressEventArgs.cs: RalnoVia.BeyondMedia.HelperApp.ProgressEventArgs, what CabinetFile.Extract tells its
// ProgressEventHandler before it writes each file: how many files are done, the file's name in the cabinet and
// where it is about to be written (the handler may change that).
namespace RalnoVia.BeyondMedia.HelperApp
{
	public class ProgressEventArgs
	{
		private int _completed;
		private string _compressedFileName;
		private string _extractedFileName;

		public ProgressEventArgs(int completed, string compressedFileName, string extractedFileName)
		{
			_completed = completed;
			_compressedFileName = compressedFileName;
			_extractedFileName = extractedFileName;
		}

		/// <summary>Files extracted so far</summary>
		public int Completed
		{
			get { return _completed; }
		}

		/// <summary>Name of the file in the cabinet</summary>
		public string CompressedFileName
		{
			get { return _compressedFileName; }
		}

		/// <summary>Full path the file is written to</summary>
		public string ExtractedFileName
		{
			get { return _extractedFileName; }
			set { _extractedFileName = value; }
		}
	}
}
