/*
 * Presents Act activities as a navigable table. A ListManager of activities holds the rows,
 * m_pActivity is the row under the cursor, and field reads and writes apply activity field
 * descriptors to that row. While a record is being added, reads and writes go to
 * m_pActivityTemplate instead, and a successful SaveRecord makes the saved template the current
 * row. RefreshTable rebuilds the rows through SellazaActivityListSplit, which loads them in the
 * sort order and keeps the requested types inside the date window; the base class then narrows
 * them to the parent and current group and finds the cursor again. CompleteRecord records a
 * history for an activity and deletes it, and can first do the same for the activities linked to
 * it.
 */
using System;
using SellazaAct7Lists;
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Contacts;
using Act.Framework.Histories;
using Act.Framework.MutableEntities;

//##################################################
//SellazaAct7ActivityTable
//
//##################################################
internal partial class SellazaAct7ActivityTable : SellazaAct7Table
{
	/// <summary>
	/// Rows of the table, rebuilt by each RefreshTable; m_iDBPos indexes into this list.
	/// </summary>
	protected ListManager		m_pActivities;
	/// <summary>
	/// Row under the cursor: null before the first move and after moving past the last row.
	/// </summary>
	protected Activity		m_pActivity;
	/// <summary>
	/// Holds a new activity between AddRecord and SaveRecord or CancelRecord, and is null at other
	/// times.
	/// </summary>
	protected ActivityTemplate	m_pActivityTemplate;
	/// <summary>
	/// Replaced on every RefreshTable; its constructor has already loaded and filtered
	/// m_pActivities by the time it is stored.
	/// </summary>
	protected SellazaActivityListSplit	m_pActivityListSplit;
	protected ListManager		m_pEvents;
	protected int			m_iRecurDayType;
	protected int			m_iRecurDay;
	protected bool			m_bFilterCleared;
	protected string		m_psParentId;
	protected DateTime		m_dtExceptionStartTime;
	protected string		m_psSyncAccessorId;
	/// <summary>
	/// Inclusive window for each activity's start time, passed to the list split on every refresh.
	/// </summary>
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
		// Logs the position before returning it; -1 means no move has been made yet.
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

		// A null name returns false without touching either record.
		if (sFieldName != null)
		{
			// Makes the same choice as GetEditedActivity: the template while adding, the current
			// activity otherwise.
			if (m_bAddingRecord)
			{
				ActivityFieldDescriptor pFieldDescriptor;
				pFieldDescriptor = m_pActFW.Activities.GetFieldDescriptor(sFieldName);
				// Currency and Decimal fields receive the number as a decimal; a missing
				// descriptor or a failed set gives false.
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
		return true;
	}
	//##################################################
	//GetHistoryType
	//
	//##################################################
	protected HistoryType GetHistoryType(int eHistoryType)
	{
		// Finds the history type whose id equals eHistoryType by a linear scan over every history
		// type; null when the framework gives none or none matches.
		Module.SellazaLogWrite("GetHistoryType(" + eHistoryType.ToString() + ")");
		HistoryType pRet;
		pRet = null;

		SystemHistoryType eType;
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
				// The first type with a matching id wins, so later types with the same id are
				// never reached.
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
		
		// Logged so that a code with no matching type shows up in the log before CompleteRecord
		// gives up.
		if (pRet == null)
		{
			Module.SellazaLogWrite("Returning NULL");
		}
		return pRet;
	}

	//##################################################
	//SellazaAct7ActivityTable
	//
	//##################################################
	public SellazaAct7ActivityTable(ActFramework pActFW) : base(pActFW)
	{
		//## INIT ##
		m_pActivity			= null;
		m_pActivityTemplate	= null;
		m_pActivityListSplit	= null;

		//## Build Activity List ##
		m_pActivities		= new ListManager(pActFW, 'A');
		// The date window takes in every activity.
		m_dtStartFilter		= DateTime.MinValue;
		m_dtEndFilter		= DateTime.MaxValue;
	}

	//##################################################
	//Open
	//
	//##################################################
	public override bool Open()
	{
		// The list is built by RefreshTable, which the framework calls after Open.
		return true;
	}
	//##################################################
	//Sort
	//
	//##################################################
	public override bool Sort(string sTypes, string sField, bool bAscending)
	{
		// sTypes: the activity type ids to list, comma-separated; empty lists every type.
		m_sSortTypes		= sTypes;
		m_sSortField		= sField;
		m_bSortAscending	= bAscending;
		// The settings are stored before the refresh, so they stay in place even when RefreshTable
		// returns false.
		return RefreshTable();
	}
	public override bool Sort(string sField, bool bAscending)
	{
		// An empty type string makes the list split list every activity type.
		return Sort("", sField, bAscending);
	}
	//##################################################
	//GetFieldList
	//
	//##################################################
	public override System.Collections.ArrayList GetFieldList()
	{
		return InternalGetFieldList(m_pActFW.Activities.GetFieldDescriptors(), "Activity", m_bSortFieldList);
	}
	//##################################################
	//GetCount
	//
	//##################################################
	public override int GetCount()
	{
		return m_pActivities.Count;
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
		// m_iDBPos is -1 before any move, so a first MoveNext lands on row 0.
		return MoveToPos(m_iDBPos + 1);
	}
	public override bool MoveToPos(int iPos)
	{
		// InternalMoveToPos also clears the adding flag, so after a move the template is no longer
		// the edited record.
		m_pActivity = (Activity)InternalMoveToPos(m_pActivities, iPos);
		return (m_pActivity != null);
	}
	public override bool MoveToRecord(string sId)
	{
		return MoveToPos(m_pActivities.IndexOf(sId));
	}
	//##################################################
	//GetFieldAsXX
	//
	//##################################################
	public override string GetFieldAsString(string sFieldName)
	{
		// While adding, this reads the template, so values set since AddRecord can be read back
		// before the save.
		return InternalGetFieldAsString(m_pActFW.Activities.GetFieldDescriptor(sFieldName), GetEditedActivity());
	}
	public override DateTime GetFieldAsDate(string sFieldName)
	{
		return InternalGetFieldAsDate(m_pActFW.Activities.GetFieldDescriptor(sFieldName), GetEditedActivity());
	}
	public override int GetFieldAsInt(string sFieldName)
	{
		return InternalGetFieldAsInt(m_pActFW.Activities.GetFieldDescriptor(sFieldName), GetEditedActivity());
	}
	public override bool GetFieldAsBool(string sFieldName)
	{
		return InternalGetFieldAsBool(m_pActFW.Activities.GetFieldDescriptor(sFieldName), GetEditedActivity());
	}
	//##################################################
	//SetField(db_type)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref bool bValue)
	{
		return InternalSetField(m_pActFW.Activities.GetFieldDescriptor(sFieldName), GetEditedActivity(), ref bValue);
	}
	public override bool SetField(string sFieldName, ref int iValue)
	{
		return InternalSetField(m_pActFW.Activities.GetFieldDescriptor(sFieldName), GetEditedActivity(), ref iValue);
	}
	public override bool SetField(string sFieldName, ref DateTime dValue)
	{
		return InternalSetField(m_pActFW.Activities.GetFieldDescriptor(sFieldName), GetEditedActivity(), ref dValue);
	}
	public override bool SetField(string sFieldName, string sValue)
	{
		return InternalSetField(m_pActFW.Activities.GetFieldDescriptor(sFieldName), GetEditedActivity(), sValue);
	}
	//##################################################
	//User Actions
	//
	//##################################################
	public override bool AddRecord()
	{
		// A new activity is filled on the template until it is saved.
		m_pActivityTemplate	= new ActivityTemplate(m_pActFW);
		m_bAddingRecord		= true;
		return true;
	}
	public override bool SaveRecord()
	{
		Activity pActivity;
		// Saves the template while adding, or the current activity when editing; a new activity is
		// linked to the parent and the default group first.
		pActivity = GetEditedActivity();
		if (!InternalSaveRecord(pActivity))
			return false;

		// Reached only on success: the saved activity becomes current. A failed save keeps the
		// template, so the record can be retried or cancelled.
		m_pActivity		= pActivity;
		// The position is not updated here; the next RefreshTable finds this activity in the
		// rebuilt list and sets m_iDBPos.
		m_pActivityTemplate	= null;
		return true;
	}
	public override bool CancelRecord()
	{
		m_pActivityTemplate	= null;
		// While adding, this brings back the row at m_iDBPos; otherwise it undoes the pending
		// edits of the current activity.
		m_pActivity		= (Activity)InternalCancelRecord(m_pActivities, m_pActivity);
		return true;
	}
	public override bool DeleteRecord(string sID, bool bDeleteChildren)
	{
		// Only activities in the current, filtered rows can be deleted.
		return InternalDeleteRecord(m_pActivities, sID, bDeleteChildren);
	}
	//##################################################
	//RefreshTable
	//
	//##################################################
	public override bool RefreshTable()
	{
		// Building the split loads and filters m_pActivities. A type id that is not a number makes
		// int.Parse throw; that is logged and false returned, and the parent and group narrowing
		// is skipped.
		try
		{
			// The split loads the activities of the types asked for, in the sort order.
			m_pActivityListSplit = new SellazaActivityListSplit(null, new ActivitySortCriteria(m_sSortField, m_bSortAscending), m_sSortTypes, m_pActivities, m_pActFW, m_dtStartFilter, m_dtEndFilter);
		}
		catch (Exception e)
		{
			Module.SellazaErrorLogWrite(e.ToString(), e);
			return false;
		}

		// Narrows the rows to the parent and the current group and looks m_pActivity up again to
		// set m_iDBPos.
		InternalRefresh(m_pActivities, m_pActivity);
		// True when there is no sort field or the field is known. An unknown sort field gives
		// false even though the rows were rebuilt, and that false makes Sort(MutableEntity, ...)
		// restore its previous parent.
		return string.IsNullOrEmpty(m_sSortField) || (m_pActFW.Activities.GetFieldDescriptor(m_sSortField) != null);
	}
	//##################################################
	//CompleteRecord
	//
	//Clears the activity and records a history of type sCode, linked as the activity was;
	//with bCompleteChildren, the activities linked to it too.
	//##################################################
	public override bool CompleteRecord(string sID, bool bCompleteChildren, string sCode)
	{
		bool bRet;
		bRet = false;

		try
		{
			Activity pActivity;
			HistoryType pType;
			// Searches all activities rather than the filtered rows, so an activity outside the
			// date window or the type filter can still be completed.
			pActivity	= (Activity)new ListManager(m_pActFW, 'A').Find(sID);
			// sCode must parse as an integer; text such as "abc" throws, the exception is logged
			// below and the method returns false.
			pType		= GetHistoryType(int.Parse(sCode));
			if ((pActivity != null) && (pType != null))
			{
				if (bCompleteChildren)
				{
					// Linked activities are completed first, each with its own history of the same
					// type; linked records of other kinds are skipped.
					foreach (MutableEntity pChild in pActivity.GetLinkedEntities())
					{
						if (pChild is Activity)
							CompleteRecord(pChild.ID.ToString(), true, sCode);
					}
				}

				History pHistory;
				pHistory = m_pActFW.Histories.Create();
				// Sets the new history's Type field through its descriptor to the matched type id.
				m_pActFW.Histories.GetFieldDescriptor("Type").SetValue(pHistory, pType.HistoryTypeId);
				// The history takes every link the activity has, so it shows wherever the activity
				// was linked.
				foreach (MutableEntity pLink in pActivity.GetLinks())
					pHistory.Link(pLink);

				// The history is saved before the activity is deleted, so an exception from Update
				// leaves the activity in place and the result false.
				pHistory.Update();
				pActivity.Delete();
				// True only when the activity and the history type were both found and both steps
				// ran without an exception.
				bRet = true;
			}
		}
		catch (Exception e)
		{
			Module.SellazaErrorLogWrite(e.ToString(), e);
		}

		return bRet;
	}
	//##################################################
	//GetEditedActivity
	//
	//The template while a record is added, else the current activity.
	//##################################################
	protected Activity GetEditedActivity()
	{
		return m_bAddingRecord ? m_pActivityTemplate : m_pActivity;
	}
}
