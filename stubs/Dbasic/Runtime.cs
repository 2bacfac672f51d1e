// Stands in for the Basic4ppc desktop runtime (its helpers in Dbasic): written from what b4p.cs calls.
using System.Collections;
using System.IO;
using System.Text;

namespace Dbasic
{
	public class CHtControls : Hashtable
	{
	}

	public class CCompareNumbers
	{
	}

	public class Other
	{
		public Other(b4p b4p)
		{
		}
		public string SubString(string s, int start, int count)
		{
			return s.Substring(start, count);
		}
	}

	public interface IStream
	{
		void Close();
	}

	public class CStreamReader : StreamReader, IStream
	{
		public CStreamReader(string path, Encoding encoding) : base(path, encoding)
		{
		}
	}
}
