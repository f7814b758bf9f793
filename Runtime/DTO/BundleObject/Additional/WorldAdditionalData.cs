/*
 * Extra data for a world: the world size, its length and its blockchain type. It derives a
 * readable size text and a base world type from these fields.
 */
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.Helpers;
using System;
using UnityEngine;

namespace RaldaVio.SDK.DTO.BundleObject.Additional
{
    [Serializable]
    public class WorldAdditionalData : BundleObjectAddtionalDataBase
    {
        public int WorldSize;
        public long Length;
        public BlockchainType BlockchainType;

        /// <summary>
        /// The base constructor runs first, so the SDK and Unity version stamps are set as well.
        /// </summary>
        public WorldAdditionalData(int size,long worldLength, BlockchainType blockchainType)
        {
            this.WorldSize = size;
            this.Length = worldLength;
            this.BlockchainType = blockchainType;
        }

        public string GetFileLengthAlias()
        {
            return SizeConverter.FormatSize(Length).ToString();
        }
        public BaseWorldType GetBaseWorldType()
        {            
            // The base world type depends on both the blockchain and the size, so both are passed
            // to the helper.
            return WorldSizeTypeHelper.ConvertToBase(this.BlockchainType,this.WorldSize);            
        }
    }
}
