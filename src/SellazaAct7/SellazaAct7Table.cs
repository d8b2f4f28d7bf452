/*
 * Wraps one ACT! record list and one current record with its index, so that record types can share
 * sorting, walking, field access and saving. Sort reloads the list from the manager: by parent,
 * then by group filter, else all records. It then drops records that IsOfTable rejects and clears
 * the current record. The move methods and AddRecord set the current record, and every field
 * getter and setter reads or writes that record through a descriptor looked up by name. A caller
 * therefore sorts, then moves or adds, then reads or writes fields and saves. Subclasses change
 * the behaviour by overriding IsOfTable, InitRecord, FixFieldType, Sort and the other virtual
 * methods.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using Act.Shared.Collections;
using Act.Framework;
using Act.Framework.ComponentModel;
using Act.Framework.Groups;
using Act.Framework.MutableEntities;

using SellazaAct7Lists;

namespace SellazaAct7 {
	// A table of one record type: sort, walk, read and write fields, add, edit, save and delete.
	// A subclass holds only what differs for its type.
	internal class SellazaAct7Table {
		/// <summary>
		/// Used by DeleteRecord to build the child lists.
		/// </summary>
		protected ActFramework m_pActFW = null;
		/// <summary>
		/// Null in this class; a subclass constructor supplies it, and GetList overrides can return
		/// another list.
		/// </summary>
		protected ListManager m_pList = null;
		/// <summary>
		/// The current record; null after Sort until a move or AddRecord.
		/// </summary>
		protected MutableEntity m_pRecord = null;
		/// <summary>
		/// Index of the current record in the list, or -1 when there is none.
		/// </summary>
		protected int m_iDBPos = -1;

		// Set by SellazaAct7FW: the record that a by-parent sort lists the children of, the group filter, the default group.
		public MutableEntity m_pParent = null;
		/// <summary>
		/// Consulted only when m_pParent is null, because the parent check in Sort comes first.
		/// </summary>
		public Group m_pFilterGroup = null;
		public int m_iGroupIndex = -1;
		/// <summary>
		/// Linked to each record at every save, edits included.
		/// </summary>
		public Group m_pDefaultGroup = null;

		public SellazaAct7Table(ActFramework pActFW) {
			m_pActFW = pActFW;
		}

		public SellazaAct7Table() {
		}

		protected virtual ListManager GetList() {
			return m_pList;
		}

		protected virtual MutableEntity GetRecord() {
			return m_pRecord;
		}

		protected virtual void SetRecord(int iPos, MutableEntity pRecord) {
			m_iDBPos = iPos;
			m_pRecord = pRecord;
		}

		// Whether a record of the list's manager belongs in this table (secondary contacts, memos, activity types).
		protected virtual bool IsOfTable(MutableEntity pRecord) {
			return true;
		}

		// Marks a new record as this table's.
		protected virtual void InitRecord(MutableEntity pRecord) {
		}

		/// <summary>
		/// Every field access resolves its name through FixDisplayName first; in this class the
		/// name is used unchanged.
		/// </summary>
		protected virtual DBFieldDescriptor GetFieldDescriptor(string sFieldName) {
			return GetList().Manager.GetFieldDescriptor(FixDisplayName(sFieldName));
		}

		public virtual string FixDisplayName(string sDisplayName) {
			return sDisplayName;
		}

		/// <summary>
		/// InternalGetFieldAsString calls this with an upper-cased name and an empty type; only a
		/// returned "5" makes it strip RTF or HTML from the value.
		/// </summary>
		public virtual string FixFieldType(string sFieldName, string sFieldType) {
			return sFieldType;
		}

		public virtual bool SetFlag(string sFlag, bool bValue) {
			return false;
		}

		// SORT
		public virtual bool Sort(string sField, bool bAscending) {
			SortCriteria[] ptSortCriteria = null;
			ListManager pList = GetList();

			// A null or empty field gives null criteria, so the list keeps the order the manager
			// returns.
			if (sField != null && sField.Length > 0) {
				ptSortCriteria = new SortCriteria[] { new SortCriteria(GetFieldDescriptor(sField), bAscending ? ListSortDirection.Ascending : ListSortDirection.Descending) };
			}
			if (m_pParent != null) {
				pList.RetrieveListByParent(m_pParent, ptSortCriteria);
			}
			else if (m_pFilterGroup != null) {
				pList.RetrieveListByGroup(m_pFilterGroup, ptSortCriteria);
			}
			else {
				pList.RetrieveList(ptSortCriteria);
			}
			// Filtering after retrieval means Count and positions cover only this table's records.
			// For example, 10 contacts of which 3 are secondary give a count of 7 in the primary
			// table.
			pList.RemoveAll(pRecord => !IsOfTable(pRecord));
			// Resetting the position to -1 lets MoveNext after Sort land on index 0, since -1 + 1
			// = 0.
			SetRecord(-1, null);
			return true;
		}

		/// <summary>
		/// The type list is ignored here; the activity table overrides this to use it.
		/// </summary>
		public virtual bool Sort(string sTypes, string sField, bool bAscending) {
			return Sort(sField, bAscending);
		}

		// NAVIGATION
		public virtual bool MoveToPos(int iPos) {
			ListManager pList = GetList();

			// On an empty list MoveFirst returns false, and a failed move keeps the current record
			// and its position.
			if (iPos < 0 || iPos >= pList.Count) {
				return false;
			}
			SetRecord(iPos, (MutableEntity)pList.GetItem(iPos));
			return true;
		}

		public virtual bool MoveFirst() {
			return MoveToPos(0);
		}

		public virtual bool MoveNext() {
			return MoveToPos(GetPos() + 1);
		}

		public virtual bool MoveToRecord(string sId) {
			// The lookup searches the whole manager, not the sorted list.
			MutableEntity pRecord = FindRecord(sId);

			if (pRecord != null) {
				// If the record is not in the current list (for example, outside the parent or
				// group), IndexOf gives -1, so the record is current while the position is -1.
				SetRecord(GetList().IndexOf(pRecord), pRecord);
			}
			return pRecord != null;
		}

		public virtual int GetPos() {
			return m_iDBPos;
		}

		public virtual int GetCount() {
			return GetList().Count;
		}

		protected MutableEntity FindRecord(string sId) {
			// new Guid throws on a null or malformed id rather than returning null.
			MutableEntity[] pFound = GetList().Manager.GetEntitiesByID(null, new Guid[] { new Guid(sId) });
			// Rejects a record of the right manager but another table, such as a secondary contact
			// looked up in the primary contact table.
			return pFound.Length > 0 && IsOfTable(pFound[0]) ? pFound[0] : null;
		}

		// FIELDS
		protected string InternalGetFieldAsString(DBFieldDescriptor ptDescriptor, MutableEntity pRecord, string sFieldName) {
			object pValue = ptDescriptor.GetValue(pRecord);
			string sValue;

			// Dates get the program's own string format, ahead of the invariant conversion below.
			if (pValue is DateTime) {
				return Module1.DateTimeToSellazaString((DateTime)pValue);
			}
			// A null value gives an empty string.
			sValue = Convert.ToString(pValue, CultureInfo.InvariantCulture);
			// Because the name is upper-cased, "NoteText" in any case matches the note table's
			// NOTETEXT.
			if (FixFieldType(sFieldName.ToUpper(), "").Equals((5).ToString())) {
				sValue = Module1.StripRtfOrHtml(sValue);
			}
			return sValue;
		}

		protected DateTime InternalGetFieldAsDate(DBFieldDescriptor ptDescriptor, MutableEntity pRecord) {
			object pValue = ptDescriptor.GetValue(pRecord);
			return pValue == null ? DateTime.MinValue : Convert.ToDateTime(pValue, CultureInfo.InvariantCulture);
		}

		protected int InternalGetFieldAsInt(DBFieldDescriptor ptDescriptor, MutableEntity pRecord) {
			// Null gives 0, and a double is rounded to even (2.5 gives 2). A non-numeric string
			// throws FormatException.
			return Convert.ToInt32(ptDescriptor.GetValue(pRecord), CultureInfo.InvariantCulture);
		}

		protected bool InternalGetFieldAsBool(DBFieldDescriptor ptDescriptor, MutableEntity pRecord) {
			// Strings convert only from "True" or "False" in any case; null gives false.
			return Convert.ToBoolean(ptDescriptor.GetValue(pRecord), CultureInfo.InvariantCulture);
		}

		protected double InternalGetFieldAsDouble(DBFieldDescriptor ptDescriptor, MutableEntity pRecord) {
			return Convert.ToDouble(ptDescriptor.GetValue(pRecord), CultureInfo.InvariantCulture);
		}

		protected bool InternalSetField(DBFieldDescriptor ptDescriptor, MutableEntity pRecord, object pValue) {
			// The result is always true; a failed write can only surface as an exception from
			// SetValue.
			ptDescriptor.SetValue(pRecord, pValue);
			return true;
		}

		public virtual string GetFieldAsString(string sFieldName) {
			return InternalGetFieldAsString(GetFieldDescriptor(sFieldName), GetRecord(), sFieldName);
		}

		public virtual DateTime GetFieldAsDate(string sFieldName) {
			return InternalGetFieldAsDate(GetFieldDescriptor(sFieldName), GetRecord());
		}

		public virtual int GetFieldAsInt(string sFieldName) {
			return InternalGetFieldAsInt(GetFieldDescriptor(sFieldName), GetRecord());
		}

		public virtual bool GetFieldAsBool(string sFieldName) {
			return InternalGetFieldAsBool(GetFieldDescriptor(sFieldName), GetRecord());
		}

		public virtual double GetFieldAsDouble(string sFieldName) {
			return InternalGetFieldAsDouble(GetFieldDescriptor(sFieldName), GetRecord());
		}

		public virtual byte[] GetFieldAsBinary(string sFieldName) {
			// Any value that is not a byte array, null included, gives null.
			return GetFieldDescriptor(sFieldName).GetValue(GetRecord()) as byte[];
		}

		public virtual bool SetField(string sFieldName, string sValue) {
			return InternalSetField(GetFieldDescriptor(sFieldName), GetRecord(), sValue);
		}

		public virtual bool SetField(string sFieldName, DateTime dValue) {
			return InternalSetField(GetFieldDescriptor(sFieldName), GetRecord(), dValue);
		}

		public virtual bool SetField(string sFieldName, int iValue) {
			return InternalSetField(GetFieldDescriptor(sFieldName), GetRecord(), iValue);
		}

		public virtual bool SetField(string sFieldName, bool bValue) {
			return InternalSetField(GetFieldDescriptor(sFieldName), GetRecord(), bValue);
		}

		public virtual bool SetField(string sFieldName, double dValue) {
			return InternalSetField(GetFieldDescriptor(sFieldName), GetRecord(), dValue);
		}

		public virtual bool SetField(string sFieldName, byte[] pabValue) {
			return InternalSetField(GetFieldDescriptor(sFieldName), GetRecord(), pabValue);
		}

		// RECORDS: a new record is kept once it is saved, under the parent of a by-parent sort and in the default group.
		public virtual bool AddRecord() {
			// The new record is not in the list and is written only by SaveRecord(true).
			MutableEntity pRecord = GetList().Manager.CreateEntity();

			InitRecord(pRecord);
			// Keeps the previous position, so GetPos no longer matches the list index of the
			// current record.
			SetRecord(GetPos(), pRecord);
			return true;
		}

		public virtual bool EditRecord() {
			// Only checks that there is a current record; fields can be set without calling this.
			return GetRecord() != null;
		}

		public virtual bool SaveRecord(bool bSaveRecord) {
			MutableEntity pRecord = GetRecord();

			// With bSaveRecord false nothing is written, but the result still reports whether a
			// record is current.
			if (bSaveRecord && pRecord != null) {
				if (m_pParent != null) {
					pRecord.LinkTo(m_pParent);
				}
				if (m_pDefaultGroup != null) {
					pRecord.LinkTo(m_pDefaultGroup);
				}
				pRecord.Update();
			}
			return pRecord != null;
		}

		public virtual bool DeleteRecord(string sId, bool bDeleteChildren) {
			MutableEntity pRecord = FindRecord(sId);

			if (pRecord == null) {
				return false;
			}
			if (bDeleteChildren) {
				// N, H and A are notes, histories and activities. Their lists are not passed
				// through IsOfTable, so memos and all activity types go too, and they are deleted
				// before the parent record.
				foreach (char cChildType in "NHA") {
					ListManager pChildren = new ListManager(m_pActFW, cChildType);
					pChildren.RetrieveListByParent(pRecord, null);
					for (int iChild = 0; iChild < pChildren.Count; iChild++) {
						((MutableEntity)pChildren.GetItem(iChild)).Delete();
					}
				}
			}
			pRecord.Delete();
			return true;
		}

		/// <summary>
		/// The base table supports neither completing nor attachments and returns false; activities
		/// and notes override these.
		/// </summary>
		public virtual bool CompleteRecord(string sId, bool bCompleteChildren, string sCode) {
			return false;
		}

		public virtual bool SetAttachment(string sFileName, string sDisplayName) {
			return false;
		}
	}
}
