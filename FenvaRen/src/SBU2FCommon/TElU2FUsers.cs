/*
 * Keeps TElU2FUser entries in a TElUsers collection and owns the FAccess shared resource that
 * those users and their key lists lock on. Users made by DoCreateNewUser get this collection as
 * their owner. The typed indexer throws error 141324 for any entry that is not a TElU2FUser.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SBSharedResource;
using SBUtils;
using SBConstants;
using SBUsers;

namespace SBU2FCommon
{
	[ComVisible(true)]
	public class TElU2FUsers : TElUsers
	{
		protected internal TElSharedResource FAccess;
		
		protected internal override TElCustomUser DoCreateNewUser()
		{
			TElCustomUser result = new TElU2FUser("");
			(result as TElU2FUser).FOwner = this;
			return result;
		}

		protected internal TElU2FUser GetU2FUsers(int Index)
		{
			TElU2FUsers Self = this;
			TElCustomUser U = ((TElUsers)Self)[Index];
			if (U is TElU2FUser)
				return U as TElU2FUser;
			else
				throw new EElUserStorageError(141324, "Invalid user class");
		}

		public TElU2FUsers(TSBComponentBase AOwner) : base(AOwner)
		{
			FAccess = new TElSharedResource();
		}

		/// <summary>
		/// FAccess is freed before base.Destroy runs.
		/// </summary>
		public override void Destroy()
		{
			object Access = FAccess;
			SBUtils.__Global.FreeAndNil(ref Access);
			FAccess = (TElSharedResource)Access;
			base.Destroy();
		}

		public void AddU2FUser(string UserName, string Password)
		{
			TElU2FUser.MetaClass.Instance.AddUser(this, UserName, Password);
		}

		public TElU2FUser FindU2FUser(string UserName)
		{
			TElU2FUsers Self = this;
			TElCustomUser Temp = Self.FindUser(UserName);
			// Returns null both when no user is found and when the user found is of another class.
			return (Temp is TElU2FUser) ? Temp as TElU2FUser : null;
		}
		
		[IndexerName("U2FUsers")]
		public TElU2FUser this[int Index]
		{
			get
			{
				TElU2FUsers Self = this;
				return Self.GetU2FUsers(Index);
			}
		}
	}
} /* namespace SBU2FCommon */
