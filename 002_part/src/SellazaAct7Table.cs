using System;
using System.Collections;
using SellazaAct7Lists;
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Contacts;
using Act.Framework.ComponentModel;
using Act.Framework.Database;
using Act.Framework.MutableEntities;
using Act.Framework.Views;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Shared.Collections;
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
	protected int			m_iDBPos;
	protected bool			m_bAddingRecord;
	protected string		m_sSortField;
	protected bool			m_bSortAscending;
	protected string		m_sSortTypes;
	protected ArrayList		m_gGroupsList;

	//### Group Support ###
	protected Group			m_gDefaultGroup;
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
	public virtual double	GetFieldAsDouble(string sFieldName) { return -1; }
	public virtual byte[]	GetFieldAsBinary(string sName) { return null; }

	//##################################################
	//SetField(db_type)
	//
	//##################################################
	public virtual bool SetField(string sFieldName, byte[] cbValue) { return false; }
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
	public virtual bool CompleteRecord(string sID, bool bCompleteChildren, string sCode) { return true; }

	//##################################################
	//SetGroups
	//
	//Associates the given array of groups with the table
	//##################################################
	public virtual void SetGroups(ArrayList gGroups)
	{
		// A new group list always restarts at group 0.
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
		// An out-of-range index or missing list resets to group 0 and returns false, so the
		// current group is never left invalid.
		if ((m_gGroupsList != null) && (iGroup >= 0) && (iGroup < m_gGroupsList.Count))
		{
			m_iOnGroup = iGroup;
			return true;
		}

		m_iOnGroup = 0;
		return false;
	}

	//##################################################
	//FixFieldType
	//
	//##################################################
	public virtual string FixFieldType(string sFieldName, string sFieldType)
	{
		return sFieldType;
	}

	//##################################################
	//FixDisplayName
	//
	//##
	public virtual string FixDisplayName(string sDisplayName)
	{
		return sDisplayName;
	}

	//##################################################
	//FixMemory
	//
	//##################################################
	public virtual void FixMemory()
	{
		GC.Collect();
		GC.WaitForPendingFinalizers();
	}

	//##################################################
	//GetGroupCount
	//
	//##################################################
	public virtual int GetGroupCount()
	{
		int iRet;
		iRet = -1;

		// -1 means no group list has been set, as distinct from an empty list, which gives 0.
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
			// Null descriptor, null item, null value or a non-Image field all give a null result.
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
						// Image values are assumed to be Bitmaps and are re-encoded as JPEG bytes;
						// a different object type throws and is logged.
						bm = (System.Drawing.Bitmap)o;
						bm.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
						cbRet = ms.ToArray();
					}
				}
			}
		}
		catch (Exception e)
		{
			// This log line names the double getter, not the binary one.
			Module.SellazaErrorLogWrite("InternalGetFieldAsDouble(" + pFieldDesc.ColumnName + ")", null);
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
			if (pFieldDesc != null)
			{
				// Only Image fields are written; for any other type nothing is set but true is
				// still returned.
				if (pFieldDesc.ACTFieldType == FieldDataType.Image)
				{
					System.Drawing.Bitmap pBitmap;
					// The bytes must hold an image format Bitmap can read; otherwise the exception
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
				// Currency and Decimal fields need a decimal, so the double is converted first,
				// e.g. 12.5 becomes 12.5m; a NaN or out-of-range double throws and the call
				// returns false.
				if ((pFieldDesc.ACTFieldType == FieldDataType.Currency) || (pFieldDesc.ACTFieldType == FieldDataType.Decimal))
				{
					decimal dNum;
					dNum = 0;
					dNum = new decimal(bValue);
					pFieldDesc.SetValue(pItem, dNum);
				}
				else
				{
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
		// The phone manager parses the string in the context of the entity it is stored on.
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
				// Output is "+", the country code, a space and the formatted number, e.g. country
				// code 44 gives "+44 " followed by the number; no field or no value gives "".
				int iCode = phone.CountryCode;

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
		// Five fields, each followed by a newline, including the last, so callers can split on
		// "\n".
		return sDisplayName + "\n" + sFieldName + "\n" + sFieldType + "\n" + sTableName + "\n" + sFlags + "\n";
	}
}
