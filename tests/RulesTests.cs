/*
 * Checks the SDK's helpers without any network or editor: size formatting, mapping byte lengths
 * and token traits to world sizes, rule-value lookup and file hashing. Each test builds its own
 * inputs, and the one global it touches, the thread culture, is restored in a finally block.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RaldaVio.SDK.BundleObject;
using RaldaVio.SDK.DTO.OpenSea;
using RaldaVio.SDK.DTO.Validation;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Validation.Message;
using Xunit;
using static RaldaVio.SDK.DTO.OpenSea.AssetRootObjectDTO;

namespace RaldaVio.SDK.Tests
{
    // The rules of the SDK's own helpers and DTOs (sizes, world tokens, rule lookups, hashes).
    public class RulesTests
    {
        /// <summary>
        /// Bytes in one megabyte; as a long, products such as 750 * MB are computed in 64 bits.
        /// </summary>
        private const long MB = 1024 * 1024;

        [Fact]
        public void SizeConverter_FormatsWithTheLargestWholeSuffix_AndTokensAreMegabytes()
        {
            // 1536 bytes is 1.5 × 1024, so it prints as "1.5 KB" and casts back to 1536; 11 stays
            // in bytes, printed with one decimal.
            var size = SizeConverter.FormatSize(1536);
            Assert.Equal("1.5 KB", size.ToString());
            Assert.Equal(1536L, (long)size);
            Assert.Equal("11.0 Byte", SizeConverter.FormatSize(11).ToString());
            // A value built from 75 means 75 megabytes: at least 75 × 1,048,576 = 78,643,200 bytes
            // and below one byte more, so exactly that many.
            Assert.True(new SizeConverterValue(75) >= 75 * MB && new SizeConverterValue(75) < 75 * MB + 1);
        }

        [Fact]
        public void WorldSize_OfABundle_IsTheSmallestTokenItFits_AndBeyondTheLargestIsTooBig()
        {
            // The boundaries are inclusive: exactly 75 MB still fits S and one byte more moves to
            // S_FE; 750 MB is the last length to fit (XL_FE), and anything above gives MORE_MAX.
            Assert.Equal(EtheriumWorldType.NONE, WorldSizeTypeHelper.LengthToSize(0));
            Assert.Equal(EtheriumWorldType.S, WorldSizeTypeHelper.LengthToSize(75 * MB));
            Assert.Equal(EtheriumWorldType.S_FE, WorldSizeTypeHelper.LengthToSize(75 * MB + 1));
            Assert.Equal(EtheriumWorldType.XL_FE, WorldSizeTypeHelper.LengthToSize(750 * MB));
            Assert.Equal(EtheriumWorldType.MORE_MAX, WorldSizeTypeHelper.LengthToSize(750 * MB + 1));
            Assert.Equal(BaseWorldType.M_FE, WorldSizeTypeHelper.ConvertToBase(BlockchainType.Solana, (int)SolanaWorldType.M_FE));
            // The size string "75" maps to S, matching the 75 MB bound above.
            Assert.Equal(BaseWorldType.S, new WorldAsset(BlockchainType.Solana, "75").WorldType);
            Assert.Equal(BaseWorldType.NONE, new WorldAsset(BlockchainType.Solana, "").WorldType);
        }

        /// <summary>
        /// Builds an asset holding only the two traits the size lookups read.
        /// </summary>
        private static Asset World(string size, string type) =>
            new Asset { traits = new List<Trait> { new Trait { trait_type = "WORLD SIZE", value = size }, new Trait { trait_type = "WORLD TYPE", value = type } } };

        [Fact]
        public void OpenSeaTraits_GiveTheWorldSizeAndChain_FoundersEditionsTheirOwnSize()
        {
            var owned = new AssetRootObjectDTO { assets = new List<Asset> { World("M", "FOUNDERS EDITION"), World("S", "GENESIS"), World("XL", "FTX FOUNDERS EDITION") } };

            // Size and type traits combine: M with FOUNDERS EDITION gives M_FE and S with GENESIS
            // gives S. The result comes back as S, M_FE, XL_FE, not in input order.
            Assert.Equal(new List<EtheriumWorldType> { EtheriumWorldType.S, EtheriumWorldType.M_FE, EtheriumWorldType.XL_FE }, owned.GetAllTokenWorldSize());
            Assert.Equal(EtheriumWorldType.XL_FE, owned.GetMaxWorldSize());
            Assert.Equal(300 * MB, owned.GetAssetByWorldSize(EtheriumWorldType.M_FE).GetMaxSizeOfWorld());
            var assets = owned.GetWorldAssets();
            // GetWorldAssets keeps the input order, and the third asset's type trait selects a
            // different chain.
            Assert.Equal("Ethereum M_FE|Ethereum S|FTX XL_FE", string.Join("|", assets.Select(a => a.BlockchainType + " " + a.WorldType)));
            // With no assets the list holds a single NONE rather than being empty.
            Assert.Equal(new List<EtheriumWorldType> { EtheriumWorldType.NONE }, new AssetRootObjectDTO().GetAllTokenWorldSize());
        }

        [Fact]
        public void Rules_AreFoundByBundleRuleAndMessageType_AndTheirValuesConvert()
        {
            var rules = new RulesObject();
            rules.AddRulesByBundleType(BundleObjectType.AVATAR);
            var item = new RulesItemByRuleType { Type = 1 };
            item.AddValue(ValidationMessageType.ERROR);
            item.GetValueByType(ValidationMessageType.ERROR).Value = "70000";
            item.AddValue(ValidationMessageType.INFO);
            item.GetValueByType(ValidationMessageType.INFO).Value = "2.5";
            // Only rule type 1 now exists for AVATAR, with ERROR "70000" and INFO "2.5".
            rules.GetRulesByBundleType(BundleObjectType.AVATAR).Items = new List<RulesItemByRuleType> { item };

            Assert.Equal(70000, (int)rules.GetRulesValue(BundleObjectType.AVATAR, 1, ValidationMessageType.ERROR));
            // Without a message type, the lookup returns the INFO value here.
            Assert.Equal(2.5f, (float)rules.GetRulesValue(BundleObjectType.AVATAR, 1));
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");   // a comma decimal separator
            // The value must still parse as 2.5 under a comma culture, so parsing does not depend
            // on the thread's culture.
            try { Assert.Equal(2.5f, (float)rules.GetRulesValue(BundleObjectType.AVATAR, 1)); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
            // Cast to int, "2.5" gives 0, not 2, so a non-integer string does not round.
            Assert.Equal(0, (int)rules.GetRulesValue(BundleObjectType.AVATAR, 1));
            // A missing message type, a missing rule type and a bundle type never added all give
            // null, and null also converts to a null string.
            Assert.Null(rules.GetRulesValue(BundleObjectType.AVATAR, 1, ValidationMessageType.EXCEPTION));
            Assert.Null(rules.GetRulesValue(BundleObjectType.AVATAR, 2));
            Assert.Null((string)rules.GetRulesValue(BundleObjectType.AVATAR, 2));
            Assert.Null(rules.GetRulesValue(BundleObjectType.DORRANIX_WORLD, 1));
            // The bool conversion accepts "True" and treats "yes" as false.
            Assert.True(new RulesValueByMessageType { Value = "True" });
            Assert.False(new RulesValueByMessageType { Value = "yes" });
        }

        [Fact]
        public void MD5_IsTheFilesLowerCaseHash_OrEmptyWithoutAFile()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "abc");
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Helper.GetFileHash(file));
            File.Delete(file);
            // Once the file is gone, the hash is an empty string rather than an exception.
            Assert.Equal(string.Empty, MD5Helper.GetFileHash(file));
        }
    }
}
