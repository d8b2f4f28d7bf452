/*
 * Presents the database's groups as a table that can be sorted and walked like the others, keeping
 * the record at the current position as a typed group. Field reads and writes go through the
 * framework's field descriptors against that group. CONTACTS and OPPORTUNITIES are the exceptions:
 * they retrieve the group's members sorted by edit date, newest first, and return their IDs joined
 * by tabs. Display names from the database become field names by stripping the group table prefix
 * and fixing their capitalisation.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Net.Mail;

using Act.Shared.Collections;
using Act.Framework;
using Act.Framework.Groups;
using Act.Framework.ComponentModel;
using Act.Framework.Contacts;
using Act.Framework.Companies;
using Act.Framework.Activities;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Framework.Notes;
using Act.Framework.Preferences;

using SellazaAct7;
using SellazaAct7Lists;

internal partial class SellazaAct7GroupTable : SellazaAct7Table {

	/// <summary>
	/// The list of all groups; only the constructor taking a framework fills it, so with the other
	/// constructor GetList returns null.
	/// </summary>
	protected SellazaAct7Lists.ListManager m_pGroups = null;
	protected Act.Framework.Groups.Group m_pGroup = null;

	public SellazaAct7GroupTable(ActFramework pActFW) : base(pActFW) {
		m_pGroups = null;
		m_pGroup = null;
		m_pGroups = new ListManager(pActFW, 'G');
	}

	public SellazaAct7GroupTable() {
		m_pGroups = null;
		m_pGroup = null;
	}

	protected override ListManager GetList() {
		return m_pGroups;
	}

	protected override void SetRecord(int iPos, MutableEntity pRecord) {
		base.SetRecord(iPos, pRecord);
		// Kept beside the base's record so field access has a typed group; a record that is not a
		// group leaves it null.
		m_pGroup = pRecord as Act.Framework.Groups.Group;
	}

	// CONTACTS and OPPORTUNITIES list the IDs of the group's members, newest edit first.
	public override string GetFieldAsString(string sFieldName) {
		// The name match ignores case, so contacts and CONTACTS both list members.
		if (sFieldName.ToUpper().Equals("CONTACTS")) {
			return GetGroupContacts();
		}
		else if (sFieldName.ToUpper().Equals("OPPORTUNITIES")) {
			return GetGroupOpportunities();
		}
		return base.GetFieldAsString(sFieldName);
	}

	public override bool Sort(string sTypes, string sField, bool bAscending) {
		// The type filter has no meaning for groups and is dropped.
		return Sort(sField, bAscending);
	}

	public override int GetPos() {
		return m_iDBPos;
	}

	public override DateTime GetFieldAsDate(string sFieldName) {
		return InternalGetFieldAsDate(GetFieldDescriptor(sFieldName), m_pGroup);
	}

	public override int GetFieldAsInt(string sFieldName) {
		return InternalGetFieldAsInt(GetFieldDescriptor(sFieldName), m_pGroup);
	}

	public override bool GetFieldAsBool(string sFieldName) {
		return InternalGetFieldAsBool(GetFieldDescriptor(sFieldName), m_pGroup);
	}

	public override double GetFieldAsDouble(string sFieldName) {
		return InternalGetFieldAsDouble(GetFieldDescriptor(sFieldName), m_pGroup);
	}

	public override bool SetField(string sFieldName, DateTime dValue) {
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pGroup, dValue);
	}

	public override bool SetField(string sFieldName, bool bValue) {
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pGroup, bValue);
	}

	public override bool SetField(string sFieldName, int iValue) {
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pGroup, iValue);
	}

	public override bool SetField(string sFieldName, double dValue) {
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pGroup, dValue);
	}

	public override bool EditRecord() {
		// Groups need no edit preparation; the call only reports success.
		return true;
	}

	public override bool SetFlag(string sFlag, bool bValue) {
		return base.SetFlag(sFlag, bValue);
	}

	public override string FixDisplayName(string sDisplayName) {
		string sName;
		string sPrefix;

		sPrefix = "TBL_GROUP.";

		// Example: TBL_GROUP.HIERLEVEL loses its prefix, matches HIERLEVEL and becomes HierLevel
		// before the general capitalisation step.
		if (sDisplayName.StartsWith(sPrefix)) {
			sDisplayName = sDisplayName.Substring((sPrefix.Length));
		}
		sName = sDisplayName.ToUpper();
		if (sName.Equals("CREATEDATE")) {
			sDisplayName = "CreateDate";
		}
		else if (sName.Equals("CREATEUSERNAME")) {
			sDisplayName = "CreateUserName";
		}
		else if (sName.Equals("EDITUSERNAME")) {
			sDisplayName = "EditUserName";
		}
		else if (sName.Equals("HASSUBGROUP")) {
			sDisplayName = "HasSubGroup";
		}
		else if (sName.Equals("HIERLEVEL")) {
			sDisplayName = "HierLevel";
		}
		else if (sName.Equals("ISPRIVATE")) {
			sDisplayName = "IsPrivate";
		}
		else if (sName.Equals("MANAGERUSERNAME")) {
			sDisplayName = "ManagerUserName";
		}
		else if (sName.Equals("BUSINESS_COUNTRYNAME")) {
			sDisplayName = "BusinessCountry";
		}
		else if (sName.Equals("BUSINESS_POSTALCODE")) {
			sDisplayName = "BusinessZIPCode";
		}
		return Module1.FixDisplayNameCapitalization(sDisplayName);
	}

	protected string GetGroupContacts() {
		string sList = "";
		int iO, iN;
		SellazaAct7Lists.ListManager pList;
		SortCriteria[] ptSortCriteria = null;

		pList = new SellazaAct7Lists.ListManager(m_pActFW, 'C');
		ptSortCriteria = new SortCriteria[1];
		// Here the sort field is named with its table prefix, while the opportunity list below
		// uses the bare name.
		ptSortCriteria[0] = new SortCriteria(((Act.Framework.MutableEntities.MutableEntityManager)m_pActFW.Contacts).GetFieldDescriptor("TBL_CONTACT.EDITDATE"), ListSortDirection.Descending);
		pList.RetrieveListByGroup(m_pGroup, ptSortCriteria);
		iN = pList.Count;
		for (iO = 0; iO < iN; iO++) {
			object pObj;
			string sEntry;

			pObj = pList.GetItem(iO);
			// A tab goes before every entry but the first, giving id1, tab, id2; a group with no
			// members gives an empty string.
			if (!(sList.Equals(""))) {
				sList += "\t";
			}
			sEntry = ((MutableEntity)pObj).ID.ToString();
			sList += sEntry;
		}
		return (sList);
	}

	protected string GetGroupOpportunities() {
		string sList = "";
		int iO, iN;
		SellazaAct7Lists.ListManager pList;
		SortCriteria[] ptSortCriteria = null;

		pList = new SellazaAct7Lists.ListManager(m_pActFW, 'O');
		ptSortCriteria = new SortCriteria[1];
		ptSortCriteria[0] = new SortCriteria(((Act.Framework.MutableEntities.MutableEntityManager)m_pActFW.Opportunities).GetFieldDescriptor("EDITDATE"), ListSortDirection.Descending);
		pList.RetrieveListByGroup(m_pGroup, ptSortCriteria);
		iN = pList.Count;
		for (iO = 0; iO < iN; iO++) {
			object pObj;
			string sEntry;

			pObj = pList.GetItem(iO);
			if (!(sList.Equals(""))) {
				sList += "\t";
			}
			sEntry = ((MutableEntity)pObj).ID.ToString();
			sList += sEntry;
		}
		return (sList);
	}
}
