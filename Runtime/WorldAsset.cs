/*
 * Serializable pairing of a blockchain type with a world size expressed as the shared
 * BaseWorldType. The size string is parsed as an integer and cast to that chain's own world enum.
 * The member's name is then parsed into BaseWorldType, as ConvertToBase does for integers.
 */
using System;
using RaldaVio.SDK.BundleObject;

namespace RaldaVio.SDK
{
	[Serializable]
	public class WorldAsset
	{
		public BlockchainType BlockchainType;
		public BaseWorldType WorldType;

		public WorldAsset() { }
		
		public WorldAsset(BlockchainType blockchainType, string size)
		{
			// Must be set before GetBaseWorldType runs, since that method switches on this field
			// to pick the chain's enum.
			BlockchainType = blockchainType;
			WorldType = GetBaseWorldType(size);
		}
		
		private BaseWorldType GetBaseWorldType(string size)
		{
			int intSize;
			string result = string.Empty;
			BaseWorldType toReturn = BaseWorldType.NONE;
			switch (BlockchainType)
			{
				case BlockchainType.Ethereum:
					EtheriumWorldType ethereum = EtheriumWorldType.NONE;
					// A size that is not an integer keeps the chain's NONE, whose name then parses
					// into BaseWorldType.NONE.
					if (int.TryParse(size, out intSize))
					{
						ethereum = (EtheriumWorldType) intSize;
					}
					result = ethereum.ToString();
					break;
				case BlockchainType.Solana:
					SolanaWorldType solana = SolanaWorldType.NONE;
					if (int.TryParse(size, out intSize))
					{
						solana = (SolanaWorldType)intSize;
					}
					result = solana.ToString();
					break;
				case BlockchainType.FTX:
					FTXWorldType ftx = FTXWorldType.NONE;
					if (int.TryParse(size, out intSize))
					{
						ftx = (FTXWorldType)intSize;
					}
					result = ftx.ToString();
					break;
			}

			if (string.IsNullOrEmpty(result))
			{
				return toReturn;
			}

			Enum.TryParse(result, out toReturn);
			return toReturn;
		}
	}
}
