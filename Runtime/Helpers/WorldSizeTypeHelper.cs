/*
 * Converts bundle byte lengths into EtheriumWorldType size classes, reading each class's integer
 * value as megabytes. It also maps per-chain world enums onto BaseWorldType by member name.
 * LengthToSize checks the classes in ascending order and returns the first whose range holds the
 * length.
 */
using RaldaVio.SDK.BundleObject;
using System;

namespace RaldaVio.SDK.Helpers
{
    public static class WorldSizeTypeHelper
    {
        public const int WORLD_BUNDLE_MAX_SIZE = 750;
        
        public static long SizeToLength(this EtheriumWorldType size)
        {
            // The integer value is multiplied by 1024 twice, turning megabytes into bytes.
            return ((int)size) * 1024 * 1024;
        }
        
        public static EtheriumWorldType LengthToSize(long length)
        {
            // Each range is open below and closed above. A length of exactly SizeToLength(S) is S,
            // and one byte more is S_FE. Lengths at or below SizeToLength(NONE) fall through to
            // NONE.
            if (IsRangeContainsValue(EtheriumWorldType.NONE, EtheriumWorldType.S, length))
            {
	            return EtheriumWorldType.S;
            }
            
            if (IsRangeContainsValue(EtheriumWorldType.S, EtheriumWorldType.S_FE, length))
            {
	            return EtheriumWorldType.S_FE;
            }
            
            if (IsRangeContainsValue(EtheriumWorldType.S_FE, EtheriumWorldType.M, length))
            {
	            return EtheriumWorldType.M;
            }
            
            if (IsRangeContainsValue(EtheriumWorldType.M, EtheriumWorldType.M_FE, length))
            {
	            return EtheriumWorldType.M_FE;
            }
            
            if (IsRangeContainsValue(EtheriumWorldType.M_FE, EtheriumWorldType.XL, length))
            {
	            return EtheriumWorldType.XL;
            }
            
            if (IsRangeContainsValue(EtheriumWorldType.XL, EtheriumWorldType.XL_FE, length))
            {
	            return EtheriumWorldType.XL_FE;
            }
            
            if (length > SizeToLength(EtheriumWorldType.XL_FE))
            {
	            return EtheriumWorldType.MORE_MAX;
            }
            
            return EtheriumWorldType.NONE;
        }
        
        /// <summary>
        /// The size is cast to the chain's own enum and its name is parsed into BaseWorldType, so
        /// members with the same name line up across chains. A chain without a case leaves the name
        /// empty and returns NONE.
        /// </summary>
        public static BaseWorldType ConvertToBase(BlockchainType blockchainType, int worldSize)
        {
            string result = string.Empty;
            var toReturn = BaseWorldType.NONE;
            switch (blockchainType)
            {
                case BlockchainType.Ethereum:
                    result = ((EtheriumWorldType)worldSize).ToString();
                    break;
                case BlockchainType.Solana:
                    result = ((SolanaWorldType)worldSize).ToString();
                    break;
                case BlockchainType.FTX:
                    result = ((FTXWorldType)worldSize).ToString();
                    break;
            }

            if (string.IsNullOrEmpty(result))
            {
                return toReturn;
            }

            // On a failed parse, Enum.TryParse writes the zero value of BaseWorldType into
            // toReturn, overwriting the NONE set earlier.
            Enum.TryParse(result, out toReturn);
            return toReturn;
        }
        
        public static bool IsRangeContainsValue(EtheriumWorldType min, EtheriumWorldType max, long value)
        {
	        return value > SizeToLength(min) && value <= SizeToLength(max);
        }
    }
}
