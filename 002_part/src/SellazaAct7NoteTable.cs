/*
 * Exposes note records from the Act framework through the shared SellazaAct7Table interface, as a
 * table that can be sorted, moved through, read and written. RefreshTable loads the note list in
 * the stored sort order. It can then keep only memos or only non-memo notes. Each field read and
 * write resolves the name through the Notes field descriptors and applies it to m_pCurrentNote.
 * The move methods, AddRecord and CancelRecord set m_pCurrentNote, so a record must be positioned
 * or added before its fields are used.
 */
using System.Runtime.InteropServices;
using Act.Framework;
using Microsoft.VisualBasic;
using Act.Framework.Notes;
using Act.Framework.MutableEntities;

class SellazaAct7NoteTable : SellazaAct7Table
{
	/// <summary>
	/// Public so a caller can turn this table into the memo view; both constructors start it false.
	/// RefreshTable uses it to choose which notes to keep, and SaveRecord uses it to mark new notes
	/// as memos.
	/// </summary>
	public bool m_bIsMemo;
	/// <summary>
	/// The loaded note list that positions, counts, record IDs and deletes refer to; RefreshTable
	/// rebuilds it.
	/// </summary>
	protected SellazaAct7Lists.ListManager m_pNotes;
	/// <summary>
	/// The note that every field getter and setter works on; it is null until a move finds a note
	/// or AddRecord creates one.
	/// </summary>
	protected Note m_pCurrentNote;
	/// <summary>
	/// When true on a non-memo table, RefreshTable drops memos so the two views do not overlap;
	/// both constructors set it true.
	/// </summary>
	protected bool m_bSeparateMemos;

	public SellazaAct7NoteTable(ActFramework pActFW) : base(pActFW)
	{
		m_pNotes = null;
		m_pCurrentNote = null;
		m_bSeparateMemos = true;
		m_pNotes = new SellazaAct7Lists.ListManager(pActFW, 'N');
		m_bIsMemo = false;
	}

	public SellazaAct7NoteTable()
	{
		m_pNotes = null;
		m_pCurrentNote = null;
		m_bSeparateMemos = true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool Open()
	{
		return true;
	}

	public override int GetPos()
	{
		// MoveNext adds one to this same position, so both depend on m_iDBPos tracking the current
		// row.
		return m_iDBPos;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool SetField(string sFieldName, ref double bValue)
	{
		return InternalSetField(m_pActFW.Notes.GetFieldDescriptor(sFieldName), m_pCurrentNote, ref bValue);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool SetField(string sFieldName, ref bool bValue)
	{
		return InternalSetField(m_pActFW.Notes.GetFieldDescriptor(sFieldName), m_pCurrentNote, ref bValue);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool SetField(string sFieldName, ref int iValue)
	{
		return InternalSetField(m_pActFW.Notes.GetFieldDescriptor(sFieldName), m_pCurrentNote, ref iValue);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool EditRecord()
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool Sort(string sField, [MarshalAs(UnmanagedType.U1)] bool bAscending)
	{
		// The sort is only stored here; it takes effect because RefreshTable passes these fields
		// to Load.
		m_sSortField = sField;
		m_bSortAscending = bAscending;
		return RefreshTable();
	}

	/// <summary>
	/// Types do not apply to notes; sorting uses only the field and direction.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public override bool Sort(string sTypes, string sField, [MarshalAs(UnmanagedType.U1)] bool bAscending)
	{
		return Sort(sField, bAscending);
	}

	public override System.Collections.ArrayList GetFieldList()
	{
		return InternalGetFieldList(m_pActFW.Notes.GetFieldDescriptors(), "Note", m_bSortFieldList);
	}

	public override int GetCount()
	{
		return m_pNotes.Count;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool MoveFirst()
	{
		return MoveToPos(0);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool MoveNext()
	{
		return MoveToPos(m_iDBPos + 1);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool MoveToPos(int iPos)
	{
		// A null result, for a position that yields no note, makes the move report false and
		// leaves no current note.
		m_pCurrentNote = (Note)InternalMoveToPos(m_pNotes, iPos);
		return (m_pCurrentNote != null);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool MoveToRecord(string sId)
	{
		// Turns the ID into a list position, so an ID outside the filtered list never becomes
		// current.
		return MoveToPos(m_pNotes.IndexOf(sId));
	}

	public override string GetFieldAsString(string sFieldName)
	{
		return InternalGetFieldAsString(m_pActFW.Notes.GetFieldDescriptor(sFieldName), m_pCurrentNote);
	}

	public override System.DateTime GetFieldAsDate(string sFieldName)
	{
		return InternalGetFieldAsDate(m_pActFW.Notes.GetFieldDescriptor(sFieldName), m_pCurrentNote);
	}

	public override int GetFieldAsInt(string sFieldName)
	{
		return InternalGetFieldAsInt(m_pActFW.Notes.GetFieldDescriptor(sFieldName), m_pCurrentNote);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool GetFieldAsBool(string sFieldName)
	{
		return InternalGetFieldAsBool(m_pActFW.Notes.GetFieldDescriptor(sFieldName), m_pCurrentNote);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool SetField(string sFieldName, ref System.DateTime dValue)
	{
		return InternalSetField(m_pActFW.Notes.GetFieldDescriptor(sFieldName), m_pCurrentNote, ref dValue);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool SetField(string sFieldName, string sValue)
	{
		return InternalSetField(m_pActFW.Notes.GetFieldDescriptor(sFieldName), m_pCurrentNote, sValue);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool AddRecord()
	{
		// The new note replaces the current one, and m_bAddingRecord tells SaveRecord that it is
		// new.
		m_pCurrentNote = m_pActFW.Notes.Create();
		m_bAddingRecord = true;
		return true;
	}

	/// <summary>
	/// A note made on the memo table is saved as a memo.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public override bool SaveRecord()
	{
		// Held in a local because SetField takes the value by reference.
		bool bMemo = true;

		// The memo flag is set only on a new note in memo mode, before the save, so the stored
		// note already carries it; if setting it fails, nothing is saved.
		if (m_bAddingRecord && m_bIsMemo && !SetField("Memo", ref bMemo))
		{
			return false;
		}
		return InternalSaveRecord(m_pCurrentNote);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool CancelRecord()
	{
		// Whatever InternalCancelRecord returns becomes the current note, and the cancel itself
		// always reports success.
		m_pCurrentNote = (Note)InternalCancelRecord(m_pNotes, m_pCurrentNote);
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool DeleteRecord(string sID, [MarshalAs(UnmanagedType.U1)] bool bDeleteChildren)
	{
		// The record is named by ID, so deleting does not depend on or move the current position.
		return InternalDeleteRecord(m_pNotes, sID, bDeleteChildren);
	}

	/// <summary>
	/// The memo table lists the memos; with m_bSeparateMemos the note table lists the other notes.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public override bool RefreshTable()
	{
		// Only the load result is returned, so the filtering and refresh below do not affect
		// success.
		bool bRet = m_pNotes.Load(m_sSortField, m_bSortAscending);

		// Example: with m_bIsMemo false and m_bSeparateMemos true, notes whose Memo reads false
		// are kept; with m_bIsMemo true, only Memo true notes remain; with both false, every note
		// stays.
		if (m_bIsMemo || m_bSeparateMemos)
		{
			// The Memo flag is read through the same descriptor path that field reads use, and
			// each note's flag is compared with this table's mode.
			m_pNotes.Keep(delegate(MutableEntity p) { return InternalGetFieldAsBool(m_pActFW.Notes.GetFieldDescriptor("Memo"), p) == m_bIsMemo; });
		}
		// Runs after filtering, so the current note is handled against the list the caller will
		// actually see.
		InternalRefresh(m_pNotes, m_pCurrentNote);
		return bRet;
	}
}
