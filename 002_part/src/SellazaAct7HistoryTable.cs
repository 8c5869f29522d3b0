using System;
using SellazaAct7Lists;
using Act.Framework;
using Act.Framework.Histories;
using Act.Framework.Views;

//##################################################
//SellazaAct7HistoryTable
//
//##################################################
internal partial class SellazaAct7HistoryTable : SellazaAct7Table
{
	protected ListManager m_pHistories;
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
		// Nothing to open for histories, so this always reports success.
		return true;
	}
	//##################################################
	//Sort
	//
	//##################################################
	public override bool Sort(string sField, bool bAscending)
	{
		// Histories cannot be sorted; this always returns false.
		return false;
	}
	//##################################################
	//GetCount
	//
	//##################################################
	public override int GetCount()
	{
		int iRet;
		// -1 means no history list exists, as distinct from an empty one.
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

		Module.SellazaLogWrite("SellazaAct7HistoryTable::SetField(" + sFieldName + ", " + dTest.ToString() + ")");
		// Descriptors come from the histories manager and writes go to the current history; a null
		// current history is passed on as is.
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
		Module.SellazaLogWrite("SellazaAct7HistoryTable::SetField(" + sFieldName + ", " + dValue.ToString() + ")");
		return InternalSetField(m_pActFW.Histories.GetFieldDescriptor(sFieldName), m_pCurrentHistory, ref dValue);
	}

	//##################################################
	//SetFlag
	//
	//##################################################
	public override bool SetFlag(string sFlag, bool bValue)
	{
		// No history-specific flags; all handling is left to the base class.
		return base.SetFlag(sFlag, bValue);
	}
}
