/*
 * Holds the string constants used as names and values, grouped by prefix: the download-type,
 * download-status and download-resource values, the Elem names and the Attrib names. Because each
 * one is a const, its value is compiled into every caller, so changing a value means rebuilding
 * all the code that uses it.
 */
namespace Grouper.Sharing.Utils
{
	/// <summary>
	/// Sharing Constant values.  Should only be used by the Sharing namespace.
	/// </summary>
	public class Consts
	{
		public const string DownloadType = "download-type";
		/// <summary>
		/// This holds the same text, "file", as DownloadResourceFile, so a bare value cannot show
		/// which of the two groups it came from.
		/// </summary>
		public const string DownloadTypeFile = "file";
		public const string DownloadTypeStream = "stream";
		public const string DownloadTypeThumbnails = "thumbnails";
		public const string DownloadTypeThumbnailsList = "thumbnails-list";
		public const string DownloadTypeSearch = "search";
		
		public const string InvalidBlockNotice = "invalid-block-notice";
		public const string InvalidHashTreeNotice = "invalid-hash-tree-notice";

		
		/// <summary>
		/// DownloadStatus is the name, and the four constants after it are the values it can take.
		/// </summary>
		public const string DownloadStatus = "download-status";
		public const string DownloadStatusOkay = "okay";
		public const string DownloadStatusBlockMissing = "block-missing";
		public const string DownloadStatusInsufficientBandwidth = "insufficient-bandwidth";
		public const string DownloadStatusFileNotShared = "file-not-shared";
		
		public const string DownloadResourceAll = "all";
		public const string DownloadResourceHashTree = "hash-tree";
		public const string DownloadResourceFile = "file";
		public const string DownloadResourcePeers = "peers";

		/// <summary>
		/// Every Elem value is different from the others. ElemListItems and ElemItemList use the
		/// same words in a different order, so take care to pick the right one.
		/// </summary>
		public const string ElemListDir = "list-dir";
		public const string ElemListItems = "list-items";
		public const string ElemItemList = "item-list";
		public const string ElemItemsRemoved = "items-removed";
		public const string ElemItemsAdded = "items-added";		
		public const string ElemModified = "modified";
		public const string ElemAdd = "add";
		public const string ElemList = "list";
		public const string ElemRemove = "remove";
		public const string ElemChatText = "chat-text";
		/// <summary>
		/// The value here is the short "tn". Most other Elem values spell out their words.
		/// </summary>
		public const string ElemThumbnail = "tn";
		public const string ElemItem = "item";
		public const string ElemGroupChange = "group-change";
		public const string ElemUserChange = "user-change";
		public const string ElemChangeGroupLeader = "change-group-leader";

		public const string ElemGlogSync = "glog-sync";
		public const string ElemBlockInventory = "block-inventory";
		
		public const string ElemBlockNumber = "block-number";
		public const string ElemPeerInfos = "peer-infos";
		public const string ElemPeerInfo = "peer-info";
				
		/// <summary>
		/// Every Attrib value is different from the others, and several are short abbreviations. A
		/// new value must not reuse any of them.
		/// </summary>
		public const string AttribDepth = "depth";
		public const string AttribOffset = "offset";
		public const string AttribRangeStart = "range-start";
		public const string AttribRangeEnd = "range-end";
		public const string AttribResource = "resource";
		public const string AttribAddress = "address";
		public const string AttribPort = "port";
		public const string AttribItemId = "id";
		public const string AttribFileId = "fid";
		public const string AttribUserId = "uid";
		public const string AttribSearchId = "sid";
		public const string AttribFindId = "lid";
		public const string AttribUserToId = "uid-to";
		public const string AttribResponseId = "rid";
		public const string AttribFolderId = "did";
		
		public const string AttribFileLength = "flen";
		
		public const string AttribTransferId = "tid";
		public const string AttribRootHash = "root-hash";
		
		
		public const string AttribHostId = "hid";
		public const string AttribRouterId = "router-id";		
		
		
	}
}
