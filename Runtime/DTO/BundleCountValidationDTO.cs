using System;

namespace RaldaVio.SDK.DTO
{
    /// <summary>
    /// Answer of check limit asset bundle: uploaded bundles count and limit of tokens
    /// </summary>
    [Serializable]
    public class BundleCountValidationDTO
    {
        /// <summary>
        /// Any field absent from the response stays 0.
        /// </summary>
        public int Count;
        public int MaxCount;
    }
}
