/*
 * Wraps one ACT! framework session behind calls that name a record table by a one-letter type
 * code, so callers never hold framework objects. The constructor builds one table object per
 * letter, all sharing the same framework instance, and GetTable maps each letter to its table.
 * Most public methods pass through Call or CallTable, which log any exception and return a fixed
 * default. Connect must succeed before tables, users, stages or preferences are read. Group
 * filtering keeps the chosen groups in m_gGroups and pushes the current one into the contact and
 * opportunity tables as their filter group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Act.Shared.Collections;
using Act.Framework;

using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Activities;
using Act.Framework.Groups;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Framework.Notes;
using Act.Framework.Preferences;

using SellazaAct7;
using SellazaAct7Lists;
using System.Data.SqlClient;

internal partial class SellazaAct7FW {
	/// <summary>
	/// The one framework session; every table built in the constructor receives this same instance,
	/// so logging on through Connect serves all of them.
	/// </summary>
	protected ActFramework m_pActFW = null;
	protected SellazaAct7Table m_pContactTable = null;
	protected SellazaAct7Table m_pDateBookTable = null;
	protected SellazaAct7Table m_pToDoTable = null;
	protected SellazaAct7Table m_pNoteTable = null;
	protected SellazaAct7Table m_pHistoryTable = null;
	protected SellazaAct7Table m_pSecondaryContactTable = null;
	protected SellazaAct7Table m_pMemoTable = null;
	protected SellazaAct7Table m_pOpportunityTable = null;
	protected SellazaAct7Table m_pCompanyTable = null;
	protected SellazaAct7Table m_pGroupTable = null;
	/// <summary>
	/// Groups chosen by SetGroups, in the order their IDs were given; SetCurrentGroupIndex stores
	/// an index into this list on a table. Null until SetGroups runs.
	/// </summary>
	protected ArrayList m_gGroups = null;

	protected int m_iExceptionType = 0;
	protected string m_psLastError = "";

	// Storage Variables
	protected ArrayList m_psLocaleAttempts;
	protected int m_iOnLocaleAttempt;
	protected int m_iCounter;

	/// <summary>
	/// Open readers keyed by an integer handle; FreeTableQuery closes and forgets one by its
	/// handle.
	/// </summary>
	protected Dictionary<int, SqlDataReader> m_dictionarySqlTableReaders = new Dictionary<int, SqlDataReader>();
	protected int m_iLastTableConnectionHandle = 0;

	/// <summary>
	/// Filled by SetFlag or Connect; Connect fills the database name from the file name only while
	/// it is still null, so a DATABASENAME= flag set earlier wins.
	/// </summary>
	protected string m_sDatabaseName = null;
	protected string m_sDatabaseHost = null;
	protected string m_sDatabaseType = null;
	protected bool m_bUseAltLogin = false;

	// Constructor
	public SellazaAct7FW() {
		m_pActFW = new Act.Framework.ActFramework();
		m_pContactTable = new SellazaAct7ContactTable(m_pActFW);
		m_pDateBookTable = new SellazaAct7ActivityTable(m_pActFW);
		// Date book and to-do use two separate activity-table instances, so each letter keeps its
		// own sort, position and current record.
		m_pToDoTable = new SellazaAct7ActivityTable(m_pActFW);
		m_pNoteTable = new SellazaAct7NoteTable(m_pActFW);
		m_pHistoryTable = new SellazaAct7HistoryTable(m_pActFW);
		// Same class as the contact table; this instance is marked secondary below, as the memo
		// table is marked memo.
		m_pSecondaryContactTable = new SellazaAct7ContactTable(m_pActFW);
		m_pMemoTable = new SellazaAct7NoteTable(m_pActFW);
		m_pOpportunityTable = new SellazaAct7OpportunityTable(m_pActFW);
		m_pCompanyTable = new SellazaAct7CompanyTable(m_pActFW);
		m_pGroupTable = new SellazaAct7GroupTable(m_pActFW);
		m_iExceptionType = 0;
		m_psLastError = "";
		m_gGroups = null;

		// set up secondary contact flag
		(m_pSecondaryContactTable as SellazaAct7ContactTable).m_bIsSecondary = true;

		// set up memo flag
		(m_pMemoTable as SellazaAct7NoteTable).m_bIsMemo = true;

		// Set Storage Variable
		m_psLocaleAttempts = null;
		m_iOnLocaleAttempt = -1;
		m_iCounter = 0;
		m_dictionarySqlTableReaders = new Dictionary<int, SqlDataReader>();
		m_iLastTableConnectionHandle = 0;
		m_bUseAltLogin = false;
		m_sDatabaseName = null;
		m_sDatabaseHost = null;
		m_sDatabaseType = null;
	}

	public bool Connect(string sActDB, string sUserName, string sUserPWD) {
        // Passing a null host leaves any host set earlier by SetFlag in place.
        bool bRC = Connect(sActDB, sUserName, sUserPWD, null);
        return bRC;
    }

	// HANDLE GETFIELDASDOUBLE
	public double GetFieldAsDouble(sbyte cType, string sName) {
		double fRC = 0;
        SellazaAct7Table pTable;
		try {
			// An unknown letter gives a null table: the assert fires in debug builds and the call
			// answers 0.
			pTable = GetTable(cType);
			Debug.Assert(pTable != null);
			if (pTable != null) { fRC = pTable.GetFieldAsDouble(sName); }
		}
		catch (Exception exc) {
			// Unlike CallTable, this path logs the field name and type letter on failure, and
			// still answers 0.
			Module1.SellazaErrorLogWrite("Exception: SellazaAct7Framework::GetFieldAsDouble(char, String)");
			Module1.SellazaErrorLogWrite("Field: " + sName + ", Type: " + cType);
			if (exc != null) { Module1.SellazaErrorLogWrite(exc.ToString(), exc); }
		}
		return fRC;
	}

	// HANDLE GETFIELDASBINARY
    public byte[] GetFieldAsBinary(sbyte cType, string sName) {
		byte[] pabRC = null;
        SellazaAct7Table pTable;

		try {
			pTable = GetTable(cType);
			Debug.Assert(pTable != null);
			if (pTable != null) {
				pabRC = pTable.GetFieldAsBinary(sName);
			}
		}
		catch (Exception exc) {
			Module1.SellazaErrorLogWrite("Exception: SellazaAct7Framework::GetFieldAsBinary(char, String)");
			Module1.SellazaErrorLogWrite("Field: " + sName + ", Type: " + cType);
			if (exc != null) {
				Module1.SellazaErrorLogWrite(exc.ToString(), exc);
			}
		}
		return pabRC;
	}

	//HANDLE FIX MEMORY
	public void FixMemory() {
		// Forces a full collection, then blocks until the finalizers it queued have run.
		GC.Collect();
		GC.WaitForPendingFinalizers();
	}

	public string GetPreferenceName(int iSectionType, string sPreferenceName) {
		string sSection;
		string sValue;
		string sSectionName = null;

		// Section type 0 uses the name as given; types 1 and 2 prefix it with the current user's
		// ID and a section tag.
		if (iSectionType == 0) {
			return sPreferenceName;
		}

		switch (iSectionType) {
			case 1:
				sSectionName = "ACTOUTLOOKSYNC";
				break;

			case 2:
				sSectionName = "GI";
				break;
		}

		sSection = m_pActFW.CurrentUser.ID.ToString();
		sSection = sSection.ToUpper();

		// Needs a logged-on session, since it reads the current user. Example: section 2 and name
		// X give the upper-cased user ID followed by _GI_X.
		sValue = sSection + "_" + sSectionName + "_" + sPreferenceName;
		return sValue;
	}

	public int GetOpportunityStageCount() {
		StageList pStages;
		pStages = m_pActFW.StageManager.GetStages();
		return pStages.Length;
	}

	public int GetOpportunityProcessCount() {
		return m_pActFW.StageManager.Processes.Length;
	}

	public bool FreeTableQuery(int iHandle) {
		bool bRC = false;
		// An unknown handle answers false and touches nothing; a known one is closed before
		// removal so the reader's resources are released.
		if (m_dictionarySqlTableReaders.ContainsKey(iHandle) == true) {
			m_dictionarySqlTableReaders[iHandle].Close();
			m_dictionarySqlTableReaders.Remove(iHandle);
			bRC = true;
		}
		return (bRC);
	}

	// Logs on to the ACT! database whose file is named; the SQL database name defaults to the file's name.
	public bool Connect(string sActDB, string sUserName, string sUserPWD, string sDatabaseHost) {
		// The log text carries the file and user name but not the password; a failed log-on is
		// logged and answers false.
		return Call("Connect(" + sActDB + ", " + sUserName + ")", false, () => {
			if (sDatabaseHost != null) {
				m_sDatabaseHost = sDatabaseHost;
			}
			// Example: a file named Sales.dat gives the database name Sales, unless DATABASENAME=
			// set it earlier.
			if (m_sDatabaseName == null) {
				m_sDatabaseName = System.IO.Path.GetFileNameWithoutExtension(sActDB);
			}
			// The credentials are stored before LogOn, so they stay set even if LogOn throws.
			m_sUserName = sUserName;
			m_sUserPWD = sUserPWD;
			m_pActFW.LogOn(sActDB, sUserName, sUserPWD);
			return true;
		});
	}

	public bool IsOpen() {
		return m_pActFW.IsLoggedOn;
	}

	public SellazaAct7Table GetTable(sbyte cType) {
		// The code is read as an ASCII letter and case matters, so lower-case letters and any
		// other value answer null.
		switch ((char)cType) {
			case 'A': return m_pContactTable;
			case 'C': return m_pCompanyTable;
			case 'D': return m_pDateBookTable;
			case 'T': return m_pToDoTable;
			case 'G': return m_pGroupTable;
			case 'H': return m_pHistoryTable;
			case 'N': return m_pNoteTable;
			case 'O': return m_pOpportunityTable;
			case 'S': return m_pSecondaryContactTable;
			case 'M': return m_pMemoTable;
		}
		return null;
	}

	// A table's flag goes to that table; a letter that names no table sets the session's own settings (NAME=value).
	public bool SetFlag(sbyte cType, string sFlag, bool bValue) {
		// The key is matched in upper case, but the value is cut from the original text, so its
		// case is kept.
		string sName = sFlag.ToUpper();
		// The value is everything after the first '='. Example: DatabaseHost=srv1 with true gives
		// srv1, while false stores null. Without '=', IndexOf gives -1 and the whole flag is
		// taken.
		string sValue = bValue ? sFlag.Substring(sFlag.IndexOf('=') + 1) : null;

		// Any table letter sends the flag to that table, even a session key such as DATABASEHOST=.
		if (GetTable(cType) != null) {
			return CallTable(cType, "SetFlag", false, pTable => pTable.SetFlag(sFlag, bValue));
		}
		if (sName.StartsWith("DATABASEHOST=")) {
			m_sDatabaseHost = sValue;
		}
		else if (sName.StartsWith("DATABASENAME=")) {
			m_sDatabaseName = sValue;
		}
		else if (sName.StartsWith("DATABASETYPE=")) {
			m_sDatabaseType = sValue;
		}
		else if (sName.Equals("USEALTLOGIN")) {
			m_bUseAltLogin = bValue;
		}
		else if (sName.Equals("USESTRIPHTML2")) {
			Module1.g_bUseStripHtml2 = bValue;
		}
		else {
			// An unrecognised key changes nothing and answers false.
			return false;
		}
		return true;
	}

	// Runs a call; an exception goes to the error log and the call answers tDefault.
	protected T Call<T>(string sMethod, T tDefault, Func<T> pCall) {
		try {
			// The default is returned only when pCall throws; any value pCall itself returns, null
			// or false included, passes through unchanged.
			return pCall();
		}
		catch (Exception exc) {
			Module1.SellazaErrorLogWrite("Exception: SellazaAct7Framework::" + sMethod);
			Module1.SellazaErrorLogWrite(exc.ToString(), exc);
		}
		return tDefault;
	}

	// Hands a call to the table of cType; a letter that names no table answers tDefault.
	protected T CallTable<T>(sbyte cType, string sMethod, T tDefault, Func<SellazaAct7Table, T> pCall) {
		SellazaAct7Table pTable = GetTable(cType);
		// An unknown letter answers tDefault without logging. The logged name gets the letter
		// appended; for example, Sort on 'A' logs Sort(A).
		return pTable == null ? tDefault : Call(sMethod + "(" + (char)cType + ")", tDefault, () => pCall(pTable));
	}

	// RECORDS
	public bool Sort(sbyte cType, string sField, bool bAscending) {
		// Clearing the parent first drops any restriction left by the parent-scoped Sort.
		return CallTable(cType, "Sort", false, pTable => { pTable.m_pParent = null; return pTable.Sort(sField, bAscending); });
	}

	public bool Sort(sbyte cType, string sTypes, string sField, bool bAscending) {
		return CallTable(cType, "SortTypes", false, pTable => { pTable.m_pParent = null; return pTable.Sort(sTypes, sField, bAscending); });
	}

	// Lists the records of cType that belong to the record sId of cParentType; a record added after it is saved under that one.
	public bool Sort(sbyte cType, sbyte cParentType, string sId, string sField, bool bAscending) {
		return CallTable(cType, "SortByParent", false, pTable => {
			// Cleared before the lookup so that a failed lookup or a bad ID leaves no parent from
			// an earlier call.
			pTable.m_pParent = null;
			// The parent letter is converted by ToHelperDllType before it selects the list kind;
			// an sId that is not a GUID throws, and the call answers false.
			ListManager pParents = new ListManager(m_pActFW, (char)Module1.ToHelperDllType(cParentType));
			pParents.RetrieveListByID(new Guid[] { new Guid(sId) });
			pTable.m_pParent = pParents.Count > 0 ? (MutableEntity)pParents.GetItem(0) : null;
			// When the parent is not found, the table is not sorted and the call answers false.
			return pTable.m_pParent != null && pTable.Sort(sField, bAscending);
		});
	}

	public bool MoveFirst(sbyte cType) {
		return CallTable(cType, "MoveFirst", false, pTable => pTable.MoveFirst());
	}

	public bool MoveNext(sbyte cType) {
		return CallTable(cType, "MoveNext", false, pTable => pTable.MoveNext());
	}

	public bool MoveToRecord(sbyte cType, string sId) {
		return CallTable(cType, "MoveToRecord", false, pTable => pTable.MoveToRecord(sId));
	}

	public bool MoveToPos(sbyte cType, int iPos) {
		return CallTable(cType, "MoveToPos", false, pTable => pTable.MoveToPos(iPos));
	}

	public int GetPos(sbyte cType) {
		// -1 answers an unknown letter or a failure, so it cannot be mistaken for position 0.
		return CallTable(cType, "GetPos", -1, pTable => pTable.GetPos());
	}

	public int GetCount(sbyte cType) {
		return CallTable(cType, "GetCount", 0, pTable => pTable.GetCount());
	}

	public string GetFieldAsString(sbyte cType, string sName) {
		return CallTable(cType, "GetFieldAsString(" + sName + ")", null, pTable => pTable.GetFieldAsString(sName));
	}

	public DateTime GetFieldAsDate(sbyte cType, string sName) {
		return CallTable(cType, "GetFieldAsDate(" + sName + ")", DateTime.MinValue, pTable => pTable.GetFieldAsDate(sName));
	}

	public int GetFieldAsInt(sbyte cType, string sName) {
		return CallTable(cType, "GetFieldAsInt(" + sName + ")", 0, pTable => pTable.GetFieldAsInt(sName));
	}

	public bool GetFieldAsBool(sbyte cType, string sName) {
		return CallTable(cType, "GetFieldAsBool(" + sName + ")", false, pTable => pTable.GetFieldAsBool(sName));
	}

	public bool SetField(sbyte cType, string sName, string sValue) {
		return CallTable(cType, "SetField(" + sName + ")", false, pTable => pTable.SetField(sName, sValue));
	}

	public bool SetField(sbyte cType, string sName, DateTime dValue) {
		return CallTable(cType, "SetField(" + sName + ")", false, pTable => pTable.SetField(sName, dValue));
	}

	public bool SetField(sbyte cType, string sName, int iValue) {
		return CallTable(cType, "SetField(" + sName + ")", false, pTable => pTable.SetField(sName, iValue));
	}

	public bool SetField(sbyte cType, string sName, bool bValue) {
		return CallTable(cType, "SetField(" + sName + ")", false, pTable => pTable.SetField(sName, bValue));
	}

	public bool SetField(sbyte cType, string sName, double dValue) {
		return CallTable(cType, "SetField(" + sName + ")", false, pTable => pTable.SetField(sName, dValue));
	}

	public bool SetField(sbyte cType, string sName, byte[] pabValue) {
		return CallTable(cType, "SetField(" + sName + ")", false, pTable => pTable.SetField(sName, pabValue));
	}

	public bool AddRecord(sbyte cType) {
		return CallTable(cType, "AddRecord", false, pTable => pTable.AddRecord());
	}

	public bool EditRecord(sbyte cType) {
		return CallTable(cType, "EditRecord", false, pTable => pTable.EditRecord());
	}

	public bool SaveRecord(sbyte cType, bool bSaveRecord) {
		return CallTable(cType, "SaveRecord", false, pTable => pTable.SaveRecord(bSaveRecord));
	}

	public bool DeleteRecord(sbyte cType, string sId, bool bDeleteChildren) {
		return CallTable(cType, "DeleteRecord(" + sId + ")", false, pTable => pTable.DeleteRecord(sId, bDeleteChildren));
	}

	public bool CompleteRecord(sbyte cType, string sId, bool bCompleteChildren, string sCode) {
		return CallTable(cType, "CompleteRecord(" + sId + ")", false, pTable => pTable.CompleteRecord(sId, bCompleteChildren, sCode));
	}

	public bool SetAttachment(sbyte cType, string sFileName, string sDisplayName) {
		return CallTable(cType, "SetAttachment(" + sFileName + ")", false, pTable => pTable.SetAttachment(sFileName, sDisplayName));
	}

	// GROUPS: each group as its ID and name, one a line.
	public string GetGroupList() {
		return Call("GetGroupList", "", () => {
			string sList = "";
			ListManager pGroups = new ListManager(m_pActFW, 'G');
			pGroups.RetrieveList(null);
			for (int iGroup = 0; iGroup < pGroups.Count; iGroup++) {
				MutableEntity pGroup = (MutableEntity)pGroups.GetItem(iGroup);
				// Entries are separated by a newline, and each ID from its name by a tab; no
				// groups give an empty string.
				sList += (iGroup > 0 ? "\n" : "") + pGroup.ID + "\t" + pGroup.GetValue("NAME");
			}
			return sList;
		});
	}

	protected ArrayList FindGroups(string sIds) {
		ListManager pGroups = new ListManager(m_pActFW, 'G');
		ArrayList pFound = new ArrayList();
		// IDs are tab-separated, and empty entries from doubled or trailing tabs are dropped. An
		// ID that is not a GUID throws out of this method to the caller's handler.
		foreach (string sId in sIds.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries)) {
			// Each ID is retrieved on its own, and its item is taken before the next retrieval
			// replaces the list. IDs with no group are skipped, so the result can be shorter than
			// the input.
			pGroups.RetrieveListByID(new Guid[] { new Guid(sId) });
			if (pGroups.Count > 0) {
				pFound.Add(pGroups.GetItem(0));
			}
		}
		return pFound;
	}

	// Limits the sorted contacts and opportunities to the groups whose IDs are given, one group at a time.
	public bool SetGroups(string sIds) {
		return Call("SetGroups", false, () => {
			m_gGroups = FindGroups(sIds);
			// Both tables restart at the first chosen group, or at index -1 with no filter when no
			// ID matched.
			SetCurrentGroupIndex((sbyte)'A', 0);
			SetCurrentGroupIndex((sbyte)'O', 0);
			return true;
		});
	}

	// Contacts and opportunities saved from now on are members of this group.
	public bool SetDefaultGroup(string sId) {
		return Call("SetDefaultGroup", false, () => {
			ArrayList pGroups = FindGroups(sId);
			// Only the first ID that names a group is used; an empty or unmatched string clears
			// the default group.
			m_pContactTable.m_pDefaultGroup = pGroups.Count > 0 ? (Group)pGroups[0] : null;
			// Both tables share the same group object.
			m_pOpportunityTable.m_pDefaultGroup = m_pContactTable.m_pDefaultGroup;
			return true;
		});
	}

	public int GetGroupCount(sbyte cType) {
		// The letter is ignored: both filtered tables walk the same group list.
		return m_gGroups == null ? 0 : m_gGroups.Count;
	}

	public int GetCurrentGroupIndex(sbyte cType) {
		SellazaAct7Table pTable = GetTable(cType);
		return pTable == null ? -1 : pTable.m_iGroupIndex;
	}

	public void SetCurrentGroupIndex(sbyte cType, int iGroup) {
		SellazaAct7Table pTable = GetTable(cType);
		// Example: with three groups, 2 selects the last one, while 3 and -1 are out of range.
		bool bInRange = m_gGroups != null && iGroup >= 0 && iGroup < m_gGroups.Count;

		if (pTable != null) {
			// Out of range sets index -1 and no filter group, which removes group filtering for
			// that table.
			pTable.m_iGroupIndex = bInRange ? iGroup : -1;
			pTable.m_pFilterGroup = bInRange ? (Group)m_gGroups[iGroup] : null;
		}
	}

	// STAGES AND PROCESSES
	public unsafe bool GetOpportunityStage(int iIndex, ref string sID, ref string sName, ref string sDescription, int* piNumber, int* piProbability, ref string sProcessID) {
		bool bRC = false;
		StageList pStages;
		Stage pStage;

		try {
			pStages = m_pActFW.StageManager.GetStages();
			// Out of range leaves every ref and pointer target untouched and answers false.
			if (iIndex >= 0 && iIndex < pStages.Length) {
				pStage = pStages[iIndex];
				sID = pStage.ID.ToString();
				sName = pStage.Name;
				sDescription = pStage.Description;
				sProcessID = pStage.Process.ID.ToString();
				// Null pointers are allowed and skip that output; non-null ones must point to
				// writable ints owned by the caller.
				if (piNumber != null) {
					*piNumber = pStage.Number;
				}
				if (piProbability != null) {
					*piProbability = pStage.Probability;
				}
				bRC = true;
			}
		}
		catch (Exception exc) {
			Module1.SellazaErrorLogWrite("Exception: SellazaAct7Framework::GetOpportunityStage(" + iIndex + ")");
			Module1.SellazaErrorLogWrite(exc.ToString(), exc);
		}
		return bRC;
	}

	public unsafe bool GetOpportunityProcess(int iIndex, ref string sID, ref string sName, int* piStatus) {
		bool bRC = false;
		Act.Framework.Opportunities.Process pProcess;

		try {
			if (iIndex >= 0 && iIndex < m_pActFW.StageManager.Processes.Length) {
				pProcess = m_pActFW.StageManager.Processes[iIndex];
				sID = pProcess.ID.ToString();
				sName = pProcess.Name;
				if (piStatus != null) {
					*piStatus = pProcess.Status;
				}
				bRC = true;
			}
		}
		catch (Exception exc) {
			Module1.SellazaErrorLogWrite("Exception: SellazaAct7Framework::GetOpportunityProcess(" + iIndex + ")");
			Module1.SellazaErrorLogWrite(exc.ToString(), exc);
		}
		return bRC;
	}

	// USERS: display names (or log-on names), tab-separated.
	public string GetUserList(bool bGetLoginName) {
		return Call("GetUserList", "", () => {
			string sList = "";
			// Names are joined by tabs in the framework's user order, the same order GetUserId
			// walks.
			for (int iUser = 0; iUser < m_pActFW.Users.Users.Length; iUser++) {
				sList += (iUser > 0 ? "\t" : "") + (bGetLoginName ? m_pActFW.Users.Users[iUser].UserLogOn : m_pActFW.Users.Users[iUser].DisplayName);
			}
			return sList;
		});
	}

	public string GetUserId(string sUserName) {
		return Call("GetUserId(" + sUserName + ")", "", () => {
			for (int iUser = 0; iUser < m_pActFW.Users.Users.Length; iUser++) {
				// Matches the log-on name or the display name exactly, case included, and the
				// first matching user wins. A null name throws, and the call answers an empty
				// string.
				if (sUserName.Equals(m_pActFW.Users.Users[iUser].UserLogOn) || sUserName.Equals(m_pActFW.Users.Users[iUser].DisplayName)) {
					return m_pActFW.Users.Users[iUser].ID.ToString();
				}
			}
			// No match answers an empty string, the same as a failure.
			return "";
		});
	}

	// PREFERENCES, named through GetPreferenceName; one never set reads as null.
	public string GetPreferenceAsString(int iSectionType, string sPreferenceName) {
		return Call("GetPreferenceAsString(" + sPreferenceName + ")", null, () => m_pActFW.Preferences.GetValue(GetPreferenceName(iSectionType, sPreferenceName))?.ToString());
	}

	public int GetPreferenceAsInt(int iSectionType, string sPreferenceName) {
		// Convert.ToInt32 turns a missing (null) value into 0; a value that cannot be converted
		// throws and also answers 0.
		return Call("GetPreferenceAsInt(" + sPreferenceName + ")", 0, () => Convert.ToInt32(m_pActFW.Preferences.GetValue(GetPreferenceName(iSectionType, sPreferenceName))));
	}

	public bool GetPreferenceAsBool(int iSectionType, string sPreferenceName) {
		// Convert.ToBoolean turns a missing value into false; text other than true or false in any
		// case throws and answers false.
		return Call("GetPreferenceAsBool(" + sPreferenceName + ")", false, () => Convert.ToBoolean(m_pActFW.Preferences.GetValue(GetPreferenceName(iSectionType, sPreferenceName))));
	}

	public bool SetPreference(int iSectionType, string sPreferenceName, object pValue) {
		// Writes under the same composed name the getters read.
		return Call("SetPreference(" + sPreferenceName + ")", false, () => { m_pActFW.Preferences.SetValue(GetPreferenceName(iSectionType, sPreferenceName), pValue); return true; });
	}

	// ACTIVITY TYPES, tab-separated.
	public string GetActivityTypes() {
		// Null, not an empty string, signals failure here.
		return Call("GetActivityTypes", null, () => string.Join("\t", Array.ConvertAll(m_pActFW.ActivityTypes, pType => pType.Name)));
	}

}
