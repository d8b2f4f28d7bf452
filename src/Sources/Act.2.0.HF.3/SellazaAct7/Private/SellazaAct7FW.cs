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
using Act.Framework.Opportunities;
using Act.Framework.Notes;
using Act.Framework.Preferences;

using SellazaAct7;
using SellazaAct7Lists;
using System.Data.SqlClient;

internal partial class SellazaAct7FW {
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
	protected ArrayList m_gGroups = null;

	protected int m_iExceptionType = 0;
	protected string m_psLastError = "";

	// Storage Variables
	protected ArrayList m_psLocaleAttempts;
	protected int m_iOnLocaleAttempt;
	protected int m_iCounter;

	protected Dictionary<int, SqlDataReader> m_dictionarySqlTableReaders = new Dictionary<int, SqlDataReader>();
	protected int m_iLastTableConnectionHandle = 0;

	protected string m_sDatabaseName = null;
	protected string m_sDatabaseHost = null;
	protected string m_sDatabaseType = null;
	protected bool m_bUseAltLogin = false;

	// Constructor
	public SellazaAct7FW() {
		m_pActFW = new Act.Framework.ActFramework();
		m_pContactTable = new SellazaAct7ContactTable(m_pActFW);
		m_pDateBookTable = new SellazaAct7ActivityTable(m_pActFW);
		m_pToDoTable = new SellazaAct7ActivityTable(m_pActFW);
		m_pNoteTable = new SellazaAct7NoteTable(m_pActFW);
		m_pHistoryTable = new SellazaAct7HistoryTable(m_pActFW);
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
        bool bRC = Connect(sActDB, sUserName, sUserPWD, null);
        return bRC;
    }

	// HANDLE GETFIELDASDOUBLE
	public double GetFieldAsDouble(sbyte cType, string sName) {
		double fRC = 0;
        SellazaAct7Table pTable;
		try {
			Debug.Assert(((pTable = GetTable(cType)) != null));
			if (pTable != null) { fRC = pTable.GetFieldAsDouble(sName); }
		}
		catch (Exception exc) {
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
			Debug.Assert(((pTable = GetTable(cType)) != null));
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
		GC.Collect();
		GC.WaitForPendingFinalizers();
	}

	public string GetPreferenceName(int iSectionType, string sPreferenceName) {
		string sSection;
		string sValue;
		string sSectionName = null;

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
		if (m_dictionarySqlTableReaders.ContainsKey(iHandle) == true) {
			m_dictionarySqlTableReaders.Remove(iHandle);
			bRC = true;
		}
		return (bRC);
	}

}
