// The sync host's part: writes a database file for the ACT! stand-in, then calls Module1's functions as the host does.
using System;
using System.IO;
using TalsaRa;

unsafe class Program {
	/// <summary>
	/// Capacity handed to Module1 with each output buffer; every stackalloc buffer gets one extra
	/// char, leaving room for the terminating null that new string(char*) reads up to.
	/// </summary>
	const int BufferSize = 1024;

	static void Main() {
		string sFolder = Path.Combine(Path.GetTempPath(), "sellaza-example");
		Directory.CreateDirectory(sFolder);
		string sDatabase = Path.Combine(sFolder, "Demo.pad");
		// The file holds two users, one process with stages at 10 and 100 percent, and two
		// activity types; Connect below logs on with the first user's logon and password.
		File.WriteAllText(sDatabase, "<database>\n"
			+ "\t<user name=\"Chris Huffman\" logon=\"chris\" password=\"secret\" />\n"
			+ "\t<user name=\"Allison Mikola\" logon=\"allison\" password=\"\" />\n"
			+ "\t<process name=\"Standard Sales\"><stage name=\"Prospect\" probability=\"10\" /><stage name=\"Closed\" probability=\"100\" /></process>\n"
			+ "\t<activitytype name=\"Call\" />\n\t<activitytype name=\"Meeting\" />\n</database>\n");

		// Pinning keeps these char pointers valid, so every Module1 call must stay inside the
		// fixed blocks.
		fixed (char* szLog = Path.Combine(sFolder, "example.log"), szDatabase = sDatabase, szUser = "chris", szPassword = "secret")
		fixed (char* szName = "CONTACT", szLastName = "LASTNAME", szAdams = "Adams", szBrown = "Brown", szBrownName = "Bill Brown", szAdamsName = "Ann Adams") {
			Console.WriteLine("SetLogPath: " + Module1.SetLogPath(szLog));
			Console.WriteLine("Connect: " + Module1.Connect(szDatabase, szUser, szPassword));
			// Every record call below names the record set by this one character.
			sbyte cContact = (sbyte)'A';
			char* szRes = stackalloc char[BufferSize + 1];
			// Each pair is full name, then last name, written into the CONTACT and LASTNAME fields
			// before the record is saved.
			foreach (IntPtr[] pContact in new[] { new[] { (IntPtr)szBrownName, (IntPtr)szBrown }, new[] { (IntPtr)szAdamsName, (IntPtr)szAdams } }) {
				Console.WriteLine("AddRecord/SetStringField/SaveRecord: " + Module1.AddRecord(cContact) + " "
					+ Module1.SetStringField(cContact, szName, (char*)pContact[0]) + " " + Module1.SetStringField(cContact, szLastName, (char*)pContact[1]) + " "
					+ Module1.SaveRecord(cContact, true));
			}
			// Brown is added before Adams, so the order printed below shows whether the sort took
			// effect.
			Console.WriteLine("Sort by LASTNAME: " + Module1.Sort(cContact, szLastName, true));
			// The loop ends when MoveFirst or MoveNext returns false.
			for (bool bMore = Module1.MoveFirst(cContact); bMore; bMore = Module1.MoveNext(cContact)) {
				Module1.GetFieldAsString(cContact, szName, szRes, BufferSize);
				Console.WriteLine("  contact: " + new string(szRes));
			}
			Module1.GetUserList(szRes, BufferSize);
			// The user names come back tab-separated and are printed comma-separated.
			Console.WriteLine("GetUserList: " + new string(szRes).Replace("\t", ", "));
			int iStages = 0, iNumber = 0, iProbability = 0;
			Module1.GetOpportunityStageCount(&iStages);
			Console.WriteLine("GetOpportunityStageCount: " + iStages);
			// Each text output of GetOpportunityStage needs its own buffer, all of the same
			// capacity.
			char* szID = stackalloc char[BufferSize + 1], szStage = stackalloc char[BufferSize + 1], szDescription = stackalloc char[BufferSize + 1], szProcess = stackalloc char[BufferSize + 1];
			for (int iStage = 0; iStage < iStages; iStage++) {
				Module1.GetOpportunityStage(iStage, szID, szStage, szDescription, &iNumber, &iProbability, szProcess, BufferSize);
				Console.WriteLine("  stage " + iNumber + ": " + new string(szStage) + ", " + iProbability + "%");
			}
		}
	}
}
