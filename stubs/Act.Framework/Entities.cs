// Stand-in for the ACT! framework (Act.Framework): the record types that the project names; sums are computed from the values set.
using System;
using System.Linq;
using Act.Framework.Collections;
using Act.Framework.ComponentModel;
using Act.Framework.Companies;
using Act.Framework.Groups;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;

namespace Act.Framework.Contacts {
	public class Contact : MutableEntity { }
}

namespace Act.Framework.Notes {
	public class Note : MutableEntity { }
}

namespace Act.Framework.Companies {
	public class Company : MutableEntity { }

	public class CompanyList : EntityList<Company> {
		public CompanyList(Company[] pItems) : base(pItems) { }
	}
}

namespace Act.Framework.Groups {
	public class Group : MutableEntity { }

	public class GroupList : EntityList<Group> {
		public GroupList(Group[] pItems) : base(pItems) { }
	}
}

namespace Act.Framework.Opportunities {
	public enum OpportunityStatus { Open = 0, ClosedWon = 1, ClosedLost = 2, Inactive = 3 }

	public enum StandardOpportunityField { OpportunityStatus, Probability, ProductsTotal, ProcessName, ManagerId }

	public class Process {
		public Guid ID { get; } = Guid.NewGuid();
		public string Name { get; internal set; }
		public int Status { get; internal set; }
		public StageList Stages { get; internal set; }
	}

	public class Stage {
		public Guid ID { get; } = Guid.NewGuid();
		public string Name { get; internal set; }
		public string Description { get; internal set; }
		public int Number { get; internal set; }
		public int Probability { get; internal set; }
		public Process Process { get; internal set; }

		public override string ToString() {
			return Name;
		}
	}

	public class StageList : EntityList<Stage> {
		public StageList(Stage[] pItems) : base(pItems) { }
		public int Length => Count;
		internal Stage[] Items => m_pItems;
	}

	public class StageManager {
		public Process[] Processes { get; internal set; } = new Process[0];

		public StageList GetStages() {
			return new StageList(Processes.SelectMany(p => p.Stages.Items).ToArray());
		}
	}

	public class OpportunityManager : MutableEntityManager {
		protected static readonly string[] s_psStandardFields = { "STATUS", "PROBABILITY", "PRODUCTTOTAL", "PROCESSNAME", "MANAGERID" };

		public OpportunityManager(ActFramework pFramework) : base(pFramework, () => new Opportunity()) { }

		public DBFieldDescriptor GetMutableEntityFieldDescriptor(StandardOpportunityField eField) {
			return new DBFieldDescriptor(s_psStandardFields[(int)eField]);
		}
	}

	public class Opportunity : MutableEntity {
		public OpportunityStatus Status {
			set { SetValue("STATUS", value); }
		}

		public string Manager => GetValue("MANAGER") as string;

		// Setting the stage also sets the process it belongs to.
		public Stage Stage {
			set { SetValue("STAGE", value); SetValue("PROCESSNAME", value.Process.Name); }
		}

		protected OpportunityProduct[] Products => m_pManager.Framework.Products.GetEntities(null, this).Cast<OpportunityProduct>().ToArray();
		public decimal ProductsTotal => Products.Sum(p => p.Total);
		public decimal WeightedTotal => ProductsTotal * GetDecimal("PROBABILITY") / 100;
		public decimal GrossMargin => ProductsTotal - Products.Sum(p => p.Cost * p.Quantity);

		public override object GetValue(string sName) {
			return DBFieldDescriptor.Key(sName) == "PRODUCTTOTAL" ? ProductsTotal : base.GetValue(sName);
		}

		/// <summary>
		/// The sort criteria are ignored in this stub, so groups come back in link order; the ACT!
		/// framework sorts by the criteria given.
		/// </summary>
		public GroupList GetGroups(SortCriteria[] pSort) {
			return new GroupList(GetLinks<Group>());
		}

		public CompanyList GetCompanies(SortCriteria[] pSort) {
			return new CompanyList(GetLinks<Company>());
		}
	}

	// A product of an opportunity: the discount is a percentage of the price.
	public class OpportunityProduct : MutableEntity {
		public decimal Price => GetDecimal("PRICE");
		public decimal Quantity => GetDecimal("QUANTITY");
		public decimal Discount => GetDecimal("DISCOUNT");
		public decimal Cost => GetDecimal("COST");
		public decimal DiscountPrice => Price * (100 - Discount) / 100;
		public decimal Total => DiscountPrice * Quantity;

		public override object GetValue(string sName) {
			string sKey = DBFieldDescriptor.Key(sName);
			return sKey == "DISCOUNTPRICE" ? DiscountPrice : sKey == "TOTAL" ? (object)Total : base.GetValue(sName);
		}
	}
}
