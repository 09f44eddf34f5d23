/*
 * Serializable parameter objects that each implement IAddParameters and name one kind of activity
 * to add, through a fixed ActivityItem.Actions value from their Action property, along with the
 * user, group or item identifiers that activity needs. Every field is set only in a constructor
 * and read back through get-only properties, so an instance does not change after it is built. The
 * [Serializable] attribute marks each class as eligible for .NET runtime serialization.
 */
using System;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Carries no identifiers at all; the NewGroup action value is the whole payload.
	/// </summary>
	[Serializable]
	public class NewGroupAddParameters : IAddParameters
	{
        public NewGroupAddParameters()
		{}
		public ActivityItem.Actions Action
		{
			get { return ActivityItem.Actions.NewGroup; }
		}
	}
    [Serializable]
    public class BrowseFolderAddParameters : IAddParameters
    {
        private Grouper.Network.UsersService.UserID uid;
        private Grouper.Network.UsersService.GroupID gid;
        private Grouper.Network.ItemLUID pid;
        private Grouper.Network.ItemLUID fid;
        /// <summary>
        /// Arguments come in the order user, group, parent, file, while the assignments below are
        /// written in a different order; each argument still lands in its own field, so _pid
        /// becomes Parent_ID and _fid becomes File_ID.
        /// </summary>
        public BrowseFolderAddParameters(Grouper.Network.UsersService.UserID _uid, Grouper.Network.UsersService.GroupID _gid, Grouper.Network.ItemLUID _pid, Grouper.Network.ItemLUID _fid)
        {
            uid = _uid; gid = _gid; fid = _fid; pid = _pid;
        }
        public Grouper.Network.UsersService.UserID User_ID { get { return uid; } }
        public Grouper.Network.UsersService.GroupID Group_ID { get { return gid; } }
        public Grouper.Network.ItemLUID File_ID { get { return fid; } }
        public Grouper.Network.ItemLUID Parent_ID { get { return pid; } }
        public ActivityItem.Actions Action
        {
            get { return ActivityItem.Actions.BrowseFolder; }
        }
    }
    [Serializable]
    public class StreamMusicAddParameters : IAddParameters
    {
        private Grouper.Network.UsersService.UserID uid;
        private Grouper.Network.UsersService.GroupID gid;
        private Grouper.Network.ItemLUID fid;
        private Grouper.Network.ItemLUID pid;
        /// <summary>
        /// Same argument order as BrowseFolderAddParameters: the third argument is the folder
        /// (parent) and the fourth is the file.
        /// </summary>
        public StreamMusicAddParameters(Grouper.Network.UsersService.UserID _uid, Grouper.Network.UsersService.GroupID _gid, Grouper.Network.ItemLUID _pid, Grouper.Network.ItemLUID _fid)
        {
            uid = _uid; gid = _gid; fid = _fid; pid = _pid;
        }
        public Grouper.Network.UsersService.UserID User_ID { get { return uid; } }
        public Grouper.Network.UsersService.GroupID Group_ID { get { return gid; } }
        /// <summary>
        /// Folder_ID has no field of its own and returns pid, the _pid argument passed third to the
        /// constructor.
        /// </summary>
        public Grouper.Network.ItemLUID Folder_ID { get { return pid; } }
        public Grouper.Network.ItemLUID File_ID { get { return fid; } }
        public ActivityItem.Actions Action
        {
            get { return ActivityItem.Actions.StreamMusic; }
        }
    }
    [Serializable]
    public class GlogChangeAddParameters : IAddParameters
    {
        private Grouper.Network.UsersService.GroupID gid;
        /// <summary>
        /// Group-only parameters; GroupProfile and GroupChat below have the same shape and differ
        /// only in the action they report.
        /// </summary>
        public GlogChangeAddParameters(Grouper.Network.UsersService.GroupID _gid){gid = _gid;}
        public Grouper.Network.UsersService.GroupID Group_ID { get { return gid; } }
        public ActivityItem.Actions Action
        {
			get { return ActivityItem.Actions.GlogChange; }
        }
    }
    [Serializable]
    public class GroupProfileAddParameters : IAddParameters
    {
        private Grouper.Network.UsersService.GroupID gid;
        public GroupProfileAddParameters(Grouper.Network.UsersService.GroupID _gid) { gid = _gid; }
        public Grouper.Network.UsersService.GroupID Group_ID { get { return gid; } }
        public ActivityItem.Actions Action
        {
			get { return ActivityItem.Actions.ShowGroupProfile; }
        }
    }
    [Serializable]
    public class GroupChatAddParameters : IAddParameters
    {
        private Grouper.Network.UsersService.GroupID gid;
        public GroupChatAddParameters(Grouper.Network.UsersService.GroupID _gid) { gid = _gid; }
        public Grouper.Network.UsersService.GroupID Group_ID { get { return gid; } }
        public ActivityItem.Actions Action
        {
			get { return ActivityItem.Actions.GroupChat; }
        }
    }
    [Serializable]
    public class UserProfileAddParameters : IAddParameters
    {
        private Grouper.Network.UsersService.UserID uid;
        /// <summary>
        /// The only parameter class here that carries a user without a group.
        /// </summary>
        public UserProfileAddParameters(Grouper.Network.UsersService.UserID _uid) { uid = _uid; }
        public Grouper.Network.UsersService.UserID User_ID { get { return uid; } }
        public ActivityItem.Actions Action
        {
			get { return ActivityItem.Actions.ShowUserProfile; }
        }
    }
}
