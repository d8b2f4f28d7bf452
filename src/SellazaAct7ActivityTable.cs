using System;

using Act.Framework;
using Act.Framework.MutableEntities;

using SellazaAct7;
using SellazaAct7Lists;

// Datebook and to-do activities: a sort can be limited to activity types, and an activity can be cleared with a result code.
internal class SellazaAct7ActivityTable : SellazaAct7Table {
	/// <summary>
	/// Tab-separated activity type names for the sort in progress; null outside it, so IsOfTable
	/// then accepts every type.
	/// </summary>
	protected string[] m_psTypes = null;

	public SellazaAct7ActivityTable(ActFramework pActFW) : base(pActFW) {
		m_pList = new ListManager(pActFW, 'A');
	}

	public override bool Sort(string sTypes, string sField, bool bAscending) {
		bool bRC;

		m_psTypes = sTypes.Split('\t');
		bRC = Sort(sField, bAscending);
		m_psTypes = null;
		return bRC;
	}

	protected override bool IsOfTable(MutableEntity pRecord) {
		// Type names must match ACTIVITYTYPE exactly and case-sensitively, compared as strings.
		return m_psTypes == null || Array.IndexOf(m_psTypes, Convert.ToString(pRecord.GetValue("ACTIVITYTYPE"))) >= 0;
	}

	public override bool CompleteRecord(string sId, bool bCompleteChildren, string sCode) {
		MutableEntity pRecord = FindRecord(sId);

		if (pRecord == null) {
			return false;
		}
		pRecord.SetValue("ISCLEARED", true);
		pRecord.SetValue("RESULT", sCode);
		pRecord.Update();
		return true;
	}
}
