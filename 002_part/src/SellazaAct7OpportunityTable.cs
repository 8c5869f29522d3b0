/*
 * Presents Act framework opportunities as a SellazaAct7Table and can switch to the product lines
 * of the current opportunity. The SubRecord flag sets m_bSubRecord, which every count, move, field
 * read, field write, add, save and cancel checks. With the flag off, these methods use the sorted
 * m_pOpportunities list and m_pOpportunity. With it on, they use a product list that
 * GetProductList rebuilds on each call, m_pOpportunityProduct, and the index m_iOnSubRecord.
 * Product mode therefore needs an opportunity to be positioned first, since the product list keeps
 * only lines linked to m_pOpportunity.
 */
using System;
using System.Runtime.InteropServices;
using Act.Framework;
using Microsoft.VisualBasic;
using Act.Framework.Opportunities;

partial class SellazaAct7OpportunityTable : SellazaAct7Table
{
    /// <summary>
    /// The loaded opportunity list that RefreshTable fills; opportunity-mode positions and IDs
    /// refer to it.
    /// </summary>
    protected SellazaAct7Lists.ListManager m_pOpportunities;
    /// <summary>
    /// The current opportunity; product-mode methods link to and filter by it, so it must stay set
    /// while the flag is on.
    /// </summary>
    protected Opportunity m_pOpportunity;
	/// <summary>
	/// The current product line in sub-record mode; it is null after the flag changes until a move
	/// or add sets it.
	/// </summary>
	protected OpportunityProduct m_pOpportunityProduct;
    protected bool m_bSubRecord;
    /// <summary>
    /// The product-line index that GetPos reports in sub-record mode; SetFlag resets it to -1.
    /// </summary>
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
		return Sort(sField, bAscending);
	}

	public override int GetPos()
	{
		int iReturn;

        // Each mode keeps its own position, so switching modes does not lose the opportunity
        // position.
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

        // Sub-record reads go through GetProductFieldAsDate, which resolves the name among product
        // fields, not opportunity fields.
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
        // Each typed setter routes to SetProductField in sub-record mode, so the same field name
        // can mean a product field or an opportunity field.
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
        // Starting an edit clears the process and stage names to null and always succeeds.
        m_sProcessName = null;
        m_sStageName = null;

		return true;
	}

	public string GetManager()
	{
		bool bYes = true;
		int i;
		int iCount;
		string sReturn = "";

		// Every user is checked and later matches overwrite earlier ones, so the result is the ID
		// of the last managing user in the Users array, or "" when none manage it.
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
		// Resolves the name among opportunity fields only; product fields use m_pActFW.Products
		// instead.
		return m_pActFW.Opportunities.GetFieldDescriptor(sFieldName);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool Open()
	{
		// The list is built by RefreshTable, which the framework calls after Open.
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool Sort(string sField, [MarshalAs(UnmanagedType.U1)] bool bAscending)
	{
		// Only the opportunity list uses this sort, because GetProductList loads with no sort
		// field.
		m_sSortField = sField;
		m_bSortAscending = bAscending;
		return RefreshTable();
	}

	public override System.Collections.ArrayList GetFieldList()
	{
		return InternalGetFieldList(m_pActFW.Opportunities.GetFieldDescriptors(), "Opportunity", m_bSortFieldList);
	}

	/// <summary>
	/// In sub-record mode, counts, moves, reads, writes and adds act on the current opportunity's
	/// product lines.
	/// </summary>
	public override int GetCount()
	{
		if (m_bSubRecord)
		{
			return GetProductList().Count;
		}
		return m_pOpportunities.Count;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool MoveFirst()
	{
		return MoveToPos(0);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool MoveNext()
	{
		return MoveToPos(GetPos() + 1);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool MoveToPos(int iPos)
	{
		if (m_bSubRecord)
		{
			// The index is stored before the lookup, so a failed move still changes the sub-record
			// position.
			m_iOnSubRecord = iPos;
			// GetProductList is rebuilt here, so lines saved since the last call are included.
			m_pOpportunityProduct = (OpportunityProduct)GetProductList().GetAt(iPos);
			return (m_pOpportunityProduct != null);
		}
		m_pOpportunity = (Opportunity)InternalMoveToPos(m_pOpportunities, iPos);
		return (m_pOpportunity != null);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool MoveToRecord(string sId)
	{
		if (m_bSubRecord)
		{
			// The product ID is looked up in a freshly built list of this opportunity's lines.
			return MoveToPos(GetProductList().IndexOf(sId));
		}
		return MoveToPos(m_pOpportunities.IndexOf(sId));
	}

	/// <summary>
	/// "Manager" reads GetManager(), the ID of the user who manages the opportunity.
	/// </summary>
	public override string GetFieldAsString(string sFieldName)
	{
		if (m_bSubRecord)
		{
			return InternalGetFieldAsString(m_pActFW.Products.GetFieldDescriptor(sFieldName), m_pOpportunityProduct);
		}
		// The m_pOpportunity check means that with no current opportunity, "Manager" falls through
		// to the ordinary descriptor lookup.
		if (sFieldName == "Manager" && m_pOpportunity != null)
		{
			return GetManager();
		}
		return InternalGetFieldAsString(GetFieldDescriptor(sFieldName), m_pOpportunity);
	}

	public override int GetFieldAsInt(string sFieldName)
	{
		if (m_bSubRecord)
		{
			return InternalGetFieldAsInt(m_pActFW.Products.GetFieldDescriptor(sFieldName), m_pOpportunityProduct);
		}
		return InternalGetFieldAsInt(GetFieldDescriptor(sFieldName), m_pOpportunity);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool SetField(string sFieldName, ref System.DateTime dValue)
	{
		if (m_bSubRecord)
		{
			return InternalSetField(m_pActFW.Products.GetFieldDescriptor(sFieldName), m_pOpportunityProduct, ref dValue);
		}
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pOpportunity, ref dValue);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool SetField(string sFieldName, string sValue)
	{
		if (m_bSubRecord)
		{
			return InternalSetField(m_pActFW.Products.GetFieldDescriptor(sFieldName), m_pOpportunityProduct, sValue);
		}
		return InternalSetField(GetFieldDescriptor(sFieldName), m_pOpportunity, sValue);
	}

	/// <summary>
	/// A new product line belongs to the current opportunity, so one must be selected.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public override bool AddRecord()
	{
		if (m_bSubRecord)
		{
			if (m_pOpportunity == null)
			{
				return false;
			}
			// The new line is linked before any save, which is what later lets GetProductList find
			// it; m_bAddingRecord is not set for product lines.
			m_pOpportunityProduct = m_pActFW.Products.Create();
			m_pOpportunityProduct.Link(m_pOpportunity);
			return true;
		}
		m_pOpportunity = m_pActFW.Opportunities.Create();
		m_bAddingRecord = true;
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool SaveRecord()
	{
		if (m_bSubRecord)
		{
			if (!InternalSaveRecord(m_pOpportunityProduct))
			{
				return false;
			}
			// After a save, the line's position is found again in the rebuilt list so that GetPos,
			// MoveNext and CancelRecord continue from the saved line.
			m_iOnSubRecord = GetProductList().IndexOf(m_pOpportunityProduct.ID.ToString());
			return true;
		}
		return InternalSaveRecord(m_pOpportunity);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool CancelRecord()
	{
		if (m_bSubRecord)
		{
			// An unsaved line is dropped; the line at the current position comes back.
			if (m_pOpportunityProduct != null)
			{
				m_pOpportunityProduct.CancelUpdate();
			}
			m_pOpportunityProduct = (OpportunityProduct)GetProductList().GetAt(m_iOnSubRecord);
			return true;
		}
		// In opportunity mode, the current record becomes whatever InternalCancelRecord returns.
		m_pOpportunity = (Opportunity)InternalCancelRecord(m_pOpportunities, m_pOpportunity);
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool DeleteRecord(string sID, [MarshalAs(UnmanagedType.U1)] bool bDeleteChildren)
	{
		// Deletes from the opportunity list in either mode, by the given ID.
		return InternalDeleteRecord(m_pOpportunities, sID, bDeleteChildren);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool RefreshTable()
	{
		// Only the opportunity list is reloaded; product lines are rebuilt on demand by
		// GetProductList.
		bool bRet = m_pOpportunities.Load(m_sSortField, m_bSortAscending);

		InternalRefresh(m_pOpportunities, m_pOpportunity);
		return bRet;
	}

	/// <summary>
	/// "SubRecord" switches to the current opportunity's product lines and back; a MoveFirst
	/// goes to the first line.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public override bool SetFlag(string sFlag, [MarshalAs(UnmanagedType.U1)] bool bValue)
	{
		if (sFlag == "SubRecord")
		{
			// Switching either way clears the current line and index, so no line from before the
			// switch stays current.
			m_bSubRecord = bValue;
			m_iOnSubRecord = -1;
			m_pOpportunityProduct = null;
			return true;
		}
		// Other flags are left to the base table.
		return base.SetFlag(sFlag, bValue);
	}

	public System.DateTime GetProductFieldAsDate(string sFieldName)
	{
		return InternalGetFieldAsDate(m_pActFW.Products.GetFieldDescriptor(sFieldName), m_pOpportunityProduct);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool GetProductFieldAsBool(string sFieldName)
	{
		return InternalGetFieldAsBool(m_pActFW.Products.GetFieldDescriptor(sFieldName), m_pOpportunityProduct);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool SetProductField(string sFieldName, ref double dValue)
	{
		return InternalSetField(m_pActFW.Products.GetFieldDescriptor(sFieldName), m_pOpportunityProduct, ref dValue);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool SetProductField(string sFieldName, ref bool bValue)
	{
		return InternalSetField(m_pActFW.Products.GetFieldDescriptor(sFieldName), m_pOpportunityProduct, ref bValue);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool SetProductField(string sFieldName, ref int iValue)
	{
		return InternalSetField(m_pActFW.Products.GetFieldDescriptor(sFieldName), m_pOpportunityProduct, ref iValue);
	}

	/// <summary>
	/// The current opportunity's product lines, in the order they were saved.
	/// </summary>
	protected SellazaAct7Lists.ListManager GetProductList()
	{
		// A new list is made on every call, so counts and positions reflect the stored product
		// lines at that moment.
		SellazaAct7Lists.ListManager pList = new SellazaAct7Lists.ListManager(m_pActFW, 'P');

		pList.Load(null, true);
		// With no current opportunity, the filter rejects every line, so the list is empty and
		// moves fail.
		pList.Keep(delegate(Act.Framework.MutableEntities.MutableEntity p) { return (m_pOpportunity != null) && p.IsLinkedTo(m_pOpportunity); });
		return pList;
	}
}
