using System;
using SellazaAct7Lists;
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Contacts;
using Act.Framework.Events;
using Act.Framework.Histories;
using Act.Framework.MutableEntities;

//##################################################
//SellazaAct7ActivityTable
//
//##################################################
internal partial class SellazaAct7ActivityTable : SellazaAct7Table
{
	protected ListManager		m_pActivities;
	protected Activity		m_pActivity;
	protected ActivityTemplate	m_pActivityTemplate;
	protected SellazaActivityListSplit	m_pActivityListSplit;
	protected ListManager		m_pEvents;
	protected int			m_iRecurDayType;
	protected int			m_iRecurDay;
	protected bool			m_bFilterCleared;
	protected string		m_psParentId;
	protected DateTime		m_dtExceptionStartTime;
	protected string		m_psSyncAccessorId;
	protected DateTime		m_dtStartFilter;
	protected DateTime		m_dtEndFilter;
	protected string		m_sLastDatabase;
	protected int			m_iOnEvent;

	//##################################################
	//GetPos
	//
	//##################################################
	public override int GetPos()
	{
		Module.SellazaLogWrite("SellazaAct7ActivityTable::GetPos() returning" + m_iDBPos.ToString());
		return m_iDBPos;
	}

	//##################################################
	//SetField(double)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref double bValue)
	{
		bool bRes = false;

		if (sFieldName != null)
		{
			// While a record is being added the value goes onto the template; otherwise it goes
			// onto the current activity.
			if (m_bAddingRecord)
			{
				ActivityFieldDescriptor pFieldDescriptor;
				// The descriptor may be null for an unknown name, in which case InternalSetField
				// returns false.
				pFieldDescriptor = m_pActFW.Activities.GetFieldDescriptor(sFieldName);
				bRes = InternalSetField(pFieldDescriptor, m_pActivityTemplate, ref bValue);
			}
			else
			{
				ActivityFieldDescriptor pFieldDescriptor;
				pFieldDescriptor = m_pActFW.Activities.GetFieldDescriptor(sFieldName);
				bRes = InternalSetField(pFieldDescriptor, m_pActivity, ref bValue);
			}
		}

		return bRes;
	}
	//##################################################
	//EditRecord
	//
	//##################################################
	public override bool EditRecord()
	{
		// Editing needs no preparation here, so it always reports success.
		return true;
	}
	//##################################################
	//GetHistoryType
	//
	//##################################################
	protected HistoryType GetHistoryType(int eHistoryType)
	{
		Module.SellazaLogWrite("GetHistoryType(" + eHistoryType.ToString() + ")");
		HistoryType pRet;
		pRet = null;

		SystemHistoryType eType;
		// The incoming int is treated as a system history type and compared by its numeric id.
		eType = (SystemHistoryType)eHistoryType;

		HistoryType[] pTypes;
		pTypes = m_pActFW.Histories.GetHistoryTypes();
		if (pTypes != null)
		{
			int iPos;
			int iLen;
			iLen = pTypes.Length;
			for (iPos = 0; iPos < iLen; iPos++)
			{
				// Takes the first type whose id matches; with no match, or no type list, null is
				// returned.
				if (pTypes[iPos].HistoryTypeId == (int)eType)
				{
					pRet = pTypes[iPos];
					if (pRet != null)
					{
						Module.SellazaLogWrite("Returning " + pRet.ActivityTypeName);
						break;
					}
				}
			}
		}
		
		if (pRet == null)
		{
			Module.SellazaLogWrite("Returning NULL");
		}
		return pRet;
	}
}
