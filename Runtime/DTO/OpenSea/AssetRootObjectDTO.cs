/*
 * Models a list of NFT assets, each with traits, and reads world information from those traits.
 * Asset.GetWorldSize builds an enum name from the WORLD SIZE trait, adding _FE when the WORLD TYPE
 * trait mentions FOUNDERS EDITION, and parses it into EtheriumWorldType. GetWorldAsset does the
 * same into BaseWorldType and also sets the blockchain. The root methods scan the assets for the
 * largest size, the distinct sizes, the world assets, or the first asset of a given size.
 * Rootobject, Order, Trait and Owner are nested shapes of the response data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RaldaVio.SDK.DTO.OpenSea;
using RaldaVio.SDK.BundleObject;

namespace RaldaVio.SDK.DTO.OpenSea
{
    /// <summary>
    /// OpenSea API ->  https://developers.opensea.io/reference/retrieving-asset-orders
    /// </summary>

    [Serializable]
    public class AssetRootObjectDTO
    {
        /// <summary>
        /// A null or empty list means no worlds; every query below checks IsEmpty first.
        /// </summary>
        public List<Asset> assets { get; set; }
        
        public bool IsEmpty()
        {
            return assets == null || assets.Count <= 0;      
        }
        public bool IsHaveWorldBySize(EtheriumWorldType worldSize)
        {
            return GetAssetByWorldSize(worldSize) != null;      
        }
        /// <summary>
        /// Compares by the enum's numeric order, keeping the largest size seen; returns NONE when
        /// there are no assets.
        /// </summary>
        public EtheriumWorldType GetMaxWorldSize()
        {
            EtheriumWorldType curSize = EtheriumWorldType.NONE;

            if (IsEmpty()) return curSize;
            foreach (var item in assets)
            {
                if(curSize <= item.GetWorldSize()) curSize = item.GetWorldSize();
            }
            return curSize;
        }
        /// <summary>
        /// Returns the distinct sizes sorted by enum value; an empty asset list gives just NONE.
        /// Assets without a usable size trait contribute NONE as well.
        /// </summary>
        public List<EtheriumWorldType> GetAllTokenWorldSize()
        {
            List<EtheriumWorldType> worldSizes = new List<EtheriumWorldType>() { EtheriumWorldType.NONE};
            if (IsEmpty()) return worldSizes;
            // Drops the placeholder, so NONE only appears when an asset actually yields it.
            worldSizes.Clear();
            foreach (var item in assets)
            {
                EtheriumWorldType curSize = item.GetWorldSize();
                if (!worldSizes.Contains(curSize)) worldSizes.Add(curSize); 
            }

            if(worldSizes.Count <= 0) worldSizes.Add(EtheriumWorldType.NONE);
            worldSizes.Sort();
            return worldSizes;
        }
        /// <summary>
        /// Skips assets whose traits give no parsable world type.
        /// </summary>
        public List<WorldAsset> GetWorldAssets()
        {
            List<WorldAsset> list = new List<WorldAsset>();
            if (IsEmpty()) return list;
            foreach(Asset item in assets)
            {
                WorldAsset asset = item.GetWorldAsset();
                if (asset != null) list.Add(asset);
            }
            return list;
        }
        /// <summary>
        /// Returns the first match only; null when the list is empty or nothing matches.
        /// </summary>
        public Asset GetAssetByWorldSize(EtheriumWorldType worldSize)
        {
            if(IsEmpty()) return null;
            return assets.Find(x=>x.GetWorldSize() == worldSize);
        }

        [Serializable]
        public class Rootobject
        {
            public int count { get; set; }
            public Order[] orders { get; set; }
            public object highest_buyer_commitment { get; set; }
        }

        [Serializable]
        public class Order
        {
            public int id { get; set; }
            public Asset asset { get; set; }
            public int side { get; set; }
            public string base_price { get; set; }
        }

        [Serializable]
        public class Asset
        {
            public string token_id { get; set; }
            public string image_original_url { get; set; }
            public string name { get; set; }
            public List<Trait> traits { get; set; }
            public Owner owner { get; set; }

            /// <summary>
            /// Returns NONE when there is no WORLD SIZE trait, or when parsing fails, which is
            /// logged. The FOUNDERS EDITION test is a substring match, so it also matches FTX
            /// FOUNDERS EDITION.
            /// </summary>
            public EtheriumWorldType GetWorldSize()
            { 
                EtheriumWorldType size = EtheriumWorldType.NONE;
                if (traits == null || traits.Count <= 0) return size;
                // The trait_type match is exact and case-sensitive, and the first trait of each
                // type is used.
                Trait worldSizeTrait = traits.Find(x=>x.trait_type == "WORLD SIZE");
                Trait worldTypeTrait = traits.Find(x => x.trait_type == "WORLD TYPE");

                string worldTypeValue = string.Empty;
                
                if(worldSizeTrait != null)
                {
                    worldTypeValue = worldSizeTrait.value;
                    if (worldTypeTrait != null && worldTypeTrait.IsValueContains("FOUNDERS EDITION")) worldTypeValue += "_FE";
                }

                if (string.IsNullOrEmpty(worldTypeValue)) return size;
                
                try
                {
                    // Enum.Parse here is case-sensitive and also accepts numeric strings, so the
                    // text must spell a member name or a number.
                    size = (EtheriumWorldType)System.Enum.Parse(typeof(EtheriumWorldType), worldTypeValue);
                }
                catch (System.Exception)
                {
                    Debug.LogError("Error : can`t convert trait type : [" + worldTypeValue+"]");
                }

                return size;
            }
            /// <summary>
            /// Returns null, rather than an asset with defaults, when the traits, the WORLD SIZE
            /// trait or a parsable BaseWorldType are missing.
            /// </summary>
            public WorldAsset GetWorldAsset()
            {
                WorldAsset asset = new WorldAsset();
                if (traits == null || traits.Count <= 0) return null;
                Trait worldSizeTrait = traits.Find(x => x.trait_type == "WORLD SIZE");
                Trait worldTypeTrait = traits.Find(x => x.trait_type == "WORLD TYPE");

                string worldTypeValue = string.Empty;

                if (worldSizeTrait != null)
                {
                    worldTypeValue = worldSizeTrait.value;
                    // The FTX test must come first: FOUNDERS EDITION is a substring of FTX
                    // FOUNDERS EDITION, so the reverse order would label FTX worlds as Ethereum.
                    if (worldTypeTrait != null && worldTypeTrait.IsValueContains("FTX FOUNDERS EDITION"))
                    {
                        worldTypeValue += "_FE";
                        asset.BlockchainType = BlockchainType.FTX;
                    }
                    else if (worldTypeTrait != null && worldTypeTrait.IsValueContains("FOUNDERS EDITION"))
                    {
                        worldTypeValue += "_FE";
                        asset.BlockchainType = BlockchainType.Ethereum;

                    }
                    else
                    {
                        asset.BlockchainType = BlockchainType.Ethereum;
                    }
                }

                if (string.IsNullOrEmpty(worldTypeValue)) return null;

                try
                {
                    asset.WorldType = (BaseWorldType)System.Enum.Parse(typeof(BaseWorldType), worldTypeValue);
                }
                catch (System.Exception)
                {
                    Debug.LogError("Error : can`t convert trait type : [" + worldTypeValue + "]");
                    return null;
                }

                return asset;
            }
            /// <summary>
            /// Multiplies the size enum's numeric value by 1024 * 1024 in long arithmetic; for
            /// example, a value of 5 gives 5,242,880.
            /// </summary>
            public long GetMaxSizeOfWorld()
            {
                return (int)GetWorldSize() * 1024L * 1024L;
            }
        }

        [Serializable]
        public class Trait
        {
            public string trait_type { get; set; }
            public string value { get; set; }

            /// <summary>
            /// False for a null or empty value; otherwise an ordinal, case-sensitive substring
            /// check.
            /// </summary>
            public bool IsValueContains(string arg)
            {
                if (string.IsNullOrEmpty(value)) return false;

                return value.Contains(arg);
            }
        }
        
        [Serializable]
        public class Owner
        {
            public string address { get; set; }
        }
    }
}
