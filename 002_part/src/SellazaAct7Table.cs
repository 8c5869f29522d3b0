/*
 * Base class for every table wrapper. It holds the cursor position, the adding flag, the sort
 * settings, the parent record and the group list, along with helpers that read and write fields
 * through Act field descriptors. Derived tables keep their own row list and current record and
 * pass them to these helpers: InternalRefresh narrows a freshly loaded list to the parent and
 * current group and finds the current record's index, InternalMoveToPos moves the cursor, and the
 * save, cancel and delete helpers act on the current record. Field reads convert values in
 * invariant culture and fall back to an empty default on failure; field writes log exceptions and
 * return false.
 */
using System;
using System.Collections;
using SellazaAct7Lists;
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Contacts;
using Act.Framework.ComponentModel;
using Act.Framework.Database;
using Act.Framework.MutableEntities;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Framework.Phones;

//##################################################
//SellazaAct7Table
//
//Provides access to an Act7 Table
//
//##################################################
internal abstract partial class SellazaAct7Table
{
	protected ActFramework	m_pActFW;
	/// <summary>
	/// Cursor index into the derived table's list: -1 at start, stored as given by
	/// InternalMoveToPos even past the end, and recomputed by InternalRefresh.
	/// </summary>
	protected int			m_iDBPos;
	/// <summary>
	/// Set by AddRecord; cleared by any cursor move, a successful save, or a cancel.
	/// </summary>
	protected bool			m_bAddingRecord;
	/// <summary>
	/// Empty by default, which loads rows in the list's default order.
	/// </summary>
	protected string		m_sSortField;
	protected bool			m_bSortAscending;
	/// <summary>
	/// Comma-separated activity type ids; only the activity table reads them.
	/// </summary>
	protected string		m_sSortTypes;
	/// <summary>
	/// Group list handed in by SetGroups; the same object can be shared by several tables.
	/// </summary>
	protected ArrayList		m_gGroupsList;

	//### Group Support ###
	protected Group			m_gDefaultGroup;
	/// <summary>
	/// Index of the group that filters the rows; used only while it is below the list's count.
	/// </summary>
	protected int			m_iOnGroup;

	//### SORT FIELD LISTING ###
	protected bool				m_bSortFieldList;

	//##################################################
	//Open
	//
	//##################################################
	public abstract bool Open();

	//##################################################
	//Sort
	//
	//##################################################
	public abstract bool Sort(string sTypes, string sField, bool bAscending);
	/// <summary>
	/// Stores the settings and reloads in the derived tables; the history table refuses it and
	/// returns false.
	/// </summary>
	public abstract bool Sort(string sField, bool bAscending);

	//##################################################
	//GetFieldList
	//
	//##################################################
	public abstract ArrayList GetFieldList();

	//##################################################
	//GetCount
	//
	//##################################################
	public abstract int GetCount();

	//##################################################
	//GetPos
	//
	//##################################################
	public abstract int GetPos();

	//##################################################
	//MoveXX
	//
	//##################################################
	public abstract bool MoveFirst();
	public abstract bool MoveNext();
	public abstract bool MoveToPos(int iPos);
	public abstract bool MoveToRecord(string sId);

	//##################################################
	//GetFieldAsXX
	//
	//##################################################
	public abstract string GetFieldAsString(string sFieldName);
	public abstract DateTime GetFieldAsDate(string sFieldName);
	public abstract int	GetFieldAsInt(string sFieldName);
	public abstract bool GetFieldAsBool(string sFieldName);
	/// <summary>
	/// -1 unless a table overrides it; only the group table does.
	/// </summary>
	public virtual double	GetFieldAsDouble(string sFieldName) { return -1; }
	/// <summary>
	/// Null unless a table overrides it; only the contact table does.
	/// </summary>
	public virtual byte[]	GetFieldAsBinary(string sName) { return null; }

	//##################################################
	//SetField(db_type)
	//
	//##################################################
	public virtual bool SetField(string sFieldName, byte[] cbValue) { return false; }
	/// <summary>
	/// False unless overridden; every table here overrides it.
	/// </summary>
	public virtual bool SetField(string sFieldName, ref double bValue) { return false; }
	public abstract bool SetField(string sFieldName, ref bool bValue);
	public abstract bool SetField(string sFieldName, ref int iValue);
	public abstract bool SetField(string sFieldName, ref DateTime dValue);
	public abstract bool SetField(string sFieldName, string sValue);


	//##################################################
	//User Actions
	//
	//##################################################
	public abstract bool AddRecord();
	public abstract bool EditRecord();
	public abstract bool SaveRecord();
	public abstract bool CancelRecord();
	public abstract bool DeleteRecord(string sID, bool bDeleteChildren);

	//##################################################
	//Others
	//
	//##################################################
	public abstract bool RefreshTable();
	/// <summary>
	/// Returns true without doing anything unless overridden; only the activity table does.
	/// </summary>
	public virtual bool CompleteRecord(string sID, bool bCompleteChildren, string sCode) { return true; }

	//##################################################
	//SetGroups
	//
	//Associates the given array of groups with the table
	//##################################################
	public virtual void SetGroups(ArrayList gGroups)
	{
		// Every new list starts at group 0; a null list turns off group filtering.
		m_iOnGroup		= 0;
		m_gGroupsList	= gGroups;
	}

	//##################################################
	//SetDefaultGroup
	//
	//Sets the "Default group"
	//
	//##################################################
	public virtual void SetDefaultGroup(Group gDefaultGroup)
	{
		// Affects only records saved as new after this call.
		m_gDefaultGroup	= gDefaultGroup;
	}

	//##################################################
	//MoveToGroup
	//
	//Moves to the specified group.
	//Group 0 should always exist.
	//
	//##################################################
	public virtual bool MoveToGroup(int iGroup)
	{
		// With 3 groups, index 2 is accepted and index 3 or -1 is not.
		if ((m_gGroupsList != null) && (iGroup >= 0) && (iGroup < m_gGroupsList.Count))
		{
			m_iOnGroup = iGroup;
			return true;
		}

		// A refused index resets to group 0 rather than keeping the previous group.
		m_iOnGroup = 0;
		return false;
	}

	//##################################################
	//FixFieldType
	//
	//##################################################
	public virtual string FixFieldType(string sFieldName, string sFieldType)
	{
		// Hook called for each field's type text in InternalGetFieldList; the base returns it
		// unchanged.
		return sFieldType;
	}

	//##################################################
	//FixDisplayName
	//
	//##
	public virtual string FixDisplayName(string sDisplayName)
	{
		// Hook called on each display name after the module's capitalization; the base returns it
		// unchanged.
		return sDisplayName;
	}

	//##################################################
	//FixMemory
	//
	//##################################################
	public virtual void FixMemory()
	{
		// Forces a full collection and blocks until pending finalizers have run.
		GC.Collect();
		GC.WaitForPendingFinalizers();
	}

	//##################################################
	//GetGroupCount
	//
	//##################################################
	public virtual int GetGroupCount()
	{
		// -1 when no group list is set, so it can be told apart from an empty list, which gives 0.
		int iRet;
		iRet = -1;

		if (m_gGroupsList != null)
		{
			iRet = m_gGroupsList.Count;
		}

		return iRet;
	}

	//##################################################
	//GetCurrentGroupIndex
	//
	//##################################################
	public virtual int GetCurrentGroupIndex()
	{
		// Can be 0 even when no group list is set.
		return m_iOnGroup;
	}

	//***** HELPERS *****
	//##################################################
	//InternalGetFieldAsBinary
	//
	//##################################################
	protected virtual byte[] InternalGetFieldAsBinary(DBFieldDescriptor pFieldDesc, Object pItem)
	{
		byte[] cbRet;
		cbRet = null;

		try
		{
			// Only image fields give bytes; any other field type, no row or no value gives null.
			if ((pFieldDesc != null) && (pItem != null))
			{
				Object o;
				o = pFieldDesc.GetValue(pItem);
				if (o != null)
				{
					if (pFieldDesc.ACTFieldType == FieldDataType.Image)
					{
						System.IO.MemoryStream ms;
						ms = new System.IO.MemoryStream();
						System.Drawing.Bitmap bm;
						bm = (System.Drawing.Bitmap)o;
						// The bitmap is re-encoded as JPEG whatever format it was stored in.
						bm.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
						cbRet = ms.ToArray();
					}
				}
			}
		}
		catch (Exception e)
		{
			// Logs the failing column before the exception itself.
			Module.SellazaErrorLogWrite("InternalGetFieldAsBinary(" + pFieldDesc.ColumnName + ")", null);
			Module.SellazaErrorLogWrite(e.ToString(), e);
		}

		return cbRet;
	}
	//##################################################
	//InternalSetField
	//
	//##################################################
	protected virtual bool InternalSetField(DBFieldDescriptor pFieldDesc, Object pItem, byte[] cbValue)
	{
		bool bRet;
		bRet = false;

		try
		{
			// A null descriptor gives false; any other non-image field returns true with nothing
			// written.
			if (pFieldDesc != null)
			{
				if (pFieldDesc.ACTFieldType == FieldDataType.Image)
				{
					System.Drawing.Bitmap pBitmap;
					// Null bytes or bytes that are not an image make the constructor throw; that
					// is logged and false is returned.
					pBitmap = new System.Drawing.Bitmap(new System.IO.MemoryStream(cbValue));
					pFieldDesc.SetValue(pItem, pBitmap);
				}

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
	//InternalSetField
	//
	//##################################################
	protected virtual bool InternalSetField(DBFieldDescriptor pFieldDesc, Object pItem, ref double bValue)
	{
		bool bRet;
		bRet = false;

		try
		{
			if (pFieldDesc != null)
			{
				// Currency and Decimal fields need a decimal; 12.5 becomes 12.5m. NaN, infinity or
				// a magnitude too large for decimal throws and gives false.
				if ((pFieldDesc.ACTFieldType == FieldDataType.Currency) || (pFieldDesc.ACTFieldType == FieldDataType.Decimal))
				{
					decimal dNum;
					dNum = 0;
					dNum = new decimal(bValue);
					pFieldDesc.SetValue(pItem, dNum);
				}
				else
				{
					// Other field types receive the double as it is.
					pFieldDesc.SetValue(pItem, bValue);
				}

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
	//SetPhoneField
	//
	//##################################################
	protected void SetPhoneField(Act.Framework.Phones.PhoneNumberFieldDescriptor field, string sData, MutableEntity pEntity)
	{
		Act.Framework.Phones.PhoneNumber phone;
		// The phone manager parses the text in the context of the entity before the value is
		// stored.
		phone = m_pActFW.PhoneManager.GetPhoneNumberFromString( sData, pEntity );
		field.SetValue((object)pEntity, (object)phone);
	}
	//##################################################
	//GetPhoneFieldAsString
	//
	//##################################################
	protected string GetPhoneFieldAsString(string sFieldName, MutableEntity pEntity)
	{
		string sRet;
		sRet = "";

		Act.Framework.Phones.PhoneNumberFieldDescriptor field;
		field = m_pActFW.PhoneManager.GetPhoneNumberFieldDescriptor(sFieldName);
		if (field != null)
		{
			Act.Framework.Phones.PhoneNumber phone;

			phone = (Act.Framework.Phones.PhoneNumber)field.GetValue( (object)pEntity );
			if (phone != null)
			{
				int iCode = phone.CountryCode;

				// A country code of 1 gives "+1 " followed by the formatted number; no phone field
				// or no value gives an empty string.
				sRet = "+" + iCode.ToString() + " " + phone.FormattedNumber;
			}
		}

		return sRet;
	}
	//##################################################
	//CreateFieldInfo
	//
	//##################################################
	protected string CreateFieldInfo(string sDisplayName, string sFieldName, string sFieldType, string sTableName, string sFlags)
	{
		// Five lines, each ended by a newline; with empty flags a display name "Photo" on an image
		// column called PHOTO of the contact table gives "Photo\nPHOTO\nImage\nContact\n\n".
		return sDisplayName + "\n" + sFieldName + "\n" + sFieldType + "\n" + sTableName + "\n" + sFlags + "\n";
	}
	//##################################################
	//SellazaAct7Table
	//
	//##################################################
	public SellazaAct7Table(ActFramework pActFW)
	{
		m_pActFW		= pActFW;
		// -1 means no row is selected yet, so the first MoveNext goes to 0.
		m_iDBPos		= -1;
		m_bAddingRecord	= false;
		m_sSortField	= "";
		m_bSortAscending	= true;
		m_sSortTypes	= "";
		m_gGroupsList	= null;
		m_gDefaultGroup	= null;
		m_iOnGroup		= 0;
		m_bSortFieldList	= false;
		// No parent at start, so nothing is narrowed by parent.
		m_pParent		= null;
	}

	//##################################################
	//SellazaAct7Table
	//
	//##################################################
	public SellazaAct7Table()
	{
		m_pActFW	= null;
		// Only the framework and position are set; the sort field, sort types, group list, default
		// group and parent stay null, and ascending stays false.
		m_iDBPos	= -1;
	}

	//### PARENT ###
	//The record that SortByParent named; new records are linked to it.
	protected MutableEntity	m_pParent;

	//##################################################
	//SetFlag
	//
	//##################################################
	public virtual bool SetFlag(string sFlag, bool bValue)
	{
		// The name must match exactly, including case.
		if (sFlag == "SortFieldList")
		{
			m_bSortFieldList = bValue;
			return true;
		}

		return false;
	}

	//##################################################
	//Sort(parent)
	//
	//Lists only the records linked to pParent; all of them for none. A refused sort keeps the
	//parent it had.
	//##################################################
	public virtual bool Sort(MutableEntity pParent, string sTypes, string sField, bool bAscending)
	{
		MutableEntity pWas = m_pParent;
		m_pParent = pParent;
		// Runs the derived Sort with the new parent in place; tables that reload before returning
		// false have already used it by the time it is restored.
		if (Sort(sTypes, sField, bAscending))
			return true;
		m_pParent = pWas;
		return false;
	}

	//***** HELPERS *****
	//##################################################
	//InternalRefresh
	//
	//Keeps the records of the parent and the current group, and finds the current record in the
	//loaded list.
	//##################################################
	protected bool InternalRefresh(ListManager pList, MutableEntity pCurrent)
	{
		// Keeps only rows linked to the parent record set by Sort.
		pList.KeepLinkedTo(m_pParent);
		// The bound check also covers an empty list, which leaves the rows unfiltered by group.
		if ((m_gGroupsList != null) && (m_iOnGroup < m_gGroupsList.Count))
		{
			pList.KeepLinkedTo((Group)m_gGroupsList[m_iOnGroup]);
		}

		// The current record is looked up by id in the narrowed list; no current record gives -1.
		m_iDBPos = (pCurrent != null) ? pList.IndexOf(pCurrent.ID.ToString()) : -1;
		return true;
	}
	//##################################################
	//InternalMoveToPos
	//
	//The record at iPos, or null past the end.
	//##################################################
	protected MutableEntity InternalMoveToPos(ListManager pList, int iPos)
	{
		// Moving abandons any add in progress; the unsaved record is no longer the current one.
		m_bAddingRecord = false;
		// Stored even when out of range: with 3 rows, MoveNext from 2 sets 3 and returns false.
		m_iDBPos = iPos;
		return pList.GetAt(iPos);
	}
	//##################################################
	//InternalSaveRecord
	//
	//##################################################
	protected bool InternalSaveRecord(MutableEntity pItem)
	{
		bool bRet;
		bRet = false;

		try
		{
			// A new record joins the parent named by SortByParent and the default group.
			if (m_bAddingRecord)
			{
				// Links are added before Update, so a single Update writes them along with the
				// record.
				if (m_pParent != null)
					pItem.Link(m_pParent);
				if (m_gDefaultGroup != null)
					pItem.Link(m_gDefaultGroup);
			}

			// A null item or a failed Update throws, which is logged, leaving the adding flag set
			// and the result false.
			pItem.Update();
			m_bAddingRecord = false;
			bRet = true;
		}
		catch (Exception e)
		{
			Module.SellazaErrorLogWrite(e.ToString(), e);
		}

		return bRet;
	}
	//##################################################
	//InternalCancelRecord
	//
	//Undoes the edits; a new record is dropped and the record at the current position comes back.
	//##################################################
	protected MutableEntity InternalCancelRecord(ListManager pList, MutableEntity pItem)
	{
		if (m_bAddingRecord)
		{
			m_bAddingRecord = false;
			// The unsaved record is simply dropped; the row at the stored position becomes current
			// again.
			return pList.GetAt(m_iDBPos);
		}

		if (pItem != null)
			pItem.CancelUpdate();
		return pItem;
	}
	//##################################################
	//InternalDeleteRecord
	//
	//##################################################
	protected bool InternalDeleteRecord(ListManager pList, string sID, bool bDeleteChildren)
	{
		MutableEntity pItem;
		// Only records in the loaded list are found; an id outside it returns false.
		pItem = pList.GetAt(pList.IndexOf(sID));
		if (pItem == null)
			return false;

		// The children are the records linked to this one, e.g. a contact's notes.
		if (bDeleteChildren)
		{
			// Every linked record is deleted first, whatever its kind.
			foreach (MutableEntity pChild in pItem.GetLinkedEntities())
				pChild.Delete();
		}

		// Not wrapped in a try, so a failed delete throws to the caller; the list keeps the row
		// until the next RefreshTable.
		pItem.Delete();
		return true;
	}
	//##################################################
	//InternalGetFieldList
	//
	//##################################################
	protected ArrayList InternalGetFieldList(DBFieldDescriptor[] pFields, string sTableName, bool bSort)
	{
		ArrayList aRet;
		aRet = new ArrayList();

		foreach (DBFieldDescriptor pField in pFields)
		{
			string sDisplayName;
			// The module fixes the capitalization first, then the FixDisplayName hook can change
			// the name.
			sDisplayName = FixDisplayName(Module.FixDisplayNameCapitlization(pField.DisplayName));
			// The type text is the field's data type name, passed through the FixFieldType hook.
			aRet.Add(CreateFieldInfo(sDisplayName, pField.ColumnName, FixFieldType(pField.ColumnName, pField.ACTFieldType.ToString()), sTableName, ""));
		}

		// Each entry starts with its display name, so sorting the entries sorts by display name.
		if (bSort)
			aRet.Sort(StringComparer.OrdinalIgnoreCase);

		return aRet;
	}
	//##################################################
	//InternalGetFieldAsString
	//
	//##################################################
	protected string InternalGetFieldAsString(DBFieldDescriptor pFieldDesc, MutableEntity pItem)
	{
		string sRet;
		sRet = "";

		try
		{
			if ((pFieldDesc != null) && (pItem != null))
			{
				Object o;
				o = pFieldDesc.GetValue(pItem);
				// Phone fields are checked first, so they never go through the generic conversion.
				if (pFieldDesc is PhoneNumberFieldDescriptor)
					sRet = GetPhoneFieldAsString(pFieldDesc.ColumnName, pItem);
				else if (o is DateTime)
					sRet = Module.DateTimeToSellazaString((DateTime)o);
				else
					sRet = Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		catch (Exception e)
		{
			Module.SellazaErrorLogWrite(e.ToString(), e);
		}

		return sRet;
	}
	//##################################################
	//InternalGetFieldAsDate
	//
	//##################################################
	protected DateTime InternalGetFieldAsDate(DBFieldDescriptor pFieldDesc, Object pItem)
	{
		Object o;
		o = InternalGetValue(pFieldDesc, pItem, typeof(DateTime));
		// DateTime.MinValue stands for no value, no field, no record or a failed conversion.
		return (o != null) ? (DateTime)o : DateTime.MinValue;
	}
	//##################################################
	//InternalGetFieldAsInt
	//
	//##################################################
	protected int InternalGetFieldAsInt(DBFieldDescriptor pFieldDesc, Object pItem)
	{
		Object o;
		o = InternalGetValue(pFieldDesc, pItem, typeof(int));
		// Conversion rounds to even, so 2.5 gives 2 and 3.5 gives 4; 0 when nothing can be read.
		return (o != null) ? (int)o : 0;
	}
	//##################################################
	//InternalGetFieldAsBool
	//
	//##################################################
	protected bool InternalGetFieldAsBool(DBFieldDescriptor pFieldDesc, Object pItem)
	{
		Object o;
		o = InternalGetValue(pFieldDesc, pItem, typeof(bool));
		// A string "true" converts to true; anything that cannot be read gives false.
		return (o != null) && (bool)o;
	}
	//##################################################
	//InternalGetFieldAsDouble
	//
	//##################################################
	protected double InternalGetFieldAsDouble(DBFieldDescriptor pFieldDesc, Object pItem)
	{
		Object o;
		o = InternalGetValue(pFieldDesc, pItem, typeof(double));
		// 0 when nothing can be read, unlike the -1 default of GetFieldAsDouble.
		return (o != null) ? (double)o : 0;
	}
	//##################################################
	//InternalGetValue
	//
	//The value converted to pType; null for no field, no record, no value or one that does not
	//convert.
	//##################################################
	protected Object InternalGetValue(DBFieldDescriptor pFieldDesc, Object pItem, Type pType)
	{
		Object o;
		o = null;

		try
		{
			if ((pFieldDesc != null) && (pItem != null))
			{
				o = pFieldDesc.GetValue(pItem);
				if (o != null)
					o = Convert.ChangeType(o, pType, System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		catch (Exception e)
		{
			// A failed conversion is logged and treated as no value.
			o = null;
			Module.SellazaErrorLogWrite(e.ToString(), e);
		}

		return o;
	}
	//##################################################
	//InternalSetField
	//
	//##################################################
	protected virtual bool InternalSetField(DBFieldDescriptor pFieldDesc, Object pItem, ref bool bValue)
	{
		// The value is boxed and written as it is.
		return InternalSetValue(pFieldDesc, pItem, bValue);
	}
	//##################################################
	//InternalSetField
	//
	//##################################################
	protected virtual bool InternalSetField(DBFieldDescriptor pFieldDesc, Object pItem, ref int iValue)
	{
		// The value is boxed and written as it is; the field's descriptor decides whether it
		// accepts it.
		return InternalSetValue(pFieldDesc, pItem, iValue);
	}
	//##################################################
	//InternalSetField
	//
	//##################################################
	protected virtual bool InternalSetField(DBFieldDescriptor pFieldDesc, Object pItem, ref DateTime dValue)
	{
		// The value is boxed and written as it is.
		return InternalSetValue(pFieldDesc, pItem, dValue);
	}
	//##################################################
	//InternalSetField
	//
	//##################################################
	protected virtual bool InternalSetField(DBFieldDescriptor pFieldDesc, MutableEntity pItem, string sValue)
	{
		// A phone field is parsed by the phone manager.
		if ((pFieldDesc is PhoneNumberFieldDescriptor) && (pItem != null))
		{
			// Phone parsing needs an entity, so a null item falls through to the generic set
			// below.
			try
			{
				SetPhoneField((PhoneNumberFieldDescriptor)pFieldDesc, sValue, pItem);
				return true;
			}
			catch (Exception e)
			{
				Module.SellazaErrorLogWrite(e.ToString(), e);
				return false;
			}
		}

		// Other fields take the string as it is, so any conversion is left to the descriptor.
		return InternalSetValue(pFieldDesc, pItem, sValue);
	}
	//##################################################
	//InternalSetValue
	//
	//False for no field, no record or a value the field does not take.
	//##################################################
	protected bool InternalSetValue(DBFieldDescriptor pFieldDesc, Object pItem, Object pValue)
	{
		bool bRet;
		bRet = false;

		try
		{
			if (pFieldDesc != null)
			{
				// Any exception from SetValue, including one for a null item, is logged and gives
				// false.
				pFieldDesc.SetValue(pItem, pValue);
				bRet = true;
			}
		}
		catch (Exception e)
		{
			Module.SellazaErrorLogWrite(e.ToString(), e);
		}

		return bRet;
	}
}
