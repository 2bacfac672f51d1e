// Stands in for ClassLibrary1, the author's library that hands a search to the operator's logging program
// (an outside desktop program, not rebuilt here): it prints the search it would hand over.
using System;

namespace ClassLibrary1
{
	public class Fics
	{
		public void SrcCallsign(string call)
		{
			Console.WriteLine("search callsign: " + call);
		}
		public void SrcDat(string stamp)
		{
			Console.WriteLine("search date: " + stamp);
		}
	}
}
