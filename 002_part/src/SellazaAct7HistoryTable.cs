/*
 * Presents Act history records as a navigable table. m_pHistories holds the rows,
 * m_pCurrentHistory is the row under the cursor, and every field read or write applies a history
 * field descriptor to it; each setter logs the field name and value first. Sorting is refused, so
 * the rows are loaded with the default empty sort field in ascending order. AddRecord creates a
 * new history directly as the current row, and RefreshTable reloads and lets the base class narrow
 * the rows to the parent and current group and find the cursor again.
 */
using System;
using System.Collections;
using SellazaAct7Lists;
using Act.Framework;
using Act.Framework.Histories;

//##################################################
//SellazaAct7HistoryTable
//
//##################################################
internal partial class SellazaAct7HistoryTable : SellazaAct7Table
{
	/// <summary>
	/// Rows of the table; left null by the parameterless constructor, which GetCount reports as -1.
	/// </summary>
	protected ListManager m_pHistories;
	/// <summary>
	/// Row under the cursor, or a new unsaved history between AddRecord and SaveRecord or
	/// CancelRecord.
	/// </summary>
	protected History m_pCurrentHistory;

	//##################################################
	//SellazaAct7HistoryTable
	//
	//##################################################
	public SellazaAct7HistoryTable(ActFramework pActFW) : base(pActFW)
	{
		//## INIT ##
		m_pHistories	= null;
		m_pCurrentHistory	= null;

		//## Build History List ##
		m_pHistories	= new ListManager(pActFW, 'H');
	}

	//##################################################
	//SellazaAct7HistoryTable
	//
	//##################################################
	public SellazaAct7HistoryTable()
	{
		//## INIT ##
		m_pHistories	= null;
		m_pCurrentHistory = null;
	}


	//##################################################
	//Open
	//
	//##################################################
	public override bool Open()
	{
		// Nothing to open; the rows come from RefreshTable.
		return true;
	}
	//##################################################
	//Sort
	//
	//##################################################
	public override bool Sort(string sField, bool bAscending)
	{
		// Returns false without storing the settings or reloading, so a parent passed through
		// Sort(MutableEntity, ...) is restored at once.
		return false;
	}
	//##################################################
	//GetCount
	//
	//##################################################
	public override int GetCount()
	{
		int iRet;
		// -1 only when the list is null; otherwise the number of loaded rows.
		iRet = -1;

		if (m_pHistories != null)
		{
			iRet = m_pHistories.Count;
		}
		return iRet;
	}
	//##################################################
	//GetPos
	//
	//##################################################
	public override int GetPos()
	{
		return m_iDBPos;
	}

	//##################################################
	//SetField(double)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref double dValue)
	{
		double dTest;
		dTest = dValue;

		// The value is logged as current-culture text before it is set; Currency and Decimal
		// fields receive it as a decimal.
		Module.SellazaLogWrite("SellazaAct7HistoryTable::SetField(" + sFieldName + ", " + dTest.ToString() + ")");
		return InternalSetField(m_pActFW.Histories.GetFieldDescriptor(sFieldName), m_pCurrentHistory, ref dValue);
	}
	//##################################################
	//SetField(bool)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref bool bValue)
	{
		bool bTest;
		bTest = bValue;

		Module.SellazaLogWrite("SellazaAct7HistoryTable::SetField(" + sFieldName + ", " + bTest.ToString() + ")");
		return InternalSetField(m_pActFW.Histories.GetFieldDescriptor(sFieldName), m_pCurrentHistory, ref bValue);
	}
	//##################################################
	//SetField(int)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref int iValue)
	{
		int iTest;
		iTest = iValue;

		Module.SellazaLogWrite("SellazaAct7HistoryTable::SetField(" + sFieldName + ", " + iTest.ToString() + ")");
		return InternalSetField(m_pActFW.Histories.GetFieldDescriptor(sFieldName), m_pCurrentHistory, ref iValue);
	}
	//##################################################
	//SetField(DateTime)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref DateTime dValue)
	{
		// The date is logged in the current culture's format before it is set.
		Module.SellazaLogWrite("SellazaAct7HistoryTable::SetField(" + sFieldName + ", " + dValue.ToString() + ")");
		return InternalSetField(m_pActFW.Histories.GetFieldDescriptor(sFieldName), m_pCurrentHistory, ref dValue);
	}

	//##################################################
	//SetFlag
	//
	//##################################################
	public override bool SetFlag(string sFlag, bool bValue)
	{
		// Only the "SortFieldList" flag is known; other names return false.
		return base.SetFlag(sFlag, bValue);
	}

	//##################################################
	//Sort
	//
	//##################################################
	public override bool Sort(string sTypes, string sField, bool bAscending)
	{
		// Types do not apply to histories; this forwards to the two-argument sort.
		return Sort(sField, bAscending);
	}
	//##################################################
	//GetFieldList
	//
	//##################################################
	public override ArrayList GetFieldList()
	{
		// Entries name "History" as their table and are sorted by display name only when
		// SortFieldList is on.
		return InternalGetFieldList(m_pActFW.Histories.GetFieldDescriptors(), "History", m_bSortFieldList);
	}
	//##################################################
	//MoveXX
	//
	//##################################################
	public override bool MoveFirst()
	{
		return MoveToPos(0);
	}
	public override bool MoveNext()
	{
		// After construction m_iDBPos is -1, so the first MoveNext reads row 0.
		return MoveToPos(m_iDBPos + 1);
	}
	public override bool MoveToPos(int iPos)
	{
		// Moving clears the adding flag, so an unsaved new history is left behind.
		m_pCurrentHistory = (History)InternalMoveToPos(m_pHistories, iPos);
		return (m_pCurrentHistory != null);
	}
	public override bool MoveToRecord(string sId)
	{
		// Searches only the loaded rows, narrowed by parent and group.
		return MoveToPos(m_pHistories.IndexOf(sId));
	}
	//##################################################
	//GetFieldAsXX
	//
	//##################################################
	public override string GetFieldAsString(string sFieldName)
	{
		// Phone fields, dates and other values each have their own text form; the result is empty
		// on any failure.
		return InternalGetFieldAsString(m_pActFW.Histories.GetFieldDescriptor(sFieldName), m_pCurrentHistory);
	}
	public override DateTime GetFieldAsDate(string sFieldName)
	{
		return InternalGetFieldAsDate(m_pActFW.Histories.GetFieldDescriptor(sFieldName), m_pCurrentHistory);
	}
	public override int GetFieldAsInt(string sFieldName)
	{
		return InternalGetFieldAsInt(m_pActFW.Histories.GetFieldDescriptor(sFieldName), m_pCurrentHistory);
	}
	public override bool GetFieldAsBool(string sFieldName)
	{
		return InternalGetFieldAsBool(m_pActFW.Histories.GetFieldDescriptor(sFieldName), m_pCurrentHistory);
	}
	//##################################################
	//SetField(string)
	//
	//##################################################
	public override bool SetField(string sFieldName, string sValue)
	{
		// The string is logged as given, then phone fields go through the phone manager and others
		// through their descriptor.
		Module.SellazaLogWrite("SellazaAct7HistoryTable::SetField(" + sFieldName + ", " + sValue + ")");
		return InternalSetField(m_pActFW.Histories.GetFieldDescriptor(sFieldName), m_pCurrentHistory, sValue);
	}
	//##################################################
	//User Actions
	//
	//##################################################
	public override bool AddRecord()
	{
		// The history stays in memory until SaveRecord and receives every SetField until then.
		m_pCurrentHistory	= m_pActFW.Histories.Create();
		m_bAddingRecord		= true;
		return true;
	}
	public override bool EditRecord()
	{
		// Nothing to prepare before editing a history, so this always succeeds.
		return true;
	}
	public override bool SaveRecord()
	{
		// A new history is linked to the parent and the default group before Update; on failure
		// the adding flag stays set.
		return InternalSaveRecord(m_pCurrentHistory);
	}
	public override bool CancelRecord()
	{
		// A new history is discarded and the row at m_iDBPos comes back; otherwise pending edits
		// are undone.
		m_pCurrentHistory = (History)InternalCancelRecord(m_pHistories, m_pCurrentHistory);
		return true;
	}
	public override bool DeleteRecord(string sID, bool bDeleteChildren)
	{
		// With bDeleteChildren every record linked to the history is deleted first.
		return InternalDeleteRecord(m_pHistories, sID, bDeleteChildren);
	}
	//##################################################
	//RefreshTable
	//
	//##################################################
	public override bool RefreshTable()
	{
		bool bRet;
		// m_sSortField keeps the empty value from the base constructor, because Sort never stores
		// one.
		bRet = m_pHistories.Load(m_sSortField, m_bSortAscending);
		InternalRefresh(m_pHistories, m_pCurrentHistory);
		return bRet;
	}
}
