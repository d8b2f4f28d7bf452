using Act.Framework;
using Act.Framework.MutableEntities;

using SellazaAct7;
using SellazaAct7Lists;

// Notes; the memo table holds the notes marked as memos. The note text is a memo field; a file can be attached.
internal class SellazaAct7NoteTable : SellazaAct7Table {
	public bool m_bIsMemo = false;

	public SellazaAct7NoteTable(ActFramework pActFW) : this(pActFW, 'N') {
	}

	protected SellazaAct7NoteTable(ActFramework pActFW, char cType) : base(pActFW) {
		m_pList = new ListManager(pActFW, cType);
	}

	protected override bool IsOfTable(MutableEntity pRecord) {
		// Equals(object, object) is false for a missing or non-bool ISMEMO, so such records count
		// as plain notes and never as memos.
		return Equals(pRecord.GetValue("ISMEMO"), true) == m_bIsMemo;
	}

	protected override void InitRecord(MutableEntity pRecord) {
		// New records carry the table's own flag so that IsOfTable accepts them.
		pRecord.SetValue("ISMEMO", m_bIsMemo);
	}

	public override string FixFieldType(string sFieldName, string sFieldType) {
		// Only the exact upper-case name "NOTETEXT" is reported as type 5, the code the
		// opportunity table names memo.
		return sFieldName.Equals("NOTETEXT") ? (5).ToString() : sFieldType;
	}

	public override bool SetAttachment(string sFileName, string sDisplayName) {
		// && stops at the first failure, so a rejected file leaves ATTACHMENTNAME untouched.
		return SetField("ATTACHMENT", sFileName) && SetField("ATTACHMENTNAME", sDisplayName);
	}
}
