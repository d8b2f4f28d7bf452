/*
 * Reads the users, preferences and activity types of the database file written by the base
 * constructor.
 */
using System;
using TalsaRa;
using Xunit;

public unsafe class UserPreferenceTests : ActSession {
	static string Pref(int iSection, string sName) => Text(p => Module1.GetPreferenceAsString(iSection, S(sName), (char*)p, 4096));
	static string UserId(string sName) => Text(p => Module1.GetUserId(S(sName), (char*)p, 4096));

	[Fact]
	public void UsersByDisplayOrLogOnNameAndTheirIds() {
		Assert.True(Connect());
		Assert.Equal("Chris Huffman\tAllison Mikola", Text(p => Module1.GetUserList((char*)p, 4096)));
		Assert.Equal("chris\tallison", Text(p => Module1.GetUserList2((char*)p, 4096, true)));
		Guid.Parse(UserId("Allison Mikola"));
		Assert.NotEqual(UserId("Chris Huffman"), UserId("Allison Mikola"));
		// An unknown name still answers true, with an empty ID.
		Assert.Equal("", UserId("Nobody"));
		char* szShort = stackalloc char[6];
		szShort[5] = '#';
		// With room for 5 chars the list is cut to 4 plus the ending zero, and szShort[5] keeps
		// its marker.
		Assert.True(Module1.GetUserList(szShort, 5));
		Assert.Equal("Chri", new string(szShort));
		Assert.Equal('#', szShort[5]);
	}

	[Fact]
	public void PreferencesReadBackInTheirSections() {
		Assert.True(Connect());
		Assert.True(Module1.SetPreferenceString(0, S("Name"), S("value")));
		Assert.True(Module1.SetPreferenceInt(1, S("Count"), 42));
		Assert.True(Module1.SetPreferenceBool(2, S("On"), true));
		int iValue; bool bValue;
		Assert.True(Module1.GetPreferenceAsInt(1, S("Count"), &iValue));
		Assert.True(Module1.GetPreferenceAsBool(2, S("On"), &bValue));
		Assert.Equal(42, iValue);
		Assert.True(bValue);
		Assert.Equal("value", Pref(0, "Name"));
		string sUser = UserId("chris").ToUpper();
		// Int and bool preferences show up in section 0, under the user's upper-cased ID, then
		// "_ACTOUTLOOKSYNC_" or "_GI_", then the name, as text.
		Assert.Equal("42", Pref(0, sUser + "_ACTOUTLOOKSYNC_Count"));
		Assert.Equal("True", Pref(0, sUser + "_GI_On"));
		// A name is found only in its own section.
		Assert.Null(Pref(2, "Count"));
		Assert.Null(Pref(0, "Never"));
	}

	[Fact]
	public void ActivityTypesOfTheDatabaseFile() {
		// Before Connect the call answers false.
		Assert.Null(Text(p => Module1.GetActivityTypes((char*)p, 4096)));
		Assert.True(Connect());
		Assert.Equal("Call\tMeeting\tTo-do", Text(p => Module1.GetActivityTypes((char*)p, 4096)));
	}
}
