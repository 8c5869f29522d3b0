/*
 * Presents Act companies as a navigable table. m_pCompanies holds the rows loaded in the sort
 * order, m_pCompany is the row under the cursor, and every field read or write applies a company
 * field descriptor to that row. AddRecord creates the new company directly as the current row, so
 * values set before SaveRecord go to it, and CancelRecord goes back to the row at the stored
 * position. RefreshTable reloads the rows and lets the base class narrow them to the parent and
 * current group and find the cursor again; Sort stores its settings and then refreshes.
 */
using System;
using System.Collections;
using SellazaAct7Lists;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Companies;
using Act.Framework.ComponentModel;
using Act.Framework.Groups;


//##################################################
//SellazaAct7CompanyTable
//
//##################################################
internal partial class SellazaAct7CompanyTable : SellazaAct7Table
{
	/// <summary>
	/// Rows of the table; left null by the parameterless constructor.
	/// </summary>
	protected ListManager		m_pCompanies;
	/// <summary>
	/// Row under the cursor, or a new unsaved company between AddRecord and SaveRecord or
	/// CancelRecord; null past the last row.
	/// </summary>
	protected Company		m_pCompany;

	//##################################################
	//SellazaAct7CompanyTable
	//
	//##################################################
	public SellazaAct7CompanyTable(ActFramework pActFW) : base(pActFW)
	{
		//## INIT ##
		m_pCompanies	= null;
		m_pCompany	= null;

		//## Build Company List ##
		m_pCompanies	= new ListManager(pActFW, 'Y');
	}

	//##################################################
	//SellazaAct7CompanyTable
	//
	//##########
	public SellazaAct7CompanyTable()
	{
		//## INIT ##
		m_pCompanies	= null;
		// This constructor leaves the list and m_pActFW null, so any member that reaches them
		// needs the ActFramework constructor.
		m_pCompany	= null;
	}

	//##################################################
	//Sort
	//
	//##################################################
	public override bool Sort(string sTypes, string sField, bool bAscending)
	{
		// Companies take no activity types, so sTypes is dropped.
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
		// DateTime.MinValue when there is no current row, no such field, no value, or a value that
		// does not convert.
		dtRet = InternalGetFieldAsDate(GetFieldDescriptor(sFieldName), m_pCompany);
		return dtRet;
	}
	//##################################################
	//GetFieldAsInt
	//
	//##################################################
	public override int GetFieldAsInt(string sFieldName)
	{
		// 0 for a missing field or value; a fractional number is rounded to even on conversion, so
		// 2.5 gives 2 and 3.5 gives 4.
		return InternalGetFieldAsInt(GetFieldDescriptor(sFieldName), m_pCompany);
	}
	//##################################################
	//GetFieldAsBool
	//
	//##################################################
	public override bool GetFieldAsBool(string sFieldName)
	{
		return InternalGetFieldAsBool(GetFieldDescriptor(sFieldName), m_pCompany);
	}
	//##################################################
	//SetField(double)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref double dValue)
	{
		// Currency and Decimal fields receive the number as a decimal; other fields receive the
		// double itself.
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pCompany, ref dValue);
	}
	//##################################################
	//SetField(bool)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref bool bValue)
	{
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pCompany, ref bValue);
	}
	//##################################################
	//SetField(int)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref int iValue)
	{
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pCompany, ref iValue);
	}
	//##################################################
	//SetField(DateTime)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref DateTime dValue)
	{
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pCompany, ref dValue);
	}
	
	//##################################################
	//EditRecord
	//
	//##################################################
	public override bool EditRecord()
	{
		// Edits go straight to m_pCompany, so there is nothing to prepare here.
		return true;
	}

	//##################################################
	//SetFlag
	//
	//##################################################
	public override bool SetFlag(string sFlag, bool bValue)
	{
		// Only the "SortFieldList" flag is known; any other name returns false.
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
		// Each entry is five newline-ended lines: display name, column, type, "Company" and an
		// empty flags line.
		return InternalGetFieldList(m_pActFW.Companies.GetFieldDescriptors(), "Company", m_bSortFieldList);
	}
	//##################################################
	//GetCount
	//
	//##################################################
	public override int GetCount()
	{
		return m_pCompanies.Count;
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
		// After construction m_iDBPos is -1, so a first MoveNext reads row 0. Past the last row it
		// returns false, with m_iDBPos left past the end.
		return MoveToPos(m_iDBPos + 1);
	}
	public override bool MoveToPos(int iPos)
	{
		m_pCompany = (Company)InternalMoveToPos(m_pCompanies, iPos);
		return (m_pCompany != null);
	}
	public override bool MoveToRecord(string sId)
	{
		// Searches only the loaded rows, so a company filtered out by parent or group cannot be
		// reached this way.
		return MoveToPos(m_pCompanies.IndexOf(sId));
	}
	//##################################################
	//GetFieldAsString
	//
	//##################################################
	public override string GetFieldAsString(string sFieldName)
	{
		// Phone fields come back as "+code number", dates in the module's date format and other
		// values in invariant culture; the result is empty on any failure.
		return InternalGetFieldAsString(GetFieldDescriptor(sFieldName), m_pCompany);
	}
	//##################################################
	//SetField(string)
	//
	//##################################################
	public override bool SetField(string sFieldName, string sValue)
	{
		// Phone fields are parsed by the phone manager; other fields take the string through their
		// descriptor.
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pCompany, sValue);
	}
	//##################################################
	//AddRecord
	//
	//##################################################
	public override bool AddRecord()
	{
		// The company exists only in memory until SaveRecord; moving to another row clears the
		// adding flag and the unsaved company leaves the cursor.
		m_pCompany		= m_pActFW.Companies.Create();
		m_bAddingRecord	= true;
		return true;
	}
	//##################################################
	//SaveRecord
	//
	//##################################################
	public override bool SaveRecord()
	{
		// A new company is linked to the parent and the default group before Update; on failure
		// the adding flag stays set.
		return InternalSaveRecord(m_pCompany);
	}
	//##################################################
	//CancelRecord
	//
	//##################################################
	public override bool CancelRecord()
	{
		// A new company is discarded and the row at m_iDBPos comes back; otherwise pending edits
		// are undone.
		m_pCompany = (Company)InternalCancelRecord(m_pCompanies, m_pCompany);
		return true;
	}
	//##################################################
	//DeleteRecord
	//
	//##################################################
	public override bool DeleteRecord(string sID, bool bDeleteChildren)
	{
		// Only companies in the loaded rows can be deleted; with bDeleteChildren every linked
		// record is deleted first.
		return InternalDeleteRecord(m_pCompanies, sID, bDeleteChildren);
	}
	//##################################################
	//RefreshTable
	//
	//##################################################
	public override bool RefreshTable()
	{
		bool bRet;
		// The result of the load is what Sort and the caller see; the narrowing step below always
		// reports true.
		bRet = m_pCompanies.Load(m_sSortField, m_bSortAscending);
		InternalRefresh(m_pCompanies, m_pCompany);
		return bRet;
	}
	//##################################################
	//GetFieldDescriptor
	//
	//##################################################
	protected DBFieldDescriptor GetFieldDescriptor(string sFieldName)
	{
		// A null descriptor for an unknown name makes each Internal helper return its empty or
		// false result.
		return m_pActFW.Companies.GetFieldDescriptor(sFieldName);
	}
}
