/*
 * Companies: the shared table over the company list, with no rules of its own.
 */
using Act.Framework;

using SellazaAct7;
using SellazaAct7Lists;

internal class SellazaAct7CompanyTable : SellazaAct7Table {
	public SellazaAct7CompanyTable(ActFramework pActFW) : base(pActFW) {
		m_pList = new ListManager(pActFW, 'Y');
	}
}
