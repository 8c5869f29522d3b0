using System;
using System.Collections;
using SellazaAct7Lists;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Framework.Views;
using Act.Framework.Search;
using Act.Shared.Collections;

//##################################################
//SellazaAct7ContactTable
//
//##################################################
internal partial class SellazaAct7ContactTable : SellazaAct7Table
{
	/// <summary>
	/// Set only on the secondary contact table, by the framework constructor.
	/// </summary>
	public bool			m_bIsSecondary;

	protected ListManager		m_pContacts;
	protected Contact		m_pContact;
	protected string		m_psFullName;
	protected string		m_psFirstName;
	protected string		m_psMiddleName;
	protected string		m_psLastName;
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
		// "-" marks the cached name parts as not yet read; EditRecord resets them to it.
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
		m_pContact	= null;
	}

	//##################################################
	//Sort
	//
	//##################################################
	public override bool Sort(string sTypes, string sField, bool bAscending)
	{
		// Types do not apply to contacts, so this forwards to the two-argument sort.
		return Sort(sField, bAscending);
	}
	//##################################################
	//GetFieldList
	//
	//##################################################
	public override ArrayList GetFieldList()
	{
		// Passes true to the overload taking a flag.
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
		return InternalGetFieldAsBool(GetFieldDescriptor(sFieldName), m_pContact);
	}
	//##################################################
	//SetField(byte[])
	//
	//##################################################
	public override bool SetField(string sFieldName, byte[] cbValue)
	{
		// Binary values are only written for Image fields; see InternalSetField.
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pContact, cbValue);
	}
	//##################################################
	//SetField(double)
	//
	//##################################################
	public override bool SetField(string sFieldName, ref double dValue)
	{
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

		return true;
	}

	//##################################################
	//GetContact
	//
	//##################################################
	public Contact GetContact()
	{
		return m_pContact;
	}

	//##################################################
	//SetParentContact
	//
	//##################################################
	public void SetParentContact(Contact pContact)
	{
		m_pParentContact = pContact;
	}
}
