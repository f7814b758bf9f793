/*
 * Names three blockchain choices with implicit values 0, 1 and 2 in order.
 */
using System;

namespace RaldaVio.SDK
{
	[Serializable]
	public enum BlockchainType
	{
		Ethereum,
		Solana,
		FTX
	}
}
