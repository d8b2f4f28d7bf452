/*
 * Runs an ad hoc SELECT against the ACT! database's SQL Server and hands out integer handles to
 * the open reader. StartTableQuery builds a connection string from the host and database fields,
 * using a SQL login when m_bUseAltLogin is set and Windows integrated security otherwise. It opens
 * the reader with CloseConnection, so closing the reader also closes the connection, and stores
 * the reader under a new handle. The other methods look up the handle through CallReader. Each
 * row's values are readable only after NextTableRecord has returned true for that row.
 */
using System;
using System.Data;
using System.Data.SqlClient;

internal partial class SellazaAct7FW {
	protected string m_sUserName = null;
	protected string m_sUserPWD = null;

	// HANDLE STARTTABLEQUERY: SELECT <fields> FROM <table> [WHERE <filter>] on ACT!'s SQL Server
	public bool StartTableQuery(string sTable, string sFieldList, string sFilter, ref int iHandle) {
		bool bRC = false;
		SqlConnection pConnection = null;
		try {
			SqlConnectionStringBuilder pBuilder = new SqlConnectionStringBuilder();
			pBuilder.DataSource = m_sDatabaseHost ?? "";
			pBuilder.InitialCatalog = m_sDatabaseName ?? "";
			pBuilder.Encrypt = false;
			if (m_bUseAltLogin == true) {
				pBuilder.UserID = m_sUserName ?? "";
				pBuilder.Password = m_sUserPWD ?? "";
			}
			else {
				pBuilder.IntegratedSecurity = true;
			}

			// The text is joined as given. For example, table T, an empty field list and filter
			// x=1 give "SELECT * FROM T WHERE x=1".
			string sSql = "SELECT " + (String.IsNullOrEmpty(sFieldList) ? "*" : sFieldList) + " FROM " + sTable;
			if (String.IsNullOrEmpty(sFilter) == false) { sSql += " WHERE " + sFilter; }

			pConnection = new SqlConnection(pBuilder.ConnectionString);
			pConnection.Open();
			SqlCommand pCommand = new SqlCommand(sSql, pConnection);
			SqlDataReader pReader = pCommand.ExecuteReader(CommandBehavior.CloseConnection);
			// Handles count up from the last one issued, so each successful query gets a new
			// number.
			iHandle = ++m_iLastTableConnectionHandle;
			m_dictionarySqlTableReaders[iHandle] = pReader;
			bRC = true;
		}
		catch (Exception exc) {
			Module1.SellazaErrorLogWrite("Exception: SellazaAct7Framework::StartTableQuery(String, String, String, int)");
			Module1.SellazaErrorLogWrite(exc.ToString(), exc);
			// Closes the connection if the failure came after it was opened but before the reader
			// took it over.
			if (pConnection != null) { pConnection.Close(); }
		}
		return (bRC);
	}

	// Runs a call on the reader of a table query; an unknown handle or an exception answers false.
	protected bool CallReader(int iHandle, string sMethod, Action<SqlDataReader> pCall) {
		SqlDataReader pReader;
		// An unknown handle returns false without calling Call.
		return m_dictionarySqlTableReaders.TryGetValue(iHandle, out pReader) && Call(sMethod + "(" + iHandle + ")", false, () => { pCall(pReader); return true; });
	}

	// HANDLE NEXTTABLERECORD
	public bool NextTableRecord(int iHandle) {
		bool bRC = false;
		// False both at the end of the rows and on an error, so a caller cannot tell the two
		// apart.
		return CallReader(iHandle, "NextTableRecord", pReader => bRC = pReader.Read()) && bRC;
	}

	// HANDLE GETTABLERECORDFIELDCOUNT
	public bool GetTableRecordFieldCount(int iHandle, ref int iCount) {
		int iRC = 0;
		bool bRC = CallReader(iHandle, "GetTableRecordFieldCount", pReader => iRC = pReader.FieldCount);
		// On failure the ref argument is left unchanged.
		if (bRC) { iCount = iRC; }
		return bRC;
	}

	// HANDLE GETTABLERECORDFIELDNAME
	public bool GetTableRecordFieldName(int iHandle, int iColumn, ref string sName) {
		string sRC = null;
		bool bRC = CallReader(iHandle, "GetTableRecordFieldName", pReader => sRC = pReader.GetName(iColumn));
		if (bRC) { sName = sRC; }
		return bRC;
	}

	// HANDLE GETTABLERECORDVALUE: the value as a string, null for DBNull
	public bool GetTableRecordValue(int iHandle, int iColumn, ref string sValue) {
		string sRC = null;
		// Non-null values are formatted in the current culture, unlike the table fields, which use
		// the invariant culture.
		bool bRC = CallReader(iHandle, "GetTableRecordValue", pReader => sRC = pReader.IsDBNull(iColumn) ? null : Convert.ToString(pReader.GetValue(iColumn)));
		if (bRC) { sValue = sRC; }
		return bRC;
	}
}
