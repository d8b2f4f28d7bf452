// Stand-in for the ACT! framework (Act.Framework), the SDK of the ACT! CRM host program, which is not rebuilt here.
// It keeps records in memory and logs on to a small XML database file (see README.md); only the members the project calls.
using System;
using System.Linq;
using System.Xml.Linq;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.MutableEntities;
using Act.Framework.Notes;
using Act.Framework.Opportunities;
using Act.Framework.Preferences;

namespace Act.Framework {
	public class InvalidLogonException : Exception {
		public InvalidLogonException(string sMessage) : base(sMessage) { }
	}

	public class NotLoggedOnException : Exception {
		public NotLoggedOnException(string sMessage) : base(sMessage) { }
	}

	public class User {
		public Guid ID { get; } = Guid.NewGuid();
		public string DisplayName { get; internal set; }
		public string UserLogOn { get; internal set; }
		internal string m_sPassword;
	}

	public class UserManager {
		public User[] Users { get; internal set; }
	}

	public class ActFramework {
		protected bool m_bLoggedOn = false;
		protected User m_pCurrentUser;
		protected UserManager m_pUsers = new UserManager();
		protected StageManager m_pStageManager = new StageManager();
		protected ActivityType[] m_pActivityTypes;
		protected PreferenceManager m_pPreferences = new PreferenceManager();
		protected MutableEntityManager m_pContacts, m_pCompanies, m_pGroups, m_pActivities, m_pNotes, m_pHistories, m_pProducts;
		protected OpportunityManager m_pOpportunities;

		public bool IsLoggedOn => m_bLoggedOn;
		public User CurrentUser => Check(m_pCurrentUser);
		public UserManager Users => Check(m_pUsers);
		public StageManager StageManager => Check(m_pStageManager);
		public ActivityType[] ActivityTypes => Check(m_pActivityTypes);
		public PreferenceManager Preferences => Check(m_pPreferences);
		public MutableEntityManager Contacts => Check(m_pContacts);
		public MutableEntityManager Companies => Check(m_pCompanies);
		public MutableEntityManager Groups => Check(m_pGroups);
		public MutableEntityManager Activities => Check(m_pActivities);
		public MutableEntityManager Notes => Check(m_pNotes);
		public MutableEntityManager Histories => Check(m_pHistories);
		public MutableEntityManager Products => Check(m_pProducts);
		public OpportunityManager Opportunities => Check(m_pOpportunities);

		// Reads the database file's users, processes with their stages, and activity types; starts with no records.
		public void LogOn(string sDatabaseFile, string sUserName, string sPassword) {
			// This stub reads users, processes and activity types from an XML file, checks the
			// password itself and starts with no records. The ACT! framework instead logs on to an
			// actual ACT! database and its stored records.
			XElement pRoot = XDocument.Load(sDatabaseFile).Root;
			User[] pUsers = pRoot.Elements("user").Select(x => new User { DisplayName = (string)x.Attribute("name"), UserLogOn = (string)x.Attribute("logon"), m_sPassword = (string)x.Attribute("password") ?? "" }).ToArray();
			User pUser = pUsers.FirstOrDefault(u => sUserName != null && (sUserName.Equals(u.UserLogOn, StringComparison.OrdinalIgnoreCase) || sUserName.Equals(u.DisplayName, StringComparison.OrdinalIgnoreCase)));
			if (pUser == null || pUser.m_sPassword != (sPassword ?? "")) {
				throw new InvalidLogonException("Invalid user name or password for " + sDatabaseFile);
			}
			m_pStageManager.Processes = pRoot.Elements("process").Select(x => {
				Process pProcess = new Process { Name = (string)x.Attribute("name"), Status = (int?)x.Attribute("status") ?? 0 };
				pProcess.Stages = new StageList(x.Elements("stage").Select((s, i) => new Stage { Name = (string)s.Attribute("name"), Description = (string)s.Attribute("description") ?? "", Probability = (int?)s.Attribute("probability") ?? 0, Number = i + 1, Process = pProcess }).ToArray());
				return pProcess;
			}).ToArray();
			m_pActivityTypes = pRoot.Elements("activitytype").Select(x => new ActivityType { Name = (string)x.Attribute("name") }).ToArray();
			m_pUsers.Users = pUsers;
			m_pCurrentUser = pUser;
			m_pContacts = new MutableEntityManager(this, () => new Contact());
			m_pCompanies = new MutableEntityManager(this, () => new Company());
			m_pGroups = new MutableEntityManager(this, () => new Group());
			m_pActivities = new MutableEntityManager(this, () => new Activity());
			m_pNotes = new MutableEntityManager(this, () => new Note());
			m_pHistories = new MutableEntityManager(this, () => new MutableEntity());
			m_pProducts = new MutableEntityManager(this, () => new OpportunityProduct());
			m_pOpportunities = new OpportunityManager(this);
			m_bLoggedOn = true;
		}

		internal T Check<T>(T pValue) {
			if (!m_bLoggedOn) {
				throw new NotLoggedOnException("Not logged on to an ACT! database");
			}
			return pValue;
		}
	}
}

namespace Act.Framework.Activities {
	public class Activity : MutableEntity { }

	public class ActivityType {
		public string Name { get; internal set; }
	}
}

namespace Act.Framework.Preferences {
	using System.Collections.Generic;

	public class PreferenceManager {
		protected Dictionary<string, object> m_pValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public object GetValue(string sName) {
			m_pValues.TryGetValue(sName, out object pValue);
			return pValue;
		}

		public void SetValue(string sName, object pValue) {
			m_pValues[sName] = pValue;
		}
	}
}
