using System;
using System.Collections;
using Act.Framework;
using Act.Framework.Activities;
using SellazaAct7Lists;

internal partial class SellazaActivityListSplit
{
	/// <summary>
	/// Stores the filter, sort, types string, list and date range, then builds the base list items
	/// at once, so every field must be assigned before CreateBaseListItems runs.
	/// </summary>
	public SellazaActivityListSplit(IFilterCriteria[] pFilter, ActivitySortCriteria pSort, string sTypes, ListManager pList, ActFramework pActFW, DateTime dtStart, DateTime dtEnd)
	{
		m_pFilter = pFilter;
		m_sTypes = sTypes;
		m_pSort = pSort;
		m_pList = pList;
		m_aList = new ArrayList();

		m_pActFW = pActFW;

		m_dtStart = dtStart;
		m_dtEnd = dtEnd;

		CreateBaseListItems();
	}

	/// <summary>
	/// Each item records one activity type id with its own start and end bounds; items are kept in
	/// the order they are added.
	/// </summary>
	protected void AddListItem(int iActivityTypeId, DateTime dtStart, DateTime dtEnd)
	{
		Module.SellazaLogWrite("Adding list item: " + iActivityTypeId.ToString() + ", Min = " + dtStart.ToString() + ", Max = " + dtEnd.ToString());
		m_aList.Add(new SellazaListItem(iActivityTypeId, dtStart, dtEnd));
	}

	protected IFilterCriteria[] m_pFilter;
	protected string m_sTypes;
	protected ActivitySortCriteria m_pSort;
	protected ListManager m_pList;
	protected ArrayList m_aList;
	protected ActFramework m_pActFW;

	protected DateTime m_dtStart;
	protected DateTime m_dtEnd;

	/// <summary>
	/// Makes one item for each activity type id in m_sTypes (comma-separated; empty means every
	/// type) over the date range, then loads the list in the sort order, keeping the activities
	/// that fall into an item.
	/// </summary>
	protected void CreateBaseListItems()
	{
		if (m_sTypes == null || m_sTypes.Trim().Length == 0)
		{
			foreach (ActivityType pType in m_pActFW.Activities.GetActivityTypes())
				AddListItem(pType.ActivityTypeId, m_dtStart, m_dtEnd);
		}
		else
		{
			foreach (string sType in m_sTypes.Split(','))
				AddListItem(int.Parse(sType.Trim()), m_dtStart, m_dtEnd);
		}

		m_pList.Load(m_pSort.FieldName, m_pSort.Ascending);
		m_pList.Keep(IsInList);
	}

	/// <summary>
	/// True when the activity's type and start fall into one of the items.
	/// </summary>
	protected bool IsInList(Act.Framework.MutableEntities.MutableEntity pActivity)
	{
		object pType = m_pActFW.Activities.GetFieldDescriptor("Type").GetValue(pActivity);
		object pStart = m_pActFW.Activities.GetFieldDescriptor("StartTime").GetValue(pActivity);
		DateTime dtStart = (pStart != null) ? (DateTime)pStart : m_dtStart;

		foreach (SellazaListItem pItem in m_aList)
		{
			if (pType != null && (int)pType == pItem.m_iActivityTypeId && dtStart >= pItem.m_dtStart && dtStart <= pItem.m_dtEnd)
				return true;
		}
		return false;
	}
}

/// <summary>
/// Plain holder for one split: an activity type id and the date range it covers.
/// </summary>
internal class SellazaListItem
{
	public SellazaListItem(int iActivityTypeId, DateTime dtStart, DateTime dtEnd)
	{
		m_iActivityTypeId = iActivityTypeId;
		m_dtStart = dtStart;
		m_dtEnd = dtEnd;
	}

	public int m_iActivityTypeId;
	public DateTime m_dtStart;
	public DateTime m_dtEnd;
}
