using System;
using System.IO;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.WebClientUtils;

namespace Grouper.Sharing
{
	/// <summary>
	/// A download found by its root hash through the tracker: tracked globally, its peers and
	/// length from the tracker's swarm information.
	/// </summary>
	public partial class UserDownload
	{
		internal UserDownload(UserDownloads parent, Hash rootHash, string strLocalRoot, string strLocalRelativePath, int idOwnerMediaClicked, int idMedia, bool fOpenWhenDone, TrackerClient.SwarmInfo swarmInfo)
			: this(parent)
		{
			_fGloballyTracked = true;

			_idUser = new UserID(idOwnerMediaClicked);
			_idGroup = GroupID.Invalid;
			_idMedia = idMedia;
			_rootHash = rootHash;

			// A swarm with no name is "unnamed file" until the tracker gives one (OnGetPeers).
			_strRemotePath = (swarmInfo.Name == null || swarmInfo.Name == "") ? "unnamed file" : swarmInfo.Name;
			_strLocalRoot = strLocalRoot;
			_strLocalRelativePath = (strLocalRelativePath == null ? Path.GetFileName(_strRemotePath) : strLocalRelativePath);

			_fOpenWhenDone = fOpenWhenDone;

			_cbLength = swarmInfo.Length;
			_cbDownloaded = 0;
			_biDownloaded = new BlockInventory(_cbLength, false);
			_biVerified = new BlockInventory(_cbLength, false);
			_nTotalBlocks = _biDownloaded.BlockCount;
			_nDownloadedBlocks = 0;
			_nVerifiedBlocks = 0;
			_dateRequested = DateTime.UtcNow;

			_rgNewPeers.AddRange(swarmInfo.Peers);

			_parent.UserSettings.HostSettings.Stats.IncrPublicDownloadsStarted();
		}
	}
}
