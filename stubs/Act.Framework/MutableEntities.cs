// Stand-in for the ACT! framework (Act.Framework): entities kept in memory, with their fields by name and their links.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Act.Framework.ComponentModel;
using Act.Shared.Collections;

namespace Act.Framework.ComponentModel {
	// A field by name: "TBL_CONTACT.EDITDATE" and "EditDate" name the same field.
	public class DBFieldDescriptor {
		public string Name { get; }

		public DBFieldDescriptor(string sName) {
			Name = Key(sName);
		}

		public static string Key(string sName) {
			return sName.Substring(sName.LastIndexOf('.') + 1).ToUpperInvariant();
		}

		public object GetValue(MutableEntities.MutableEntity pEntity) {
			return pEntity.GetValue(Name);
		}

		public void SetValue(MutableEntities.MutableEntity pEntity, object pValue) {
			pEntity.SetValue(Name, pValue);
		}
	}
}

namespace Act.Shared.Collections {
	public class SortCriteria {
		public DBFieldDescriptor Field { get; }
		public ListSortDirection Direction { get; }

		public SortCriteria(DBFieldDescriptor pField, ListSortDirection eDirection) {
			Field = pField;
			Direction = eDirection;
		}
	}
}

namespace Act.Framework.Collections {
	public class EntityList<T> {
		protected T[] m_pItems;

		public EntityList(T[] pItems) {
			m_pItems = pItems;
		}

		public int Count => m_pItems.Length;
		public T this[int i] => m_pItems[i];
	}
}

namespace Act.Framework.MutableEntities {
	public class MutableEntity {
		protected Dictionary<string, object> m_pFields = new Dictionary<string, object>();
		protected List<MutableEntity> m_pLinks = new List<MutableEntity>();
		protected internal MutableEntityManager m_pManager;

		public Guid ID { get; } = Guid.NewGuid();
		public DateTime EditDate => (DateTime)(GetValue("EDITDATE") ?? DateTime.MinValue);

		public virtual object GetValue(string sName) {
			m_pFields.TryGetValue(DBFieldDescriptor.Key(sName), out object pValue);
			return DBFieldDescriptor.Key(sName) == "ID" ? ID : pValue;
		}

		public virtual void SetValue(string sName, object pValue) {
			m_pFields[DBFieldDescriptor.Key(sName)] = pValue;
		}

		protected decimal GetDecimal(string sName) {
			return Convert.ToDecimal(GetValue(sName) ?? 0m, CultureInfo.InvariantCulture);
		}

		// This record belongs to pOwner (a group's member, a contact's note, an opportunity's product, ...).
		public void LinkTo(MutableEntity pOwner) {
			if (!m_pLinks.Contains(pOwner)) {
				m_pLinks.Add(pOwner);
			}
		}

		public bool IsLinkedTo(MutableEntity pOwner) {
			return m_pLinks.Contains(pOwner);
		}

		protected T[] GetLinks<T>() where T : MutableEntity {
			return m_pLinks.OfType<T>().Where(p => p.m_pManager.m_pEntities.Contains(p)).ToArray();
		}

		// Saves the record: a new one joins its manager's records; the create and edit dates are set.
		public void Update() {
			DateTime dNow = DateTime.Now;
			m_pManager.Framework.Check(this);
			if (!m_pManager.m_pEntities.Contains(this)) {
				SetValue("CREATEDATE", dNow);
				m_pManager.m_pEntities.Add(this);
			}
			SetValue("EDITDATE", dNow);
		}

		public void Delete() {
			m_pManager.m_pEntities.Remove(this);
		}

		public override string ToString() {
			return ID.ToString();
		}
	}

	public class MutableEntityManager {
		protected internal List<MutableEntity> m_pEntities = new List<MutableEntity>();
		protected Func<MutableEntity> m_pCreate;
		protected static readonly IComparer<object> s_pCompare = Comparer<object>.Create((a, b) =>
			a == null || b == null || a.GetType() == b.GetType() ? Comparer.Default.Compare(a, b) : string.Compare(a.ToString(), b.ToString()));

		public ActFramework Framework { get; }

		public MutableEntityManager(ActFramework pFramework, Func<MutableEntity> pCreate) {
			Framework = pFramework;
			m_pCreate = pCreate;
		}

		public DBFieldDescriptor GetFieldDescriptor(string sName) {
			return new DBFieldDescriptor(sName);
		}

		public DBFieldDescriptor GetMutableEntityFieldDescriptor(string sName) {
			return new DBFieldDescriptor(sName);
		}

		// A new record of this manager's type; it is kept once Update() is called.
		public MutableEntity CreateEntity() {
			MutableEntity pEntity = m_pCreate();
			pEntity.m_pManager = this;
			return pEntity;
		}

		// The records (those linked to pOwner when it is given), sorted by the criteria.
		public MutableEntity[] GetEntities(SortCriteria[] pSort, MutableEntity pOwner) {
			return Sorted(m_pEntities.Where(p => pOwner == null || p.IsLinkedTo(pOwner)), pSort);
		}

		public MutableEntity[] GetEntitiesByID(SortCriteria[] pSort, Guid[] pIDs) {
			return Sorted(m_pEntities.Where(p => pIDs.Contains(p.ID)), pSort);
		}

		protected static MutableEntity[] Sorted(IEnumerable<MutableEntity> pEntities, SortCriteria[] pSort) {
			IOrderedEnumerable<MutableEntity> pOrdered = null;
			foreach (SortCriteria pCriteria in pSort ?? new SortCriteria[0]) {
				Func<MutableEntity, object> pKey = pCriteria.Field.GetValue;
				bool bDown = pCriteria.Direction == ListSortDirection.Descending;
				pOrdered = pOrdered == null ? (bDown ? pEntities.OrderByDescending(pKey, s_pCompare) : pEntities.OrderBy(pKey, s_pCompare))
					: (bDown ? pOrdered.ThenByDescending(pKey, s_pCompare) : pOrdered.ThenBy(pKey, s_pCompare));
			}
			return (pOrdered ?? pEntities).ToArray();
		}
	}
}
