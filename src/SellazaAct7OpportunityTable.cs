/*
 * Presents opportunities as a walkable table and, while the SUBRECORD flag is on, presents the
 * products of the current opportunity through the same calls. Each overridden member checks
 * m_bSubRecord and switches list, current record, position and field descriptors. The expected
 * order is: move to an opportunity, set SUBRECORD true (which loads its products), walk and edit
 * products, then set it false. Process and stage names written as fields are only buffered, and
 * are resolved to a stage when the record is saved. A SYNCMANAGERID= flag limits sorted
 * opportunities to one manager through IsOfTable.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Net.Mail;

using Act.Shared.Collections;
using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.Collections;
using Act.Framework.ComponentModel;
using Act.Framework.Contacts;
using Act.Framework.Activities;
using Act.Framework.Groups;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Framework.Notes;
using Act.Framework.Preferences;

using SellazaAct7;
using SellazaAct7Lists;

internal partial class SellazaAct7OpportunityTable : SellazaAct7Table {

	protected SellazaAct7Lists.ListManager m_pOpportunities = null;
	protected Opportunity m_pOpportunity = null;
	protected OpportunityProduct m_pOpportunityProduct = null;
	/// <summary>
	/// When true, the members work on m_pOpportunityProduct and m_pProducts instead of the
	/// opportunity list; only SetFlag changes it.
	/// </summary>
	protected bool m_bSubRecord = false;
	/// <summary>
	/// The position within the product list; reset to 0 whenever SUBRECORD is set or cleared.
	/// </summary>
	protected int m_iOnSubRecord = 0;
	protected bool m_bFilterCleared = false;

	protected SellazaAct7Lists.ListManager m_pProducts = null;

	protected Contact m_pContact = null;

	/// <summary>
	/// Buffered by SetField and read by SaveRecord; EditRecord and InitRecord clear them, so a name
	/// never carries over to another record.
	/// </summary>
	protected string m_sProcessName = null;
	protected string m_sStageName = null;
	/// <summary>
	/// The user ID, upper-cased by SetFlag, whose opportunities IsOfTable keeps; null keeps all of
	/// them.
	/// </summary>
	protected string m_psSyncManagerId = null;

	public SellazaAct7OpportunityTable(ActFramework pActFW) : base(pActFW) {
		m_pOpportunities = null;
		m_pOpportunity = null;
		m_pOpportunityProduct = null;
		m_pOpportunities = new SellazaAct7Lists.ListManager(pActFW, 'O');
		m_bSubRecord = false;
		m_iOnSubRecord = 0;
		m_pContact = null;
		m_sProcessName = null;
		m_sStageName = null;
		m_bFilterCleared = false;
		m_psSyncManagerId = null;
		m_pProducts = new ListManager(pActFW, 'P');
	}

	public SellazaAct7OpportunityTable() {
		m_pOpportunities = null;
		m_pOpportunity = null;
		m_pOpportunityProduct = null;
		m_bSubRecord = false;
		m_iOnSubRecord = 0;
		m_pContact = null;
		m_sProcessName = null;
		m_sStageName = null;
		m_bFilterCleared = false;
		m_psSyncManagerId = null;
		m_pProducts = null;
	}

	// While the SUBRECORD flag is set, the table walks the products of the current opportunity.
	protected override ListManager GetList() {
		return m_bSubRecord ? m_pProducts : m_pOpportunities;
	}

	protected override MutableEntity GetRecord() {
		// The cast gives both branches the type MutableEntity; in sub-record mode a null product
		// means none is selected.
		return m_bSubRecord ? (MutableEntity)m_pOpportunityProduct : m_pOpportunity;
	}

	protected override void SetRecord(int iPos, MutableEntity pRecord) {
		if (m_bSubRecord) {
			// In sub-record mode the base position is left alone, so the opportunity position is
			// still there when product mode ends.
			m_iOnSubRecord = iPos;
			m_pOpportunityProduct = pRecord as OpportunityProduct;
		}
		else {
			base.SetRecord(iPos, pRecord);
			m_pOpportunity = pRecord as Opportunity;
		}
	}

	// With SYNCMANAGERID= set, only that manager's opportunities are sorted.
	protected override bool IsOfTable(MutableEntity pRecord) {
		// GetManager reads m_pOpportunity, so the candidate is swapped in for the check and the
		// current record restored afterward; without the restore, a sort would change the current
		// opportunity.
		Opportunity pCurrent = m_pOpportunity;
		bool bRC;

		m_pOpportunity = pRecord as Opportunity;
		// The comparison ignores case because SetFlag upper-cases the stored ID, while the
		// framework's ID text may differ in case. Products always pass.
		bRC = m_bSubRecord || m_psSyncManagerId == null || GetManager().Equals(m_psSyncManagerId, StringComparison.InvariantCultureIgnoreCase);
		m_pOpportunity = pCurrent;
		return bRC;
	}

	// A product added belongs to the current opportunity.
	public override bool AddRecord() {
		// A product with no opportunity to link to is refused.
		if (m_bSubRecord && m_pOpportunity == null) {
			return false;
		}
		return base.AddRecord();
	}

	protected override void InitRecord(MutableEntity pRecord) {
		m_sProcessName = null;
		m_sStageName = null;
		if (m_bSubRecord) {
			// Links the new product to the current opportunity, which AddRecord has checked is
			// set.
			pRecord.LinkTo(m_pOpportunity);
		}
	}

	public override bool Sort(string sField, bool bAscending) {
		if (m_bSubRecord) {
			// The field and order are ignored; products come in the order the retrieval gives.
			return SortProducts();
		}
		return base.Sort(sField, bAscending);
	}

	public override bool MoveFirst() {
		if (m_bSubRecord) {
			// Reloads the products, so the walk sees the current opportunity's products, including
			// any added since the last load.
			SortProducts();
		}
		return base.MoveFirst();
	}

	public override string GetFieldAsString(string sFieldName) {
		string sName = sFieldName.ToUpper();

		if (m_bSubRecord) {
			// In sub-record mode every name, the special ones below included, is looked up as a
			// product field.
			return InternalGetFieldAsString(GetProductFieldDescriptor(sFieldName), m_pOpportunityProduct, sFieldName);
		}
		else if (sName.Equals("MANAGERID")) {
			// Returns the manager's user ID rather than the stored name, or an empty string when
			// no user matches.
			return GetManager();
		}
		else if (sName.Equals("GROUPS")) {
			return GetOpportunityVisibleGroups();
		}
		else if (sName.Equals("INVISIBLEGROUPS")) {
			return GetOpportunityInvisibleGroups();
		}
		else if (sName.Equals("COMPANIES")) {
			return GetOpportunityVisibleCompanies();
		}
		return base.GetFieldAsString(sFieldName);
	}

	// The process and stage names are applied on save, through GetStage; CONTACTID links the contacts whose IDs are given.
	public override bool SetField(string sFieldName, string sValue) {
		string sName = sFieldName.ToUpper();

		if (m_bSubRecord) {
			return SetProductField(sFieldName, sValue);
		}
		else if (sName.Equals("PROCESSNAME")) {
			m_sProcessName = sValue;
			return true;
		}
		else if (sName.Equals("STAGE")) {
			m_sStageName = sValue;
			return true;
		}
		else if (sName.Equals("CONTACTID")) {
			// The value is one or more tab-separated contact IDs.
			return SetContactId(sValue);
		}
		return base.SetField(sFieldName, sValue);
	}

	public override bool SaveRecord(bool bSaveRecord) {
		Stage pStage;

		// The stage is applied only on a real save of an opportunity with a buffered stage name.
		// The process name may be null, and then a stage of any process matches.
		if (bSaveRecord && !m_bSubRecord && m_pOpportunity != null && m_sStageName != null) {
			pStage = GetStage(m_sProcessName, m_sStageName);
			if (pStage != null) {
				// A name that resolves to no stage leaves the current stage as it was.
				m_pOpportunity.Stage = pStage;
			}
		}
		return base.SaveRecord(bSaveRecord);
	}

	protected DBFieldDescriptor GetProductFieldDescriptor(string sFieldName) {
		return m_pProducts.Manager.GetFieldDescriptor(sFieldName);
	}

	public virtual DateTime GetProductFieldAsDate(string sFieldName) {
		return InternalGetFieldAsDate(GetProductFieldDescriptor(sFieldName), m_pOpportunityProduct);
	}

	public virtual bool GetProductFieldAsBool(string sFieldName) {
		return InternalGetFieldAsBool(GetProductFieldDescriptor(sFieldName), m_pOpportunityProduct);
	}

	public virtual bool SetProductField(string sFieldName, object pValue) {
		return InternalSetField(GetProductFieldDescriptor(sFieldName), m_pOpportunityProduct, pValue);
	}

	public override bool Sort(string sTypes, string sField, bool bAscending) {
		return Sort(sField, bAscending);
	}

	public override int GetPos() {
		int iRC;

		if (m_bSubRecord == true) {
			iRC = m_iOnSubRecord;
		}
		else {
			iRC = m_iDBPos;
		}
		return iRC;
	}

	// GetFieldAsDate
	public override DateTime GetFieldAsDate(string sFieldName) {
		DateTime dRC = DateTime.MinValue;
		Exception exc = null;

		dRC = DateTime.MinValue;
		try {
			if (m_bSubRecord == true) {
				return GetProductFieldAsDate(sFieldName);
			}
			else if (sFieldName != null && sFieldName.Equals("EDITDATE", StringComparison.InvariantCultureIgnoreCase) == true) {
				dRC = m_pOpportunity.EditDate;
			}
			else {
				dRC = InternalGetFieldAsDate(GetFieldDescriptor(sFieldName), m_pOpportunity);
			}
		}
		catch (Exception e) {
			// Any failure, including a null current opportunity, is logged with the field name and
			// answers MinValue; in sub-record mode, product failures land here too.
			exc = e;
			Module1.SellazaErrorLogWrite("Exception: SellazaAct7OpportunityTable::GetFieldAsDateString)");
			Module1.SellazaErrorLogWrite(exc.ToString(), exc);
			if (sFieldName != null) {
				Module1.SellazaErrorLogWrite("Parameters: " + sFieldName);
			}
			else {
				Module1.SellazaErrorLogWrite("sFieldName is NULL");
			}
		}
		return dRC;
	}

	public override bool GetFieldAsBool(string sFieldName) {
		if (m_bSubRecord == true) {
			return GetProductFieldAsBool(sFieldName);
		}
		return InternalGetFieldAsBool(GetFieldDescriptor(sFieldName), m_pOpportunity);
	}

	public override double GetFieldAsDouble(string sFieldName) {
		double fRC = 0;

		if (m_bSubRecord == true) {
			return GetProductFieldAsDouble(sFieldName);
		}
		if (sFieldName != null) {
			// These names match only in upper case.
			if (sFieldName.Equals("AMOUNT")) {
				fRC = 0;
			}
			else if (sFieldName.Equals("TOTALCOST")) {
				fRC = 0;
			}
			else if (sFieldName.Equals("WEIGHTEDTOTAL")) {
				// Decimal totals are converted to double, which can lose precision beyond about
				// fifteen significant digits.
				fRC = Decimal.ToDouble(m_pOpportunity.WeightedTotal);
			}
			else if (sFieldName.Equals("GROSSMARGIN")) {
				fRC = Decimal.ToDouble(m_pOpportunity.GrossMargin);
			}
			else {
				fRC = InternalGetFieldAsDouble(GetFieldDescriptor(sFieldName), m_pOpportunity);
			}
			// A null name skips the lookup and the log line, and answers 0.
			Module1.SellazaLogWrite("Retrieved: " + fRC.ToString());
		}
		return fRC;
	}

	public override bool SetField(string sFieldName, bool bValue) {
		if (m_bSubRecord) {
			return SetProductField(sFieldName, bValue);
		}
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pOpportunity, bValue);
	}

	public override bool SetField(string sFieldName, double dValue) {
		if (m_bSubRecord) {
			return SetProductField(sFieldName, dValue);
		}
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pOpportunity, dValue);
	}

	public override bool SetField(string sFieldName, int iValue) {
		if (m_bSubRecord) {
			return SetProductField(sFieldName, iValue);
		}
		// The int is taken as the enum's underlying value; Enum.ToObject does not check that the
		// value is a defined status.
		if (sFieldName.ToUpper().Equals("STATUS") == true) {
			OpportunityStatus eStatus;

			eStatus = (OpportunityStatus)Enum.ToObject(typeof(OpportunityStatus), iValue);
			m_pOpportunity.Status = eStatus;
			return true;
		}
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pOpportunity, iValue);
	}

	// GetProductFieldAsDouble
	public virtual double GetProductFieldAsDouble(string sFieldName) {
		double fRC = 0;

		try {
			// Product names match exactly; an unknown name logs a warning and answers 0, as does
			// any exception.
			if (sFieldName.Equals("DISCOUNT")) {
				fRC = Decimal.ToDouble(m_pOpportunityProduct.Discount);
			}
			else if (sFieldName.Equals("DISCOUNTPRICE")) {
				fRC = Decimal.ToDouble(m_pOpportunityProduct.DiscountPrice);
			}
			else if (sFieldName.Equals("QUANTITY")) {
				fRC = Decimal.ToDouble(m_pOpportunityProduct.Quantity);
			}
			else if (sFieldName.Equals("TOTAL")) {
				fRC = Decimal.ToDouble(m_pOpportunityProduct.Total);
			}
			else if (sFieldName.Equals("COST")) {
				fRC = Decimal.ToDouble(m_pOpportunityProduct.Cost);
			}
			else if (sFieldName.Equals("PRICE")) {
				fRC = Decimal.ToDouble(m_pOpportunityProduct.Price);
			}
			else {
				Module1.SellazaLogWrite("WARNING!! SellazaAct7OpportunityTable::GetProductFieldAsString() - Invalid product field: " + sFieldName);
			}
		}
		catch (Exception exc) {
			Module1.SellazaErrorLogWrite("Exception: SellazaAct7OpportunityTable::GetProductFieldAsDouble(String)");
			Module1.SellazaErrorLogWrite(exc.ToString(), exc);
		}
		return fRC;
	}

	// EDITRECORD
	public override bool EditRecord() {
		// Clears the buffered names, so a stage set for an earlier record is not applied to this
		// one.
		m_sProcessName = null;
		m_sStageName = null;
		return true;
	}

	public override bool SetFlag(string sFlag, bool bValue) {
		bool bTrue = true;

		Module1.SellazaLogWrite("SellazaAct7OpportunityTable::SetFlag(" + sFlag + ", " + bValue + ")");
		// Upper-casing here also upper-cases the value cut out for SYNCMANAGERID= and the flag
		// passed on to the base.
		sFlag = sFlag.ToUpper();
		if (sFlag.Equals("SUBRECORD")) {
			m_bSubRecord = bValue;
			// Entering or leaving product mode restarts the product position; entering also loads
			// the products of the current opportunity.
			m_iOnSubRecord = 0;
			if (m_bSubRecord) {
				SortProducts();
			}
		}
		else if (sFlag.Equals("FILTER_CLEARED")) {
			m_bFilterCleared = bValue;
		}
		else if (sFlag.StartsWith("SYNCMANAGERID=")) {
			// False clears the filter, whatever value follows the '='.
			if (bValue == bTrue) {
				// 14 is the length of SYNCMANAGERID=, so the rest of the flag is the ID.
				m_psSyncManagerId = sFlag.Substring(14);
			}
			else {
				m_psSyncManagerId = null;
			}
			Module1.SellazaLogWrite("Syncing manager: " + m_psSyncManagerId);
		}
		else {
			return (base.SetFlag(sFlag, bValue));
		}
		return true;
	}

	// FIXFIELDTYPE
	public override string FixFieldType(string sFieldName, string sFieldType) {
		string sMemo, sDouble;

		sMemo = (5).ToString();
		sDouble = (9).ToString();

		// These four fields get fixed type codes, returned as text; every other field keeps the
		// type passed in.
		if (sFieldName.Equals("NOTETEXT")) {
			sFieldType = sMemo;
		}
		else if (sFieldName.Equals("WEIGHTEDTOTAL")) {
			sFieldType = sDouble;
		}
		else if (sFieldName.Equals("DETAILS")) {
			sFieldType = sMemo;
		}
		else if(sFieldName.Equals("GROSSMARGIN")) {
			sFieldType = sDouble;
		}
		return sFieldType;
	}

	public string GetManager() {
		int iUser, iN;
		string sManager = "";
		string sTarget;

		// Manager holds a name, which is matched against each user's log-on name and then display
		// name. Throws if no opportunity is current.
		sTarget = m_pOpportunity.Manager;

		iN = m_pActFW.Users.Users.Length;
		for (iUser = 0; iUser < iN; iUser++) {
			if (m_pActFW.Users.Users[iUser].UserLogOn.Equals(sTarget) == true || m_pActFW.Users.Users[iUser].DisplayName.Equals(sTarget) == true) {
				sManager = m_pActFW.Users.Users[iUser].ID.ToString();
				break;
			}
		}
		return sManager;
	}

	public bool SetContactId(string sID) {
		bool bRC = false;
		int iId, iTargets;
		Guid[] paTargetIds;
		string[] psList;
		SellazaAct7Lists.ListManager pContacts;
		char[] ptDelimiters;

		try {
			ptDelimiters = new char[1];
			ptDelimiters[0] = '\t';
			// Example: a value of id1, tab, id2 with outer spaces trims to two IDs. One ID that is
			// not a GUID, or an empty value, throws before any contact is linked, and the call
			// answers false.
			sID = sID.Trim();
			psList = sID.Split(ptDelimiters);
			iTargets = psList.Length;
			paTargetIds = new Guid[iTargets];
			for (iId = 0; iId < iTargets; iId++) {
				paTargetIds[iId] = new Guid(psList[iId]);
			}
			pContacts = new SellazaAct7Lists.ListManager(m_pActFW, 'C');
			// IDs with no contact are skipped; each contact found is linked to the current
			// opportunity.
			pContacts.RetrieveListByID(paTargetIds);
			for (iId = 0; iId < pContacts.Count; iId++) {
				m_pOpportunity.LinkTo((MutableEntity)pContacts.GetItem(iId));
			}
			bRC = true;
		}
		catch (Exception exc) {
			Module1.SellazaErrorLogWrite("Exception: SellazaAct7OpportunityTable::SetContactId()");
			Module1.SellazaErrorLogWrite(exc.ToString(), exc);
		}
		return bRC;
	}

	public Act.Framework.Opportunities.Stage GetStage(string sProcessName, string sStageName) {
		int iS, iP;
		Act.Framework.Opportunities.Process pProcess = null;
		Stage pStage = null;
		bool bTheProcess;
		bool bStageFound = false;

		try {
			Module1.SellazaLogWrite("GetStage(" + sProcessName + ", " + sStageName + ")");
			pProcess = null;
			// Both names are upper-cased once, so each comparison below ignores case.
			if (sProcessName != null)
				sProcessName = sProcessName.ToUpper();
			if (sStageName != null)
				sStageName = sStageName.ToUpper();
			bTheProcess = false;

			int iCount;
			int iCount2;
			iCount = m_pActFW.StageManager.Processes.Length;
			for (iP = 0; iP < iCount; iP++) {
				bTheProcess = false;
				pProcess = m_pActFW.StageManager.Processes[iP];
				if (pProcess != null) {
					// A given process name skips every other process; a null process name lets
					// every process be searched.
					if (sProcessName != null && pProcess.Name.ToUpper().Equals(sProcessName)) {
						Module1.SellazaLogWrite("Process name match");
						bTheProcess = true;
					}
					else if (sProcessName != null) {
						continue;
					}
					else {
						bTheProcess = true;
					}
					// Without a stage name nothing is searched, so the result is null.
					if (sStageName != null) {
						iCount2 = pProcess.Stages.Length;
						for (iS = 0; iS < iCount2; iS++) {
							pStage = pProcess.Stages[iS];
							if (pStage != null && pStage.Name.ToUpper().Equals(sStageName)) {
								Module1.SellazaLogWrite("Found stage name match");
								bStageFound = true;
								// The first match wins, and the outer break then stops the process
								// loop too. Example: a null process and stage won return the first
								// process's stage named WON in any case.
								break;
							}
						}
						if (bStageFound) {
							break;
						}
					}
				}
			}
		}
		catch (Exception exc) {
			Module1.SellazaErrorLogWrite("Exception: SellazaAct7OpportunityTable::GetStage()");
			Module1.SellazaErrorLogWrite(exc.ToString(), exc);
			bStageFound = false;
		}
		if (!bStageFound) {
			Module1.SellazaLogWrite("Stage not found");
			// pStage may still hold the last stage examined, so it is cleared when nothing
			// matched.
			pStage = null;
		}
		return pStage;
	}

	public bool SortProducts() {
		bool bRC = false;

		try {
			// Needs a current opportunity; without one, the previous product list stays and the
			// call answers false.
			if (m_pOpportunity != null) {
				Module1.SellazaLogWrite("SortProducts()");
				m_pProducts.RetrieveListByOpportunity(m_pOpportunity, null);
				bRC = true;
				Module1.SellazaLogWrite("SortProducts() completed");
				Module1.SellazaLogWrite("Product count: " + m_pProducts.Count);
			} else {
				Module1.SellazaLogWrite("SortProducts() failed, no current opportunity");
			}

		} catch (Exception exc) {
			Module1.SellazaLogWrite("Exception: " + exc.ToString());
			Module1.SellazaErrorLogWrite("Exception: SellazaAct7OpportunityTable::SortProducts()");
			Module1.SellazaErrorLogWrite(exc.ToString(), exc);
		}
		return bRC;
	}

	// OpportunityTable::GetFieldDescriptor()
	protected override DBFieldDescriptor GetFieldDescriptor(string sFieldName) {
		DBFieldDescriptor ptDescriptor;

		// These five names, matched exactly in upper case, map to standard opportunity fields;
		// other names are looked up as given.
		if (sFieldName.Equals("STATUS")) {
			ptDescriptor = m_pActFW.Opportunities.GetMutableEntityFieldDescriptor(StandardOpportunityField.OpportunityStatus);
		}
		else if (sFieldName.Equals("PROBABILITY")) {
			ptDescriptor = m_pActFW.Opportunities.GetMutableEntityFieldDescriptor(StandardOpportunityField.Probability);
		}
		else if (sFieldName.Equals("PRODUCTTOTAL")) {
			ptDescriptor = m_pActFW.Opportunities.GetMutableEntityFieldDescriptor(StandardOpportunityField.ProductsTotal);
		}
		else if (sFieldName.Equals("PROCESSNAME")) {
			ptDescriptor = m_pActFW.Opportunities.GetMutableEntityFieldDescriptor(StandardOpportunityField.ProcessName);
		}
		else if (sFieldName.Equals("MANAGERID")) {
			ptDescriptor = m_pActFW.Opportunities.GetMutableEntityFieldDescriptor(StandardOpportunityField.ManagerId);
		}
		else {
			ptDescriptor = m_pActFW.Opportunities.GetMutableEntityFieldDescriptor(sFieldName);
		}
		return (ptDescriptor);
	}

	/// <summary>
	/// Always an empty string.
	/// </summary>
	protected string GetOpportunityInvisibleGroups() {
		string sGroup;
		sGroup = "";
		return sGroup;
	}

	protected string GetOpportunityVisibleGroups() {
		string sList = "";
		int iO, iN;
		GroupList pGroup;

		// Each group's ToString text, joined by tabs; a null current opportunity throws to the
		// caller.
		pGroup = (m_pOpportunity.GetGroups(null));
		iN = pGroup.Count;
		for (iO = 0; iO < iN; iO++) {
			string sSearch;

			sSearch = pGroup[iO].ToString();
			if (!sList.Equals(""))
				sList += "\t";
			sList += sSearch;
		}
		return (sList);
	}

	protected string GetOpportunityVisibleCompanies() {
		string sList = "";
		int iO, iN;
		CompanyList pCompany;

		// Each company's ToString text, joined by tabs; a null current opportunity throws to the
		// caller.
		pCompany = (m_pOpportunity.GetCompanies(null));
		iN = pCompany.Count;
		for (iO = 0; iO < iN; iO++) {
			string sSearch;

			sSearch = pCompany[iO].ToString();
			if (!sList.Equals(""))
				sList += "\t";
			sList += sSearch;
		}
		return (sList);
	}
}
