using System;
using System.Runtime.InteropServices;
using Act.Framework;
using Microsoft.VisualBasic;
using Act.Shared.Collections;
using Act.Framework.Opportunities;

partial class SellazaAct7OpportunityTable : SellazaAct7Table
{
    protected SellazaAct7Lists.ListManager m_pOpportunities;
    protected Opportunity m_pOpportunity;
	protected OpportunityProduct m_pOpportunityProduct;
    protected bool m_bSubRecord;
    protected int m_iOnSubRecord;
    protected bool m_bFilterCleared;
    protected Act.Framework.Contacts.Contact m_pContact;
    protected string m_sProcessName;
    protected string m_sStageName;
    protected string m_psSyncManagerId;

	public SellazaAct7OpportunityTable(ActFramework pActFW) : base(pActFW)
	{
		m_pOpportunities = null;
		m_pOpportunity = null;
		m_pOpportunityProduct = null;
		m_pOpportunities = new SellazaAct7Lists.ListManager(pActFW, 'O');
        m_bSubRecord = false;
        m_iOnSubRecord = 0;
        m_pContact = null;
        m_sProcessName = null;
        m_sStageName = null;
        m_bFilterCleared = false;
        m_psSyncManagerId = null;
	}

	/// <summary>
	/// Leaves the opportunity list null, so this instance cannot navigate records.
	/// </summary>
	public SellazaAct7OpportunityTable()
	{
		m_pOpportunities = null;
		m_pOpportunity = null;
		m_pOpportunityProduct = null;
        m_bSubRecord = false;
        m_iOnSubRecord = 0;
        m_pContact = null;
        m_sProcessName = null;
        m_sStageName = null;
        m_bFilterCleared = false;
        m_psSyncManagerId = null;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool Sort(string sTypes, string sField, [MarshalAs(UnmanagedType.U1)] bool bAscending)
	{
		// The type list is ignored; sorting uses only the field and direction.
		return Sort(sField, bAscending);
	}

	public override int GetPos()
	{
		int iReturn;

        // While positioned on a product line the position is the line index, not the opportunity's
        // database position.
        if (m_bSubRecord)
        {
            iReturn = m_iOnSubRecord;
        }
        else
        {
            iReturn = m_iDBPos;
        }
        return iReturn;
    }

    public override System.DateTime GetFieldAsDate(string sFieldName)
    {
        System.DateTime datReturn;

        // Sub-record mode routes reads to the current product line instead of the opportunity
        // itself.
        if (m_bSubRecord)
        {
            System.DateTime datTemp = GetProductFieldAsDate(sFieldName);
            return datTemp;
        }
        datReturn = InternalGetFieldAsDate(GetFieldDescriptor(sFieldName), m_pOpportunity);

        return datReturn;
    }

    [return: MarshalAs(UnmanagedType.U1)]
	public override bool GetFieldAsBool(string sFieldName)
	{
		if (m_bSubRecord)
		{
            return GetProductFieldAsBool(sFieldName);
		}
		return InternalGetFieldAsBool(GetFieldDescriptor(sFieldName), m_pOpportunity);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool SetField(string sFieldName, ref double bValue)
	{
        // The same routing applies to writes, so a caller must leave sub-record mode before
        // changing opportunity fields.
        if (m_bSubRecord)
        {
            return SetProductField(sFieldName, ref bValue);
        }

        return InternalSetField(GetFieldDescriptor(sFieldName), m_pOpportunity, ref bValue);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool SetField(string sFieldName, ref bool bValue)
	{
        if (m_bSubRecord)
        {
            return SetProductField(sFieldName, ref bValue);
        }

        return InternalSetField(GetFieldDescriptor(sFieldName), m_pOpportunity, ref bValue);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool SetField(string sFieldName, ref int iValue)
	{
        if (m_bSubRecord)
        {
            return SetProductField(sFieldName, ref iValue);
        }

        return InternalSetField(GetFieldDescriptor(sFieldName), m_pOpportunity, ref iValue);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool EditRecord()
	{
        // Cached process and stage names are dropped so the next read reflects edits made to this
        // record.
        m_sProcessName = null;
        m_sStageName = null;

		return true;
	}

	/// <summary>
	/// Scans every user and keeps the last one the opportunity reports as manager, so with several
	/// managers the highest-indexed user wins. Returns an empty string when none match.
	/// </summary>
	public string GetManager()
	{
		bool bYes = true;
		int i;
		int iCount;
		string sReturn = "";

		iCount = m_pActFW.Users.Users.Length;
		for (i = 0; i < iCount; i++)
		{
			if (m_pOpportunity.IsManager(m_pActFW.Users.Users[i]) == bYes)
			{
				sReturn = m_pActFW.Users.Users[i].ID.ToString();
			}
		}

		return sReturn;
	}

	protected Act.Framework.ComponentModel.DBFieldDescriptor GetFieldDescriptor(string sFieldName)
	{
		return m_pActFW.Opportunities.GetFieldDescriptor(sFieldName);
	}
}
