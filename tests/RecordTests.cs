/*
 * Exercises records by type code through Module1 after a connect: fields of each kind, sorting and
 * stepping, editing, parent links, deletes, completion and attachments. A Sort rebuilds a type's
 * list and leaves the position before the first record, so a record must be moved to before it can
 * be edited.
 */
using System;
using TalsaRa;
using Xunit;

public unsafe class RecordTests : ActSession {
	static sbyte C(char c) => (sbyte)c;
	static bool Sort(char c, string sField = "", bool bAsc = true) => Module1.Sort((sbyte)c, S(sField), bAsc);
	/// <summary>
	/// Lists records of the type under the contact with that ID; records added while this holds are
	/// linked to that contact.
	/// </summary>
	static bool Under(char c, string sId) => Module1.SortByParent((sbyte)c, (sbyte)'A', S(sId), S(""), true);
	static bool Move(char c, string sId) => Module1.MoveToRecord((sbyte)c, S(sId));
	static int Count(char c) { int i; Assert.True(Module1.GetCount((sbyte)c, &i)); return i; }
	static int Pos(char c) { int i; Assert.True(Module1.GetCurrentPosition((sbyte)c, &i)); return i; }

	[Fact]
	public void AddSavesEachKindOfFieldReadBackAndDiscards() {
		Assert.True(Connect());
		double dDate = new DateTime(2024, 5, 6, 7, 8, 9).ToOADate(), d;
		int i, iSize = 8;
		bool b;
		byte* ab = stackalloc byte[] { 1, 2, 3 }, abRes = stackalloc byte[8];
		Assert.True(Module1.AddRecord(C('A')));
		Assert.True(Set('A', "LastName", "Huffman"));
		Assert.True(Module1.SetDateField(C('A'), S("Birthday"), dDate));
		Assert.True(Module1.SetIntField(C('A'), S("Age"), 42));
		Assert.True(Module1.SetBoolField(C('A'), S("Vip"), true));
		Assert.True(Module1.SetDoubleField(C('A'), S("Score"), 2.5));
		Assert.True(Module1.SetBinaryField(C('A'), S("Photo"), ab, 3));
		Assert.True(Module1.SaveRecord(C('A'), true));
		string sId = Field('A', "ID");
		// A second record saved with false is dropped, so the sort below counts only the first.
		Assert.True(Module1.AddRecord(C('A')));
		Assert.True(Set('A', "LastName", "Gone"));
		Assert.True(Module1.SaveRecord(C('A'), false));
		Assert.True(Sort('A'));
		Assert.Equal(1, Count('A'));
		Assert.True(Move('A', sId));
		Assert.Equal("Huffman", Field('A', "LASTNAME"));
		// Field names match whatever their case, and a date reads back as year-month-day
		// hours:minutes:seconds text.
		Assert.Equal("2024-05-06 07:08:09", Field('A', "Birthday"));
		Assert.True(Module1.GetFieldAsDate(C('A'), S("Birthday"), &d));
		Assert.Equal(dDate, d);
		Assert.True(Module1.GetFieldAsInt(C('A'), S("Age"), &i));
		Assert.Equal(42, i);
		Assert.True(Module1.GetFieldAsBool(C('A'), S("Vip"), &b));
		Assert.True(b);
		Assert.True(Module1.GetFieldAsDouble(C('A'), S("Score"), &d));
		Assert.Equal(2.5, d);
		// iSize goes in as the 8-byte capacity of abRes and comes back as the 3 bytes written.
		Assert.True(Module1.GetFieldAsBinary(C('A'), S("Photo"), abRes, &iSize));
		Assert.Equal(3, iSize);
		Assert.Equal(3, abRes[2]);
	}

	[Fact]
	public void NoteTextInRtfOrHtmlReadsAsPlainText() {
		Assert.True(Connect());
		Add('N', "NoteText", @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 Hello\par World}");
		// The RTF's \par becomes a CRLF, and the font table and control words drop out.
		Assert.Equal("Hello\r\nWorld", Field('N', "NoteText"));
		Add('H', "NOTETEXT", "<p>Fish\n &amp; chips</p>");
		// Tags go and &amp; becomes &, but the newline and the space after it stay; with
		// USESTRIPHTML2 on they collapse to one space.
		Assert.Equal("Fish\n & chips", Field('H', "NOTETEXT"));
		Assert.True(Flag('X', "USESTRIPHTML2", true));
		Assert.Equal("Fish & chips", Field('H', "NOTETEXT"));
		Assert.True(Flag('X', "USESTRIPHTML2", false));
	}

	[Fact]
	public void SortAndWalk() {
		Assert.True(Connect());
		Add('A', "LastName", "Beta");
		string sId = Add('A', "LastName", "Gamma");
		Add('A', "LastName", "Alpha");
		Assert.True(Sort('A', "LastName"));
		Assert.Equal(3, Count('A'));
		// A fresh sort stands before the first record at -1; walking ends on the last, at position
		// 2.
		Assert.Equal(-1, Pos('A'));
		Assert.Equal("Alpha,Beta,Gamma", Walk('A', "LastName"));
		Assert.Equal(2, Pos('A'));
		Assert.True(Sort('A', "LastName", false));
		Assert.Equal("Gamma,Beta,Alpha", Walk('A', "LastName"));
		Assert.True(Module1.MoveToPos(C('A'), 1));
		Assert.Equal("Beta", Field('A', "LastName"));
		// Positions run from 0 to Count - 1.
		Assert.False(Module1.MoveToPos(C('A'), 3));
		Assert.True(Move('A', sId));
		// Gamma is first in the descending list, so moving to it gives position 0; an unknown ID
		// gives false.
		Assert.Equal(0, Pos('A'));
		Assert.False(Move('A', Guid.NewGuid().ToString()));
	}

	[Fact]
	public void EditChangesTheStoredRecord() {
		Assert.True(Connect());
		string sId = Add('A', "LastName", "Old");
		Assert.True(Sort('A'));
		Assert.False(Module1.EditRecord(C('A')));
		Assert.True(Move('A', sId));
		Assert.True(Module1.EditRecord(C('A')));
		Assert.True(Set('A', "LastName", "New"));
		Assert.True(Module1.SaveRecord(C('A'), true));
		Assert.True(Sort('A'));
		Assert.Equal("New", Walk('A', "LastName"));
	}

	[Fact]
	public void SortTypesLimitsActivitiesToTheTypes() {
		Assert.True(Connect());
		Add('D', "ActivityType", "Call", "Regarding", "b");
		Add('D', "ActivityType", "Meeting", "Regarding", "a");
		Add('T', "ActivityType", "To-do", "Regarding", "c");
		Assert.True(Module1.SortTypes(C('D'), S("Call\tMeeting"), S("Regarding"), true));
		// SortTypes keeps only activities of the tab-joined types, ordered by Regarding, so the
		// To-do is left out.
		Assert.Equal("a,b", Walk('D', "Regarding"));
		Assert.True(Module1.SortTypes(C('T'), S("To-do"), S("Regarding"), true));
		Assert.Equal("c", Walk('T', "Regarding"));
		// A plain sort of 'D' counts all three, the one added through 'T' included.
		Assert.True(Sort('D'));
		Assert.Equal(3, Count('D'));
	}

	[Fact]
	public void SortByParentListsAndSavesUnderOneContact() {
		Assert.True(Connect());
		string sA = Add('A'), sB = Add('A');
		// Each of these types gets one record under sA and two under sB; listing under sA again
		// finds only its own.
		foreach (char c in "NHDS") {
			Assert.True(Under(c, sA));
			Add(c, "Regarding", "a");
			Assert.True(Under(c, sB));
			Add(c, "Regarding", "b");
			Add(c, "Regarding", "c");
			Assert.True(Under(c, sA));
			Assert.Equal("a", Walk(c, "Regarding"));
		}
		// After a plain sort a new note is tied to no contact, so sA still has one note; an
		// unknown parent ID fails.
		Assert.True(Sort('N'));
		Add('N');
		Assert.True(Under('N', sA));
		Assert.Equal(1, Count('N'));
		Assert.False(Under('N', Guid.NewGuid().ToString()));
	}

	[Fact]
	public void SecondaryContactsAndMemosStayOutOfThePlainLists() {
		Assert.True(Connect());
		Add('A', "LastName", "Main");
		string sS = Add('S', "LastName", "Second");
		Add('N', "Regarding", "note");
		string sM = Add('M', "Regarding", "memo");
		Assert.True(Sort('A'));
		Assert.Equal("Main", Walk('A', "LastName"));
		Assert.True(Sort('S'));
		Assert.Equal("Second", Walk('S', "LastName"));
		Assert.True(Sort('N'));
		Assert.Equal("note", Walk('N', "Regarding"));
		Assert.True(Sort('M'));
		Assert.Equal("memo", Walk('M', "Regarding"));
		Assert.False(Move('A', sS));
		Assert.False(Move('N', sM));
	}

	[Fact]
	public void DeleteRemovesTheRecordAndOnDemandItsChildren() {
		Assert.True(Connect());
		string sA = Add('A'), sB = Add('A');
		foreach (char c in "NHD") {
			Assert.True(Under(c, sA));
			Add(c, "Regarding", "a");
			Assert.True(Under(c, sB));
			Add(c, "Regarding", "b");
		}
		// sB goes alone and keeps its notes, histories and activities; sA takes them with it, and
		// deleting it a second time fails.
		Assert.True(Module1.DeleteRecord(C('A'), S(sB), false));
		Assert.True(Module1.DeleteRecord(C('A'), S(sA), true));
		Assert.False(Module1.DeleteRecord(C('A'), S(sA), true));
		Assert.True(Sort('A'));
		Assert.Equal(0, Count('A'));
		foreach (char c in "NHD") {
			Assert.True(Sort(c));
			Assert.Equal("b", Walk(c, "Regarding"));
		}
	}

	[Fact]
	public void CompleteClearsAnActivityWithTheCode() {
		Assert.True(Connect());
		foreach (char c in "DT") {
			string sId = Add(c);
			// Completion finds the activity by ID, stores the code as Result and sets IsCleared.
			Assert.True(Module1.CompleteRecordUsingCode(C(c), S(sId), false, S("Done")));
			Assert.True(Move(c, sId));
			bool b;
			Assert.True(Module1.GetFieldAsBool(C(c), S("IsCleared"), &b));
			Assert.True(b);
			Assert.Equal("Done", Field(c, "Result"));
		}
		// Fails for a record of type 'C' and for an unknown ID.
		Assert.False(Module1.CompleteRecordUsingCode(C('C'), S(Add('C')), false, S("Done")));
		Assert.False(Module1.CompleteRecordUsingCode(C('D'), S(Guid.NewGuid().ToString()), false, S("Done")));
	}

	[Fact]
	public void SetAttachmentAttachesAFileToANoteOrHistory() {
		Assert.True(Connect());
		foreach (char c in "NH") {
			Assert.True(Module1.AddRecord(C(c)));
			// Set on the unsaved record, the file path and display name read back after saving.
			Assert.True(Module1.SetAttachment(C(c), S("/tmp/r.pdf"), S("Report")));
			Assert.True(Module1.SaveRecord(C(c), true));
			Assert.True(Sort(c));
			Assert.True(Module1.MoveFirst(C(c)));
			Assert.Equal("/tmp/r.pdf", Field(c, "Attachment"));
			Assert.Equal("Report", Field(c, "AttachmentName"));
		}
		Add('A');
		// A contact takes no attachment.
		Assert.False(Module1.SetAttachment(C('A'), S("/tmp/r.pdf"), S("Report")));
	}

	[Fact]
	public void RecordFunctionsBeforeConnectAnswerFalse() {
		// No Connect has run in this test.
		foreach (Func<bool> pCall in new Func<bool>[] { () => Sort('A'), () => Module1.AddRecord(C('N')), () => Move('D', Guid.NewGuid().ToString()) }) {
			Module1.g_iExceptionType = 0;
			Assert.False(pCall());
			LastError(out int iType);
			Assert.Equal(2, iType);
		}
	}
}
