/*
 * Interface with a readable and writable Program string and Arguments string, which implementing
 * actions store.
 */
using System.Windows.Forms;
namespace RalnoVia.Firefly.Core
{
	using RalnoVia.Firefly.Remote;
	using RalnoVia.Firefly.UI;
	using RalnoVia.Util;
	using RalnoVia.Util.Helpers;

	public interface LaunchableAction
	{
		string Program
		{
			set;
			get;
		}

		string Arguments
		{
			set;
			get;
		}
	}
}
