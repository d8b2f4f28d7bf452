using Act.Framework;
using Act.Framework.MutableEntities;

using SellazaAct7;
using SellazaAct7Lists;

// Contacts; the secondary contact table holds the contacts saved under a parent contact, marked as secondary.
internal class SellazaAct7ContactTable : SellazaAct7Table {
	public bool m_bIsSecondary = false;

	public SellazaAct7ContactTable(ActFramework pActFW) : base(pActFW) {
		m_pList = new ListManager(pActFW, 'C');
	}

	protected override bool IsOfTable(MutableEntity pRecord) {
		// A missing or non-boolean ISSECONDARY counts as false, so such records belong to the
		// primary contact table.
		return Equals(pRecord.GetValue("ISSECONDARY"), true) == m_bIsSecondary;
	}

	protected override void InitRecord(MutableEntity pRecord) {
		pRecord.SetValue("ISSECONDARY", m_bIsSecondary);
	}
}
