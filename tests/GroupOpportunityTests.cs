/*
 * Drives groups, opportunities, their products and the file's sales processes through Module1.
 * Records saved while a default group is set, or while opportunities are listed under a parent,
 * gain those links. The links read back as tab-joined ID fields or as filtered sorts. Product
 * values are checked against sums of price, quantity, discount, cost and probability.
 */
using System.Threading;
using TalsaRa;
using Xunit;

public unsafe class GroupOpportunityTests : ActSession {
	const sbyte A = (sbyte)'A', G = (sbyte)'G', O = (sbyte)'O';
	static bool Dbl(string s, double f) => Module1.SetDoubleField(O, S(s), f);
	static double D(string sName) { double d = -1; Assert.True(Module1.GetFieldAsDouble(O, S(sName), &d)); return d; }
	static int I(char cType, string sName) { int i = -1; Assert.True(Module1.GetFieldAsInt((sbyte)cType, S(sName), &i)); return i; }
	static int Group(sbyte c) { int i = -2; Assert.True(Module1.GetCurrentGroupIndex(c, &i)); return i; }
	static string Sorted(char cType, string sField) { Assert.True(Module1.Sort((sbyte)cType, S(sField), true)); return Walk(cType, sField); }

	[Fact]
	public void GroupsListTheirMembersAndFilterTheSort() {
		Assert.True(Connect());
		string g1 = Add('G', "NAME", "Gold"), g2 = Add('G', "NAME", "Silver");
		Assert.Equal(g1 + "\tGold\n" + g2 + "\tSilver", Text(p => Module1.GetGroupList((char*)p, 4096)));
		// Ann, Bob and Deal, saved while this holds, join Silver; Cy and Bid, added after it is
		// cleared, join no group.
		Assert.True(Module1.SetDefaultGroup(S(g2)));
		string a1 = Add('A', "NAME", "Ann");
		// The pause gives Ann and Bob different save times, and CONTACTS lists members newest edit
		// first, so Bob leads.
		Thread.Sleep(5);
		string a2 = Add('A', "NAME", "Bob"), o = Add('O', "NAME", "Deal");
		Assert.True(Module1.SetDefaultGroup(S("")));
		Add('A', "NAME", "Cy");
		Add('O', "NAME", "Bid");
		Assert.True(Module1.MoveToRecord(G, S(g2)));
		Assert.Equal(a2 + "\t" + a1, Field('G', "CONTACTS"));
		Assert.Equal(o, Field('G', "OPPORTUNITIES"));
		// Re-saving Ann after a pause makes hers the newest edit and puts her first.
		Thread.Sleep(5);
		Assert.True(Module1.MoveToRecord(A, S(a1)) && Module1.EditRecord(A) && Module1.SaveRecord(A, true));
		Assert.Equal(a1 + "\t" + a2, Field('G', "CONTACTS"));
		// An all-caps name that ends with an underscore keeps its field.
		Assert.True(Set('G', "REGION_", "North"));
		Assert.Equal("North", Field('G', "REGION_"));

		// Stepped through in the order the IDs were given.
		Assert.True(Module1.SetGroups(S(g2 + "\t" + g1)));
		int i = 0;
		Assert.True(Module1.GetGroupCount(A, &i));
		Assert.Equal(2, i);
		// Index 0 is Silver, so Cy drops out of the contact sort and Bid out of the opportunity
		// sort.
		Assert.Equal(0, Group(A));
		Assert.Equal("Ann,Bob", Sorted('A', "NAME"));
		Assert.Equal("Deal", Sorted('O', "NAME"));
		// Moving the contact index to Gold, which has no members, leaves the opportunity index at
		// 0: each type keeps its own.
		Assert.True(Module1.SetCurrentGroupIndex(A, 1));
		Assert.Equal(1, Group(A));
		Assert.Equal(0, Group(O));
		Assert.Equal("", Sorted('A', "NAME"));
		Assert.True(Module1.SetGroups(S("")));
		Assert.True(Module1.GetGroupCount(A, &i));
		Assert.Equal(0, i);
		Assert.Equal("Ann,Bob,Cy", Sorted('A', "NAME"));
	}

	[Fact]
	public void OpportunityKeepsStatusStageManagerContactsGroupsAndCompany() {
		Assert.True(Connect());
		string g = Add('G', "NAME", "Gold"), c = Add('C', "NAME", "Acme"), a1 = Add('A', "NAME", "Ann"), a2 = Add('A', "NAME", "Bob");
		Assert.True(Module1.SetDefaultGroup(S(g)));
		// Listing under the company links the opportunity added next to it, shown in COMPANIES,
		// while the default group fills GROUPS.
		Assert.True(Module1.SortByParent(O, (sbyte)'C', S(c), S("NAME"), true));
		Assert.True(Module1.AddRecord(O));
		Assert.True(Set('O', "NAME", "Deal") && Set('O', "PROCESSNAME", "Service") && Set('O', "STAGE", "Renewal"));
		// The manager is given by display name and the contacts as two tab-joined IDs; MANAGERID
		// then matches the ID found by Allison's logon.
		Assert.True(Set('O', "MANAGER", "Allison Mikola") && Set('O', "CONTACTID", a1 + "\t" + a2));
		Assert.True(Module1.SetIntField(O, S("STATUS"), 1) && Module1.SetIntField(O, S("PROBABILITY"), 40));
		Assert.True(Module1.SaveRecord(O, true));
		string o = Field('O', "ID");
		Assert.True(Module1.SetFlag(O, S("SUBRECORD"), true));
		Assert.True(Module1.AddRecord(O));
		Assert.True(Dbl("PRICE", 50) && Dbl("QUANTITY", 4) && Dbl("COST", 20));
		Assert.True(Module1.SaveRecord(O, true));
		Assert.True(Module1.SetFlag(O, S("SUBRECORD"), false));

		Assert.True(Module1.Sort(O, S("NAME"), true) && Module1.MoveToRecord(O, S(o)));
		Assert.Equal(1, I('O', "STATUS"));
		Assert.Equal("Renewal", Field('O', "STAGE"));
		Assert.Equal("Service", Field('O', "PROCESSNAME"));
		Assert.Equal(Text(p => Module1.GetUserId(S("allison"), (char*)p, 4096)), Field('O', "MANAGERID"));
		Assert.Equal(g, Field('O', "GROUPS"));
		Assert.Equal(c, Field('O', "COMPANIES"));
		// One product of 50 × 4 = 200 at 40% probability gives a weighted total of 80, and 200
		// less the cost 20 × 4 = 80 gives a gross margin of 120.
		Assert.Equal(80, D("WEIGHTEDTOTAL"));
		Assert.Equal(120, D("GROSSMARGIN"));
		Assert.True(Module1.SortByParent(O, A, S(a2), S("NAME"), true));
		Assert.Equal("Deal", Walk('O', "NAME"));

		// SYNCMANAGERID= keeps only that manager's opportunities.
		Add('O', "NAME", "Bid", "MANAGER", "chris");
		// Bid's manager was given by logon name. The flag's value follows the = in its name, and
		// passing false with no value clears the filter.
		string sChris = Text(p => Module1.GetUserId(S("chris"), (char*)p, 4096));
		Assert.True(Flag('O', "SYNCMANAGERID=" + sChris, true));
		Assert.Equal("Bid", Sorted('O', "NAME"));
		Assert.True(Flag('O', "SYNCMANAGERID=", false));
		Assert.Equal("Bid,Deal", Sorted('O', "NAME"));
	}

	[Fact]
	public void ProductsOfTheCurrentOpportunity() {
		Assert.True(Connect());
		string o = Add('O', "NAME", "Deal");
		Assert.True(Module1.MoveToRecord(O, S(o)));
		Assert.True(Flag('O', "SUBRECORD", true));
		foreach (double f in new double[] { 100, 10 }) {
			Assert.True(Module1.AddRecord(O));
			Assert.True(Dbl("PRICE", f) && Dbl("QUANTITY", 3));
			Assert.True(Dbl("DISCOUNT", 10) && Dbl("COST", f / 2));
			Assert.True(Module1.SaveRecord(O, true));
		}
		string sList = "";
		for (bool b = Module1.MoveFirst(O); b; b = Module1.MoveNext(O)) {
			foreach (string s in new[] { "DISCOUNT", "DISCOUNTPRICE", "QUANTITY", "TOTAL", "COST", "PRICE" }) {
				sList += D(s) + " ";
			}
		}
		// A 10% discount turns price 100 into 90, and 90 × 3 = 270 is TOTAL; price 10 gives 9 and
		// 27. COST reads back as set, and the products come in the order added.
		Assert.Equal("10 90 3 270 50 100 10 9 3 27 5 10 ", sList);
		Assert.True(Flag('O', "SUBRECORD", false));
		Assert.Equal("Deal", Field('O', "NAME"));

		// Another opportunity has none of them; with none current, no product is added.
		Assert.True(Module1.MoveToRecord(O, S(Add('O', "NAME", "Bid"))) && Flag('O', "SUBRECORD", true));
		int i = -1;
		Assert.True(Module1.GetCount(O, &i));
		Assert.Equal(0, i);
		Assert.False(Module1.MoveFirst(O));
		// This sort leaves no opportunity current, as a sort leaves the position before the first
		// record.
		Assert.True(Flag('O', "SUBRECORD", false) && Module1.Sort(O, S("NAME"), true) && Flag('O', "SUBRECORD", true));
		Assert.False(Module1.AddRecord(O));
	}

	/// <summary>
	/// Slices 99 chars apart of one buffer receive a 36-char stage ID, its name, description and
	/// process ID, joined by "|" with the two ints. The tests show the second int is the stage's
	/// probability from the file.
	/// </summary>
	static string Stage(int i) {
		char* b = stackalloc char[400];
		int* p = stackalloc int[2];
		return Module1.GetOpportunityStage(i, b, b + 99, b + 198, p, p + 1, b + 297, 99) ? string.Join("|", new string(b), new string(b + 99), new string(b + 198), p[0], p[1], new string(b + 297)) : null;
	}

	static string Process(int i) {
		char* b = stackalloc char[200];
		int p = -1;
		return Module1.GetOpportunityProcess(i, b, b + 99, &p, 99) ? new string(b) + "|" + new string(b + 99) + "|" + p : null;
	}

	[Fact]
	public void StagesAndProcessesOfTheDatabase() {
		Assert.True(Connect());
		int n = 0;
		// Stages are counted across both processes and indexed 0 to 2 in file order, so Stage(2)
		// is Service's Renewal.
		Assert.True(Module1.GetOpportunityStageCount(&n));
		Assert.Equal(3, n);
		Assert.True(Module1.GetOpportunityProcessCount(&n));
		Assert.Equal(2, n);
		string sSales = Process(0), sService = Process(1), sStage = Stage(0);
		// Substring(37) skips the leading ID and "|". Service's status is 1, as in the file, and
		// Standard Sales, with none given, has 0.
		Assert.Equal("Standard Sales|0", sSales.Substring(37));
		Assert.Equal("Service|1", sService.Substring(37));
		Assert.Equal("Prospect|First call|1|10|" + sSales.Substring(0, 36), sStage.Substring(37));
		Assert.Equal("Renewal||1|50|" + sService.Substring(0, 36), Stage(2).Substring(37));
		Assert.NotEqual(sStage.Substring(0, 36), Stage(1).Substring(0, 36));
		// ?? calls the next only after a null, so this passes only if all three out-of-range calls
		// answer false.
		Assert.Null(Stage(3) ?? Stage(-1) ?? Process(2));
	}
}
