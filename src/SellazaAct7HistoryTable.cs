using Act.Framework;

// Histories: like notes, with a note text and attachments.
internal class SellazaAct7HistoryTable : SellazaAct7NoteTable {
	/// <summary>
	/// The 'H' letter makes the inherited list read from the histories manager instead of the notes
	/// manager.
	/// </summary>
	public SellazaAct7HistoryTable(ActFramework pActFW) : base(pActFW, 'H') {
	}
}
