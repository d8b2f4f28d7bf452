using System;
using System.Collections.Generic;

using Act.Shared.Collections;
using Act.Framework;
using Act.Framework.Groups;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;

namespace SellazaAct7Lists {
	// A list of the records of one ACT! manager, named by the letters of Module1.ToHelperDllType:
	// C contacts, Y companies, A activities, G groups, H histories, N notes, O opportunities, P opportunity products.
	internal class ListManager {
		protected ActFramework m_pActFW = null;
		protected char m_cType;
		protected List<MutableEntity> m_pItems = new List<MutableEntity>();

		public ListManager(ActFramework pActFW, char cType) {
			m_pActFW = pActFW;
			m_cType = cType;
		}

		/// <summary>
		/// A letter outside the eight listed gives null, and every Retrieve call then throws
		/// NullReferenceException.
		/// </summary>
		public MutableEntityManager Manager {
			get {
				switch (m_cType) {
					case 'C': return m_pActFW.Contacts;
					case 'Y': return m_pActFW.Companies;
					case 'A': return m_pActFW.Activities;
					case 'G': return m_pActFW.Groups;
					case 'H': return m_pActFW.Histories;
					case 'N': return m_pActFW.Notes;
					case 'O': return m_pActFW.Opportunities;
					case 'P': return m_pActFW.Products;
				}
				return null;
			}
		}

		public int Count {
			get { return m_pItems.Count; }
		}

		/// <summary>
		/// Positions run from 0 to Count - 1; any other index throws ArgumentOutOfRangeException.
		/// </summary>
		public object GetItem(int iItem) {
			return m_pItems[iItem];
		}

		public int IndexOf(MutableEntity pItem) {
			return m_pItems.IndexOf(pItem);
		}

		public void RemoveAll(Predicate<MutableEntity> pMatch) {
			m_pItems.RemoveAll(pMatch);
		}

		/// <summary>
		/// Each Retrieve replaces the list with a fresh one, so earlier RemoveAll results and any
		/// stored positions no longer apply.
		/// </summary>
		public void RetrieveList(SortCriteria[] ptSortCriteria) {
			// A null parent asks the manager for all of its records.
			m_pItems = new List<MutableEntity>(Manager.GetEntities(ptSortCriteria, null));
		}

		// The records that belong to pParent: a contact's notes, a group's members, an opportunity's products, ...
		public void RetrieveListByParent(MutableEntity pParent, SortCriteria[] ptSortCriteria) {
			m_pItems = new List<MutableEntity>(Manager.GetEntities(ptSortCriteria, pParent));
		}

		public void RetrieveListByGroup(Group pGroup, SortCriteria[] ptSortCriteria) {
			RetrieveListByParent(pGroup, ptSortCriteria);
		}

		public void RetrieveListByOpportunity(Opportunity pOpportunity, SortCriteria[] ptSortCriteria) {
			RetrieveListByParent(pOpportunity, ptSortCriteria);
		}

		public void RetrieveListByID(Guid[] paIds) {
			m_pItems = new List<MutableEntity>(Manager.GetEntitiesByID(null, paIds));
		}
	}
}
