using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework;
using Act.Framework.ComponentModel;
using Act.Framework.MutableEntities;

namespace SellazaAct7Lists
{
	//##################################################
	//ListManager
	//
	//The current list of one kind of record, as a table walks it.
	//Kinds are those of Module.ToHelperDllType: 'C' contacts, 'Y' companies, 'A' activities,
	//'G' groups, 'H' histories, 'N' notes, 'O' opportunities, 'P' opportunity products.
	//
	//##################################################
	internal class ListManager
	{
		protected ActFramework	m_pActFW;
		protected char			m_cType;
		protected List<MutableEntity>	m_aItems;

		//##################################################
		//ListManager
		//
		//##################################################
		public ListManager(ActFramework pActFW, char cType)
		{
			m_pActFW	= pActFW;
			m_cType		= cType;
			m_aItems	= new List<MutableEntity>();
		}

		//##################################################
		//Count
		//
		//##################################################
		public int Count
		{
			get { return m_aItems.Count; }
		}

		//##################################################
		//GetAt
		//
		//Null out of range.
		//##################################################
		public MutableEntity GetAt(int iPos)
		{
			return (iPos >= 0 && iPos < m_aItems.Count) ? m_aItems[iPos] : null;
		}

		//##################################################
		//IndexOf
		//
		//-1 for an id not in the list.
		//##################################################
		public int IndexOf(string sId)
		{
			return m_aItems.FindIndex(delegate(MutableEntity p) { return string.Equals(p.ID.ToString(), sId, StringComparison.OrdinalIgnoreCase); });
		}

		//##################################################
		//Find
		//
		//Any stored record of this kind by id, listed or not.
		//##################################################
		public MutableEntity Find(string sId)
		{
			ListManager pAll = new ListManager(m_pActFW, m_cType);
			pAll.Load(null, true);
			return pAll.GetAt(pAll.IndexOf(sId));
		}

		//##################################################
		//Load
		//
		//Every stored record of this kind, in the order of sField (stored order for none).
		//False for an unknown field.
		//##################################################
		public bool Load(string sField, bool bAscending)
		{
			EntityManager pManager = GetManager();
			m_aItems = new List<MutableEntity>(pManager != null ? pManager.GetEntities() : new MutableEntity[0]);
			if (string.IsNullOrEmpty(sField))
				return true;

			DBFieldDescriptor pField = (pManager != null) ? pManager.GetFieldDescriptor(sField) : null;
			if (pField == null)
				return false;

			Comparer<object> pCompare = Comparer<object>.Create(CompareValues);
			m_aItems = (bAscending ? m_aItems.OrderBy(p => pField.GetValue(p), pCompare) : m_aItems.OrderByDescending(p => pField.GetValue(p), pCompare)).ToList();
			return true;
		}

		//##################################################
		//Keep
		//
		//Drops the records that do not match.
		//##################################################
		public void Keep(Predicate<MutableEntity> pMatch)
		{
			m_aItems.RemoveAll(p => !pMatch(p));
		}

		//##################################################
		//KeepLinkedTo
		//
		//Only the records linked to pParent; all of them for none.
		//##################################################
		public void KeepLinkedTo(MutableEntity pParent)
		{
			if (pParent != null)
				Keep(p => p.IsLinkedTo(pParent));
		}

		//##################################################
		//GetManager
		//
		//##################################################
		protected EntityManager GetManager()
		{
			switch (m_cType)
			{
				case 'C': return m_pActFW.Contacts;
				case 'Y': return m_pActFW.Companies;
				case 'A': return m_pActFW.Activities;
				case 'G': return m_pActFW.Groups;
				case 'H': return m_pActFW.Histories;
				case 'N': return m_pActFW.Notes;
				case 'O': return m_pActFW.Opportunities;
				case 'P': return m_pActFW.Products;
				default: return null;
			}
		}

		//##################################################
		//CompareValues
		//
		//Values of one comparable type compare as such, others by their text; empty first.
		//##################################################
		protected static int CompareValues(object a, object b)
		{
			if (a == null || b == null || a.GetType() != b.GetType() || !(a is IComparable))
			{
				a = Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture);
				b = Convert.ToString(b, System.Globalization.CultureInfo.InvariantCulture);
			}
			return System.Collections.Comparer.DefaultInvariant.Compare(a, b);
		}
	}
}
