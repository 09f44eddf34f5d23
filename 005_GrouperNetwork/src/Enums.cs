using System;

namespace Grouper.Network
{
	public enum ItemRootIDValue : int
	{
		Invalid = 0,
		Shared = 0	// the shared items' root (Sharing looks shared items up under root 0)
	}

	public enum ItemIDValue : int
	{
		Invalid = 0
	}

	/// <summary>
	/// Passed to download callbacks to say which route a request or response came over.
	/// </summary>
	public enum ConnectionTypes : int
	{
		Normal = 0,
		LAN = 1,
		P2P = 2,
		Web = 3,
	}

	public enum TransferType : int
	{
		Stream = 0,
		File,
		Thumbnail,
		Search,
		Copy
	}

	/// <summary>
	/// Flags, so Up | Down (3) means both directions.
	/// </summary>
	[Flags]
	public enum TransferDirection
	{
		Up = 1,
		Down = 2,
	}
}
