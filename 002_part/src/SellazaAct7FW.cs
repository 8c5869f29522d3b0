using System;
using System.Collections;

using Act.Framework;
using Act.Framework.Configuration;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.ComponentModel;
using Act.Framework.Database;
using Act.Framework.Events;
using Act.Framework.Layout;
using Act.Framework.Notes;
using Act.Framework.Opportunities;
using Act.Framework.Shared.Collections;
using Act.Framework.Scheduling;
using Act.Framework.Gateway;
using Act.Framework.MutableEntities;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Framework.Activities;
using Act.Framework.Shared;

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
	protected SellazaAct7Table	m_pSecondaryContactTable;
	protected SellazaAct7Table	m_pMemoTable;
	protected SellazaAct7Table	m_pOpportunityTable;
	protected SellazaAct7Table	m_pCompanyTable;
	protected SellazaAct7Table	m_pGroupTable;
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
		m_pDateBookTable	= new SellazaAct7ActivityTable(m_pActFW);
		m_pToDoTable		= new SellazaAct7ActivityTable(m_pActFW);
		m_pNoteTable		= new SellazaAct7NoteTable(m_pActFW);
		m_pHistoryTable		= new SellazaAct7HistoryTable(m_pActFW);
		// A second contact table; it is marked as secondary below.
		m_pSecondaryContactTable = new SellazaAct7ContactTable(m_pActFW);
		// A second note table; it is marked as memo below.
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
		// -1 means no locale attempt has been made yet.
		m_iOnLocaleAttempt	= -1;
		m_iCounter			= 0;
	}

	//##################################################
	//FixMemory
	//
	//##################################################
	public void FixMemory()
	{
		// Waiting for finalizers after collecting lets objects held only by finalizers be released
		// before returning.
		GC.Collect();
		GC.WaitForPendingFinalizers();
	}
}
