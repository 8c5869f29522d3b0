// Stand-in for the Act CRM framework (Act.Framework.dll): a plain in-memory framework shaped only by
// what SellazaAct7A calls. LogOn reads a text database file of users and fields; records live in memory
// for the life of the process.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.ComponentModel;
using Act.Framework.Contacts;
using Act.Framework.Database;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Framework.MutableEntities;
using Act.Framework.Notes;
using Act.Framework.Opportunities;
using Act.Framework.Phones;

namespace Act.Framework
{
	public class ActFramework
	{
		public readonly EntityManager<Contact> Contacts = new EntityManager<Contact>("Contact");
		public readonly EntityManager<Company> Companies = new EntityManager<Company>("Company");
		public readonly EntityManager<Group> Groups = new EntityManager<Group>("Group", "Name", "Character");
		public readonly EntityManager<Note> Notes = new EntityManager<Note>("Note", "Memo", "YesNo");
		public readonly HistoryManager Histories = new HistoryManager();
		public readonly ActivityManager Activities = new ActivityManager();
		public readonly EntityManager<Opportunity> Opportunities = new EntityManager<Opportunity>("Opportunity");
		public readonly EntityManager<OpportunityProduct> Products = new EntityManager<OpportunityProduct>("Product");
		public readonly UserManager Users = new UserManager();
		public readonly PhoneManager PhoneManager;
		public bool IsLoggedOn;
		public User CurrentUser;

		public ActFramework()
		{
			PhoneManager = new PhoneManager(this);
			foreach (EntityManager pManager in GetManagers())
				pManager.m_pActFW = this;
		}

		internal EntityManager[] GetManagers()
		{
			return new EntityManager[] { Contacts, Companies, Groups, Notes, Histories, Activities, Opportunities, Products };
		}

		// Reads the database file: "user<TAB>display<TAB>login<TAB>password" and
		// "field<TAB>kind<TAB>column<TAB>FieldDataType" lines; then checks the login name and password.
		public void LogOn(string sDatabase, string sUser, string sPassword)
		{
			IsLoggedOn = false;
			CurrentUser = null;
			if (!File.Exists(sDatabase))
				throw new FileNotFoundException("Database file not found: " + sDatabase, sDatabase);

			ArrayList aUsers = new ArrayList();
			foreach (EntityManager pManager in GetManagers())
				pManager.ResetFields();
			foreach (string sLine in File.ReadAllLines(sDatabase))
			{
				string[] aParts = sLine.Split('\t');
				if (aParts.Length == 4 && aParts[0] == "user")
					aUsers.Add(Users.Find(aParts[1], aParts[2]) ?? new User(aParts[1], aParts[2], aParts[3]));
				else if (aParts.Length == 4 && aParts[0] == "field")
					GetManager(aParts[1]).AddField(aParts[2], (FieldDataType)Enum.Parse(typeof(FieldDataType), aParts[3]));
				else if (sLine.Trim().Length > 0)
					throw new InvalidDataException("Bad line in database file " + sDatabase + ": " + sLine);
			}
			Users.Users = (User[])aUsers.ToArray(typeof(User));

			User pUser = null;
			foreach (User pEach in Users.Users)
				if (pEach.LoginName == sUser)
					pUser = pEach;
			if (pUser == null)
				throw new UnauthorizedAccessException("Unknown user: " + sUser);
			if (pUser.m_sPassword != sPassword)
				throw new UnauthorizedAccessException("Wrong password for user " + sUser);
			CurrentUser = pUser;
			IsLoggedOn = true;
		}

		EntityManager GetManager(string sKind)
		{
			foreach (EntityManager pManager in GetManagers())
				if (pManager.m_sKind == sKind)
					return pManager;
			throw new InvalidDataException("Unknown record kind: " + sKind);
		}
	}

	public class User
	{
		public readonly Guid ID = Guid.NewGuid();
		public readonly string DisplayName;
		public readonly string LoginName;
		internal readonly string m_sPassword;

		internal User(string sDisplayName, string sLoginName, string sPassword)
		{
			DisplayName = sDisplayName;
			LoginName = sLoginName;
			m_sPassword = sPassword;
		}
	}

	public class UserManager
	{
		public User[] Users = new User[0];

		// Keeps a user's ID across log-ons of one process.
		internal User Find(string sDisplayName, string sLoginName)
		{
			foreach (User pUser in Users)
				if (pUser.DisplayName == sDisplayName && pUser.LoginName == sLoginName)
					return pUser;
			return null;
		}
	}

	// Criteria a list may be filtered by; the helper passes none.
	public interface IFilterCriteria
	{
	}

	// The fields and the records of one kind.
	public class EntityManager
	{
		internal ActFramework m_pActFW;
		internal readonly string m_sKind;
		readonly string[] m_aBuiltIn;
		readonly ArrayList m_aFields = new ArrayList();
		internal readonly ArrayList m_aEntities = new ArrayList();

		// Built-in columns are given as name and type pairs, e.g. "Name", "Character"; every kind has "ID".
		internal EntityManager(string sKind, params string[] aBuiltIn)
		{
			m_sKind = sKind;
			m_aBuiltIn = aBuiltIn;
		}

		internal void ResetFields()
		{
			m_aFields.Clear();
			AddField("ID", FieldDataType.Character);
			for (int i = 0; i + 1 < m_aBuiltIn.Length; i += 2)
				AddField(m_aBuiltIn[i], (FieldDataType)Enum.Parse(typeof(FieldDataType), m_aBuiltIn[i + 1]));
		}

		internal void AddField(string sColumnName, FieldDataType eType)
		{
			m_aFields.Add(eType == FieldDataType.Phone ? new PhoneNumberFieldDescriptor(sColumnName) : NewField(sColumnName, eType));
		}

		internal virtual DBFieldDescriptor NewField(string sColumnName, FieldDataType eType)
		{
			return new DBFieldDescriptor(sColumnName, eType);
		}

		public DBFieldDescriptor GetFieldDescriptor(string sColumnName)
		{
			foreach (DBFieldDescriptor pField in m_aFields)
				if (string.Equals(pField.ColumnName, sColumnName, StringComparison.OrdinalIgnoreCase))
					return pField;
			return null;
		}

		public DBFieldDescriptor[] GetFieldDescriptors()
		{
			return (DBFieldDescriptor[])m_aFields.ToArray(typeof(DBFieldDescriptor));
		}

		public MutableEntity[] GetEntities()
		{
			return (MutableEntity[])m_aEntities.ToArray(typeof(MutableEntity));
		}
	}

	public class EntityManager<T> : EntityManager where T : MutableEntity, new()
	{
		internal EntityManager(string sKind, params string[] aBuiltIn) : base(sKind, aBuiltIn)
		{
		}

		// A new record, stored by its Update().
		public T Create()
		{
			T pEntity = new T();
			pEntity.m_pManager = this;
			pEntity.m_pCreator = m_pActFW.CurrentUser;
			return pEntity;
		}
	}
}

namespace Act.Framework.Database
{
	public enum FieldDataType { Character, Memo, Email, URL, Number, Decimal, Currency, Date, DateTime, YesNo, Image, Phone }
}

namespace Act.Framework.ComponentModel
{
	public class DBFieldDescriptor
	{
		public readonly string ColumnName;
		public readonly FieldDataType ACTFieldType;

		public DBFieldDescriptor(string sColumnName, FieldDataType eType)
		{
			ColumnName = sColumnName;
			ACTFieldType = eType;
		}

		public string DisplayName
		{
			get { return ColumnName; }
		}

		public object GetValue(object pItem)
		{
			MutableEntity pEntity = (MutableEntity)pItem;
			return ColumnName == "ID" ? (object)pEntity.ID : pEntity.GetValue(ColumnName);
		}

		// The value is converted to the field's type; one that does not convert throws.
		public void SetValue(object pItem, object pValue)
		{
			if (ColumnName == "ID")
				throw new InvalidOperationException("The ID field is read-only.");
			if (pValue != null && ACTFieldType == FieldDataType.Image && !(pValue is System.Drawing.Image))
				throw new ArgumentException(ColumnName + " takes an image.");
			if (pValue != null && ACTFieldType == FieldDataType.Phone && !(pValue is PhoneNumber))
				throw new ArgumentException(ColumnName + " takes a phone number.");
			if (pValue != null && ACTFieldType < FieldDataType.Image)
				pValue = Convert.ChangeType(pValue, GetValueType(), CultureInfo.InvariantCulture);
			((MutableEntity)pItem).SetValue(ColumnName, pValue);
		}

		Type GetValueType()
		{
			switch (ACTFieldType)
			{
				case FieldDataType.Number: return typeof(int);
				case FieldDataType.Decimal: case FieldDataType.Currency: return typeof(decimal);
				case FieldDataType.Date: case FieldDataType.DateTime: return typeof(DateTime);
				case FieldDataType.YesNo: return typeof(bool);
				default: return typeof(string);
			}
		}
	}
}

namespace Act.Framework.MutableEntities
{
	// A record: its ID, its values by column and its links to other records. Values set since the
	// last Update() are pending until then; CancelUpdate() drops them.
	public class MutableEntity
	{
		public readonly Guid ID = Guid.NewGuid();
		internal EntityManager m_pManager;
		internal User m_pCreator;
		readonly Hashtable m_hValues = new Hashtable();
		readonly Hashtable m_hPending = new Hashtable();
		readonly ArrayList m_aLinks = new ArrayList();

		internal object GetValue(string sColumnName)
		{
			return m_hPending.ContainsKey(sColumnName) ? m_hPending[sColumnName] : m_hValues[sColumnName];
		}

		internal void SetValue(string sColumnName, object pValue)
		{
			m_hPending[sColumnName] = pValue;
		}

		public void Update()
		{
			foreach (DictionaryEntry pEntry in m_hPending)
				m_hValues[pEntry.Key] = pEntry.Value;
			m_hPending.Clear();
			if (!m_pManager.m_aEntities.Contains(this))
				m_pManager.m_aEntities.Add(this);
		}

		public void CancelUpdate()
		{
			m_hPending.Clear();
		}

		public void Delete()
		{
			m_pManager.m_aEntities.Remove(this);
		}

		// Links this record to another one it belongs to: a note to its contact, a contact to a group.
		public void Link(MutableEntity pOther)
		{
			if (!m_aLinks.Contains(pOther))
				m_aLinks.Add(pOther);
		}

		public bool IsLinkedTo(MutableEntity pOther)
		{
			return m_aLinks.Contains(pOther);
		}

		public MutableEntity[] GetLinks()
		{
			return (MutableEntity[])m_aLinks.ToArray(typeof(MutableEntity));
		}

		// The stored records, of every kind, that are linked to this one.
		public MutableEntity[] GetLinkedEntities()
		{
			ArrayList aRet = new ArrayList();
			foreach (EntityManager pManager in m_pManager.m_pActFW.GetManagers())
				foreach (MutableEntity pEntity in pManager.m_aEntities)
					if (pEntity.IsLinkedTo(this))
						aRet.Add(pEntity);
			return (MutableEntity[])aRet.ToArray(typeof(MutableEntity));
		}
	}
}

namespace Act.Framework.Contacts
{
	public class Contact : MutableEntity { }
}

namespace Act.Framework.Companies
{
	public class Company : MutableEntity { }
}

namespace Act.Framework.Groups
{
	public class Group : MutableEntity { }
}

namespace Act.Framework.Notes
{
	public class Note : MutableEntity { }
}

namespace Act.Framework.Opportunities
{
	public class Opportunity : MutableEntity
	{
		// The user who made the opportunity manages it.
		public bool IsManager(User pUser)
		{
			return pUser != null && pUser == m_pCreator;
		}
	}

	public class OpportunityProduct : MutableEntity { }
}

namespace Act.Framework.Histories
{
	public class History : MutableEntity { }

	public enum SystemHistoryType { CallCompleted = 1, MeetingHeld = 2, ToDoDone = 3, CallAttempted = 4 }

	public class HistoryType
	{
		public readonly int HistoryTypeId;
		public readonly string ActivityTypeName;

		internal HistoryType(SystemHistoryType eType, string sActivityTypeName)
		{
			HistoryTypeId = (int)eType;
			ActivityTypeName = sActivityTypeName;
		}
	}

	public class HistoryManager : EntityManager<History>
	{
		internal HistoryManager() : base("History", "Type", "Number")
		{
		}

		// A fixed system list.
		public HistoryType[] GetHistoryTypes()
		{
			return new HistoryType[] { new HistoryType(SystemHistoryType.CallCompleted, "Call"), new HistoryType(SystemHistoryType.MeetingHeld, "Meeting"),
				new HistoryType(SystemHistoryType.ToDoDone, "To-do"), new HistoryType(SystemHistoryType.CallAttempted, "Call") };
		}
	}
}

namespace Act.Framework.Activities
{
	public class Activity : MutableEntity { }

	// The values of an activity being scheduled; its Update() stores it as an activity.
	public class ActivityTemplate : Activity
	{
		public ActivityTemplate(ActFramework pActFW)
		{
			m_pManager = pActFW.Activities;
			m_pCreator = pActFW.CurrentUser;
		}
	}

	public class ActivityFieldDescriptor : DBFieldDescriptor
	{
		public ActivityFieldDescriptor(string sColumnName, FieldDataType eType) : base(sColumnName, eType)
		{
		}
	}

	public class ActivitySortCriteria
	{
		public readonly string FieldName;
		public readonly bool Ascending;

		public ActivitySortCriteria(string sFieldName, bool bAscending)
		{
			FieldName = sFieldName;
			Ascending = bAscending;
		}
	}

	public class ActivityType
	{
		public readonly int ActivityTypeId;

		internal ActivityType(int iActivityTypeId)
		{
			ActivityTypeId = iActivityTypeId;
		}
	}

	public class ActivityManager : EntityManager<Activity>
	{
		internal ActivityManager() : base("Activity", "Type", "Number", "StartTime", "DateTime")
		{
		}

		internal override DBFieldDescriptor NewField(string sColumnName, FieldDataType eType)
		{
			return new ActivityFieldDescriptor(sColumnName, eType);
		}

		public new ActivityFieldDescriptor GetFieldDescriptor(string sColumnName)
		{
			return (ActivityFieldDescriptor)base.GetFieldDescriptor(sColumnName);
		}

		// A fixed system list: 1 call, 2 meeting, 3 to-do.
		public ActivityType[] GetActivityTypes()
		{
			return new ActivityType[] { new ActivityType(1), new ActivityType(2), new ActivityType(3) };
		}
	}
}

namespace Act.Framework.Phones
{
	public class PhoneNumber
	{
		public readonly int CountryCode;
		public readonly string FormattedNumber;

		internal PhoneNumber(int iCountryCode, string sFormattedNumber)
		{
			CountryCode = iCountryCode;
			FormattedNumber = sFormattedNumber;
		}
	}

	public class PhoneNumberFieldDescriptor : DBFieldDescriptor
	{
		public PhoneNumberFieldDescriptor(string sColumnName) : base(sColumnName, FieldDataType.Phone)
		{
		}
	}

	public class PhoneManager
	{
		readonly ActFramework m_pActFW;

		internal PhoneManager(ActFramework pActFW)
		{
			m_pActFW = pActFW;
		}

		// "+44 20 7946 0000" is country code 44 and number "20 7946 0000"; without "+" the code is 1.
		public PhoneNumber GetPhoneNumberFromString(string sData, MutableEntity pEntity)
		{
			sData = sData.Trim();
			if (!sData.StartsWith("+"))
				return new PhoneNumber(1, sData);
			int iSpace = sData.IndexOf(' ');
			if (iSpace < 0)
				iSpace = sData.Length;
			return new PhoneNumber(int.Parse(sData.Substring(1, iSpace - 1), CultureInfo.InvariantCulture), sData.Substring(iSpace).Trim());
		}

		public PhoneNumberFieldDescriptor GetPhoneNumberFieldDescriptor(string sFieldName)
		{
			foreach (EntityManager pManager in m_pActFW.GetManagers())
			{
				PhoneNumberFieldDescriptor pField = pManager.GetFieldDescriptor(sFieldName) as PhoneNumberFieldDescriptor;
				if (pField != null)
					return pField;
			}
			return null;
		}
	}
}
