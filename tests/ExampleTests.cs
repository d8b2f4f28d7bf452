/*
 * Runs the Example assembly's entry point with Console.Out swapped for a StringWriter, restored in
 * finally even if the entry point throws, then looks for four expected lines in the captured text.
 */
using System;
using System.IO;
using Xunit;

public class ExampleTests : ActSession {
	[Fact]
	public void ExampleDoesTheSyncHostsPart() {
		StringWriter pOut = new StringWriter();
		TextWriter pConsole = Console.Out;
		Console.SetOut(pOut);
		try {
			System.Reflection.Assembly.Load("Example").EntryPoint.Invoke(null, null);
		}
		finally {
			Console.SetOut(pConsole);
		}
		string sOut = pOut.ToString();
		Assert.Contains("Connect: True", sOut);
		Assert.Contains("contact: Ann Adams" + Environment.NewLine + "  contact: Bill Brown", sOut);
		Assert.Contains("GetUserList: Chris Huffman, Allison Mikola", sOut);
		Assert.Contains("stage 2: Closed, 100%", sOut);
	}
}
