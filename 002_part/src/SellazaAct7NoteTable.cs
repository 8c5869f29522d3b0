using System.Runtime.InteropServices;
using Act.Framework;
using Microsoft.VisualBasic;
using Act.Shared.Collections;
using Act.Framework.Notes;

/// <summary>
/// Adapter over CRM notes; field writes always target the current note, so one must be selected
/// before any SetField call.
/// </summary>
class SellazaAct7NoteTable : SellazaAct7Table
{
	public bool m_bIsMemo;
	protected SellazaAct7Lists.ListManager m_pNotes;
	protected Note m_pCurrentNote;
	protected bool m_bSeparateMemos;

	public SellazaAct7NoteTable(ActFramework pActFW) : base(pActFW)
	{
		m_pNotes = null;
		m_pCurrentNote = null;
		m_bSeparateMemos = true;
		m_pNotes = new SellazaAct7Lists.ListManager(pActFW, 'N');
		m_bIsMemo = false;
	}

	/// <summary>
	/// Leaves the list manager null, so this instance has no note list to read from.
	/// </summary>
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
		return m_iDBPos;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool SetField(string sFieldName, ref double bValue)
	{
		// The descriptor is looked up by name on every write; an unknown name yields whatever the
		// framework returns for it.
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
}
