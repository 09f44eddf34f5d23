// Stand-in for the users web service: its store of accounts, hosts, groups, memberships,
// invitations, requests, e-mail codes, profiles, messages and swarms, kept as one JSON file
// (store.json) in the data folder and written again after every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UsersServiceStub
{
	public class AccountRecord
	{
		public int Id { get; set; }
		public int HostId { get; set; }
		public List<string> Emails { get; set; } = new List<string>();
		public int DefaultEmail { get; set; }
		public bool EmailVerified { get; set; }
		public string Nickname { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Password { get; set; }
		public string PwordHash { get; set; }
		public bool EmailList { get; set; }
		public bool Listed { get; set; }
		public int Gender { get; set; }
		public byte Age { get; set; }
		public int ImageType { get; set; }
		public string PersonalQuote { get; set; }
		public int EmailSettings { get; set; }
		public DateTime DateCreated { get; set; }
		public Dictionary<string, string> Advanced { get; set; } = new Dictionary<string, string>();
	}

	public class HostRecord
	{
		public int Id { get; set; }
		public string Key { get; set; }
		public int Distro { get; set; }
		public string Address { get; set; }
		public List<int> Ports { get; set; } = new List<int>();
		public int LocalPort { get; set; }
		public int Version { get; set; }
		public List<uint[]> LocalAddresses { get; set; } = new List<uint[]>();
		public DateTime DateCreated { get; set; }
		public DateTime DateLastOnline { get; set; }
		public bool Online { get; set; }
	}

	public class GroupRecord
	{
		public int Id { get; set; }
		public int CreatorId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Key { get; set; }
		public int ImageType { get; set; }
		public bool Listed { get; set; }
		public string RequestQuestion { get; set; }
		public short Category { get; set; }
		public short SubCategory { get; set; }
		public bool AllMembersLead { get; set; }
		public int MaxMembers { get; set; }
		public DateTime DateCreated { get; set; }
		public DateTime DateModified { get; set; }
		public bool Deleted { get; set; }
	}

	public class MembershipRecord
	{
		public int UserId { get; set; }
		public int GroupId { get; set; }
		public bool IsLeader { get; set; }
		public DateTime DateJoined { get; set; }
	}

	public class InvitationRecord
	{
		public Guid Id { get; set; }
		public int GroupId { get; set; }
		public int InviterId { get; set; }
		public string Email { get; set; }
		public string Message { get; set; }
		public DateTime DateCreated { get; set; }
		/// <summary>Pending, Accepted or Declined.</summary>
		public string State { get; set; }
	}

	public class InviteRequestRecord
	{
		public int Id { get; set; }
		public int GroupId { get; set; }
		public int RequesterId { get; set; }
		public string InviteeEmail { get; set; }
		public string Message { get; set; }
		public DateTime DateCreated { get; set; }
	}

	public class EmailTokenRecord
	{
		public Guid Token { get; set; }
		public string Email { get; set; }
		public bool Used { get; set; }
		public DateTime DateCreated { get; set; }
	}

	public class MessageRecord
	{
		public string Kind { get; set; }
		public int FromUserId { get; set; }
		public int GroupId { get; set; }
		public List<string> To { get; set; } = new List<string>();
		public string Subject { get; set; }
		public string Text { get; set; }
		public DateTime Date { get; set; }
	}

	public class SwarmRecord
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public long Length { get; set; }
		public List<int> Hosts { get; set; } = new List<int>();
	}

	public class SessionRecord
	{
		public string Address { get; set; }
		public DateTime Start { get; set; }
		public DateTime End { get; set; }
		public bool Crashed { get; set; }
		public string Stats { get; set; }
	}

	public class StoreData
	{
		public int NextUserId { get; set; } = 1000;
		public int NextHostId { get; set; } = 1000;
		public int NextGroupId { get; set; } = 1000;
		public int NextRequestId { get; set; } = 1;
		public List<AccountRecord> Accounts { get; set; } = new List<AccountRecord>();
		public List<HostRecord> Hosts { get; set; } = new List<HostRecord>();
		public List<GroupRecord> Groups { get; set; } = new List<GroupRecord>();
		public List<MembershipRecord> Memberships { get; set; } = new List<MembershipRecord>();
		public List<InvitationRecord> Invitations { get; set; } = new List<InvitationRecord>();
		public List<InviteRequestRecord> InviteRequests { get; set; } = new List<InviteRequestRecord>();
		public List<EmailTokenRecord> EmailTokens { get; set; } = new List<EmailTokenRecord>();
		public List<MessageRecord> Messages { get; set; } = new List<MessageRecord>();
		public List<SwarmRecord> Swarms { get; set; } = new List<SwarmRecord>();
		public List<SessionRecord> Sessions { get; set; } = new List<SessionRecord>();

		// Users and groups are numbered from one count (the larger of the two kept), so that no user
		// has a group's id: the program keeps their pictures in one table by id (ProfileImageProvider).
		public int NextUserOrGroupId()
		{
			NextUserId = NextGroupId = Math.Max(NextUserId, NextGroupId) + 1;
			return NextUserId - 1;
		}
	}

	public class Store
	{
		readonly string _strFile;
		static readonly JsonSerializerOptions _options = new JsonSerializerOptions { WriteIndented = true };

		public StoreData Data { get; private set; }
		public string DataFolder { get; private set; }

		public Store(string strDataFolder)
		{
			DataFolder = strDataFolder;
			Directory.CreateDirectory(strDataFolder);
			_strFile = Path.Combine(strDataFolder, "store.json");
			if (File.Exists(_strFile))
				Data = JsonSerializer.Deserialize<StoreData>(File.ReadAllText(_strFile), _options);
			if (Data == null)
				Data = new StoreData();
		}

		public void Save()
		{
			lock (this)
			{
				string strTemp = _strFile + ".tmp";
				File.WriteAllText(strTemp, JsonSerializer.Serialize(Data, _options));
				File.Move(strTemp, _strFile, true);
			}
		}
	}
}
