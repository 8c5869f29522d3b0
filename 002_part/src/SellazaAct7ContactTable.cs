/*
 * Presents Act contacts as a navigable table in one of two roles, chosen by m_bIsSecondary. The
 * main table keeps contacts that have no contact among their links. The secondary table keeps the
 * contacts linked to m_pParentContact, which SetParentContact supplies, and links each new contact
 * it saves to that parent. m_pContact is the row under the cursor; every field read or write
 * applies a contact field descriptor to it, and AddRecord creates the new contact directly as that
 * row. RefreshTable reloads in the sort order, applies the role filter, then lets the base class
 * narrow to the parent and current group and find the cursor again.
 */
using System;
using System.Collections;
using SellazaAct7Lists;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.ComponentModel;
using Act.Framework.MutableEntities;

//##################################################
//SellazaAct7ContactTable
//
//##################################################
internal partial class SellazaAct7ContactTable : SellazaAct7Table
{
	/// <summary>
	/// Chooses the filter used by RefreshTable and whether SaveRecord links new contacts to the
	/// parent contact; the secondary table has it set to true right after construction.
	/// </summary>
	public bool			m_bIsSecondary;

	protected ListManager		m_pContacts;
	protected Contact		m_pContact;
	protected string		m_psFullName;
	protected string		m_psFirstName;
	protected string		m_psMiddleName;
	protected string		m_psLastName;
	/// <summary>
	/// Contact the secondary rows belong to; while it is null the secondary filter keeps nothing.
	/// </summary>
	protected Contact		m_pParentContact;
	protected bool			m_bCheckSecondaryEditDate;

	//##################################################
	//SellazaAct7ContactTable
	//
	//##################################################
	public SellazaAct7ContactTable(ActFramework pActFW) : base(pActFW)
	{
		//## INIT ##
		m_pContacts		= null;
		m_pContact		= null;

		//## Build Contact List ##
		m_pContacts		= new ListManager(pActFW, 'C');
		m_psFullName		= "-";
		m_psFirstName		= "-";
		m_psMiddleName		= "-";
		m_psLastName		= "-";
		m_bIsSecondary		= false;
		m_pParentContact	= null;
		m_bCheckSecondaryEditDate = false;
	}

	//##################################################
	//SellazaAct7ContactTable
	//
	//##################################################
	public SellazaAct7ContactTable()
	{
		//## INIT ##
		m_pContacts	= null;
		// This constructor leaves the list, the framework and the name fields null, so it cannot
		// load rows.
		m_pContact	= null;
	}

	//##################################################
	//Sort
	//
	//##################################################
	public override bool Sort(string sTypes, string sField, bool bAscending)
	{
		// Contacts take no activity types, so sTypes is dropped.
		return Sort(sField, bAscending);
	}
	//##################################################
	//GetFieldList
	//
	//##################################################
	public override ArrayList GetFieldList()
	{
		// Sorting still depends on the SortFieldList flag, because bSort is combined with it in
		// the overload below.
		return GetFieldList(true);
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
	//GetFieldAsBool
	//
	//##################################################
	public override bool GetFieldAsBool(string sFieldName)
	{
		// False when there is no current contact, no such field, no value, or a value that does
		// not convert to bool.
		return InternalGetFieldAsBool(GetFieldDescriptor(sFieldName), m_pContact);
	}
	//##################################################
	//SetField(byte[])
	//
	//##################################################
	public override bool SetField(string sFieldName, byte[] cbValue)
	{
		// Image fields decode the bytes into a bitmap; any other existing field returns true
		// without being changed.
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pContact, cbValue);
	}
	//##################################################
	//SetField(double)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref double dValue)
	{
		// Currency and Decimal fields receive the number as a decimal; a value a decimal cannot
		// hold gives false.
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pContact, ref dValue);
	}
	//##################################################
	//SetField(bool)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref bool bValue)
	{
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pContact, ref bValue);
	}
	//##################################################
	//SetField(int)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref int iValue)
	{
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pContact, ref iValue);
	}
	//##################################################
	//SetField(DateTime)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref DateTime dValue)
	{
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pContact, ref dValue);
	}
	//##################################################
	//EditRecord
	//
	//##################################################
	public override bool EditRecord()
	{
		//## Reset Full Name cache ##
		m_psFullName = "-";
		m_psFirstName = "-";
		m_psMiddleName = "-";
		m_psLastName = "-";

		// Only the name fields are reset; edits then go straight to m_pContact.
		return true;
	}

	//##################################################
	//GetContact
	//
	//##################################################
	public Contact GetContact()
	{
		// The current row, which can be a new unsaved contact after AddRecord, or null past the
		// last row.
		return m_pContact;
	}

	//##################################################
	//SetParentContact
	//
	//##################################################
	public void SetParentContact(Contact pContact)
	{
		// Takes effect at the next RefreshTable or SaveRecord; nothing is reloaded here.
		m_pParentContact = pContact;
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
		// The settings stay stored even when the reload fails.
		return RefreshTable();
	}
	//##################################################
	//GetFieldList
	//
	//bSort: sorted by display name when SortFieldList is set.
	//##################################################
	public ArrayList GetFieldList(bool bSort)
	{
		// The public GetFieldList passes true, so this overload lets a caller force an unsorted
		// list whatever the flag says.
		return InternalGetFieldList(m_pActFW.Contacts.GetFieldDescriptors(), "Contact", bSort && m_bSortFieldList);
	}
	//##################################################
	//GetCount
	//
	//##################################################
	public override int GetCount()
	{
		return m_pContacts.Count;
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
		m_pContact = (Contact)InternalMoveToPos(m_pContacts, iPos);
		return (m_pContact != null);
	}
	public override bool MoveToRecord(string sId)
	{
		// Searches only the filtered rows, so a contact that belongs to the other role is not
		// found here.
		return MoveToPos(m_pContacts.IndexOf(sId));
	}
	//##################################################
	//GetFieldAsXX
	//
	//##################################################
	public override string GetFieldAsString(string sFieldName)
	{
		return InternalGetFieldAsString(GetFieldDescriptor(sFieldName), m_pContact);
	}
	public override DateTime GetFieldAsDate(string sFieldName)
	{
		return InternalGetFieldAsDate(GetFieldDescriptor(sFieldName), m_pContact);
	}
	public override int GetFieldAsInt(string sFieldName)
	{
		return InternalGetFieldAsInt(GetFieldDescriptor(sFieldName), m_pContact);
	}
	public override byte[] GetFieldAsBinary(string sName)
	{
		// JPEG bytes of an image field; null for other field types, for no value or for no current
		// contact.
		return InternalGetFieldAsBinary(GetFieldDescriptor(sName), m_pContact);
	}
	//##################################################
	//SetField(string)
	//
	//##################################################
	public override bool SetField(string sFieldName, string sValue)
	{
		// Phone fields go through the phone manager; other fields take the string through their
		// descriptor.
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pContact, sValue);
	}
	//##################################################
	//AddRecord
	//
	//##################################################
	public override bool AddRecord()
	{
		// The new contact stays in memory until SaveRecord and receives every SetField until then.
		m_pContact		= m_pActFW.Contacts.Create();
		m_bAddingRecord	= true;
		return true;
	}
	//##################################################
	//SaveRecord
	//
	//##################################################
	public override bool SaveRecord()
	{
		// A new secondary contact belongs to the parent contact.
		if (m_bAddingRecord && m_bIsSecondary && (m_pParentContact != null))
			m_pContact.Link(m_pParentContact);

		// Runs after the parent-contact link, so one Update writes that link together with the
		// parent and default-group links added in the base; an edited contact is only updated.
		return InternalSaveRecord(m_pContact);
	}
	//##################################################
	//CancelRecord
	//
	//##################################################
	public override bool CancelRecord()
	{
		// A new contact is discarded and the row at m_iDBPos comes back; otherwise pending edits
		// are undone.
		m_pContact = (Contact)InternalCancelRecord(m_pContacts, m_pContact);
		return true;
	}
	//##################################################
	//DeleteRecord
	//
	//##################################################
	public override bool DeleteRecord(string sID, bool bDeleteChildren)
	{
		// Only contacts in the filtered rows can be deleted; with bDeleteChildren every linked
		// record goes first.
		return InternalDeleteRecord(m_pContacts, sID, bDeleteChildren);
	}
	//##################################################
	//RefreshTable
	//
	//##################################################
	public override bool RefreshTable()
	{
		bool bRet;
		// The load result is what gets returned; the role filter and the base narrowing below run
		// whatever it is.
		bRet = m_pContacts.Load(m_sSortField, m_bSortAscending);

		// The secondary table lists the contacts linked to its parent contact, the contact table
		// the contacts that are no one's secondary.
		if (m_bIsSecondary)
			m_pContacts.Keep(delegate(MutableEntity p) { return (m_pParentContact != null) && p.IsLinkedTo(m_pParentContact); });
		else
			m_pContacts.Keep(delegate(MutableEntity p) { return !Array.Exists(p.GetLinks(), delegate(MutableEntity l) { return l is Contact; }); });

		// With m_pParentContact null the secondary filter keeps nothing, so GetCount then gives 0.
		InternalRefresh(m_pContacts, m_pContact);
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
		return m_pActFW.Contacts.GetFieldDescriptor(sFieldName);
	}
}
