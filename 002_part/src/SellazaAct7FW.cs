/*
 * Owns one ActFramework session and the ten tables built on it, and routes each public call to the
 * table named by a one-character type code. Open logs on, then opens and refreshes every table.
 * Cursor moves, field reads and writes, and sorting go to the table the code names. Saving,
 * cancelling, deleting and completing a record refresh every table afterwards, since one change
 * can show in several lists. Looking up the secondary contact code reparents that table to the
 * main contact table's current contact, and group calls choose groups by id and hand them to the
 * contact, company and opportunity tables.
 */
using System;
using System.Collections;

using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.ComponentModel;
using Act.Framework.Database;
using Act.Framework.Notes;
using Act.Framework.Opportunities;
using Act.Framework.MutableEntities;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Framework.Activities;

//##################################################
//SellazaAct7FW
//
//Represents the Act7 Framework.
//Provides:
//	-Initialization
//	-A shell API for performing global operations.
//
//##################################################
internal class SellazaAct7FW
{
	protected ActFramework	m_pActFW;
	protected SellazaAct7Table	m_pContactTable;
	protected SellazaAct7Table	m_pDateBookTable;
	protected SellazaAct7Table	m_pToDoTable;
	protected SellazaAct7Table	m_pNoteTable;
	protected SellazaAct7Table	m_pHistoryTable;
	/// <summary>
	/// Lists the contacts linked to the main contact table's current contact, as set by each 'S'
	/// lookup.
	/// </summary>
	protected SellazaAct7Table	m_pSecondaryContactTable;
	/// <summary>
	/// A note table with m_bIsMemo set, selected by code 'M'.
	/// </summary>
	protected SellazaAct7Table	m_pMemoTable;
	protected SellazaAct7Table	m_pOpportunityTable;
	protected SellazaAct7Table	m_pCompanyTable;
	protected SellazaAct7Table	m_pGroupTable;
	/// <summary>
	/// Last list accepted by SetGroups; the same ArrayList object is handed to the three tables
	/// that take groups.
	/// </summary>
	protected ArrayList		m_gGroups;
	protected int			m_iExceptionType;

	//### LOCALE ###
	protected string		m_psLastError;
	protected ArrayList		m_psLocaleAttempts;
	protected int			m_iOnLocaleAttempt;
	protected int			m_iCounter;

	//##################################################
	//SellazaAct7FW
	//
	//##################################################
	public SellazaAct7FW()
	{
		//## Declare Act Framework ##
		m_pActFW	= new Act.Framework.ActFramework();

		//## Initialize Tables ##
		m_pContactTable		= new SellazaAct7ContactTable(m_pActFW);
		// Two separate activity tables, so the date book and the to-do list keep their own sort,
		// types, cursor and parent.
		m_pDateBookTable	= new SellazaAct7ActivityTable(m_pActFW);
		m_pToDoTable		= new SellazaAct7ActivityTable(m_pActFW);
		m_pNoteTable		= new SellazaAct7NoteTable(m_pActFW);
		m_pHistoryTable		= new SellazaAct7HistoryTable(m_pActFW);
		m_pSecondaryContactTable = new SellazaAct7ContactTable(m_pActFW);
		m_pMemoTable		= new SellazaAct7NoteTable(m_pActFW);
		m_pOpportunityTable	= new SellazaAct7OpportunityTable(m_pActFW);
		m_pCompanyTable		= new SellazaAct7CompanyTable(m_pActFW);
		m_pGroupTable		= new SellazaAct7GroupTable(m_pActFW);

		//## Exceptions ##
		m_iExceptionType	= 0;
		m_psLastError		= "";

		//### GROUPS ###
		m_gGroups			= null;

		//## SPECIAL CASES ##
		((SellazaAct7ContactTable)m_pSecondaryContactTable).m_bIsSecondary = true;
		((SellazaAct7NoteTable)m_pMemoTable).m_bIsMemo = true;

		//### Locale ####
		m_psLocaleAttempts	= null;
		m_iOnLocaleAttempt	= -1;
		m_iCounter			= 0;
	}

	//##################################################
	//FixMemory
	//
	//##################################################
	public void FixMemory()
	{
		// Forces a full collection and blocks until the pending finalizers have run.
		GC.Collect();
		GC.WaitForPendingFinalizers();
	}

	//##################################################
	//Open
	//
	//Logs on to the database and opens every table.
	//##################################################
	public bool Open(string sDatabase, string sUser, string sPassword)
	{
		bool bRet;

		try
		{
			// A failed logon is logged and returns false, and no table is opened.
			m_pActFW.LogOn(sDatabase, sUser, sPassword);
		}
		catch (Exception e)
		{
			Module.SellazaErrorLogWrite(e.Message, e);
			return false;
		}

		bRet = true;
		foreach (SellazaAct7Table pTable in GetTables())
		{
			// Open() is evaluated before bRet, so every table is opened even after one fails; the
			// result is false if any of them fails.
			bRet = pTable.Open() && bRet;
			// Refresh results do not count toward the return value.
			pTable.RefreshTable();
		}
		return bRet;
	}

	//##################################################
	//IsOpen
	//
	//##################################################
	public bool IsOpen()
	{
		return m_pActFW.IsLoggedOn;
	}

	//##################################################
	//GetTable
	//
	//The table for a type code; null for an unknown one.
	//##################################################
	protected SellazaAct7Table GetTable(sbyte cType)
	{
		// The sbyte is read as a character; any code not listed gives null, and the public methods
		// then return false, -1, null or another empty result.
		switch ((char)cType)
		{
			case 'A': return m_pContactTable;
			case 'C': return m_pCompanyTable;
			case 'D': return m_pDateBookTable;
			case 'T': return m_pToDoTable;
			case 'G': return m_pGroupTable;
			case 'H': return m_pHistoryTable;
			case 'N': return m_pNoteTable;
			case 'O': return m_pOpportunityTable;
			case 'M': return m_pMemoTable;
			case 'S':
				// Secondary contacts are those of the current contact.
				((SellazaAct7ContactTable)m_pSecondaryContactTable).SetParentContact(((SellazaAct7ContactTable)m_pContactTable).GetContact());
				// Because of this reload, every 'S' call, even a field read, rebuilds the
				// secondary rows and recomputes their position from the current secondary contact.
				m_pSecondaryContactTable.RefreshTable();
				return m_pSecondaryContactTable;
			default: return null;
		}
	}

	//##################################################
	//GetTables
	//
	//##################################################
	protected SellazaAct7Table[] GetTables()
	{
		// Fixed order used by Open and RefreshTables. The secondary table refreshes with whatever
		// parent the last 'S' lookup set, not with the current main contact.
		return new SellazaAct7Table[] { m_pContactTable, m_pDateBookTable, m_pToDoTable, m_pNoteTable, m_pHistoryTable,
			m_pSecondaryContactTable, m_pMemoTable, m_pOpportunityTable, m_pCompanyTable, m_pGroupTable };
	}

	//##################################################
	//RefreshTables
	//
	//A record saved, deleted or completed on one table may show in the others.
	//##################################################
	protected void RefreshTables()
	{
		foreach (SellazaAct7Table pTable in GetTables())
		{
			pTable.RefreshTable();
		}
	}

	//##################################################
	//Sort
	//
	//##################################################
	public bool Sort(sbyte cType, string sField, bool bAscending)
	{
		SellazaAct7Table pTable = GetTable(cType);
		// A null parent clears any parent filter set earlier, and an empty type string lists every
		// activity type.
		return (pTable != null) && pTable.Sort(null, "", sField, bAscending);
	}
	public bool Sort(sbyte cType, string sTypes, string sField, bool bAscending)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) && pTable.Sort(null, sTypes, sField, bAscending);
	}
	// Only the records linked to the parent record of type cParentType and id sData.
	public bool Sort(sbyte cType, sbyte cParentType, string sData, string sField, bool bAscending)
	{
		SellazaAct7Table pTable = GetTable(cType);
		// The parent is looked up among all records of the kind cParentType maps to; if that id is
		// not found, the method returns false and the table keeps its filter.
		MutableEntity pParent = new SellazaAct7Lists.ListManager(m_pActFW, (char)Module.ToHelperDllType(cParentType)).Find(sData);
		return (pTable != null) && (pParent != null) && pTable.Sort(pParent, "", sField, bAscending);
	}

	//##################################################
	//SetFlag
	//
	//##################################################
	public bool SetFlag(sbyte cType, string sFlag, bool bValue)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) && pTable.SetFlag(sFlag, bValue);
	}

	//##################################################
	//GetFieldList
	//
	//##################################################
	public string GetFieldList(sbyte cType)
	{
		SellazaAct7Table pTable = GetTable(cType);
		// Each entry already ends in a newline, so the entries are simply joined; null for an
		// unknown code.
		return (pTable != null) ? string.Concat(pTable.GetFieldList().ToArray()) : null;
	}

	//##################################################
	//GetCount
	//
	//##################################################
	public int GetCount(sbyte cType)
	{
		SellazaAct7Table pTable = GetTable(cType);
		// -1 tells an unknown code apart from an empty table, which gives 0.
		return (pTable != null) ? pTable.GetCount() : -1;
	}

	//##################################################
	//MoveXX
	//
	//##################################################
	public bool MoveFirst(sbyte cType)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) && pTable.MoveFirst();
	}
	public bool MoveNext(sbyte cType)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) && pTable.MoveNext();
	}
	public bool MoveToPos(sbyte cType, int iPos)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) && pTable.MoveToPos(iPos);
	}
	public bool MoveToRecord(sbyte cType, string sId)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) && pTable.MoveToRecord(sId);
	}

	//##################################################
	//GetFieldAsXX
	//
	//##################################################
	public string GetFieldAsString(sbyte cType, string sFieldName)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) ? pTable.GetFieldAsString(sFieldName) : null;
	}
	public DateTime GetFieldAsDate(sbyte cType, string sFieldName)
	{
		SellazaAct7Table pTable = GetTable(cType);
		// DateTime.MinValue serves both an unknown code and a value that cannot be read.
		return (pTable != null) ? pTable.GetFieldAsDate(sFieldName) : DateTime.MinValue;
	}
	public int GetFieldAsInt(sbyte cType, string sFieldName)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) ? pTable.GetFieldAsInt(sFieldName) : 0;
	}
	public bool GetFieldAsBool(sbyte cType, string sFieldName)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) && pTable.GetFieldAsBool(sFieldName);
	}
	public double GetFieldAsDouble(sbyte cType, string sFieldName)
	{
		SellazaAct7Table pTable = GetTable(cType);
		// -1 for an unknown code and for tables that keep the base default; the group table gives
		// 0 for a missing value.
		return (pTable != null) ? pTable.GetFieldAsDouble(sFieldName) : -1;
	}
	public byte[] GetFieldAsBinary(sbyte cType, string sFieldName)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) ? pTable.GetFieldAsBinary(sFieldName) : null;
	}

	//##################################################
	//SetField(db_type)
	//
	//##################################################
	public bool SetField(sbyte cType, string sFieldName, string sValue)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) && pTable.SetField(sFieldName, sValue);
	}
	public bool SetField(sbyte cType, string sFieldName, DateTime dValue)
	{
		SellazaAct7Table pTable = GetTable(cType);
		// The ref passes this method's own copy, so the caller's value never changes.
		return (pTable != null) && pTable.SetField(sFieldName, ref dValue);
	}
	public bool SetField(sbyte cType, string sFieldName, int iValue)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) && pTable.SetField(sFieldName, ref iValue);
	}
	public bool SetField(sbyte cType, string sFieldName, bool bValue)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) && pTable.SetField(sFieldName, ref bValue);
	}
	public bool SetField(sbyte cType, string sFieldName, double dValue)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) && pTable.SetField(sFieldName, ref dValue);
	}
	public bool SetField(sbyte cType, string sFieldName, byte[] cbValue)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) && pTable.SetField(sFieldName, cbValue);
	}

	//##################################################
	//User Actions
	//
	//##################################################
	public bool AddRecord(sbyte cType)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) && pTable.AddRecord();
	}
	public bool EditRecord(sbyte cType)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) && pTable.EditRecord();
	}
	// bSaveRecord false cancels: a new record is dropped, edits are undone.
	public bool SaveRecord(sbyte cType, bool bSaveRecord)
	{
		SellazaAct7Table pTable = GetTable(cType);
		// Every table is refreshed even when the save fails or the code is unknown.
		bool bRet = (pTable != null) && (bSaveRecord ? pTable.SaveRecord() : pTable.CancelRecord());
		RefreshTables();
		return bRet;
	}
	public bool DeleteRecord(sbyte cType, string sId, bool bDeleteChildren)
	{
		SellazaAct7Table pTable = GetTable(cType);
		bool bRet = (pTable != null) && pTable.DeleteRecord(sId, bDeleteChildren);
		RefreshTables();
		return bRet;
	}
	public bool CompleteRecord(sbyte cType, string sId, bool bCompleteChildren, string sCode)
	{
		SellazaAct7Table pTable = GetTable(cType);
		// Tables other than the activity tables keep the base CompleteRecord, which returns true
		// without doing anything.
		bool bRet = (pTable != null) && pTable.CompleteRecord(sId, bCompleteChildren, sCode);
		RefreshTables();
		return bRet;
	}

	//##################################################
	//Users
	//
	//##################################################
	// Display names, or login names with bGetLoginName, each ended by "\n".
	public string GetUserList(bool bGetLoginName)
	{
		string sRet = "";
		foreach (User pUser in m_pActFW.Users.Users)
		{
			// Each name ends with a newline, so three users give three lines, and an empty string
			// means no users.
			sRet += (bGetLoginName ? pUser.LoginName : pUser.DisplayName) + "\n";
		}
		return sRet;
	}
	// The ID of the user with that display or login name; empty for none.
	public string GetUserId(string sUserName)
	{
		foreach (User pUser in m_pActFW.Users.Users)
		{
			// The first user whose display name or login name matches exactly wins; the comparison
			// is case-sensitive.
			if (pUser.DisplayName == sUserName || pUser.LoginName == sUserName)
				return pUser.ID.ToString();
		}
		return "";
	}

	//##################################################
	//Groups
	//
	//##################################################
	// "ID\tName\n" for each group.
	public string GetGroupList()
	{
		string sRet = "";
		foreach (MutableEntity pGroup in m_pActFW.Groups.GetEntities())
		{
			// The Name field is read through the group descriptor; a null name leaves nothing
			// between the tab and the newline.
			sRet += pGroup.ID.ToString() + "\t" + m_pActFW.Groups.GetFieldDescriptor("Name").GetValue(pGroup) + "\n";
		}
		return sRet;
	}
	// "id\nid\n": those groups, in that order, become the group list of the contact, company and
	// opportunity tables.
	public bool SetGroups(string sGroups)
	{
		ArrayList gGroups = new ArrayList();
		// Empty lines are dropped and each id is trimmed, so a string with a blank line between
		// two ids names two groups.
		foreach (string sId in sGroups.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
		{
			Group pGroup = FindGroup(sId.Trim());
			if (pGroup == null)
				return false;
			gGroups.Add(pGroup);
		}

		m_gGroups = gGroups;
		// The other tables get no group list from here, so groups never filter them through this
		// call.
		foreach (SellazaAct7Table pTable in new SellazaAct7Table[] { m_pContactTable, m_pCompanyTable, m_pOpportunityTable })
		{
			// SetGroups resets each table to group 0; an empty list sets no group filter at all.
			pTable.SetGroups(m_gGroups);
			pTable.RefreshTable();
		}
		return true;
	}
	// Records saved new on the contact, company and opportunity tables join this group.
	public bool SetDefaultGroup(string sId)
	{
		Group pGroup = FindGroup(sId);
		if (pGroup == null)
			return false;

		foreach (SellazaAct7Table pTable in new SellazaAct7Table[] { m_pContactTable, m_pCompanyTable, m_pOpportunityTable })
		{
			// Only records saved as new afterwards are linked to this group; existing records are
			// not touched.
			pTable.SetDefaultGroup(pGroup);
		}
		return true;
	}
	public int GetGroupCount(sbyte cType)
	{
		SellazaAct7Table pTable = GetTable(cType);
		// -1 both for an unknown code and for a table with no group list yet.
		return (pTable != null) ? pTable.GetGroupCount() : -1;
	}
	public int GetCurrentGroupIndex(sbyte cType)
	{
		SellazaAct7Table pTable = GetTable(cType);
		return (pTable != null) ? pTable.GetCurrentGroupIndex() : -1;
	}
	// Moves to group iGroup (out of range: group 0) and rebuilds the list.
	public bool SetCurrentGroupIndex(sbyte cType, int iGroup)
	{
		SellazaAct7Table pTable = GetTable(cType);
		if (pTable == null)
			return false;

		// An out-of-range index falls back to group 0 and returns false, yet the rows are still
		// rebuilt; with 3 groups, index 5 shows group 0.
		bool bRet = pTable.MoveToGroup(iGroup);
		pTable.RefreshTable();
		return bRet;
	}
	protected Group FindGroup(string sId)
	{
		// Looks the id up among all groups; null when none has it.
		return (Group)new SellazaAct7Lists.ListManager(m_pActFW, 'G').Find(sId);
	}
}
