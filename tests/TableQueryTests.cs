/*
 * Runs table queries against stubs/SqlServer/tds_server.py. Each test gets a fresh SQLite file
 * with a three-row CONTACT table, served by that script, and the session connects to it through
 * the DATABASEHOST and USEALTLOGIN flags. Queries are opened for a handle, stepped row by row and
 * freed.
 */
using System;
using System.Diagnostics;
using System.IO;
using TalsaRa;
using Xunit;

public unsafe class TableQueryTests : ActSession, IDisposable {
	readonly Process m_pServer;

	public TableQueryTests() {
		string sDb = Path.Combine(m_sFolder, "act.db"), sRepo = AppDomain.CurrentDomain.BaseDirectory;
		// Climbs from the test binaries' folder to the one holding stubs.
		while (!Directory.Exists(Path.Combine(sRepo, "stubs"))) { sRepo = Path.GetDirectoryName(sRepo.TrimEnd('/', '\\')); }
		Run("python3", "-c \"import sqlite3, sys; sqlite3.connect(sys.argv[1]).executescript(sys.argv[2])\" " + sDb + " \"CREATE TABLE CONTACT(NAME, CITY, AGE); INSERT INTO CONTACT VALUES ('Ann', 'Oslo', 30), ('Bob', 'Rome', 40), ('Cid', 'Oslo', NULL);\"").WaitForExit();
		m_pServer = Run("python3", Path.Combine(sRepo, "stubs", "SqlServer", "tds_server.py") + " 0 " + sDb);
		// The second ':'-separated part of the server's first output line is taken as its port.
		string sPort = m_pServer.StandardOutput.ReadLine().Split(':')[1];
		Assert.True(Flag('X', "DATABASEHOST=127.0.0.1," + sPort, true));
		Assert.True(Flag('X', "USEALTLOGIN", true));
		Assert.True(Connect());
	}

	static Process Run(string sFile, string sArgs) => Process.Start(new ProcessStartInfo(sFile, sArgs) { UseShellExecute = false, RedirectStandardOutput = true });

	/// <summary>
	/// The class lists IDisposable again, so this new Dispose is the one called through the
	/// interface. It ends the server before the base deletes the folder holding act.db.
	/// </summary>
	public new void Dispose() {
		m_pServer.Kill();
		m_pServer.WaitForExit();
		base.Dispose();
	}

	static int Start(string sTable, string sFields, string sFilter) {
		int iHandle = 0;
		Assert.True(Module1.StartTableQuery(S(sTable), S(sFields), S(sFilter), &iHandle));
		return iHandle;
	}

	static string Value(int iHandle, int iColumn) => Text(p => Module1.GetTableRecordValue(iHandle, iColumn, (char*)p, 4096));

	[Fact]
	public void QueryWalksTheMatchingRows() {
		int iHandle = Start("CONTACT", "NAME, AGE", "CITY = 'Oslo'"), iCount;
		Assert.True(Module1.GetTableRecordFieldCount(iHandle, &iCount));
		Assert.Equal(2, iCount);
		Assert.Equal("NAME,AGE", Text(p => Module1.GetTableRecordFieldName(iHandle, 0, (char*)p, 4096)) + "," + Text(p => Module1.GetTableRecordFieldName(iHandle, 1, (char*)p, 4096)));
		Assert.True(Module1.NextTableRecord(iHandle));
		Assert.Equal("Ann 30", Value(iHandle, 0) + " " + Value(iHandle, 1));
		// Cid's NULL AGE reads as an empty string, while a column past the field list gives null.
		Assert.Null(Value(iHandle, 2));
		Assert.True(Module1.NextTableRecord(iHandle));
		Assert.Equal("Cid ", Value(iHandle, 0) + " " + Value(iHandle, 1));
		Assert.False(Module1.NextTableRecord(iHandle));
		Assert.True(Module1.FreeTableQuery(iHandle));
		// A freed handle no longer steps or frees.
		Assert.False(Module1.NextTableRecord(iHandle));
		Assert.False(Module1.FreeTableQuery(iHandle));
	}

	[Fact]
	public void QueriesWithoutFieldListOrFilterKeepTheirOwnHandles() {
		// An empty field list gives all three columns and an empty filter all three rows; freeing
		// the second handle leaves the first usable.
		int iFirst = Start("CONTACT", "", ""), iSecond = Start("CONTACT", "CITY", ""), iCount, iRows = 0;
		Assert.NotEqual(iFirst, iSecond);
		Assert.True(Module1.GetTableRecordFieldCount(iFirst, &iCount));
		Assert.Equal(3, iCount);
		Assert.True(Module1.FreeTableQuery(iSecond));
		while (Module1.NextTableRecord(iFirst)) { iRows++; }
		Assert.Equal(3, iRows);
	}

	[Fact]
	public void QueryOnAMissingTableFails() {
		int iHandle = 0;
		Assert.False(Module1.StartTableQuery(S("NOPE"), S("NAME"), S(""), &iHandle));
		Assert.Contains("no such table: NOPE", LastError(out int iType));
	}
}
