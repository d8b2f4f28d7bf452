using System;
using System.IO;
using System.Runtime.InteropServices;
using TalsaRa;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a new session, as the sync host does, over a new database file of the ACT! stand-in.
public unsafe abstract class ActSession : IDisposable {
	/// <summary>
	/// Each session gets its own folder, so database files never collide between tests; Dispose
	/// deletes it with everything in it.
	/// </summary>
	protected readonly string m_sFolder = Path.Combine(Path.GetTempPath(), "sellaza-test-" + Guid.NewGuid().ToString("N"));
	protected string DatabaseFile => Path.Combine(m_sFolder, "Test.pad");

	protected ActSession() {
		Directory.CreateDirectory(m_sFolder);
		File.WriteAllText(DatabaseFile, "<database><user name='Chris Huffman' logon='chris' password='secret'/><user name='Allison Mikola' logon='allison'/>"
			+ "<process name='Standard Sales'><stage name='Prospect' description='First call' probability='10'/><stage name='Closed' probability='100'/></process>"
			+ "<process name='Service' status='1'><stage name='Renewal' probability='50'/></process>"
			+ "<activitytype name='Call'/><activitytype name='Meeting'/><activitytype name='To-do'/></database>");
		// Module1 keeps its state in static fields, which is why each session clears them here and
		// why parallel test runs are disabled above.
		Module1.ObjAct7APIWrapper = null;
		Module1.g_tcLogPath = null;
		Module1.g_tcErrorLogPath = null;
		Assert.False(Module1.SetFlag((sbyte)'X', S("START"), true));
	}

	public void Dispose() {
		Directory.Delete(m_sFolder, true);
	}

	// A zero-ended UTF-16 copy of s, as the host passes it (left to the process's end).
	protected static char* S(string s) => (char*)Marshal.StringToHGlobalUni(s);

	// Calls a Module1 function that fills a string buffer; null when it answers false.
	protected static string Text(Func<IntPtr, bool> pCall) {
		// 4097 chars: the 4096 passed as the size to Module1, plus one for the ending zero.
		char* szRes = stackalloc char[4097];
		// new string(char*) reads up to the first zero char, so the buffer must be zero-ended when
		// the call answers true.
		return pCall((IntPtr)szRes) ? new string(szRes) : null;
	}

	/// <summary>
	/// The default password matches the 'chris' user in the file written above; any other makes
	/// LogOn throw InvalidLogonException.
	/// </summary>
	protected bool Connect(string sPassword = "secret") => Module1.Connect(S(DatabaseFile), S("chris"), S(sPassword));
	protected static bool Flag(char cType, string sFlag, bool bValue) => Module1.SetFlag((sbyte)cType, S(sFlag), bValue);
	protected static string Field(char cType, string sName) => Text(p => Module1.GetFieldAsString((sbyte)cType, S(sName), (char*)p, 4096));
	protected static bool Set(char cType, string sName, string sValue) => Module1.SetStringField((sbyte)cType, S(sName), S(sValue));

	protected static string LastError(out int iType) {
		int* piType = stackalloc int[1];
		string s = Text(p => Module1.GetLastACTError((char*)p, 4096, piType));
		iType = *piType;
		return s;
	}

	// Adds a record with the string fields given as name, value pairs; gives back its ID.
	protected static string Add(char cType, params string[] psFields) {
		Assert.True(Module1.AddRecord((sbyte)cType));
		// psFields must hold an even count; with an odd count, the last name has no value and
		// indexing past the end throws.
		for (int i = 0; i < psFields.Length; i += 2) {
			Assert.True(Set(cType, psFields[i], psFields[i + 1]));
		}
		Assert.True(Module1.SaveRecord((sbyte)cType, true));
		return Field(cType, "ID");
	}

	// The values of one field over the sorted records, walked with MoveFirst and MoveNext.
	protected static string Walk(char cType, string sField) {
		string sList = "";
		// The walk leaves the last record current, at position Count - 1.
		for (bool bMore = Module1.MoveFirst((sbyte)cType); bMore; bMore = Module1.MoveNext((sbyte)cType)) {
			sList += (sList.Length > 0 ? "," : "") + Field(cType, sField);
		}
		return sList;
	}
}
