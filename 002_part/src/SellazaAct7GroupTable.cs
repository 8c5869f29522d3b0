/*
 * Presents Act groups as a navigable table. m_pGroups holds the rows loaded in the sort order,
 * m_pGroup is the row under the cursor, and every field read or write applies a group field
 * descriptor to that row. AddRecord creates the new group directly as the current row, SaveRecord
 * writes it, and CancelRecord goes back to the row at the stored position. RefreshTable reloads
 * and lets the base class narrow the rows to the parent and current group and find the cursor
 * again.
 */
using System;
using System.Collections;
using SellazaAct7Lists;
using Act.Framework;
using Act.Framework.Groups;
using Act.Framework.ComponentModel;

//##################################################
//SellazaAct7GroupTable
//
//##################################################
internal partial class SellazaAct7GroupTable : SellazaAct7Table
{
	/// <summary>
	/// Rows of the table; left null by the parameterless constructor.
	/// </summary>
	protected ListManager	m_pGroups;
	/// <summary>
	/// Row under the cursor, or a new unsaved group between AddRecord and SaveRecord or
	/// CancelRecord; null past the last row.
	/// </summary>
	protected Group		m_pGroup;

	//##################################################
	//SellazaAct7GroupTable
	//
	//##################################################
	public SellazaAct7GroupTable(ActFramework pActFW) : base(pActFW)
	{
		//## INIT ##
		m_pGroups	= null;
		m_pGroup	= null;

		//## Build Group List ##
		m_pGroups	= new ListManager(pActFW, 'G');
	}

	//##################################################
	//SellazaAct7GroupTable
	//
	//##################################################
	public SellazaAct7GroupTable()
	{
		//## INIT ##
		m_pGroups	= null;
		// This constructor leaves the list and m_pActFW null, so rows can only be loaded after the
		// ActFramework constructor.
		m_pGroup	= null;
	}

	//##################################################
	//Sort
	//
	//##################################################
	public override bool Sort(string sTypes, string sField, bool bAscending)
	{
		// Groups take no activity types, so sTypes is dropped.
		return Sort(sField, bAscending);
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
	//GetFieldAsDate
	//
	//##################################################
	public override DateTime GetFieldAsDate(string sFieldName)
	{
		DateTime dtRet;
		// DateTime.MinValue when there is no current group, no such field, no value, or a value
		// that does not convert.
		dtRet = InternalGetFieldAsDate(GetFieldDescriptor(sFieldName), m_pGroup);
		return dtRet;
	}
	//##################################################
	//GetFieldAsInt
	//
	//##################################################
	public override int GetFieldAsInt(string sFieldName)
	{
		// 0 for a missing field or value; fractions are rounded to even on conversion, so 2.5
		// gives 2.
		return InternalGetFieldAsInt(GetFieldDescriptor(sFieldName), m_pGroup);
	}
	//##################################################
	//GetFieldAsBool
	//
	//##################################################
	public override bool GetFieldAsBool(string sFieldName)
	{
		// False when nothing can be read, as well as for a stored false.
		return InternalGetFieldAsBool(GetFieldDescriptor(sFieldName), m_pGroup);
	}
	//##################################################
	//GetFieldAsDouble
	//
	//##################################################
	public override double GetFieldAsDouble(string sFieldName)
	{
		// Unlike the base default of -1, this reads the value and converts it in invariant
		// culture; 0 when there is no row, no field, no value or no conversion.
		return InternalGetFieldAsDouble(GetFieldDescriptor(sFieldName), m_pGroup);
	}

	//##################################################
	//SetField(double)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref double dValue)
	{
		// Currency and Decimal fields receive the number as a decimal; a value a decimal cannot
		// hold gives false.
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pGroup, ref dValue);
	}
	//##################################################
	//SetField(bool)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref bool bValue)
	{
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pGroup, ref bValue);
	}
	//##################################################
	//SetField(int)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref int iValue)
	{
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pGroup, ref iValue);
	}
	//##################################################
	//SetField(DateTime)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref DateTime dValue)
	{
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pGroup, ref dValue);
	}
	
	//##################################################
	//EditRecord
	//
	//##################################################
	public override bool EditRecord()
	{
		// Edits go straight to m_pGroup, so there is nothing to prepare here.
		return true;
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
	public override bool Sort(string sField, bool bAscending)
	{
		m_sSortField		= sField;
		m_bSortAscending	= bAscending;
		// The sort settings stay stored even when the reload fails.
		return RefreshTable();
	}
	//##################################################
	//GetFieldList
	//
	//##################################################
	public override ArrayList GetFieldList()
	{
		// Entries name "Group" as their table and are sorted by display name only when
		// SortFieldList is on.
		return InternalGetFieldList(m_pActFW.Groups.GetFieldDescriptors(), "Group", m_bSortFieldList);
	}
	//##################################################
	//GetCount
	//
	//##################################################
	public override int GetCount()
	{
		// Number of rows left after the parent and group narrowing.
		return m_pGroups.Count;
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
		// After construction m_iDBPos is -1, so the first MoveNext reads row 0; past the last row
		// it returns false.
		return MoveToPos(m_iDBPos + 1);
	}
	public override bool MoveToPos(int iPos)
	{
		// Moving clears the adding flag, so an unsaved new group is left behind.
		m_pGroup = (Group)InternalMoveToPos(m_pGroups, iPos);
		return (m_pGroup != null);
	}
	public override bool MoveToRecord(string sId)
	{
		// Searches only the loaded rows, so a group filtered out by a parent is not reached.
		return MoveToPos(m_pGroups.IndexOf(sId));
	}
	//##################################################
	//GetFieldAsString
	//
	//##################################################
	public override string GetFieldAsString(string sFieldName)
	{
		// Phone fields, dates and other values each have their own text form; the result is empty
		// on any failure.
		return InternalGetFieldAsString(GetFieldDescriptor(sFieldName), m_pGroup);
	}
	//##################################################
	//SetField(string)
	//
	//##################################################
	public override bool SetField(string sFieldName, string sValue)
	{
		// Phone fields go through the phone manager; other fields take the string through their
		// descriptor.
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pGroup, sValue);
	}
	//##################################################
	//AddRecord
	//
	//##################################################
	public override bool AddRecord()
	{
		// The group stays in memory until SaveRecord and receives every SetField until then.
		m_pGroup		= m_pActFW.Groups.Create();
		m_bAddingRecord	= true;
		return true;
	}
	//##################################################
	//SaveRecord
	//
	//##################################################
	public override bool SaveRecord()
	{
		// A new group is linked to the parent and the default group before Update; on failure the
		// adding flag stays set.
		return InternalSaveRecord(m_pGroup);
	}
	//##################################################
	//CancelRecord
	//
	//##################################################
	public override bool CancelRecord()
	{
		// A new group is discarded and the row at m_iDBPos comes back; otherwise pending edits are
		// undone.
		m_pGroup = (Group)InternalCancelRecord(m_pGroups, m_pGroup);
		return true;
	}
	//##################################################
	//DeleteRecord
	//
	//##################################################
	public override bool DeleteRecord(string sID, bool bDeleteChildren)
	{
		// With bDeleteChildren every record linked to the group, of any kind, is deleted before
		// the group itself.
		return InternalDeleteRecord(m_pGroups, sID, bDeleteChildren);
	}
	//##################################################
	//RefreshTable
	//
	//##################################################
	public override bool RefreshTable()
	{
		bool bRet;
		// The rows are filtered by group only if SetGroups was called on this table.
		bRet = m_pGroups.Load(m_sSortField, m_bSortAscending);
		InternalRefresh(m_pGroups, m_pGroup);
		return bRet;
	}
	//##################################################
	//GetFieldDescriptor
	//
	//##################################################
	protected DBFieldDescriptor GetFieldDescriptor(string sFieldName)
	{
		// A null descriptor for an unknown name makes the Internal helpers return their empty or
		// false result.
		return m_pActFW.Groups.GetFieldDescriptor(sFieldName);
	}
}
